using UnityEngine;

/// <summary>
/// Receives both the dialog and the clicked GameObject.
/// </summary>
public delegate void OnDialogClickDelegate(Dialog dialog2, GameObject go);
