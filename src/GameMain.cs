/*
 * Drives the Game scene. On Awake it loads level configs, migrates saved data, builds the layer
 * stack and sets up audio; on Start it pushes the Home layer, or sends a player who has not seen
 * the guide straight into level 0. Level selection goes through PlayLevel, which resolves ids or
 * indices to configs, clears saved per-level progress when the level changes and pushes the
 * Crossword layer with a start message. Native messages arrive as strings and are routed by code
 * to pause and resume handling or to test switches, while ad updates resize the banner area. The
 * two static AudioSources play only after initAudioSource has assigned them.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

using System;

using SimpleJSON;

/// <summary>
/// 游戏的主入口类，挂接在Game场景的Game结点下。
/// </summary>
public class GameMain : LayerManager
{
    /// <summary>
    /// 背景音
    /// </summary>
    public static AudioSource m_BgmAudioSource;
    /// <summary>
    /// 音效
    /// </summary>
    public static AudioSource m_SoundAudioSource;
    public AdManager m_AdManager;
    public bool m_TestBannerLayout = false;
    /// <summary>
    /// Timestamps parsed from the native resume and pause messages; a failed parse leaves 0.
    /// </summary>
    private long mResumeTime;
    private long mPauseTime;

    void Awake()
    {
        SceneUtil.RemoveEditorOnlyObjects(null);
        PreloadResources();

        // Paired with the removal in OnDestroy.
        AdManager.AddADUpdateListener(OnAdUpdate);

    }

    void Start()
    {
		// The same delay goes to the native side and to Invoke, so HideSplashImage runs 0.25
		// seconds after Start.
		const float HIDE_SPLASHIMAGE_OPPORTUNITY = 0.25f; 
		AppUtils.ReadyToHideSplashScreen (HIDE_SPLASHIMAGE_OPPORTUNITY);
		Invoke("HideSplashImage", HIDE_SPLASHIMAGE_OPPORTUNITY);

		// A new player skips Home and starts level id 0 with entrance code 1.
		if (PlayerGuide.HasNewPlayerGuideShown ()) {
			PushLayer ("Home");
			HomeMain.mHasShowLoginRewardDialog = false;
		} else {
			PushLayer ("Crossword", false);
			PlayLevel (0, false, 1);
			HomeMain.mHasShowLoginRewardDialog = true;
		}

		PromotionalGift.CheckGiftConfig (this);

        // Test switch: simulates a 156-pixel banner and shows a placeholder object under the
        // Canvas so the layout can be checked without a real ad.
        if (m_TestBannerLayout)
        {
            this.OnBannerShow(156);
            GameObject testBanner = SceneUtil.FindChild(GameObject.Find("/Canvas"), "banner_ad_for_test");
            testBanner.SetActive(true);
        }
    }

    /// <summary>隐藏并销毁掉窗口Splash</summary>
    private void HideSplashImage()
    {
        AppUtils.HideSplashScreen();
    }

    private void PreloadResources()
    {
        // Must come before the data update, because Update2 reads LevelManager.mTopLevelConfigs.
        LevelManager.LoadLevels();

        GameDataUpdater.CheckGameDataVersionUpdate();
		InitLayers ();

        // Also reads the stored sound and music flags and starts the home music.
        initAudioSource("home_bgm");
    }

    private void HandleAppMessage(string msgString)
    {
        // The string is turned into a Message whose what field selects the handler; codes not
        // listed are ignored.
        Message msg = Message.Obtain(msgString);
        switch (msg.what)
        {
            case MsgCode.MSG_HANDLE_GOLDEN_FINGER_TO_UNITY:
                HandleGoldenFinger(msg.arg1, msg.arg2, msg.extra);
                break;
            case MsgCode.MSG_ON_PAUSE:
                long.TryParse(msg.extra, out mPauseTime);
                OnAppPause();
                break;
            case MsgCode.MSG_ON_RESUME:
                long.TryParse(msg.extra, out mResumeTime);
                float seconds = 0f;
                // Without a recorded pause, or with a resume not later than the pause, the absence
                // counts as 0 seconds.
                if (mPauseTime > 0 && mResumeTime > mPauseTime)
                {
                    // The difference is divided in long arithmetic before it becomes a float, so
                    // the fraction is dropped: values 7,900 apart give 7.
                    seconds = (mResumeTime - mPauseTime) / 1000;
                }
                OnAppResume(seconds);
                break;

        }
    }    // Update is called once per frame
    void Update()
    {
        // Acts on key release and only when the top layer exists, allows escaping and can take
        // clicks.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            LayerMain current = GetCurrentLayer();
            if (null != current && current.canEscape && CanClick(current))
            {
                current.OnBackPressed();
            }
        }
    }

    /// <summary>
    /// 更新关卡的完成状态。
    /// </summary>
    /// <param name="middleLevelConfig">最小关所属的中级关。</param>
    /// <param name="level">最小关在中级关的索引。</param>
    /// <returns>是否已完成。</returns>
    public bool OnCompleteLevel(MiddleLevelConfig middleLevelConfig, int level)
    {
        bool complete = false;
        // The TopLevels and MiddleLevel layers are told to refresh only when LevelManager reports
        // a completion.
        if (LevelManager.OnCompleteLevel(middleLevelConfig, level))
        {
            complete = true;
            Message msg = Message.Obtain(MsgCode.MSG_NOTIFY_SOURCE_DATA_CHANGED, 0, 0, null);

            DispatchMessage("TopLevels", msg);
            DispatchMessage("MiddleLevel", msg);
        }

        //如果是教学关卡12，则标志开始评分
        int levelId = middleLevelConfig.levels[level].id;
        if (levelId == 11)
        {
            GameData gd = GameData.GetInstance();
            long startTicks = gd.GetLong("guide_rate_start_time");
            // Only the first completion of this level stores a start time; later completions keep
            // it.
            if (startTicks <= 0)
            {
                startTicks = TimeUtil.GetCurrentTimeStamp();
                gd.SetLong("guide_rate_start_time", startTicks);
            }
        }
        return complete;
    }

    /// <summary>
    /// 从指定的关卡开始玩游戏。
    /// </summary>
    /// <param name="topLevelIndex">高级关卡的索引。</param>
    /// <param name="middleLevelIndex">中级关卡的索引。</param>
    /// <param name="levelIndex">最小关卡的索引。</param>
    public void PlayLevel(int topLevelIndex, int middleLevelIndex, int levelIndex, bool animate, int entrance)
    {
        // Indices must be in range for both config lists, or the lookup throws.
        MiddleLevelConfig middleLevelConfig = LevelManager.mTopLevelConfigs[topLevelIndex].middleLevels[middleLevelIndex];
        LevelConfig levelConfig = middleLevelConfig.levels[levelIndex];
        //需要上传加载该关卡事件
        AppUtils.Upload101("word_level_begin", "", "" + entrance, levelConfig.id);
        GameData gd = GameData.GetInstance();
        // Switching to a different level clears the saved selected words and hint position;
        // replaying the same level keeps them.
        if (gd.GetInt("last_level_id") != levelConfig.id)
        {
            gd.SetInt("last_level_id", levelConfig.id);
            gd.SetString("last_level_selected_words", string.Empty);
            gd.SetString("last_level_hint_position", string.Empty);
        }

        //动画目前有些问题，默认改为false
        animate = false;

        // The level index and its middle-level config travel in the start message to the Crossword
        // layer.
        Message msg = Message.Obtain(MsgCode.MSG_START_CROSSWORD, levelIndex, 0, middleLevelConfig);
        PushLayer("Crossword", animate, msg);
    }

    public bool PlayLevel(int levelId, bool animate, int entrance)
    {
        bool complete = this.IsCurrentLayer("Complete");
        // An id past the last level shows the coming-soon dialog and returns false: with 300
        // levels, ids 0 to 299 play and 300 does not. If the Complete layer is on top, the stack
        // first falls back to TopLevels.
        if (levelId >= LevelManager.mAllLevelConfigs.Count)
        {
            if (complete)
                PopToLayer("TopLevels");

            GeneralDialog.ShowGeneralDialog("ComingSoonDialog", this);
            return false;
        }
        else
        {
            if (complete)
                PopLayer();

            // A valid id is mapped back to its parent indices so the index-based overload does the
            // work.
            LevelConfig lc = LevelManager.mAllLevelConfigs[levelId];
            MiddleLevelConfig mlc = lc.parent;
            PlayLevel(mlc.parentIndex, mlc.index, lc.index, animate, entrance);
            return true;
        }
    }

    /// <summary>
    /// 从上次的级别的下面一个级别开始玩。
    /// 若从结算界面过来，在最新的章节最后一关赢得游戏要展示尚未开启的章节界面
    /// </summary>
    /// <param name="isChapterLastLevel">If set to <c>true</c> 是当前章节最后一关赢得游戏.</param>
    public void PlayNextLevel(bool isChapterLastLevel)
    {
        GameData gd = GameData.GetInstance();
        // The next level is always the last played id plus one.
        int nextLevelId = gd.GetInt("last_level_id") + 1;
        if (isChapterLastLevel)
        {
            // At the end of a chapter, only an id past the final level goes to PlayLevel, which
            // then shows the coming-soon dialog; otherwise the player is sent to TopLevels rather
            // than into the next level.
            if (nextLevelId >= LevelManager.mAllLevelConfigs.Count)
                PlayLevel(nextLevelId, false, 3);
            else
                PushLayer("TopLevels");
        }
        else
        {
            PlayLevel(nextLevelId, false, 3);
        }
    }

    /// <summary>
    /// 播放背景音
    /// </summary>
    /// <param name="name">Name.</param>
    public static void PlayBgm(string name)
    {
        if (m_BgmAudioSource == null || SettingsMain.closeMusic)
        {
            return;
        }
        AudioClip ac = ResourceManager.LoadAudioClip(name);
        // Leaves a clip that is already playing undisturbed instead of restarting it.
        if (m_BgmAudioSource.clip == ac && m_BgmAudioSource.isPlaying)
        {
            return;
        }
        m_BgmAudioSource.clip = ac;
        m_BgmAudioSource.loop = true;
        m_BgmAudioSource.Play();

    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="name">Name.</param>
    public static void PlaySound(string name)
    {
        if (m_SoundAudioSource == null || SettingsMain.closeSound)
        {
            return;
        }
        AudioClip ac = ResourceManager.LoadAudioClip(name);
        // The single effects source gets the new clip, so a new sound cuts off one still playing.
        m_SoundAudioSource.clip = ac;
        m_SoundAudioSource.loop = false;
        m_SoundAudioSource.Play();

    }

    public void initAudioSource(string res)
    {
        GameData gd = GameData.GetInstance();
        // Each flag is set straight from its stored bool.
        SettingsMain.closeSound = gd.GetBool("sound_open");
        SettingsMain.closeMusic = gd.GetBool("music_open");
        // The game music forces both sound and music on, whatever was stored.
        if (res.Equals("game_bgm"))
        {
            SettingsMain.closeSound = false;
            SettingsMain.closeMusic = false;
        }
        // This object needs at least two AudioSource components: the first plays music and the
        // second plays effects.
        AudioSource[] sources = GetComponents<AudioSource>();
        m_BgmAudioSource = sources[0];
        m_SoundAudioSource = sources[1];
        PlayBgm(res);
    }

    private void HandleGoldenFinger(int arg1, int arg2, string extra)
    {
        // Test commands: extra names the action and arg1 carries its value.
        switch (extra)
        {
            case "switch_fast_finish_level":
                {
                    LayerMain layer = GetLayer("Crossword");
                    if (null != layer)
                    {
                        (layer as CrosswordMain).enalbeFastFinishLevel = arg1 != 0;
                    }
                }
                break;
            case "set_level":
                LevelManager.GoldenFingerUnlockLevels(arg1);
                break;
            case "set_coin":
                GameData gd = GameData.GetInstance();
                // Negative values are clamped, so -5 stores 0 coins.
                gd.SetInt(KeyDef.GD_COINS, Mathf.Max(0, arg1));
                break;
            default:
                // Any other command that starts with the delete prefix removes the PlayerPrefs key
                // named by the rest of the string.
                if (extra.StartsWith(GoldenFinger.DELETE_KEY_PREFIX))
                {
                    PlayerPrefs.DeleteKey(extra.Substring(GoldenFinger.DELETE_KEY_PREFIX.Length));
                }
                break;
        }
    }

    public void OnBannerShow(int heightInScreenPixel)
    {
        // The banner's top edge (screen y equal to its height) and the screen bottom are both
        // converted into the container's local space. Their distance is the banner height in
        // layout units, cut to an integer.
        Vector2 localPoint;
        Vector2 screenPoint = new Vector2(0, heightInScreenPixel);
        RectTransformUtility.ScreenPointToLocalPointInRectangle((m_Container.transform) as RectTransform, screenPoint, Camera.main, out localPoint);
        float y1 = localPoint.y;
        screenPoint = new Vector2(0, 0);
        RectTransformUtility.ScreenPointToLocalPointInRectangle((m_Container.transform) as RectTransform, screenPoint, Camera.main, out localPoint);
        float y2 = localPoint.y;

        int heightInLocal = (int)Mathf.Abs(y2 - y1);

        SetBannerHeightInLocal(heightInLocal);
    }

    public void OnBannerHide()
    {

        SetBannerHeightInLocal(0);
    }

    private void OnAdUpdate(int videoState, int bannerState, int bannerSize)
    {
        if (bannerState == AdManager.BANNER_STATE_SHOW)
        {
            // Reported heights below 100 pixels are raised to 100, so 60 becomes 100; states other
            // than show and close change nothing.
            bannerSize = Mathf.Max(bannerSize, 100);
            this.OnBannerShow(bannerSize);
        }
        else if (bannerState == AdManager.BANNER_STATE_CLOSE)
        {
            this.OnBannerHide();
        }
    }

    /// <summary>
    /// Called by the engine when the Game scene is unloaded, so the static ad listener does not
    /// keep this object.
    /// </summary>
    void OnDestroy()
    {
        AdManager.RemoveADUpdateListener(OnAdUpdate);
    }
    /// <summary>
    /// 登录完成时会获取推广礼的配置字符串
    /// 若时间合法，展示推广礼弹窗
    /// </summary>
    public void OnGetPromotionalGiftConfig(string config)
    {
        PromotionalGift.getInstance().OnGetPromotionalGiftConfig(config);
    }
}
