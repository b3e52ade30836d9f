/*
 * A tween that moves a transform's local x and y from the start point to the end point by eased
 * progress t, keeping z as it is.
 */
using UnityEngine;

public class TranslateAnimation : TweenAnimation {
	private float mStartX;
	private float mStartY;
	private float mEndX;
	private float mEndY;
	
	public TranslateAnimation(float startX, float startY, float endX, float endY) {
		mStartX = startX;
		mStartY = startY;
		mEndX = endX;
		mEndY = endY;
	}
	
	protected override void DoTransform(float t, Transform tr) {
		float x = Mathf.Lerp(mStartX, mEndX, t);
		float y = Mathf.Lerp(mStartY, mEndY, t);
		tr.localPosition = new Vector3(x, y, tr.localPosition.z);
	}
}
