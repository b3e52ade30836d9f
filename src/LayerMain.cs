/*
 * Base class for a screen layer run by GameMain. Awake wires every Button-tagged descendant to the
 * virtual OnClick. The empty virtual hooks let subclasses react to show, hide, animation, pause,
 * back and message events. Navigation and click permission are handed back to m_GameMain.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Click handler signature used by SceneUtil's button helpers; it receives the clicked GameObject.
/// </summary>
public delegate void OnClickDelegate(GameObject go);

public class LayerMain : MonoBehaviour {
	public GameMain m_GameMain;

	public TextAsset m_EnterAnimation;
	public TextAsset m_ExitAnimation;
	public TextAsset m_NormalAnimation;

	public bool m_DestroyOnClose = false;
    public bool m_BannerLayoutEnable = false;
    public int m_OffsetYOnBanner = 0;

	#region common

    public bool sourceDataChanged { get; set; }

    public bool canEscape { get; set; }

	public int sortingOrder { get; set; }

    public virtual void Awake () {
		if (name == null)
			return;

		SceneUtil.RemoveEditorOnlyObjects (gameObject);
		// Buttons created after Awake are not covered here and must be attached separately.
		SceneUtil.AttachNguiButtonsInViewTree (transform, OnClick);
        canEscape = true;
	}

	public virtual void OnShow() {
	}

	public virtual void OnTranslucentShow() {
	}

	public virtual void OnEnterAnimationEnd() {
	}

	public virtual void OnExitAnimationStart() {
	}

	public virtual void OnHide() {
	}

	public virtual void OnTranslucentHide() {
	}

	public bool IsAppPausing() {
		return m_GameMain.IsAppPausing ();
	}

	public virtual void OnAppResume(float pauseDuration) {
	}

	public virtual void OnAppPause() {
	}

    public bool IsVisible() {
        return gameObject.activeSelf;
    }

	public virtual bool CanClick() {
		return m_GameMain.CanClick (this);
	}

	public virtual void OnClick(GameObject go) {
	}

	public virtual bool HandleMessage(Message msg) {
		return false;
	}

	public virtual bool IsOpaque() {
		return true;
	}

	public virtual bool IsDialog() {
		return false;
	}

	public virtual void OnBackPressed() {
		m_GameMain.PopLayer ();
	}

	public void PushLayer(string layer) {
		m_GameMain.PushLayer (layer);
	}

	public void PopLayer() {
		m_GameMain.PopLayer ();
	}

    public void PopToLayer(string layer)
    {
        m_GameMain.PopToLayer(layer);
    }

    public virtual bool OnBannerChange(int bannerHeight)
    {
        // A zero offset opts out: the layer stays where it is and false is returned. Otherwise y
        // is set to the offset while a banner shows and to 0 when none does. For example, offset
        // 80 with height 100 gives y = 80, and height 0 gives y = 0.
        if (m_OffsetYOnBanner != 0)
        {
            Vector3 pos = transform.localPosition;
            pos.y = bannerHeight > 0 ? m_OffsetYOnBanner : 0;
            transform.localPosition = pos;
            return true;
        }
        return false;
    }

	#endregion
}
