/*
 * Runs the daily-challenge screen. On show it fills in today's monthly score, the chest stars and
 * the coin count, then half a second later may offer a rating or back-to-crossword prompt. Clicks
 * start the matrix-mode game for the calendar's selected day, open the shop or go home. When
 * HandleMessage gets a complete-hide message, OnDailyLevelSuccess awards a star and marks that day
 * complete through DailyScoreUtil, but only the first time for that day. A purchase listener added
 * in Start and removed in OnDestroy keeps the coin label current.
 */
using UnityEngine.UI;
using System;
using UnityEngine;
using SimpleJSON;
public class DailyChallengeMain : LayerMain
{
    public ChallengeCalendar m_ChallengeCalendar;
    public Text m_TotalPointText;
    public DailyChallengeChestsController m_ChestsController;
    public GameObject m_StartButton;
    public GameObject m_Complete;
    // Use this for initialization
    public void Start()
    {
        // Registers for purchase updates so the coin label refreshes after a purchase; the
        // listener is removed only in OnDestroy.
        BillingManager.AddPurchaseUpdateListener( OnPurchaseUpdate );
        // The calendar's Start runs here before Init, and again from every OnShow.
        m_ChallengeCalendar.Start ();
        m_ChallengeCalendar.Init ();
    }
    public override void OnClick( GameObject go )
    {
        switch ( go.name )
        {
            case "start":
                // The selected day's hash travels with the start message; HandleMessage later
                // reads a finished day's hash from msg.arg1 of the complete-hide message.
                Message msg = Message.Obtain( MsgCode.MSG_DAILY_CHALLENGE_START_GAME, m_ChallengeCalendar.GetCurrentChooseDayHash(), 0, null );

                m_GameMain.PushLayer( LayerDef.LAYER_MATRIX_MODE, false, msg );
                break;
            case "back":
                OnBackPressed();
                break;
            case "coin_add":
                PushLayer( LayerDef.DIALOG_SHOP );
                // 关卡商店入口
                AppUtils.Upload101WithEntrance( StatCode.WORD_SHOP_ENTER, string.Empty, "5" );

                break;
        }
    }
    public override void OnBackPressed()
    {
        PopToLayer( LayerDef.LAYER_HOME );
    }
    public override void OnShow()
    {
        GameData gd = GameData.GetInstance();

        // The header total always uses today's month, not the calendar's selected day.
        // GetMonthlyScore also resets the stored total to 0 when today's month differs from the
        // stored one.
        int dayHash = DailyScoreUtil.DateToDayHash( System.DateTime.Now );
        int totalPoint = DailyScoreUtil.GetMonthlyScore( dayHash );       
        m_TotalPointText.text = "" + totalPoint;

        int starsNum = gd.GetInt (KeyDef.GD_DAILY_CHALLENGE_STARS_NUM,0);
        m_ChestsController.OnShow (starsNum);

        m_ChallengeCalendar.Start();

        UpdateCoinText();

        // Invoke finds the method by its string name, so renaming CheckShowRateGuide without
        // changing this string silently stops the prompt. The 0.5 second delay runs it after the
        // screen is shown.
        Invoke( "CheckShowRateGuide", 0.5f );
    }

    public void UpdateStartButton( int dayHash )
    {
        bool complete = DailyScoreUtil.GetDailyChallengeResult( dayHash );

        // For any day exactly one of the two objects is active: the start button while the day is
        // open, the complete marker once it is done.
        m_StartButton.SetActive ( !complete );
        m_Complete.SetActive ( complete );
    }

    public void OnDailyLevelSuccess( int dayHash )
    {
        {
            bool complate = DailyScoreUtil.GetDailyChallengeResult( dayHash );
            // Only the first success for a day awards a star and plays the calendar animation;
            // repeated messages for a completed day change nothing.
            if ( !complate )
            {
                m_ChestsController.AddStars ( 1 );
                m_ChallengeCalendar.PlayCalendarStarAnim ( dayHash );
                // The result is saved before OnChallengeSuccess runs, so any
                // GetDailyChallengeResult read made from that call already sees the day as
                // complete.
                DailyScoreUtil.SetDailyChallengeResult ( dayHash, true );
                m_ChallengeCalendar.OnChallengeSuccess ( dayHash );
            }
        }
    }

    public override bool HandleMessage( Message msg )
    {
        switch ( msg.what )
        {
            case MsgCode.MSG_ON_DAILY_CHALLENGE_COMPLETE_HIDE:
                {
                    int dayHash = msg.arg1;
                    OnDailyLevelSuccess ( dayHash );
                }
                break;

            case MsgCode.MSG_DAILY_CHALLENGE_GUIDE_MAIN:
                {
                    Dialog dialog = GeneralDialog.ShowGeneralDialog( "GuideDailyChallenge3", m_GameMain );

                    // The mask is only added when a dialog was actually created; it is placed
                    // around the RectTransform of the child named "start".
                    if ( null != dialog )
                    {
                        dialog.listener = OnGuideDailyChallenge;
                        GameObject go = SceneUtil.FindChild( gameObject, "start" );
                        RectTransform rt = go.GetComponent<RectTransform>();
                        dialog.AddMaskAround( rt, Vector2.zero );
                    }
                }
                break;
        }
        // Every message code returns true, whether or not a case handled it.
        return true;
    }

