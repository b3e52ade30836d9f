/*
 * A per-object component holding the base pose that keyframe animations add their offsets to. It
 * also holds the pivot centers, in local units from the transform's pivot, and the flags that
 * UIAnimationManager queries. It is shared by every keyframe animation on the same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIAnimationInitState : UIBehaviour {
	
	[System.NonSerialized]
	public float x0;
	
	[System.NonSerialized]
	public float y0;
	
	[System.NonSerialized]
	public float r0;
	
	[System.NonSerialized]
	public float sx0 = 1f, sy0 = 1f;
	
	[System.NonSerialized]
	public float a0 = 1f;
	
	[System.NonSerialized]
	public bool offsetRotate;
	
	[System.NonSerialized]
	public bool offsetScale;
	
	[System.NonSerialized]
	public Vector2 rotateCenter = Vector2.zero;
	
	[System.NonSerialized]
	public Vector2 scaleCenter = Vector2.zero;
	
	[System.NonSerialized]
	public bool animating;
	
	[System.NonSerialized]
	public bool isClickAnimation;
	
	[System.NonSerialized]
	public bool dirty;
	
	/// <summary>
	/// A size change marks the state dirty, and the next keyframe step re-captures position and
	/// centers.
	/// </summary>
	protected override void OnRectTransformDimensionsChange() {
		dirty = true;
	}
	        
	/// <summary>
	/// With layoutDirty true, only position and pivot centers are read again. Scale, rotation and
	/// alpha keep their first captured values.
	/// </summary>
	public void Init(float rotate_px, float rotate_py, float scale_px, float scale_py,bool layoutDirty) {
		Transform tr = transform;
		x0 = tr.localPosition.x;
		y0 = tr.localPosition.y;
		if (!layoutDirty) {
			sx0 = tr.localScale.x;
			sy0 = tr.localScale.y;
			r0 = tr.localEulerAngles.z;
			
			Image image = GetComponent<Image>();
			if (image != null) {
				a0 = image.color.a;
			}
			// When both exist, the CanvasGroup alpha overrides the Image alpha.
			CanvasGroup cg = GetComponent<CanvasGroup>();
			if (cg != null) {
				a0 = cg.alpha;
			}
		}
		RectTransform rt = GetComponent<RectTransform>();
		if (rt != null) {
			if (!float.IsNaN(rotate_px)) {
				// Example: pivot 0.5, width 100 and rotate_px 1 give 50, the right edge.
				rotateCenter.x = (rotate_px - rt.pivot.x) * rt.sizeDelta.x;
				// The offset flags are never cleared once set.
				offsetRotate = true;
			}
			if (!float.IsNaN(rotate_py)) {
				rotateCenter.y = (rotate_py - rt.pivot.y) * rt.sizeDelta.y;
				offsetRotate = true;
			}
			if (!float.IsNaN(scale_px)) {
				scaleCenter.x = (scale_px - rt.pivot.x) * rt.sizeDelta.x;
				offsetScale = true;
			}
			if (!float.IsNaN(scale_py)) {
				scaleCenter.y = (scale_py - rt.pivot.y) * rt.sizeDelta.y;
				offsetScale = true;
			}
		}
	}
}
