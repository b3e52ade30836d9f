/*
 * Connects the game to the host's ad module. Requests go out through AppUtils.SendHostMessage, and
 * host replies arrive as strings in HandleMessage. HandleMessage updates the static banner and
 * reward-video flags and passes each event to every registered OnADUpdateMethod listener. Banners
 * run in a loop: ShowBanner asks for a load when no banner is ready and the banner is closed, and
 * the loaded notification sets bannerReady and calls ShowBanner again. Reward videos go through
 * WatchVideo, which either shows the video at once or opens a loading dialog that OnVideoReady
 * replaces with the video once the host reports it ready. Banner and full-screen requests stop
 * once BillingManager reports ads removed, while hiding and reward videos skip that check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Every AD event uses this signature. Callers pass -1 for any argument the event does not
    /// concern; for example, a finished reward video sends (REWARD_VIDEO_STATE_FINISH, -1, -1).
    /// </summary>
    public delegate void OnADUpdateMethod(int rewardVideoState, int bannerClose, int bannerSize);
    /// <summary>
    /// The list is static, so it outlives scene changes. Each subscriber must remove itself
    /// (CompleteMain does so in OnDestroy), or its delegate stays in the list and is still invoked.
    /// </summary>
    private static List<OnADUpdateMethod> mADUpdateListeners = new List<OnADUpdateMethod>();

    // reward vedio
    static private bool RewardVedioReady = false;

    /// <summary>
    /// Values passed as the first listener argument.
    /// </summary>
    public static int REWARD_VIDEO_STATE_READY = 0;
    public static int REWARD_VIDEO_STATE_FINISH = 1;

    // banners
    public static int BANNER_STATE_SHOW = 0;
    /// <summary>
    /// Values passed as the second listener argument; getBannerState maps bannerClose onto them.
    /// </summary>
    public static int BANNER_STATE_CLOSE  = 1;
    /// <summary>
    /// Together with bannerReady this gates ShowBanner: only the closed-and-not-ready combination
    /// turns a show into a reload request.
    /// </summary>
    public static bool bannerClose = false;
    public static bool bannerReady = false;

    /// <summary>
    /// ShowFullScreenAd does nothing while unlocked_level_id is below this value.
    /// </summary>
    private const int SHOW_FULLSCREEN_SINCE_LEVEL_INDEX = 13;

    /// <summary>
    /// Ad slot ids sent as the first argument of load, show and hide requests. HandleMessage
    /// compares message.arg1 with AD_GAME_BOTTOM_BANNER to pick out banner notifications.
    /// </summary>
    public const int AD_GAME_LEVEL_OVER_FULLSCREEN = 6415;
    public const int AD_GAME_BOTTOM_BANNER = 6416;

    /// <summary>
    /// Entrance codes stored in videoEntrance. When a video finishes, only VIDEO_ENTRANCE_SHOP
    /// grants coins.
    /// </summary>
    public const int VIDEO_ENTRANCE_SHOP = 1;
    public const int VIDEO_ENTRANCE_CROSSWORD_AWING_CHEST = 2;
    public const int VIDEO_ENTRANCE_MATRIXMODE_AWING_CHEST = 4;

    public GameMain m_GameMain;

    /// <summary>
    /// Non-null only while the loading dialog is open; OnVideoReady uses this to decide whether to
    /// start the video by itself.
    /// </summary>
    private GeneralDialog rewardVideoLoadingDialog;

    /// <summary>
    /// Set by WatchVideo and read later by OnVideoReady and the reward-finished branch, after the
    /// request has already left.
    /// </summary>
    public static int videoEntrance;
    public static int videoLevelId;

    /// <summary>
    /// Chest passed to the most recent showWatchVideoLoadingDialog; OnVideoReady ends it through
    /// OnAnimFinish.
    /// </summary>
    private AwingChestController awingChestControler;

    // Use this for initialization
    void Awake()
    {
        MonoBehaviour.DontDestroyOnLoad(this);

        // Preloads both the bottom banner slot and the level-over full-screen slot as soon as the
        // object wakes.
        StartLoadAd();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void AddADUpdateListener(OnADUpdateMethod deleg)
    {
        mADUpdateListeners.Add(deleg);
    }

    public static void RemoveADUpdateListener(OnADUpdateMethod deleg)
    {
        mADUpdateListeners.Remove(deleg);
    }

    public static bool isRewardVedioReady()
    {
        return RewardVedioReady;
    }

    public void StartLoadAd()
    {
        if (BillingManager.isRemovedAd())
        {
            return;
        }

        AppUtils.SendHostMessage(MsgCode.MSG_START_LOAD_BELVERIO_AD, AD_GAME_BOTTOM_BANNER, 0);
        AppUtils.SendHostMessage(MsgCode.MSG_START_LOAD_BELVERIO_AD, AD_GAME_LEVEL_OVER_FULLSCREEN, 0);
    }

    public static void LoadBanner()
    {
        if (BillingManager.isRemovedAd())
        {
            return;
        }

        AppUtils.SendHostMessage(MsgCode.MSG_START_LOAD_BELVERIO_AD, AD_GAME_BOTTOM_BANNER, 0);
    }


    public static void ShowBanner()
    {
        if (BillingManager.isRemovedAd())
        {
            return;
        }

        // The banner is closed and no fresh one is loaded, so this requests one and stops. The
        // host's loaded notification then sets bannerReady and calls ShowBanner again, which gets
        // past this check.
        if (!AdManager.bannerReady && AdManager.bannerClose)  // not READY
        {
            AdManager.LoadBanner();

            return;
        }

        GameData gameData = GameData.GetInstance();
        int levelId = gameData.GetInt("unlocked_level_id");
        // Below unlocked level 12 this returns before the flags are reset, so a later call can
        // still show the banner.
        if (levelId < 12)
        {
            return;
        }

        int sizeType = AD_GAME_BOTTOM_BANNER;
        AppUtils.SendHostMessage(MsgCode.MSG_START_SHOW_BELVERIO_AD, AD_GAME_BOTTOM_BANNER, sizeType);

        // Both flags reset after a show request. A later close sets bannerClose, so the next
        // ShowBanner call asks for a fresh load first.
        AdManager.bannerReady = false;
        AdManager.bannerClose = false;
    }


    public static void hideBanner()
    {
        // Sent even when ads are removed, which is how BillingManager takes the banner down after
        // a remove-ads purchase.
        AppUtils.SendHostMessage(MsgCode.MSG_START_HIDE_BELVERIO_AD, AD_GAME_BOTTOM_BANNER, 0);

        // Marks the banner closed locally and informs listeners at once, without waiting for a
        // host notification.
        bannerClose = true;
        foreach(OnADUpdateMethod listener in mADUpdateListeners)
        {
            listener(-1, BANNER_STATE_CLOSE, -1);
        }
    }

    public static void ShowFullScreenAd()
    {
        if (BillingManager.isRemovedAd())
        {
            return;
        }

        GameData gameData = GameData.GetInstance();
        int levelId = gameData.GetInt("unlocked_level_id");
        // At unlocked level 12 the banner may show but this still returns; from level 13 on, both
        // run.
        if (levelId < SHOW_FULLSCREEN_SINCE_LEVEL_INDEX)
        {
            return;
        }

        int levelFinish = AD_GAME_LEVEL_OVER_FULLSCREEN;
        AppUtils.SendHostMessage(MsgCode.MSG_START_SHOW_BELVERIO_AD, AD_GAME_LEVEL_OVER_FULLSCREEN, levelFinish);
    }


    public static void ShowRewardVedio(int entrance, int levelId)
    {
        AppUtils.SendHostMessage(MsgCode.MSG_START_SHOW_REWARDED_VIDEO, entrance, levelId);
        // Cleared as soon as the request is sent, so isRewardVedioReady stays false until the host
        // reports another ready video.
        RewardVedioReady = false;
    }


    public void HandleMessage(String msgString)
    {
        // Parses the host's string into the what, arg1 and arg2 fields the cases below read.
        Message message = Message.Obtain(msgString);

        switch (message.what)
        {
            case MsgCode.MSG_NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_LOADED:  // AD_BANNER_READY
                {
                    int bottom = message.arg1;
                    // Only the bottom banner slot is acted on; a loaded full-screen slot changes
                    // nothing here.
                    if (bottom == AD_GAME_BOTTOM_BANNER)
                    {

                        AdManager.bannerReady = true;

                        AdManager.ShowBanner();
                    }

                    break;
                }
            case MsgCode.MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_READY:  // REWARD_VEDIO_READY
                {
                    // Set before the listeners and OnVideoReady run, because OnVideoReady may
                    // consume it at once through ShowRewardVedio.
                    AdManager.RewardVedioReady = true;
                    
                    foreach (OnADUpdateMethod listener in mADUpdateListeners)
                    {
                        listener(REWARD_VIDEO_STATE_READY, -1 ,-1);
                    }
                    
                    OnVideoReady();
                    break;
                }

            case 4309:  // REWARD_VEDIO_NOT_READY
                {
                    AdManager.RewardVedioReady = false;

                    // Asks the host for the video state again after readiness is withdrawn.
                    AppUtils.SendHostMessage(MsgCode.MSG_CHECK_REWARDED_VIDEO_STATE, 0, 0);

                    break;
                }

            case MsgCode.MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_FINISHED:  // REWARD_VEDIO_IS_FINISHED
                {
                    // The ready flag is still false from ShowRewardVedio, so the host is asked for
                    // the video state again.
                    AppUtils.SendHostMessage(MsgCode.MSG_CHECK_REWARDED_VIDEO_STATE, 0, 0);

                    // Branches on the entrance stored by WatchVideo. The shop adds 25 coins, for
                    // example 40 saved coins become 65, while every other entrance credits
                    // nothing.
                    switch (AdManager.videoEntrance)
                    {
                        case VIDEO_ENTRANCE_SHOP:
                            {
                                GameData gameData = GameData.GetInstance();
                                int campain_coin = gameData.GetInt("coins");
                                gameData.SetInt("coins", campain_coin + 25);
                            }

                            break;

                        case VIDEO_ENTRANCE_CROSSWORD_AWING_CHEST:
                            break;
                    }

                    // Listeners run after the coin write, so a listener that reads coins sees the
                    // new total.
                    foreach (OnADUpdateMethod listener in mADUpdateListeners)
                    {
                        listener(REWARD_VIDEO_STATE_FINISH, -1 ,-1);
                    }
                    break;
                }

            case MsgCode.MSG_NOTIFY_TO_UNITY_BANNER_CLOSE:    // BANNER_CLOSE2          
                {
                    // A close reported by the host; listeners receive BANNER_STATE_CLOSE through
                    // getBannerState.
                    AdManager.bannerClose = true;

                    foreach (OnADUpdateMethod listener in mADUpdateListeners)
                    {
                        listener(-1, getBannerState(), -1);
                    }
                   
                    break;
                }

            case MsgCode.MSG_NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_SHOWN://AppUtils.AD_BANNER_SHOWN.
                {
                    int bottom = message.arg1;
                    int sizeType = message.arg2;
                    // banner is shown
                    if (bottom == AD_GAME_BOTTOM_BANNER)
                    {
                        // A shown bottom banner clears bannerClose. Listeners receive the size
                        // type from arg2 as their third argument.
                        AdManager.bannerClose = false;
                        foreach (OnADUpdateMethod listener in mADUpdateListeners)
                        {
                            listener(-1, getBannerState(), sizeType);
                        }
                    }

                }
                break;
        }
    }

    int getBannerState()
    {
        return AdManager.bannerClose ? BANNER_STATE_CLOSE : BANNER_STATE_SHOW;
    }

    public void showWatchVideoDialog(int entrance, int currentLevelId)
    {
        GeneralDialog dialog = GeneralDialog.ShowGeneralDialog("RewardVideoDialog", m_GameMain);
        // Only the button named button_negative is handled: it dismisses the prompt and goes on to
        // WatchVideo, and other clicks are ignored.
        dialog.listener = (clickedDialog, go) =>
        {
            switch (go.name)
            {
                case "button_negative":  
                    dialog.Dissmiss();
                    this.WatchVideo(entrance, currentLevelId);
                    break;

            }


        };
    }

    /// <summary>
    /// Show video ad.
    /// </summary>
    /// <returns>if TRUE , then watched successfully</returns>
    public bool WatchVideo(int entrance, int currentLevelId, AwingChestController controler = null)
    {

         // Stored before the readiness check so OnVideoReady can replay the same entrance and
         // level if the video arrives later.
         AdManager.videoEntrance = entrance;
         AdManager.videoLevelId = currentLevelId;
        // Returns true once the show request is sent. False means the loading dialog was opened
        // instead.
        if (AdManager.isRewardVedioReady())
        {
            AdManager.ShowRewardVedio(entrance , currentLevelId);
            return true;
        }

        showWatchVideoLoadingDialog(controler);

        return false;
    }

    void showWatchVideoLoadingDialog(AwingChestController controler)
    {
        rewardVideoLoadingDialog = GeneralDialog.ShowGeneralDialog("RewardVideoLodingDialog", m_GameMain);
        rewardVideoLoadingDialog.listener = (clickedDialog, go) =>
        {
            switch (go.name)
            {
                // Cancelling drops the dialog reference, which stops OnVideoReady from starting
                // the video by itself, and resumes the chest animation.
                case "button_negative":
                    rewardVideoLoadingDialog.Dissmiss();
                    rewardVideoLoadingDialog = null;

                    if (controler != null)
                    {
                        controler.playAnim();
                    }
                    break;
            }


        };

        // Kept for OnVideoReady, which ends the chest when the video becomes available.
        awingChestControler = controler;
    }

    void OnVideoReady()
    {
        // Acts only while the loading dialog is still open; with no one waiting, a ready video is
        // left for the next WatchVideo call.
        if (rewardVideoLoadingDialog != null)
        {
            rewardVideoLoadingDialog.Dissmiss();
            rewardVideoLoadingDialog = null;
            if (awingChestControler != null)
            {
                // OnAnimFinish destroys the chest object, so the reference is cleared right after.
                awingChestControler.OnAnimFinish();
                awingChestControler = null;
            }
            AdManager.ShowRewardVedio(AdManager.videoEntrance, AdManager.videoLevelId);
            // Only the level is reset; videoEntrance keeps its value for the reward-finished
            // branch.
            videoLevelId = -1;

        }

    }

}
