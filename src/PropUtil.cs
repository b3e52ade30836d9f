using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A persistent singleton holding the crossword hint price. A hint discount collected from the
/// login reward (has_discount, with the collection time in discount_end_time) halves the price
/// until the end of that day; a timer then restores the price on the registered hint button.
/// </summary>
public class PropUtil : MonoBehaviour
{
    public const string HINT_PRICE_TEXT = "hint_price_text";
    public const int HINT_DISCOUNT_COST = CrosswordMain.HINT_COST / 2;
    private const float DISCOUNT_CHECK_INTERVAL = 1f;

    private static PropUtil sInstance;

    public int m_HintCost = CrosswordMain.HINT_COST;

    private GameObject mHintButton;

    private DateTime mDiscountEndTime;

    // Each check gets a new number, so only the latest discount timer keeps running.
    private int mCheckCount;

    /// <summary>
    /// The new component's Awake sets sInstance during AddComponent, like GiftUtil.
    /// </summary>
    public static PropUtil getInstance()
    {
        if (sInstance == null)
        {
            GameObject newOne = new GameObject("PropUtil");
            newOne.AddComponent<PropUtil>();
        }
        return sInstance;
    }

    void Awake()
    {
        sInstance = this;
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// The price text (child "hint_price_text") turns red when the coins do not cover a hint.
    /// </summary>
    public void SetHintPriceCoinTextColor(int coins, GameObject hintButton)
    {
        SceneUtil.FindChild(hintButton, HINT_PRICE_TEXT).GetComponent<Text>().color
            = ColorUtil.HexToColor(coins < m_HintCost ? "#ff1a1a" : "#ffffff");
    }

    /// <summary>
    /// The button whose price text the discount timer updates.
    /// </summary>
    public void RegisterHintTimer(GameObject hintButton)
    {
        mHintButton = hintButton;
    }

    public void StartCheckPromotionalHint()
    {
        GameData data = GameData.GetInstance();
        DateTime collected;
        if (data.GetBool(KeyDef.GD_HAS_DISCOUNT)
            && DateTime.TryParse(data.GetString(KeyDef.GD_DISCOUNT_END_TIME), out collected)
            && DateTime.Now < collected.Date.AddDays(1))
        {
            mDiscountEndTime = collected.Date.AddDays(1);
            m_HintCost = HINT_DISCOUNT_COST;
            StartCoroutine(DiscountTimer(++mCheckCount));
        }
        else
        {
            mCheckCount++;
            m_HintCost = CrosswordMain.HINT_COST;
        }
        UpdateHintPrice();
    }

    private IEnumerator DiscountTimer(int checkCount)
    {
        while (checkCount == mCheckCount && DateTime.Now < mDiscountEndTime)
        {
            yield return new WaitForSeconds(DISCOUNT_CHECK_INTERVAL);
        }
        if (checkCount == mCheckCount)
        {
            GameData.GetInstance().SetBool(KeyDef.GD_HAS_DISCOUNT, false);
            m_HintCost = CrosswordMain.HINT_COST;
            UpdateHintPrice();
        }
    }

    private void UpdateHintPrice()
    {
        SceneUtil.SetText(SceneUtil.FindChild(mHintButton, HINT_PRICE_TEXT), m_HintCost + string.Empty);
        SetHintPriceCoinTextColor(GameData.GetInstance().GetInt(KeyDef.GD_COINS), mHintButton);
    }
}
