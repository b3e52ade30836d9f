/*
 * Shows a dialog layer with content text and up to two buttons, all set from its serialized
 * fields. Awake finds the child objects by name and then applies the text and button sprites. Each
 * button is shown only when it has a sprite, and it is sized to match that sprite. The whole
 * button row is hidden when neither button shows. The static show methods load a prefab by name,
 * add it to the game as a layer, and attach the game and the click listener.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GeneralDialog : Dialog
{
    public const string BUTTON_NEGATIVE = "button_negative";
	public const string BUTTON_POSITIVE = "button_positive";

	// Resources
	public string m_Content;
	public Sprite m_ButtonNegativeBg;
	public Sprite m_ButtonPositiveBg;

	// UI References
	private GameObject mContentText;
    private GameObject mButtonNegative;
    private GameObject mButtonPositive;
    private GameObject mButtons;

    public override void Awake()
	{
		base.Awake();

		mContentText = SceneUtil.FindChild(this.gameObject, "content");
        mButtonNegative = SceneUtil.FindChild(this.gameObject, BUTTON_NEGATIVE);
        mButtonPositive = SceneUtil.FindChild (this.gameObject, BUTTON_POSITIVE);
        mButtons = SceneUtil.FindChild (this.gameObject, "buttons");

        ApplyResource ();
	}

	private void ApplyResource() {
		if (mContentText != null) {
			// Literal backslash-n pairs, as typed in the inspector, become real line breaks, so
			// "Yes\nNo" written that way shows on two lines.
			string text = m_Content.Replace ("\\n", "\n");
			SceneUtil.SetText (mContentText, text);
		}

		bool hasButton = false;
        if (mButtonNegative != null)
        {
            SceneUtil.SetImage(mButtonNegative, m_ButtonNegativeBg);
            mButtonNegative.SetActive(m_ButtonNegativeBg != null);
            // Collects whether either button is visible, so the row can be hidden below.
            hasButton |= mButtonNegative.activeSelf;

            if (m_ButtonNegativeBg != null)
            {
                RectTransform recttrans = mButtonNegative.transform as RectTransform;
                // Sets the button's size to the sprite's rect size.
                recttrans.sizeDelta = m_ButtonNegativeBg.rect.size;
            }
        }

        if (mButtonPositive != null)
        {
            SceneUtil.SetImage(mButtonPositive, m_ButtonPositiveBg);
            mButtonPositive.SetActive (m_ButtonPositiveBg != null);
            hasButton |= mButtonPositive.activeSelf;

            if (m_ButtonPositiveBg != null)
            {
                RectTransform recttrans = mButtonPositive.transform as RectTransform;
                recttrans.sizeDelta = m_ButtonPositiveBg.rect.size;
            }
        }

        // This only hides the row; nothing here turns it back on.
        if (!hasButton && mButtons != null) {
            mButtons.SetActive (false);
        }
	}

	public new void Update()
	{

	}

	public void SetContentText(string text) {
		// The text is stored even if the content child was not found yet, because Awake applies
		// m_Content later.
		m_Content = text;
		if (mContentText != null) {
			text = m_Content.Replace ("\\n", "\n");
			SceneUtil.SetText (mContentText, text);
		}
	}

	public static GeneralDialog ShowGeneralDialog(string prefabName, GameMain gameMain) {
		return ShowGeneralDialog (prefabName, gameMain, null);
	}

    public static GeneralDialog ShowGeneralDialog(string prefabName, GameMain gameMain, OnDialogClickDelegate onClick)
    {
		GameObject prefab = ResourceManager.LoadPrefab ("UIRes/GeneralDialog/"+prefabName, false);
        GeneralDialog dialog = gameMain.AddLayer(prefab) as GeneralDialog;
        // Callers must handle null when the added layer is not a GeneralDialog.
        if (dialog == null)
        {
            return null;
        }
		dialog.m_GameMain = gameMain;
        dialog.listener = onClick;
        return dialog;
    }
}
