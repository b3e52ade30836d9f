/*
 * Base for time-based tweens. Start binds the target, runs Init once and registers the tween with
 * UIAnimationManager. Each Animate adds dt in seconds and turns it into progress from 0 to 1,
 * flipped on reversed passes and eased. It passes the result to DoTransform, then handles repeats,
 * end listeners and the chained tween.
 */
using UnityEngine;

public class TweenAnimation : UIAnimation {
	
	private float time;
	private int curRepeatCount;
	private bool inited;
	private bool reverse;
	
	public Interpolator interpolator { get; set; }
	public float duration { get; set; }
	public float startDelay { get; set; }
	public bool fillAfter { get; set; }
	public int repeatCount { get; set; }
	public bool reverseRepeat { get; set; }
	public TweenAnimation nextAnimation { get; set; }
	
	
	protected float mRotatePx = float.NaN;
	protected float mRotatePy = float.NaN;
	protected float mScalePx = float.NaN;
	protected float mScalePy = float.NaN;
	
	public TweenAnimation() {
	}
	
	/// <summary>
	/// Links each tween to the next. Calling Start on the first plays the chain, and a later tween
	/// with no target inherits the previous one's.
	/// </summary>
	public static void Sequence (params TweenAnimation[] anims) {
		if (anims == null || anims.Length <= 0) {
			return;
		}
		for (int i=1;i<anims.Length;i++) {
			anims[i-1].nextAnimation = anims[i];
		}
	}
	
	public void Start(GameObject go) {
		this.go = go;
		if (go != null) {
			name = go.name;
			tr = go.transform;
		}
		// Only the first Start calls Init, so OnAnimationStart fires once and the default ease is
		// set once.
		if (!inited) {
			inited = true;
			Init(go);
		}
		UIAnimationManager.RestartAnimation(this);		
	}
	
	protected void Init(GameObject go) {
		if (go != null) {
			tr = go.transform;
			uiAnimationListener = go.GetComponent<UIAnimationListener>();
			if (uiAnimationListener != null) {
				uiAnimationListener.OnAnimationStart(this);
			}
			if (!go.activeSelf) {
				go.SetActive(true);
			}
		}
		if (interpolator == null) {
			interpolator = InterpolatorFactory.Get("ease-in-out 2");
		}
		Reset();		
	}
	
	public override void Reset() {
		time = - startDelay;
		curRepeatCount = 0;
		reverse = false;
	}
	
	public override bool Animate(float dt) {
		if (go == null) {
			return true;
		}
		
		time += dt;
		var t = Mathf.Clamp(time/duration, 0f, 1f);
		// A duration of zero or less jumps straight to the end state. This also replaces the
		// progress from the division by zero.
		if (duration <= 0f) {
			t = time = 1f;
		}
		if (reverse) {
			t = 1f - t;
		}
		if (interpolator != null){
			t = interpolator.Interpolate(t);
		}
		
		DoTransform(t, tr);
		if (animationListenr != null) {
			animationListenr.Invoke(this);
		}
		if (uiAnimationListener != null) {
			uiAnimationListener.OnAnimation(this);
		}
		if (time >= duration) {
			// A negative repeatCount loops forever. Example: repeatCount 3 ends when the counter
			// reaches 3, after three passes, while 0 or 1 gives a single pass.
			if (repeatCount < 0 || (++curRepeatCount < repeatCount)) {
				// Time restarts at 0 and not at -startDelay, so the delay applies only before the
				// first pass.
				time = 0f;
				if (reverseRepeat) {
					reverse = !reverse;
				}
			} else {
				if (endListener != null) {
					endListener.Invoke(this);
				}
				if (uiAnimationListener != null) {
					uiAnimationListener.OnAnimationEnd(this);
				}
				if (nextAnimation != null) {
					// The next tween inherits this target only when it has none of its own.
					if (nextAnimation.go == null) {
						nextAnimation.go = go;
						nextAnimation.tr = tr;
						nextAnimation.name = name;
					}
					UIAnimationManager.RestartAnimation(nextAnimation);
				}
				return true;
			}
		}
		return false;
	}
	
	protected virtual void DoTransform(float t, Transform tr) {
	}
}
