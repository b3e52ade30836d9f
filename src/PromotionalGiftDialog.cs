/*
 * Dialog holding the settings of one promotional purchase (SKU, ad removal, coin amount, sprite),
 * created through a static helper that adds the prefab as a layer.
 */
using UnityEngine;

public class PromotionalGiftDialog : Dialog {
    public string m_SkuId;
    public bool m_RemovedAd;
    public int m_AddCoin;
    public Sprite m_Purchase;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {

	}

    public static PromotionalGiftDialog ShowPromotionalGiftDialog(GameObject prefab, GameMain gameMain)
    {
        // Returns null when the added layer is not a PromotionalGiftDialog, so callers must check
        // the result.
        PromotionalGiftDialog dialog = gameMain.AddLayer(prefab) as PromotionalGiftDialog;
        if (dialog == null)
        {
            return null;
        }
        dialog.m_GameMain = gameMain;
        return dialog;
    }
}