    private void UpdateCoinText()
    {
        GameData gd = GameData.GetInstance();
        // This read passes no default value, unlike the star count read in OnShow.
        int coins = gd.GetInt( KeyDef.GD_COINS );
        SceneUtil.SetText( SceneUtil.FindChild( gameObject, "coin_text" ), "" + coins );
    }

    private void OnGuideDailyChallenge( Dialog dialog, GameObject go )
    {

    }

    private void OnPurchaseUpdate( bool removeAd, int addCoin, int skuIndex, bool userBuy )
    {
        // Only purchases the user made that added coins refresh the label; the ad-removal flag and
        // the sku index are not used here.
        if ( userBuy && addCoin > 0 )
        {
            UpdateCoinText();
        }
    }

    private void OnDestroy()
    {
        // This removes the delegate added in Start, so the billing manager stops calling into this
        // destroyed layer.
        BillingManager.RemovePurchaseUpdateListener( OnPurchaseUpdate );
    }

    public override bool OnBannerChange( int bannerHeight )
    {
        RectTransform layer = SceneUtil.FindChildRectTransform( this.transform, "start_and_ranking1" );
        // Any banner height above 0 lifts the panel by a fixed 80 units; the height itself only
        // chooses between the two positions.
        if ( bannerHeight <= 0 )
        {
            layer.anchoredPosition = new Vector2( 0, 0 );
        }
        else
        {
            layer.anchoredPosition = new Vector2( 0, 80 );
        }


        return true;
    }

    /// <summary>
    /// 每日挑战下评分逻辑：
    /// 玩法2次完成，若评分框未出现过，则弹出评分框（只出现一次）；
    /// 玩法3次完成，若没解锁关卡1-2，则弹框提示用户返回玩关卡。
    /// </summary>
    private void CheckShowRateGuide()
    {
        GameData gd = GameData.GetInstance();
        int dailyChallengeCompleteCount = gd.GetInt( KeyDef.GD_DAILY_CHALLENGE_COMPLETE_COUNT );
        if ( dailyChallengeCompleteCount >= 2 )
        {
            bool first = true;

            // The &= operator does not short-circuit, so all four checks, including HasMarket and
            // HasNetwork, run every time. The rate dialog needs all four to be true.
            first &= !gd.GetBool( KeyDef.GD_DAILY_CHALLENGE_RATE_GUIDE_SHOWN );
            first &= gd.GetInt( KeyDef.GD_GUIDE_RATE_SHOW_COUNT ) <= 0;
            first &= AppUtils.HasMarket();
            first &= AppUtils.HasNetwork();

            if ( first )
            {
                // The flag is set before the dialog is built, so a ShowGuideDialog call that
                // returns null still counts as shown and is not retried.
                gd.SetBool( KeyDef.GD_DAILY_CHALLENGE_RATE_GUIDE_SHOWN, true );
                Dialog dialog = PlayerGuide.ShowGuideDialog( "GuideHavingFun", m_GameMain );
                if ( null != dialog )
                {
                    dialog.listener = CompleteMain.OnGuideRateClick;
                    AppUtils.Upload101WithTab( StatCode.WORD_RATE_SHOW, string.Empty, 1 );
                }
            }
            else if ( dailyChallengeCompleteCount >= 3 && !gd.GetBool( KeyDef.GD_DAILY_CHALLENGE_BACK_TO_CROSSWORD ) )
            {
                // This branch is reached only when the rate dialog was not offered on this call.
                // The flag is written before the unlock check, so the prompt is weighed at most
                // once even if the level is already unlocked.
                gd.SetBool( KeyDef.GD_DAILY_CHALLENGE_BACK_TO_CROSSWORD, true );
                JSONObject topLevel = gd.GetSubJsonInArray( null, KeyDef.GD_TOP_LEVELS, 1 );
                JSONObject middleLevel = gd.GetSubJsonInArray( topLevel, KeyDef.GD_MIDDLE_LEVELS, 0 );
                // This reads the unlocked flag of middle level 0 inside top level 1 of the saved
                // progress tree.
                bool unlocked = middleLevel[KeyDef.GD_MIDDLE_LEVEL_UNLOCKED].AsBool;
                if ( !unlocked )
                {
                    Dialog dialog = GeneralDialog.ShowGeneralDialog( "BackToCrossword", m_GameMain );
                    if ( null != dialog )
                    {
                        // The listener does not check which button was clicked, so any click
                        // dismisses the dialog and starts a level. The level id is read at click
                        // time, not when the dialog opens.
                        dialog.listener = ( clickedDialog, go ) =>
                        {
                            clickedDialog.Dissmiss();
                            int levelId = gd.GetInt( KeyDef.GD_UNLOCKED_LEVEL_ID );
                            m_GameMain.PlayLevel( levelId, false, 4 );
                        };
                    }
                }

            }
        }
    }

}
