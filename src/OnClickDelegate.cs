using UnityEngine;

/// <summary>
/// Receives the GameObject that was clicked.
/// </summary>
public delegate void OnClickDelegate(GameObject go);
