/*
 * A component whose hooks animations on the same object call at start, on every step and at the
 * end; the base hooks do nothing.
 */
using UnityEngine;

public class UIAnimationListener : MonoBehaviour {
	public virtual void OnAnimationStart(UIAnimation anim) {
	}
	public virtual void OnAnimation(UIAnimation anim) {
	}
	public virtual void OnAnimationEnd(UIAnimation anim) {
	}
}
