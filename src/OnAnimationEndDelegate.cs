/// <summary>
/// Callback invoked when a UI animation ends.
/// </summary>
public delegate void OnAnimationEndDelegate(UIAnimation anim2);
