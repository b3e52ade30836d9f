/*
 * Applies in-app purchases reported by the host. Awake loads the shop sheet once into the static
 * sConfig and sends one query per row. StartPurchaseSku and StartPurchasePromotionalGiftSku send
 * purchase requests. HandleMessage receives the finished purchase, resolves the sheet row it
 * belongs to, saves remove-ads, coin and growth-gift state through GameData, and notifies every
 * OnPurchaseUpdateMethod listener. Promotional gift purchases take their own path through
 * OnBuyPromotionalGift, keyed on PromotionalGift's first entry.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Text;

public class BillingManager : MonoBehaviour
{
    /// <summary>
    /// Listeners get the current remove-ads state, the coins credited (0 when none), the resolved
    /// sku index (PROMOTIONAL_GIFT_INDEX for the gift) and whether the index was flagged as a user
    /// buy.
    /// </summary>
    public delegate void OnPurchaseUpdateMethod(bool removeAd, int addCoin, int skuIndex, bool userBuy);
    private static List<OnPurchaseUpdateMethod> mPurchaseUpdateListeners = new List<OnPurchaseUpdateMethod>();

    // Remove ads for ever
    public static bool m_RemovedAd = false;

    // to identify whether user click buy, or purchase setup complete
    public static bool[] m_UserBuy = new bool[64];

    /// <summary>
    /// Rows of the shop sheet. A row's position is its sku index, and each row supplies id,
    /// remove_ads and reward.
    /// </summary>
    static private JSONArray sConfig;

    /// <summary>
    /// Sheet rows whose purchase also saves a growth gift flag and hides the growth gift dialog.
    /// </summary>
    public const int GROWTH_GIFT_LV1_SKU_INDEX = 8;
    public const int GROWTH_GIFT_LV2_SKU_INDEX = 9;
    public const int GROWTH_GIFT_LV3_SKU_INDEX = 10;

    public const int ENTRANCE_SHOP = 1;
    public const int ENTRANCE_GIFT_DIALOG = 2;

    /// <summary>
    /// Entrance value reported with the purchase analytics event.
    /// </summary>
    [NonSerialized]
    public static int m_Entrance;

    // promotional gift use index = -1
    public const int PROMOTIONAL_GIFT_INDEX = -1;

    public GameMain m_GameMain;

    void Awake()
    {
        // Loaded only once even if several instances wake, and always before QueryAll, which
        // iterates it.
        if (sConfig == null)
        {
            sConfig = ResourceManager.LoadSheet("shop_Sheet1");
        }

        MonoBehaviour.DontDestroyOnLoad(this);

        QueryAll();
    }

    void Start()
    {
        GameData gameData = GameData.GetInstance();
        // Restores the saved remove-ads flag; until Start runs, m_RemovedAd keeps its default of
        // false.
        m_RemovedAd = gameData.GetBool("remove_ads");
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void AddPurchaseUpdateListener(OnPurchaseUpdateMethod deleg)
    {
        mPurchaseUpdateListeners.Add(deleg);
    }

    public static void RemovePurchaseUpdateListener(OnPurchaseUpdateMethod deleg)
    {
        mPurchaseUpdateListeners.Remove(deleg);
    }


    public static bool isRemovedAd()
    {
        return m_RemovedAd;
    }

    public void HandleMessage(String msgString)
    {
        Message message = Message.Obtain(msgString);

        switch (message.what)
        {
            case 4005:  // BILLING_ACTION_PURCHASE_FINISHED
                {

                    // arg1 carries the index the purchase was started with, arg2 equals 1 on
                    // success, and extra carries the sku id.
                    int skuIndex = message.arg1;

                    int purchaseSuccess = message.arg2;

                    String sku = message.extra;

                    // Promotional gifts are checked before the sheet lookup and leave the switch
                    // whether or not the purchase succeeded.
                    if (CheckIsPromotionalGift(sku))
                    {

                        if (purchaseSuccess == 1)
                        {

                            OnBuyPromotionalGift(sku);
                        }

                        break;
                    }

                    // if the sku don't match, find the correct one
                    JSONObject skuInfo = sConfig[skuIndex].AsObject;

                    // The id in the message decides the row. If row skuIndex holds another id, the
                    // rows are scanned for a match, and with no match skuIndex stays as received.
                    if (skuInfo["id"].Equals(sku) == false)
                    {
                        for (int i = 0; i < sConfig.Count; i++)
                        {
                            JSONObject skuInfo_ = sConfig[i].AsObject;
                            if (skuInfo_["id"].Equals(sku))
                            {
                                skuIndex = i;
                                break;
                            }
                        }
                    }

                    skuInfo = sConfig[skuIndex].AsObject;

                    if (purchaseSuccess == 1)
                    {


                        GameData gameData = GameData.GetInstance();

                        // remove ad
                        int remove_ads = skuInfo["remove_ads"].AsInt;
                        // Remove-ads rows save the flag and hide the banner immediately.
                        if (remove_ads == 1)
                        {
                            m_RemovedAd = true;
                            gameData.SetBool("remove_ads", m_RemovedAd);

                            AdManager.hideBanner();
                            
                        }


                        int reward = 0;
                        // Coins are credited only when StartPurchaseSku flagged this index, e.g.
                        // reward 100 on 50 saved coins gives 150. Without the flag, remove-ads and
                        // gift flags are still saved but the credit is 0.
                        if (m_UserBuy[skuIndex] == true)
                        {
                            reward = skuInfo["reward"].AsInt;

                            int campain_coin = gameData.GetInt("coins");
                            gameData.SetInt("coins", campain_coin + reward);
                        }


                        if (skuIndex == GROWTH_GIFT_LV1_SKU_INDEX)
                        {
                            gameData.SetBool("growth_gift_lv1_buyed", true);

                            GiftUtil.getInstance().HideGrowthGiftDialog();
                        }

                        if (skuIndex == GROWTH_GIFT_LV2_SKU_INDEX)
                        {
                            gameData.SetBool("growth_gift_lv2_buyed", true);

                            GiftUtil.getInstance().HideGrowthGiftDialog();
                        }

                        if (skuIndex == GROWTH_GIFT_LV3_SKU_INDEX)
                        {
                            gameData.SetBool("growth_gift_lv3_buyed", true);

                            GiftUtil.getInstance().HideGrowthGiftDialog();
                        }



                        // Listeners run after all GameData writes for this purchase.
                        foreach (OnPurchaseUpdateMethod listener in mPurchaseUpdateListeners)
                        {
                            listener(m_RemovedAd, reward, skuIndex, m_UserBuy[skuIndex]);
                        }

                        AppUtils.Upload101( 
                            "word_pay_buy"
                            , ""   // title
                            , "" + m_Entrance
                            , skuIndex
                            ,true);
                    }
                }
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Needs sConfig loaded, which Awake ensures; each row is queried with its index and id, in
    /// sheet order.
    /// </summary>
    public void QueryAll()
    {
        for (int i = 0; i < sConfig.Count; ++i)
        {
            JSONObject skuInfo = sConfig[i].AsObject;
            string id = (string)skuInfo["id"];

            AppUtils.SendHostMessage(4006, i, 0, id);
        }
    }

    public static void StartPurchaseSku(int skuIndex, String sku)
    {
        // The flag is set before the request so the later finished message credits the reward.
        // skuIndex must fall within the 64-entry array.
        BillingManager.m_UserBuy[skuIndex] = true;
        AppUtils.SendHostMessage(4004, skuIndex, 0, sku);
    }

    public static void StartPurchasePromotionalGiftSku()
    {
        string sku = PromotionalGift.m_SkuId[0];
        
        Debug.Log("StartPurchasePromotionalGiftSku , sku = " + sku);

        // Sends PROMOTIONAL_GIFT_INDEX (-1) as the index; HandleMessage recognises the purchase by
        // its sku, not by this index.
        AppUtils.SendHostMessage(4004, PROMOTIONAL_GIFT_INDEX, 0, sku);
    }

    public bool CheckIsPromotionalGift(String sku)
    {
        // Returns false until PromotionalGift is ready, so before that a gift sku goes through the
        // sheet lookup instead.
        if (!PromotionalGift.IsReady())
        {
            return false;
        }

        return (sku == PromotionalGift.m_SkuId[0]);
    }


    public void OnBuyPromotionalGift(String sku)
    {
        GameData gameData = GameData.GetInstance();
        string last_gift_name = gameData.GetString("last_promotional_gift_last_buy_name");

        // duplicate
        if (last_gift_name == PromotionalGift.m_FileNames[0])
        {
            // Each gift file name is applied once; a repeated delivery for the same name changes
            // nothing.
            return;
        }

        if (sku == PromotionalGift.m_SkuId[0])
        {

            // Remove ads for ever
            bool remove_ads = Boolean.Parse(PromotionalGift.m_Remove[0]);
            // Boolean.Parse and Int32.Parse throw on gift data that is not valid bool or integer
            // text.
            int coin_add = Int32.Parse(PromotionalGift.m_CoinAdd[0]);

            // Remove ads for ever
            m_RemovedAd = m_RemovedAd || remove_ads;
            // OR-ing means a gift can turn remove-ads on but never off.
            gameData.SetBool("remove_ads", m_RemovedAd);

            // reward
            int campain_coin = gameData.GetInt("coins");
            gameData.SetInt("coins", campain_coin + coin_add);

            // This stored name is what the duplicate check above compares against.
            gameData.SetString("last_promotional_gift_last_buy_name", PromotionalGift.m_FileNames[0]);

            GiftUtil.getInstance().HidePromotionalGiftDialog();

            foreach (OnPurchaseUpdateMethod listener in mPurchaseUpdateListeners)
            {
                listener(m_RemovedAd, coin_add, PROMOTIONAL_GIFT_INDEX, true);
            }

            AppUtils.Upload101( 
                "word_pay_buy"
                , ""   // title
                , "" + 2
                , 7
                ,true);
        }
    }
}
