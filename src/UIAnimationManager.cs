/*
 * Runs every registered animation on one manager on the root object "Main", stepping each by
 * Time.deltaTime every frame. It removes animations that finish or whose target is gone. Its
 * static helpers load and register animations and read the animating flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAnimationManager : MonoBehaviour {
	private const string MAIN = "Main";
	
	private List<UIAnimation> mAnimations = new List<UIAnimation>();
	public void Update() {

		if (mAnimations.Count <= 0) {
			return;
		}
		var dt = Time.deltaTime;
		
		// Animations added during this pass, such as chained ones, start stepping next frame;
		// RestartAnimation already applied their first step.
		var l = mAnimations.Count;
		for (var i=0;i<l;i++) {
			var anim = mAnimations[i];
			if (anim.IsTargetEnabled()) {
				if (anim.Animate(dt)) {
					// Slots are nulled rather than removed so indices stay valid during the pass;
					// the backward loop removes them afterwards.
					mAnimations[i] = null;
				}
			} else {
				mAnimations[i] = null;
			}
		}
		for (var i=l-1;i>=0;i--) {
			if (mAnimations[i] == null) {
				mAnimations.RemoveAt(i);
			}
		}
	}
	
	public static KeyFrameAnimation StartAnimation(string resPath, Transform root) {
		KeyFrameAnimation anim = KeyFrameAnimation.Load(resPath, root);
		RestartAnimation(anim);
		return anim;
	}
	
	public static KeyFrameAnimation StartAnimation(TextAsset ta, Transform root) {
		KeyFrameAnimation anim = KeyFrameAnimation.Load(ta, root);
		RestartAnimation(anim);
		return anim;
	}
	
	/// <summary>
	/// Hosts the manager on the root object "Main", creating it if needed. Reset and Animate(0)
	/// apply the start pose in the same frame. An animation still in the list is only restarted.
	/// </summary>
	public static void RestartAnimation(UIAnimation anim) {
		var go = GameObject.Find("/" + MAIN);
		if (go == null) {
			go = new GameObject(MAIN);
		}
		var am = go.GetComponent<UIAnimationManager>();
		if (am == null) {
			am = go.AddComponent<UIAnimationManager>();
		}
		if (!am.mAnimations.Contains(anim)) {
			am.mAnimations.Add(anim);
		}
		anim.Reset();
		anim.Animate(0);		
	}
	
	/// <summary>
	/// Reads the flag that KeyFrameAnimation sets and clears.
	/// </summary>
	public static bool IsAnimating(Transform root) {
		var initState = root.GetComponent<UIAnimationInitState>();
		if (initState == null) {
			return false;
		}
		return initState.animating;
	}
	
	public static bool IsAnimatingClick(Transform root) {
		var initState = root.GetComponent<UIAnimationInitState>();
		if (initState == null) {
			return false;
		}
		return initState.animating && initState.isClickAnimation;
	}
	
}
