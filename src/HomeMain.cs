/*
 * Runs the home screen layer: each time it is shown it plays the home music, copies score and
 * coins from GameData into labels, refreshes the gift entrance and sets the daily challenge entry
 * as locked or open. Awake registers ad and purchase listeners that keep the coin label and gift
 * dialogs current, and OnDestroy removes them. When the promotional gift dialog closes, or is not
 * needed, the daily login reward dialog may be shown once per run, and only if today's reward is
 * still open. The back key opens a quit dialog with a hidden three-tap area.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HomeMain : LayerMain
{
    /// <summary>
    /// Counts taps on the quit dialog's hidden area; reset to 0 each time the dialog opens, and the
    /// action fires on the third tap only.
    /// </summary>
    private int mExitDialogContentClickCount;
    public GameObject m_GiftEntrance;
    public GameObject m_AwingCoin;
    /// <summary>
    /// Set by HandleMessage when the home guide is shown, then cleared by the next daily_challenge
    /// click, so the guide message reaches the DailyChallenge layer once.
    /// </summary>
    private bool mHasShowGuideDailyChallenge;
    /// <summary>
    /// Static, so the at-most-once rule for the login reward dialog holds across every instance of
    /// this layer for the whole run.
    /// </summary>
    public static bool mHasShowLoginRewardDialog = false;

    public override void Awake()
    {
        base.Awake();
        // Both listeners stay registered while hidden, so the coin label is still current when the
        // layer is shown again; OnDestroy removes them.
        AdManager.AddADUpdateListener(OnADUpdate);
        BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
    }

    public override void OnClick(GameObject go)
    {
        if (!CanClick())
            return;

        switch (go.name)
        {
            case "play":
                GameData gameData = GameData.GetInstance();
                int id = gameData.GetInt("unlocked_level_id");
                // Clamps to the last config: with 30 configs and an unlocked id of 30, level 29 is
                // played.
                if (id >= LevelManager.mAllLevelConfigs.Count)
                {
                    id = LevelManager.mAllLevelConfigs.Count - 1;
                }
                m_GameMain.PlayLevel(id, true, 1);
                break;
            case "coin_add":
            case "shop":
                PushLayer("Shop");
                break;
            // Matches the name Unity gives an instantiated copy of the gift entrance prefab.
            case "gift_entrance(Clone)":
                GiftUtil.getInstance().ShowPromotionalGiftDialog();
                break;
            case "daily_challenge":
                // Same unlock threshold that OnShow uses to hide the coming_soon marker.
                if (GameData.GetInstance().GetInt("unlocked_level_id") >= KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL)
                {
                    m_GameMain.PushLayer("DailyChallenge", false);
                    // 只显示1次引导.
                    if (mHasShowGuideDailyChallenge)
                    {
                        // Sent after the push, so the DailyChallenge layer is already in the stack
                        // when it handles the guide.
                        Message msg = Message.Obtain(MsgCode.MSG_DAILY_CHALLENGE_GUIDE_MAIN, 0, 0, null);
                        m_GameMain.DispatchMessage("DailyChallenge", msg);
                        mHasShowGuideDailyChallenge = false;
                    }
                    AppUtils.Upload101("word_daily_enter", "", "", 1, true);
                }
                break;
        }
    }

    public override void OnBackPressed()
    {
        GeneralDialog quitDialog = GeneralDialog.ShowGeneralDialog("QuitGameDialog", m_GameMain);
        // The negative button quits the app; the positive one only closes the dialog.
        quitDialog.listener = (Dialog dialog, GameObject go) =>
        {
            switch (go.name)
            {
                case "button_negative":
                    Application.Quit();
                    break;
                case "button_positive":
                    dialog.Dissmiss();
                    break;
            }
        };
        if (AppUtils.IsGoldernFingerEnabled())
        {
            GameObject clickRect = SceneUtil.FindChild(quitDialog.gameObject, "golden_finger_click_rect");
            // Reset on every opening, so taps from an earlier dialog do not count.
            mExitDialogContentClickCount = 0;
            SceneUtil.AttachNguiButton(clickRect, (GameObject go) =>
            {
                // Pre-increment compared with 3: the third tap fires, and a fourth or later tap
                // does nothing more.
                if (++mExitDialogContentClickCount == 3)
                {
                    Debug.Log("mExitDialogContentClickCount = " + mExitDialogContentClickCount);
                    GameObject.Find("/Canvas/Layers/QuitGameDialog").GetComponent<GeneralDialog>().Dissmiss();
                    AppUtils.SendHostMessage(MsgCode.MSG_SHOW_GOLDEN_FINGER_VIA_UNITY, 0, 0);
                }
            });
        }
    }

    public override void OnShow()
    {
        GameMain.PlayBgm("home_bgm");
        GameData gameData = GameData.GetInstance();

        int curScore = gameData.GetInt("score");
        int curCoin = gameData.GetInt("coins");
        // Prefixing an empty string turns the int into its decimal text.
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "score"), "" + curScore);
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), "" + curCoin);

        // 促销礼包按钮
        m_GiftEntrance.GetComponent<GiftEntranceController>().OnShow();
        // Listeners are added on every OnShow, so the last showing's registration is removed first.
        GiftEntranceController.RemovePromotionalDialogCloseListener(OnPromotionalGiftDialogClose);
        GiftEntranceController.RemoveOnNotNeedShowPromotionalGiftDialogListener(OnPromotionalGiftDialogNotShow);
        m_GiftEntrance.GetComponent<GiftEntranceController>().AddPromotionalDialogCloseListener(OnPromotionalGiftDialogClose);
        m_GiftEntrance.GetComponent<GiftEntranceController>().AddOnNotNeedShowPromotionalGiftDialogListener(OnPromotionalGiftDialogNotShow);

        int unlock_id = gameData.GetInt("unlocked_level_id");
        // Below the threshold the coming_soon marker stays visible and the label shows the unlock
        // hint.
        if (unlock_id >= KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL)
        {
            SceneUtil.FindChild(gameObject, "coming_soon").SetActive(false);
        }
        else
        {
            SceneUtil.SetText(SceneUtil.FindChild(gameObject, "daily_challenge_text"), "LV 10 TO UNLOCK");
        }
    }

    private void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize)
    {
        // Only a finished reward video refreshes coins; other ad or banner state changes are
        // ignored here.
        if (rewardVideoState == AdManager.REWARD_VIDEO_STATE_FINISH)
        {
            UpdateCoins();
        }
    }

    private void UpdateCoins()
    {
        GameData gameData = GameData.GetInstance();
        int curCoin = gameData.GetInt("coins");
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), "" + curCoin);
    }

    private void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy)
    {
        // The coin label is refreshed only for purchases the user made that added coins.
        if (userBuy && addCoin > 0)
        {
            UpdateCoins();
        }
        // A sku index of -1 hides the promotional gift dialog, and indexes 8 to 10 inclusive hide
        // the growth gift dialog.
        if (skuIndex == -1)
        {
            GiftEntranceController giftMgr = m_GiftEntrance.GetComponent<GiftEntranceController>();
            if (giftMgr != null)
            {
                giftMgr.HidePromotionalGiftDialog();
            }
        }
        if (skuIndex <= 10 && skuIndex >= 8)
        {
            GiftEntranceController giftMgr = m_GiftEntrance.GetComponent<GiftEntranceController>();
            if (giftMgr != null)
            {
                giftMgr.HideGroewthGiftDialog();
            }
        }
    }

    private void OnDestroy()
    {
        AdManager.RemoveADUpdateListener(OnADUpdate);
        BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
        // The gift listeners are static registrations, so they are removed here as well as before
        // each new registration in OnShow.
        GiftEntranceController.RemovePromotionalDialogCloseListener(OnPromotionalGiftDialogClose);
        GiftEntranceController.RemoveOnNotNeedShowPromotionalGiftDialogListener(OnPromotionalGiftDialogNotShow);
    }

    private void OnPromotionalGiftDialogClose()
    {
        // Shows the reward dialog only when today's reward is not yet taken, it has not been shown
        // this run, and this layer is active; this path passes true, the not-shown path passes
        // false.
        if (!CheckGetLoginReward() && !mHasShowLoginRewardDialog && gameObject.activeSelf)
        {
            LoginRewardDialog.ShowLoginRewardDialog(m_GameMain, true);
            mHasShowLoginRewardDialog = true;
        }
    }

    private void OnPromotionalGiftDialogNotShow()
    {
        if (!CheckGetLoginReward() && !mHasShowLoginRewardDialog && gameObject.activeSelf)
        {
            LoginRewardDialog.ShowLoginRewardDialog(m_GameMain, false);
            mHasShowLoginRewardDialog = true;
        }
    }

    private bool CheckGetLoginReward()
    {
        // Once shown this run, the reward counts as taken and no date is read.
        if (mHasShowLoginRewardDialog)
        {
            return true;
        }
        bool result = false;
        GameData gameData = GameData.GetInstance();
        int year = DateTime.Now.Year;
        int month = DateTime.Now.Month;
        int day = DateTime.Now.Day;
        String lastLoginTime = gameData.GetString("last_login_reward_time");
        // Month and day are zero-padded to two digits, so month 3 becomes 03 and sorts before 11,
        // keeping text order in step with calendar order for four-digit years.
        String curLoginTime = string.Format("{0:D}-{1:D2}-{2:D2}", year, month, day);
        // A stored date equal to or later than today means the reward was already taken.
        result = string.Compare(lastLoginTime, curLoginTime) >= 0;
        return result;
    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
            // Shows a guide dialog with a mask cut around the daily challenge button and arms the
            // flag for the next click; returning true stops LayerManager.DispatchMessage from
            // offering the message to other layers.
            case MsgCode.MSG_DAILY_CHALLENGE_GUIDE_HOME:
                mHasShowGuideDailyChallenge = true;
                GeneralDialog generalDialogController = GeneralDialog.ShowGeneralDialog("GuideDailyChallenge2",
                    m_GameMain);
                generalDialogController.listener = OnDailyChallengeGuide;
                GameObject dailyChallengerObj = SceneUtil.FindChild(gameObject, "daily_challenge");
                RectTransform trans = dailyChallengerObj.GetComponent<RectTransform>();
                generalDialogController.AddMaskAround(trans, Vector2.zero, null);
                break;
            default:
                return false;
        }

        return true;
    }

    private void OnDailyChallengeGuide(Dialog dialog, GameObject go)
    {
    }
}
