/*
 * Builds the item rows from the sheet on the first OnShow only, and refreshes the coin label on
 * every show, after a finished rewarded video and on any purchase update. Each buy button carries
 * its row index as tag data, and OnClick reads it back to pick that row's id as the sku to buy.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The shop dialog: one item per row of the shop sheet, bought through BillingManager with the
/// shop as entrance, and a rewarded video worth REWARD_VIDEO_COIN_GET coins. The coin label
/// follows the save through the purchase and video listeners.
/// </summary>
public class ShopMain : Dialog
{
    public Transform m_ItemsContainer;
    public GameObject m_ItemPrefab;

    /// <summary>
    /// Stays null until the first OnShow. Once loaded, it also marks that the rows exist, and its
    /// row order gives the index passed to StartPurchaseSku.
    /// </summary>
    private JSONArray mConfig;

    /// <summary>
    /// Listeners added here are removed in OnDestroy, as in HomeMain.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        AdManager.AddADUpdateListener(OnADUpdate);
        BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
    }

    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }

        switch (go.name)
        {
            case "close":
                PopLayer();
                break;
            case "buy":
                // This is the row index stored by SceneUtil.SetTagData in OnShow, so the button of
                // row 2 buys mConfig[2]["id"].
                int index = SceneUtil.GetTagData(go);
                // Set before StartPurchaseSku so that this purchase carries the shop as its
                // entrance.
                BillingManager.m_Entrance = BillingManager.ENTRANCE_SHOP;
                BillingManager.StartPurchaseSku(index, (string)mConfig[index]["id"]);
                break;
            case "video":
                m_GameMain.m_AdManager.WatchVideo(AdManager.VIDEO_ENTRANCE_SHOP,
                    GameData.GetInstance().GetInt("last_level_id"));
                break;
        }
    }

    public override void OnShow()
    {
        UpdateCoins();
        // Later shows only refresh the coins; without this return, each show would instantiate
        // another full set of rows.
        if (mConfig != null)
        {
            return;
        }

        mConfig = ResourceManager.LoadSheet("shop_Sheet1");
        for (int i = 0; i < mConfig.Count; i++)
        {
            GameObject item = Instantiate(m_ItemPrefab, m_ItemsContainer) as GameObject;
            SceneUtil.ResetTransformOnAttachToCanvas(item, false);
            item.name = (string)mConfig[i]["id"];
            // For example, a row with reward 500 and remove_ads 1 gets the title "500 coins + no
            // ads".
            string title = mConfig[i]["reward"].AsInt + " coins";
            if (mConfig[i]["remove_ads"].AsInt == 1)
            {
                title += " + no ads";
            }
            SceneUtil.SetTitle(item, title);

            GameObject buy = SceneUtil.FindChild(item, "buy");
            SceneUtil.SetTagData(buy, i);
            SceneUtil.AttachNguiButton(buy, OnClick);
        }
    }

    private void UpdateCoins()
    {
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), "" + GameData.GetInstance().GetInt("coins"));
    }

    private void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize)
    {
        if (rewardVideoState == AdManager.REWARD_VIDEO_STATE_FINISH)
        {
            UpdateCoins();
        }
    }

    private void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy)
    {
        // The label is read from the save again on every update, so the arguments are not needed.
        UpdateCoins();
    }

    private void OnDestroy()
    {
        AdManager.RemoveADUpdateListener(OnADUpdate);
        BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
    }
}
