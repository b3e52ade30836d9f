using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The time-limited promotional pack configured by the host. After login the host sends the
/// config to GameMain.OnGetPromotionalGiftConfig; it is kept under GD_PROMOTIONAL_GIFT_CONFIG_CACHE
/// and read back by CheckGiftConfig on the next start.
/// Config format, one JSON object:
///   {"fileName": "spring_offer", "skuId": "promo_pack_1", "remove": true, "coinAdd": 500,
///    "endTime": 1767225599000}
/// fileName names the offer (analytics title; a bought offer is recorded by this name and never
/// granted twice), skuId is the store sku, remove (true/false) removes ads for good, coinAdd is the
/// coins the pack gives, endTime is the end of the offer in epoch milliseconds. The lists hold the
/// offer at index 0.
/// </summary>
public class PromotionalGift
{
    /// <summary>
    /// timeState: TIME_STATE_RUNNING when a showable offer arrives, TIME_STATE_OVER when the offer
    /// is over or not showable. GiftEntranceController passes -1 itself for "time unchanged".
    /// </summary>
    public delegate void OnPromotionalGiftListener(int timeState);

    public const int TIME_STATE_OVER = 0;
    public const int TIME_STATE_RUNNING = 1;

    private const string ENTRANCE_PREFAB = "UIRes/Gift/gift_entrance";
    private const string DIALOG_PREFAB = "UIRes/Gift/PromotionalGiftDialog";
    private const float END_CHECK_INTERVAL = 1f;

    public static List<string> m_SkuId = new List<string>();
    public static List<string> m_FileNames = new List<string>();
    public static List<string> m_Remove = new List<string>();
    public static List<string> m_CoinAdd = new List<string>();
    public static DateTime m_EndTime;

    private static PromotionalGift sInstance;
    private static List<OnPromotionalGiftListener> mListeners = new List<OnPromotionalGiftListener>();
    private static GameMain sGameMain;
    // Each applied config gets a new number, so only the latest end timer keeps running.
    private static int sConfigSerial;

    public static PromotionalGift getInstance()
    {
        if (sInstance == null)
        {
            sInstance = new PromotionalGift();
        }
        return sInstance;
    }

    public static void AddPromotionalGiftListener(OnPromotionalGiftListener listener)
    {
        mListeners.Add(listener);
    }

    public static void RemovePromotionalGiftListener(OnPromotionalGiftListener listener)
    {
        mListeners.Remove(listener);
    }

    public static bool IsReady()
    {
        return m_SkuId.Count > 0;
    }

    /// <summary>
    /// Ready, before the end time, and this offer not bought yet.
    /// </summary>
    public static bool CanShow()
    {
        return IsReady() && DateTime.Now < m_EndTime
            && GameData.GetInstance().GetString(KeyDef.GD_LAST_PROMOTIONAL_GIFT_BUY_NAME) != m_FileNames[0];
    }

    /// <summary>
    /// Called once from GameMain.Start: the end timer runs on GameMain, and the cached config of
    /// the last run is applied until the host sends a new one.
    /// </summary>
    public static void CheckGiftConfig(GameMain gameMain)
    {
        sGameMain = gameMain;
        string cache = GameData.GetInstance().GetString(KeyDef.GD_PROMOTIONAL_GIFT_CONFIG_CACHE);
        if (cache != string.Empty)
        {
            getInstance().ApplyConfig(cache);
        }
    }

    public void OnGetPromotionalGiftConfig(string config)
    {
        GameData.GetInstance().SetString(KeyDef.GD_PROMOTIONAL_GIFT_CONFIG_CACHE, config);
        ApplyConfig(config);
    }

    private void ApplyConfig(string config)
    {
        JSONNode json = JSON.Parse(config);
        m_FileNames.Clear();
        m_SkuId.Clear();
        m_Remove.Clear();
        m_CoinAdd.Clear();
        m_FileNames.Add(json["fileName"]);
        m_SkuId.Add(json["skuId"]);
        m_Remove.Add(json["remove"]);
        m_CoinAdd.Add(json["coinAdd"]);
        m_EndTime = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse((string)json["endTime"])).LocalDateTime;
        sConfigSerial++;
        NotifyListeners(CanShow() ? TIME_STATE_RUNNING : TIME_STATE_OVER);
        if (sGameMain != null && DateTime.Now < m_EndTime)
        {
            sGameMain.StartCoroutine(EndTimer(sConfigSerial));
        }
    }

    private IEnumerator EndTimer(int serial)
    {
        while (serial == sConfigSerial && DateTime.Now < m_EndTime)
        {
            yield return new WaitForSeconds(END_CHECK_INTERVAL);
        }
        if (serial == sConfigSerial)
        {
            NotifyListeners(TIME_STATE_OVER);
        }
    }

    private static void NotifyListeners(int timeState)
    {
        foreach (OnPromotionalGiftListener listener in mListeners)
        {
            listener(timeState);
        }
    }

    /// <summary>
    /// Opens the offer dialog on its own at most once a day (the date of the last automatic show is
    /// saved). Returns false when it did not, so the caller goes on with its own dialogs.
    /// </summary>
    public bool ActiveShowPromotionalGiftDialogFirstOpen()
    {
        GameData data = GameData.GetInstance();
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        if (!CanShow() || data.GetString(KeyDef.GD_LAST_PROMOTIONAL_GIFT_DIALOG_SHOW_TIME) == today)
        {
            return false;
        }
        data.SetString(KeyDef.GD_LAST_PROMOTIONAL_GIFT_DIALOG_SHOW_TIME, today);
        GiftUtil.getInstance().ShowPromotionalGiftDialog();
        return true;
    }

    /// <summary>
    /// The root is named "gift_entrance", the name GiftEntranceController.OnClick expects.
    /// </summary>
    public GameObject LoadPromotionalGiftEntrancePrefab()
    {
        return ResourceManager.LoadPrefab(ENTRANCE_PREFAB);
    }

    /// <summary>
    /// Writes the offer into the prefab's PromotionalGiftDialog before it is instantiated.
    /// </summary>
    public GameObject LoadPromotionalGiftDialogPrefab()
    {
        GameObject prefab = ResourceManager.LoadPrefab(DIALOG_PREFAB);
        PromotionalGiftDialog dialog = prefab.GetComponent<PromotionalGiftDialog>();
        dialog.m_SkuId = m_SkuId[0];
        dialog.m_RemovedAd = Boolean.Parse(m_Remove[0]);
        dialog.m_AddCoin = Int32.Parse(m_CoinAdd[0]);
        return prefab;
    }
}
