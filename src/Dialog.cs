/*
 * Dialog is a layer that answers false to IsOpaque and true to IsDialog, closes itself on back,
 * and hands its clicks to one listener delegate. AddMask and AddMaskAround build dimming panels
 * around a reference rectangle. The four panels of AddMaskAround frame that rectangle and leave it
 * uncovered.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public delegate void OnDialogClickDelegate(Dialog dlg, GameObject go);

public class Dialog : LayerMain {

	/// <summary>
	/// Read only in Awake, so changing it later does not change canEscape.
	/// </summary>
	public bool m_BanEscape = false;
	
	public OnDialogClickDelegate listener {get;set;}
	
	public override void Awake() {
		base.Awake();
		canEscape = !m_BanEscape;
	}

	public override bool IsOpaque(){
		return false;
	}

	public override bool IsDialog(){
		return true;
	}

	public override void OnBackPressed() {
		Dissmiss();
	}
	
	/// <summary>
	/// PopLayer runs only while m_GameMain.CanClick(this) is true, so a back press at other times
	/// does nothing.
	/// </summary>
	public void Dissmiss () {
		if (m_GameMain.CanClick(this)) {
			m_GameMain.PopLayer();
		}		
	}
	
	public override void OnClick(GameObject go) {
		// A click is dropped while CanClick() is false or no listener is set.
		if (CanClick() && listener != null) {
			listener.Invoke(this, go);
		}
	}
	
	/// <summary>
	/// Parsed once and shared by every dialog; a null or empty color argument falls back to it.
	/// </summary>
	private static readonly Color DEFAULT_MASK_COLOR = ColorUtil.HexToColor("#99000000");

	
	/// <summary>
	/// Maps refRt's corners into the panel parent's local space, widens them by margin and rounds
	/// them to whole units. The parent is the child "mask" if there is one, else the dialog itself.
	/// Example: corners (-50,-20) and (50,20) with margin (10,5) give left -60, bottom -25, right
	/// 60 and top 25. The new "submask" child is then anchored and sized so that it covers one side
	/// of that box.
	/// </summary>
	public RectTransform AddMask(RectTransform refRt, Vector2 margin, MaskType maskType, string color = null) {
		var c = string.IsNullOrEmpty(color) ? DEFAULT_MASK_COLOR : ColorUtil.HexToColor(color);
		RectTransform paRt = SceneUtil.FindChildRectTransform(transform, "mask");
		if (paRt == null) {
			paRt = transform as RectTransform;
		}
		// Going through world space lets refRt sit anywhere in the hierarchy, even outside the
		// parent.
		var minPt = (Vector2)paRt.InverseTransformPoint(refRt.TransformPoint(refRt.rect.min));
		var maxPt = (Vector2)paRt.InverseTransformPoint(refRt.TransformPoint(refRt.rect.max));
		var left = Mathf.Round(minPt.x - margin.x);
		var bottom = Mathf.Round(minPt.y - margin.y);
		var right = Mathf.Round(maxPt.x + margin.x);
		var top = Mathf.Round(maxPt.y + margin.y);
		var go = new GameObject("submask");
		var rt = go.AddComponent<RectTransform>();
		rt.SetParent(paRt);
		// Position and scale are reset after SetParent so the offsets below are measured in the
		// parent's own units.
		rt.anchoredPosition3D = Vector3.zero;
		rt.localScale = Vector3.one;
		switch(maskType) {
			// Full width, from the parent's pivot line up to its top edge. offsetMin.y is counted
			// from that pivot line, which matches the pivot-relative coordinates above, so the
			// lower edge lands at top.
			case MaskType.Top:
				rt.anchorMin = new Vector2(0, paRt.pivot.y);
				rt.anchorMax = new Vector2(1, 1);
				rt.pivot = new Vector2(0, 1);
				rt.offsetMin = new Vector2(0, top);
				rt.offsetMax = new Vector2(0, 0);	
				break;
			case MaskType.Bottom:
				rt.anchorMin = new Vector2(0, 0);
				rt.anchorMax = new Vector2(1, paRt.pivot.y);
				rt.pivot = new Vector2(0, 0);
				rt.offsetMin = new Vector2(0, 0);
				rt.offsetMax = new Vector2(0, bottom);	
				break;
			// Vertically this panel covers only the band from bottom to top. Horizontally it runs
			// from the parent's left edge to x = left. The offsets are written after sizeDelta so
			// they replace only the horizontal extent.
			case MaskType.Left:
				rt.anchorMin = new Vector2(0, paRt.pivot.y);
				rt.anchorMax = paRt.pivot;
				rt.pivot = new Vector2(0, 0);
				rt.anchoredPosition = new Vector2(0f, bottom);
				rt.sizeDelta = new Vector2(0, top - bottom);
				rt.offsetMin = new Vector2(0, rt.offsetMin.y);
				rt.offsetMax = new Vector2(left, rt.offsetMax.y);			
				break;
			// Mirror of Left: from x = right to the parent's right edge, over the same band.
			case MaskType.Right:
				rt.anchorMin = paRt.pivot;
				rt.anchorMax = new Vector2(1, paRt.pivot.y);
				rt.pivot = new Vector2(0, 0);
				rt.anchoredPosition = new Vector2(0f, bottom);
				rt.sizeDelta = new Vector2(0, top - bottom);
				rt.offsetMin = new Vector2(right, rt.offsetMin.y);
				rt.offsetMax = new Vector2(0, rt.offsetMax.y);
				break;
		}
		var img = go.AddComponent<Image>();
		img.color = c;
		return rt;
	}
	
	/// <summary>
	/// Top and Bottom span the full width, while Left and Right fill only the band between them, so
	/// the four panels don't overlap.
	/// </summary>
	public void AddMaskAround(RectTransform refRt, Vector2 margin, string color = null) {
		AddMask(refRt, margin, MaskType.Top, color);
		AddMask(refRt, margin, MaskType.Left, color);
		AddMask(refRt, margin, MaskType.Right, color);
		AddMask(refRt, margin, MaskType.Bottom, color);
	}
}
