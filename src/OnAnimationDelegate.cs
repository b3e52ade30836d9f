/// <summary>
/// Callback invoked during a UI animation.
/// </summary>
public delegate void OnAnimationDelegate(UIAnimation anim2);
