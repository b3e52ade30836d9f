/*
 * Drives the level-complete screen. OnShow reads score, coins and the last level's config and
 * shows exactly one button: collect while the level's coins are unclaimed, next otherwise. Collect
 * launches five flying coins and credits the rest at once; each arrival adds one more, and the
 * last arrival moves on to the next level. Next may instead open a one-time daily challenge guide.
 * After the enter animation a rate prompt can start a dialog chain ending in a store redirect or
 * feedback, and the ad and purchase listeners, removed in OnDestroy, refresh the coin label.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;


public class CompleteMain : LayerMain
{
    public Text m_CoinText;
    public Text m_ScoreText;
    public GameObject m_AwingCoin;
    public GameObject m_CoinIcon;


    public override void Awake()
    {
        base.Awake();

        // The listener lists are static, so these registrations must be undone in OnDestroy.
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
            case "next":
                {
                    // AdManager decides by unlocked level and ad removal whether anything is
                    // shown.
                    AdManager.ShowFullScreenAd();

                    GameData gameData = GameData.GetInstance();
                    int unlocked_level_id = gameData.GetInt("unlocked_level_id");
                    // the player has finished a level above 10			
                    // show the popup of "Daily Challange"				
                    if (this.hasGuideDailyChallenge() == false && unlocked_level_id >= KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL)
                    {
                        // Shown instead of the next-level transition; saving the flag at once
                        // ensures it appears only one time.
                        Dialog guideDialog = GeneralDialog.ShowGeneralDialog("GuideDailyChallenge1", m_GameMain);
                        guideDialog.listener = OnGuideDailyChallenge;
                        gameData.SetBool("guide_daily_challenge", true);
                        break;
                    }
                    else
                    {
                        m_GameMain.PlayNextLevel(false);
                    }

                    break;
                }
            case "collect":
                {

                    AdManager.ShowFullScreenAd();

                    // When nothing was credited because the coins were already collected, the next
                    // level starts straight away. Otherwise OnAwingCoinReach starts it after the
                    // last coin.
                    bool added = addCollectCoin(go);
                    if (!added)
                    {
                        Invoke("collectPlayNextLevel", 0);
                    }
                }
                break;

			case "coin_add":
				{				
					PushLayer("Shop");
					
					AppUtils.Upload101WithEntrance( 
						"word_shop_enter",
						string.Empty,
						"3");
				}
				break;
				

            default:
                break;
        }
    }

    public override void OnBackPressed()
    {
        m_GameMain.PopToLayer("TopLevels");
    }

    void collectPlayNextLevel()
    {
        m_GameMain.PlayNextLevel(true);
    }

    bool addCollectCoin(GameObject go)
    {
        GameData gameData = GameData.GetInstance();
        int last_level_id = gameData.GetInt("last_level_id");
        int last_got_chapter_coin_level = gameData.GetInt("last_got_chapter_coin_level");

        // The coins for this level are already collected, so nothing is credited and the caller
        // moves on.
        if (last_level_id <= last_got_chapter_coin_level)
        {
            return false;
        }

        // Five coins fly. config.coin - 5 is added at once and each arrival adds one; for example,
        // config.coin 20 gives 15 now and 20 in total.
        CoinUtil.PlayAwingCoinAnim(go, m_CoinIcon, m_AwingCoin, 5, OnAwingCoinReach, AwingCoinController.AWING_COIN_LAYER_COMPLETEMAIN);

        LevelConfig config = LevelManager.mAllLevelConfigs[last_level_id];

        CoinUtil.AddCoin(config.coin - 5, false, m_CoinText);


        // Saving the level makes a second tap, or a later OnShow, treat these coins as collected.
        gameData.SetInt("last_got_chapter_coin_level", last_level_id);

        return true;
    }

    void OnAwingCoinReach(bool playSound, int entrance, bool lastCoin)
    {
        // Ignores arrivals from coins launched for other layers, going by the layer value each
        // coin carries.
        if (entrance != AwingCoinController.AWING_COIN_LAYER_COMPLETEMAIN)
        {
            return;
        }

        CoinUtil.AddCoin(1, playSound, m_CoinText);

        // Half a second after the last coin lands, the next level starts.
        if (lastCoin)
            Invoke("collectPlayNextLevel", 0.5f);
    }

    public override void OnShow()
    {
        GameData gameData = GameData.GetInstance();
        int score = gameData.GetInt("score");
        int coin = gameData.GetInt("coins");
        m_ScoreText.text = "" + score;
        m_CoinText.text = "" + coin;

        int last_level_id = gameData.GetInt("last_level_id");

        LevelConfig config = LevelManager.mAllLevelConfigs[last_level_id];

        int last_got_chapter_coin_level = gameData.GetInt("last_got_chapter_coin_level");

        // activeNext is the exact negation of activeCollect, so one button is visible. With coin
        // 10, last level 5 and collected level 4, collect shows; after collecting (collected level
        // 5), next shows.
        bool activeNext = config.coin == 0 || !(last_level_id > last_got_chapter_coin_level);
        bool activeCollect = config.coin > 0 && last_level_id > last_got_chapter_coin_level ? true : false;

        SceneUtil.FindChild(gameObject, "next").SetActive(activeNext);
        SceneUtil.FindChild(gameObject, "collect").SetActive(activeCollect);

        if (config.coin > 0)
        {
            SceneUtil.SetText(SceneUtil.FindChild(gameObject, "get_coin"), "" + config.coin);
            // Rebuilds the collect button's layout at once so it fits the new coin text.
            LayoutRebuilder.ForceRebuildLayoutImmediate(SceneUtil.FindChild(gameObject, "collect").GetComponent<RectTransform>());
        }
    }

    public override void OnEnterAnimationEnd()
    {
        ShowGuideRate();
    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
            case MsgCode.MSG_COMPLETE_CROSSWORD:  // MSG_ID_COMPLETEMAIN_PROGRESS
                {
                    // arg1 and arg2 are the done and total counts. The bar gets an integer
                    // percent, e.g. 3 of 8 gives 37, and total must not be zero.
                    int current = msg.arg1;
                    int total = msg.arg2;
                    SceneUtil.SetText(SceneUtil.FindChild(gameObject, "progress_text"), current + "/" + total);
                    current = current * 100 / total;
                    MaskProgressBar bar = SceneUtil.FindChild(gameObject, "progress_bar").GetComponent<MaskProgressBar>();
                    bar.SetProgress(current);
                    RectTransform car = SceneUtil.FindChild(gameObject, "car").transform as RectTransform;
                    car.anchoredPosition = new Vector2(bar.m_Mask.sizeDelta.x, 0);
                }
                break;
            default:
                return false;
        }

        // True marks the message as handled; any other code returns false.
        return true;
    }

    private void ShowGuideRate()
    {
        // Every condition must hold: a start time is recorded, fewer than three shows so far, a
        // market and network are available, at least 48 hours (172,800,000 ms) since the last
        // show, and the guide is not finished.
        bool allow = true;

        GameData gameData = GameData.GetInstance();

        long startTime = gameData.GetLong("guide_rate_start_time");
        allow &= startTime > 0;

        int showCount = gameData.GetInt("guide_rate_show_count");
        allow &= showCount < 3;

        allow &= AppUtils.HasMarket();

        allow &= AppUtils.HasNetwork();

        long lastShowTime = gameData.GetLong("guide_rate_last_show_time");
        long wait = TimeUtil.GetCurrentTimeStamp() - lastShowTime;
        allow &= wait >= 48 * 3600 * 1000L;

        bool finished = gameData.GetBool("guide_rate_finished");
        finished = !finished;
        allow &= finished;

        if (!allow)
        {
            return;
        }

        AppUtils.Upload101WithTab("word_rate_show", string.Empty, 0);

        // Time and count are saved before the dialog opens, so the wait and the three-show cap
        // apply even if the user just closes it.
        gameData.SetLong("guide_rate_last_show_time", TimeUtil.GetCurrentTimeStamp());
        gameData.AddInt("guide_rate_show_count", 1);

        Dialog guideRate1 = PlayerGuide.ShowGuideDialog("GuideHavingFun", m_GameMain);
        if (guideRate1 != null)
        {
            guideRate1.listener = OnGuideRateClick;
        }
    }

    /// <summary>
    /// Static and reattached to each follow-up dialog, so one handler serves the whole chain.
    /// GuideHavingFun leads to GuideFeedback or GuideRateUs, and either final action sets
    /// guide_rate_finished, which stops ShowGuideRate for good.
    /// </summary>
    public static void OnGuideRateClick(Dialog dialog, GameObject go)
    {
        switch (go.name)
        {
            case "close":
            case "button_feedback_cancel":
                dialog.Dissmiss();
                break;
            case "button_not_really":
            case "button_no_thanks":
                dialog.Dissmiss();
                // dialog.m_GameMain is read from the dismissed dialog before the variable is
                // reassigned.
                dialog = PlayerGuide.ShowGuideDialog("GuideFeedback", dialog.m_GameMain);
                if (dialog != null)
                {
                    dialog.listener = OnGuideRateClick;
                }
                AppUtils.Upload101WithTab("word_feedback_show", string.Empty, 0);
                break;
            case "button_love_it":
                dialog.Dissmiss();
                dialog = PlayerGuide.ShowGuideDialog("GuideRateUs", dialog.m_GameMain);
                if (dialog != null)
                {
                    dialog.listener = OnGuideRateClick;
                }
                AppUtils.Upload101WithTab("word_star_show", string.Empty, 0);
                break;
            case "button_rate_sure":
                dialog.Dissmiss();
                GameData gameData1 = GameData.GetInstance();
                gameData1.SetBool("guide_rate_finished", true);
                AppUtils.SendHostMessage(MsgCode.MSG_TURN_TO_GP_VIA_UNITY, 0, 0);
                AppUtils.Upload101WithTab("word_star_gp", string.Empty, 0);
                break;
            case "button_feedback_ok":
                dialog.Dissmiss();
                InputField input = SceneUtil.FindChild(dialog.gameObject, "feedback_text").GetComponent<InputField>();
                GameData gameData2 = GameData.GetInstance();
                gameData2.SetString("guide_feedback_text", input.text);
                gameData2.SetBool("guide_rate_finished", true);
                AppUtils.SendHostMessage(MsgCode.MSG_SEND_FEEDBACK_TEXT_VIA_UNITY, 0, 0, input.text);
                AppUtils.Upload101WithTab("word_feedback_send", string.Empty, 0);
                break;
        }
    }

    void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize)
    {
        // Only a finished reward video matters here. AdManager credits any coins before notifying,
        // so the label shows the new total.
        if (rewardVideoState != AdManager.REWARD_VIDEO_STATE_FINISH)
        {
            return;
        }

        GameData gameData = GameData.GetInstance();
        int coin = gameData.GetInt("coins");
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), "" + coin);
    }

    void UpdateCoins()
    {
        GameData gameData = GameData.GetInstance();
        int coin = gameData.GetInt("coins");
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), "" + coin);
    }

    void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy)
    {
        // Refreshes only for user purchases that credited coins; a purchase that only removes ads
        // changes nothing here.
        if (userBuy)
        {
            if (addCoin > 0)
            {
                UpdateCoins();
            }
        }
    }

    void OnDestroy()
    {
        AdManager.RemoveADUpdateListener(OnADUpdate);
        BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
    }

    public bool hasGuideDailyChallenge()
    {
        GameData gameData = GameData.GetInstance();
        // Defaults to false when the flag was never saved.
        return gameData.GetBool("guide_daily_challenge", false);
    }

    void OnGuideDailyChallenge(Dialog dialog, GameObject go)
    {
        switch (go.name)
        {
            case "button_positive":
                dialog.Dissmiss();
                PushLayer("Home");
                // Sends the guide message to Home right after pushing that layer.
                Message msg = Message.Obtain(MsgCode.MSG_DAILY_CHALLENGE_GUIDE_HOME, 0, 0, null);
                m_GameMain.DispatchMessage("Home", msg);
                break;
        }
    }

}
