/*
 * Base of every UI animation: it holds the target, the listeners and the pivot math helpers.
 * UIAnimationManager drops an animation once Animate returns true, so the base class is dropped on
 * its first step.
 */
using UnityEngine;

public delegate void OnAnimationEndDelegate(UIAnimation anim);
public delegate void OnAnimationDelegate(UIAnimation anim);

public class UIAnimation {
	public const float DEFAULT_FPS = 24f;
	
	protected string name;
	protected GameObject go;
	protected Transform tr;
	
	public OnAnimationEndDelegate endListener { get; set; }
	public OnAnimationDelegate animationListenr { get; set; }
	protected UIAnimationListener uiAnimationListener;
	public bool isClickAnimation { get; set; }
	
	public UIAnimation() {
	}

	public virtual bool Animate(float dt) {
		return true;
	}

	public bool IsTargetEnabled() {
		return go != null;
	}
	
	/// <summary>
	/// Once the target is destroyed, IsTargetEnabled is false and the manager drops the animation.
	/// </summary>
	public void DestroyGameObject() {
		if (go != null) {
			GameObject.Destroy(go);
			go = null;
		}
	}
	
	public virtual void Reset() {
	}
			
	/// <summary>
	/// With center true the result is p − R·p, the shift that keeps point p fixed; with center
	/// false it is R·p. At 0° these are (0,0) and p, the same values the early return gives.
	/// </summary>
	protected void Rotate(float degrees, ref float x, ref float y, bool center) {
		if (degrees == 0f) {
			if (center) {
				x = 0;
				y = 0;
			}
			return;
		}
		float radians = degrees * Mathf.Deg2Rad;
		float sin = Mathf.Sin(radians);
		float cos = Mathf.Cos(radians);
		float gx = cos * x - sin * y;
		float gy = sin * x + cos * y;
		if (center) {
			x = x - gx;
			y = y - gy;
		} else {
			x = gx;
			y = gy;
		}
	}
	
	/// <summary>
	/// Same pattern: center gives p × (1 − s), the shift that keeps p fixed, and otherwise p × s.
	/// </summary>
	protected void Scale(float sx, float sy, ref float x, ref float y, bool center){
		if (center) {
			x = x * (1f - sx);
			y = y * (1f - sy);
		} else {
			x = x * sx;
			y = y * sy;
		}
		
	}
}
