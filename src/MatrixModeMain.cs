/*
 * Runs one daily-challenge round of the letter-matrix word game. A MSG_DAILY_CHALLENGE_START_GAME
 * message passes a day hash to StartGame, which picks the target score, difficulty, grid size and
 * an optional preset layout, starts the LetterMatrix, and wires its callbacks back to this class.
 * Update runs the clock only after the target dialog is confirmed and while neither the layer nor
 * the app is paused. OnWordRemoved adds score and shows encouragement. The round ends in
 * OnGameOver, reached from OnTimeUpAnimationEnd or directly when the matrix reports no hint. Props
 * (extra time, shuffle, hint) cost coins through ConsumeCoin, unless made free by the one-off
 * props tutorial or by the reward video behind the chest; coins, tutorial flags and claimed preset
 * slots persist in GameData.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class MatrixModeMain : LayerMain
{
    /// <summary>
    /// Fixed layouts for the first three distinct day hashes a player ever starts, tried in slot
    /// order; PRESET_TARGET_SCORE gives the target for the slot with the same index.
    /// </summary>
    private static readonly string[] PRESET_MATRIX_LAYOUT = { "zword|staci|adglm|yowae|ainma|busde",
        "hufeat|ntalng|psmfyq|reitao|itletm|cuyreo|edxtyb",
        "oteng|rgone|fkcat|eivtm|ulrid|dytab" };
    private static readonly int[] PRESET_TARGET_SCORE = { 100, 150, 150 };

    /// <summary>
    /// Indexed directly by the day of month from ChallengeCalendar.GetDayFromHash; there are 32
    /// entries, and index 0 holds an empty placeholder so days 1 to 31 need no offset.
    /// </summary>
    private static readonly string[] TARGET_DIFFICULTY_IN_MONTH = {
        string.Empty,
        "EASY", "NORMAL", "NORMAL", "EASY", "HARD",
        "NORMAL", "NORMAL", "HARD", "EASY", "NORMAL",
        "NORMAL", "EASY", "HARD", "NORMAL", "NORMAL",
        "HARD", "EASY", "NORMAL", "NORMAL", "EASY",
        "HARD", "NORMAL", "NORMAL", "HARD", "EASY",
        "NORMAL", "NORMAL", "EASY", "HARD", "NORMAL",
        "NORMAL",
    };
    /// <summary>
    /// Parallel to TARGET_DIFFICULTY_IN_MONTH: day 2 gives a target of 700 at NORMAL, day 9 gives
    /// 200 at EASY.
    /// </summary>
    private static readonly int[] TARGET_SCORE_IN_MONTH = {
        0,
        200, 700, 500, 300, 800,
        700, 500, 900, 200, 700,
        500, 300, 800, 700, 500,
        900, 200, 700, 500, 300,
        800, 700, 500, 900, 200,
        700, 500, 300, 800, 700,
        500,
    };
    private const bool FREE_PROPS_TEST = false;
    private const bool ALWAYS_HINT_TEST = false;

    private const string E = "EASY";
    private const string N = "NORMAL";
    private const string H = "HARD";
    private const int E1 = 200;
    private const int N1 = 500;
    private const int H1 = 800;
    private const int E2 = 300;
    private const int N2 = 700;
    private const int H2 = 900;

    public LetterMatrix m_LetterMatrix;
    public InputField m_SeedText;
    public Text m_ScoreText;
    public Text m_TargetScoreText;
    public Text m_RestTimeText;
    public MaskProgressBar m_ScoreBar;
    public int m_GameTime = 180;
    public int m_PropAddTime = 60;
    public int m_PropCost = 50;
    /// <summary>
    /// Coin prices checked by ConsumeCoin and by updatePropTextColor; a prop can be used only when
    /// the balance is at least its price.
    /// </summary>
    private int m_TimeCost = 20;
    private int m_ShuffleCost = 10;
    private int m_HintCost = 30;

    private bool mUseTimeProp = false;
    /// <summary>
    /// Seconds left in the round as a float; Update lowers it by Time.deltaTime and clamps it at 0.
    /// </summary>
    private float mRestTime;
    /// <summary>
    /// Remaining time captured when the time prop is clicked; OnAddTimeAnimationEnd adds
    /// m_PropAddTime to this snapshot, not to the current time.
    /// </summary>
    private float mRestTimeOnAddTime;
    private int mScore;
    private bool mGameOver = false;
    /// <summary>
    /// Two independent pause sources; the clock runs only while both are false.
    /// </summary>
    private bool mLayerPausing = false;
    private bool mAppPausing = false;
    /// <summary>
    /// Day hash of the current round; it selects the preset slot, seeds the matrix, keys the
    /// per-day chest flag, and is sent with the result.
    /// </summary>
    private int mDayHash;
    private string mTargetDifficulty = "EASY";
    private int mTargetScore = 1000;
    private bool mGuideOn; // 开启第一关的引导
    private int mGuideState; // 当前处于引导的第几步
    private Dialog mGuideDialog;
    /// <summary>
    /// Set when the target dialog is clicked; Update does not count down before this, so time spent
    /// in the guide or on the dialog is never charged.
    /// </summary>
    private bool mTargetDialogShown;
    private bool mFirstSelectWord = true;
    public GameObject m_Hint;
    public GameObject m_PropTime;
    public GameObject m_PropShuffle;
    public GameObject m_PropHint;
    // 时间、洗牌、提示的价格
    public GameObject m_PriceTime;
    public GameObject m_PriceShuffle;
    public GameObject m_PriceHint;
    // 时间、洗牌、提示的图标
    public GameObject m_IconTime;
    public GameObject m_IconShuffle;
    public GameObject m_IconHint;
    // 时间、洗牌、提示的免费动画控制
    public FreePropAnimController m_PropTimeFree;
    public FreePropAnimController m_PropShuffleFree;
    public FreePropAnimController m_PropHintFree;
    // 首个单词成功时的鼓励动画
    public GameObject m_RewardWordBg;
    public GameObject m_RewardWord;
    public Animator m_CountDownAnimator;
    /// <summary>
    /// Integer values written to the count-down animator's "state" parameter by SetCountDownState.
    /// </summary>
    private const int COUNT_DOWN_NORMAL = 0;
    private const int COUNT_DOWN_REST_1_MIN = 1;
    private const int COUNT_DOWN_REST_5_SEC = 2;
    private const int COUNT_DOWN_TIME_UP = 3;
    private const int COUNT_DOWN_ADD_TIME = 4;

    public Animator m_TimeUpAnimator;

    // 鼓励奖励的类型

    private const int REWARD_WORD_TYPE_LAST_WORD                         = 0;
    private const int REWARD_WORD_TYPE_LETTER_MAX                        = 1;
    private const int REWARD_WORD_TYPE_SPECIAL_WORD                      = 2;
    private const int REWARD_WORD_TYPE_FIRST_WORD                        = 3;
    private const int REWARD_WORD_TYPE_FINISH_FIVE_WORD                  = 4;

    /// <summary>
    /// mCorrectWordSuccessive counts removed words since the last five-word reward; the two flags
    /// below make the last-10-seconds reward and the target sound play at most once per round.
    /// </summary>
    private int mMaxLetterWordCount = 0;
    private int mCorrectWordSuccessive = 0;
    private bool mHasShowLast10seconds = false;
    private bool mHasPlayTargetMusic = false;

    // 难度的ID
    private int mDifficultyTabId = 0;
    // 引导道具
    private bool mShowGuideProps;
    private bool mFreeTimeProps;
    private bool mFreeShuffleProps;
    private bool mFreeHintProps;
    private GeneralDialog GuideProps1;
    private GeneralDialog GuideProps2;
    private GeneralDialog GuideProps3;
    // 提示动画效果
    public Animator mAnimatorTime;
    public Animator mAnimatorShuffle;
    // 引导道具的成功个数
    private int mPropGuideSuccessWord = 0;
    // Coin
    public GameObject m_CoinIcon;
    public GameObject m_AwingCoin;
    public Text m_CoinText;
    // 抽奖动画
    public GameObject m_AwingChestPrefab;
    GameObject mAwingChest = null;
    // 抽奖 等待开始时间。单位：秒
    public static int AWING_CHEST_WAIT_TIME = 30;
    IEnumerator mAwingChestCoroutine = null;
    private bool mAwingChestEnable = false;

    public void Start()
    {
        // Both listeners are removed again in OnDestroy; keep the add and remove calls paired.
        BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);  
        AdManager.AddADUpdateListener(OnADUpdate); 
        // Seeds UnityEngine.Random from milliseconds since the Unix epoch, reduced modulo
        // int.MaxValue so the cast to int cannot overflow.
        UnityEngine.Random.InitState((int)((DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds % int.MaxValue));
    }

    private void StartGame(int dayHash)
    {
        // Day-based defaults; a matching preset slot below overrides the score and difficulty.
        int dayOfMonth = ChallengeCalendar.GetDayFromHash(dayHash);
        int targetScore = TARGET_SCORE_IN_MONTH[dayOfMonth];
        string targetDifficulty = TARGET_DIFFICULTY_IN_MONTH[dayOfMonth];
        // Cleared again below for preset slots 0 and 1, so the chest only appears in the slot 2
        // preset round or on non-preset days.
        mAwingChestEnable = true;

        GameData gd = GameData.GetInstance();
        mGuideOn = false; // 是否开启第一关引导
        mFreeHintProps = false;
        mFreeShuffleProps = false;
        mFreeTimeProps = false;
        mUseTimeProp = false;
        string presetMatrixLayout = null;
        // Slot claiming works like this: the first-ever hash A finds slot 0 empty (0), writes A
        // there, and gets preset 0. A later hash B misses slot 0, finds slot 1 empty, and gets
        // preset 1. Replaying A matches slot 0 again. Once all three slots hold other hashes, no
        // preset is used.
        for (int i = 0; i < PRESET_MATRIX_LAYOUT.Length; i++) {
            int day = gd.GetIntInArray("daily_challenge_day_hashes", i);
            if (day == 0) { // not assigned
                gd.SetIntInArray("daily_challenge_day_hashes", i, dayHash);
                day = dayHash;
            }
            if (day == dayHash) {
                presetMatrixLayout = PRESET_MATRIX_LAYOUT[i];
                targetScore = PRESET_TARGET_SCORE[i];
                targetDifficulty = E;
                // Only slot 0 can request the first-round guide; it is cancelled below if the
                // guide was finished before.
                mGuideOn |= i == 0;
                ShowGuideProp(i);
                mAwingChestEnable &= i >= 2;
                break;
            } else {
                // Runs for every slot that does not match, before the loop reaches a matching or
                // empty slot, and restores the normal prop panel: prices shown, regular icons, and
                // states set from the current coins.
                mShowGuideProps = false;
                SceneUtil.FindChild(gameObject, "props").SetActive(true);
                SceneUtil.SetImage(m_IconTime, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_time 1", true));
                SceneUtil.SetImage(m_IconShuffle, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_shuffle 1", true));
                SceneUtil.SetImage(m_IconHint, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_hint", true));
                m_PriceTime.SetActive(true);
                m_PriceShuffle.SetActive(true);
                m_PriceHint.SetActive(true);
                setPropTimeState(2);
                setPropShuffleState(2);
                updatePropTextColor(gd.GetInt("coins"));
            }
        } // for 3 entry

        // The persisted flag set by FinishGuide means the guide is shown at most once per install
        // of this data.
        mGuideOn &= !gd.GetBool("daily_challenge_guide_finish");
        mDayHash = dayHash;
        mTargetDifficulty = targetDifficulty;
        mTargetScore = targetScore;
        m_TargetScoreText.text = string.Empty + targetScore;
        mRestTime = m_GameTime;
        mGameOver = false;
        mTargetDialogShown = false;
        // The layer starts paused; OnTranslucentShow clears this flag, and the clock also waits
        // for mTargetDialogShown.
        mLayerPausing = true;
        SetCountDownState(COUNT_DOWN_NORMAL);
        m_TimeUpAnimator.gameObject.SetActive(false);
        UpdateTimeText();
        mScore = 0;
        UpdateScoreBar();
        m_LetterMatrix.onLetterMatrixWordRemoved = OnWordRemoved;
        m_LetterMatrix.onLetterMatrixStopFalling = OnLetterMatrixStopFalling;
        m_LetterMatrix.onLetterMatrixNoHint = OnLetterMatrixNoHint;
        m_LetterMatrix.onLetterMatrixWordFailed = OnLetterMatrixWordFailed;
        m_LetterMatrix.m_Seed = dayHash;
        m_LetterMatrix.SetHintVisible(false);
        // Odd days use a 6-row by 5-column grid and even days use 7 by 6; day 1 is therefore 6x5
        // EASY.
        if (dayOfMonth % 2 != 0) {
            m_LetterMatrix.m_Rows = 6;
            m_LetterMatrix.m_Cols = 5;
        } else {
            m_LetterMatrix.m_Rows = 7;
            m_LetterMatrix.m_Cols = 6;
        }
        // A null layout on non-preset days leaves the matrix to build its letters from m_Seed,
        // which was just set to the day hash.
        m_LetterMatrix.StartGame(presetMatrixLayout);
        // With the guide on, the target dialog is deferred until FinishGuide, so the clock stays
        // stopped for the whole guide.
        if (mGuideOn) {
            mGuideState = 0;
            ShowNextGuide();
        } else {
            ShowTargetDialog();
        }

        // The key joins rows, "*", cols and the difficulty text, so day 2 gives "7*6NORMAL" and
        // tab id 2, and day 1 gives "6*5EASY" and tab id 4. Unmatched keys keep the previous id.
        switch (m_LetterMatrix.m_Rows + "*" + m_LetterMatrix.m_Cols + mTargetDifficulty){
            case "7*6EASY":
                mDifficultyTabId  = 1;
                break;
            case "7*6NORMAL":
                mDifficultyTabId = 2;
                break;
            case "7*6HARD":
                mDifficultyTabId = 3;
                break;
            case "6*5EASY":
                mDifficultyTabId = 4;
                break;
            case "6*5NORMAL":
                mDifficultyTabId = 5;
                break;
            case "6*5HARD":
                mDifficultyTabId = 6;
                break;
            default:
                break;
        }
        AppUtils.Upload101("word_daily_start", mScore + string.Empty, string.Empty, mDifficultyTabId, true);

        // Round flags reset for the new game; mUseTimeProp limits the time prop to one use per
        // round.
        mUseTimeProp = false;
        mHasPlayTargetMusic = false;
        mFirstSelectWord = true;
        mHasShowLast10seconds = false;
        mCorrectWordSuccessive = 0;
    }

    private void ShowTargetDialog()
    {
        // Shows the date, difficulty and target; confirming it starts the clock, then starts the
        // props tutorial and the chest timer where they apply.
        GameObject prefab = ResourceManager.LoadPrefab("UIRes/Dialog/DailyChallengeTargetScore");
        Dialog dialog = m_GameMain.AddLayer(prefab) as Dialog;
        if (dialog == null) {
            return;
        }
        dialog.m_GameMain = m_GameMain;
        int month = ChallengeCalendar.GetMonthFromHash(mDayHash);
        int day = ChallengeCalendar.GetDayFromHash(mDayHash);
        // For example, month short name plus a space plus the day number.
        string dateText = ChallengeCalendar.GetMonthShortName(month) + " " + day;
        SceneUtil.SetText(SceneUtil.FindChild(dialog.gameObject, "date_text"), dateText);
        SceneUtil.SetText(SceneUtil.FindChild(dialog.gameObject, "difficulty"), mTargetDifficulty);
        SceneUtil.SetText(SceneUtil.FindChild(dialog.gameObject, "target_score"), string.Empty + mTargetScore);
        // Any click that reaches the listener confirms the dialog, whichever child was clicked.
        dialog.listener = delegate(Dialog clickedDialog, GameObject go) {
            mTargetDialogShown = true;
            dialog.Dissmiss();
            if (mShowGuideProps) {
                ShowGuideProp1();
            }
            if (mAwingChestEnable) {
                StartAwingChestTimer(mDayHash);
            }
        };
    }

    /// <summary>
    /// fromApp picks the flag: app pause and resume set mAppPausing, while covering layers set
    /// mLayerPausing, so resuming the app does not unpause a covered layer.
    /// </summary>
    public void SetPausing(bool pause, bool fromApp)
    {
        if (fromApp) {
            mAppPausing = pause;
        } else {
            mLayerPausing = pause;
        }
    }

    // Update is called once per frame
    public void Update()
    {
        if (mGameOver) {
            return;
        }
        bool pausing = mAppPausing || mLayerPausing;
        // The clock ticks only when unpaused, after the target dialog is confirmed, and while time
        // remains; once time reaches 0, mGameOver stops all later Update work.
        if (!pausing && mTargetDialogShown
                && mRestTime > 0) 
        {
            float restTime0 = mRestTime;
            mRestTime -= Time.deltaTime;
            mRestTime = Mathf.Max(mRestTime, 0);
            mGameOver = mRestTime <= 0;
            UpdateTimeText();
            // Thresholds compare truncated seconds before and after this frame's step, so each
            // fires once when crossed. For example, 61.02 to 60.99 is 61 to 60 and switches to the
            // one-minute state.
            if ((int)restTime0 > 60 && (int)mRestTime <= 60) {
                SetCountDownState(COUNT_DOWN_REST_1_MIN);
            } else if ((int)restTime0 > 5 && (int)mRestTime <= 5) {
                SetCountDownState(COUNT_DOWN_REST_5_SEC);
            }
            // Plays one tick for each whole second from 5 down to 1 crossed in this frame; a frame
            // longer than a second can play several.
            for (int i = 1; i <= 5; i++) {
                if ((int)restTime0 > i && (int)mRestTime <= i) {
                    GameMain.PlaySound("daily_challenge_last_5seconds");
                }
            }
            // The truncated value reaches 0 once less than one second remains, so the time-up
            // state, sound and animator start while mRestTime is still above 0.
            if ((int)restTime0 > 0 && (int)mRestTime <= 0) {
                SetCountDownState(COUNT_DOWN_TIME_UP);
                GameMain.PlaySound("daily_challenge_time_out");
                m_TimeUpAnimator.gameObject.SetActive(true);
            }

            // Tutorial step 3 appears once, at or below 20 seconds, and clearing mShowGuideProps
            // makes it one-shot and unlocks the time-prop click.
            if (mRestTime <= 20 && mShowGuideProps) {
                setPropTimeState(4);
                ShowGuideProp3();
                mShowGuideProps = false;
            }
        }
    } // Update

    private void UpdateTimeText()
    {
        // Truncates to whole seconds: 125.7 shows as "2:05".
        int mins = (int)mRestTime / 60;
        int secs = (int)mRestTime % 60;
        if (m_RestTimeText != null) {
            m_RestTimeText.text = string.Format("{0:D}:{1:D2}", mins, secs);
        }
    }

    private void UpdateScoreBar()
    {
        // Integer percentage capped at 100: a score of 120 against 150 gives 80, and 200 against
        // 150 gives 133, capped to 100. mTargetScore must be nonzero.
        int progress = Mathf.Min(mScore * 100 / mTargetScore, 100);
        m_ScoreBar.SetProgress(progress);
        if (m_ScoreText != null) {
            m_ScoreText.text = string.Empty + mScore;
        }
    }

    public override void OnClick(GameObject go)
    {
        switch (go.name) {
            // Editor-only path: grid size comes from the two dropdowns. Numeric seed text becomes
            // the matrix seed with no preset; other text is passed to the matrix as the layout
            // itself.
            case "editor_play":
            {
                int rows = 8;
                Dropdown rowDropdown = SceneUtil.FindChild(gameObject, "row_dropdown").GetComponent<Dropdown>();
                int.TryParse(rowDropdown.options[rowDropdown.value].text, out rows);
                int cols = 7;
                Dropdown colDropdown = SceneUtil.FindChild(gameObject, "col_dropdown").GetComponent<Dropdown>();
                int.TryParse(colDropdown.options[colDropdown.value].text, out cols);
                m_LetterMatrix.m_Rows = rows;
                m_LetterMatrix.m_Cols = cols;
                int seed = 0;
                if (int.TryParse(m_SeedText.text, out seed)) {
                    m_LetterMatrix.m_Seed = seed;
                    m_LetterMatrix.StartGame(null);
                } else {
                    m_LetterMatrix.StartGame(m_SeedText.text);
                }
                break;
            }
            case "prop_time" : 
            case "Item_time" :

                // 新手引导时没有反应
                if (mShowGuideProps) {
                    return;
                }
                if (GuideProps3 != null) {
                    GuideProps3.Dissmiss();
                    GuideProps3 = null;
                }
                // Works only while time remains and only once per round because of mUseTimeProp.
                if (mRestTime > 0 && !mUseTimeProp) {
                    if (mFreeTimeProps) {
                        // A cost of 0 always passes for a non-negative balance; it only refreshes
                        // the coin text and prop states.
                        ConsumeCoin(0);
                        // The time added later is measured from this snapshot. For example, a
                        // click at 42.5 s with the animation ending at 40.0 s sets the clock to
                        // 102.5 s, so the animation time is not charged.
                        mRestTimeOnAddTime = mRestTime;
                        SetCountDownState(COUNT_DOWN_ADD_TIME);
                        mFreeTimeProps = false;
                        mUseTimeProp = true;
                        mShowGuideProps = false;
                        SceneUtil.SetImage(m_IconTime, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_time 1", true));
                        m_PriceTime.SetActive(true);
                        setPropTimeState(3);
                        return;
                    }

                    // A reward-video free use is checked first, and the || stops coins from being
                    // charged when it is free.
                    if (m_PropTimeFree.m_IsFree || ConsumeCoin(m_TimeCost)) {
                        mRestTimeOnAddTime = mRestTime;
                        SetCountDownState(COUNT_DOWN_ADD_TIME);
                        if (m_PropTimeFree.m_IsFree) {
                            Debug.Log("prop_time  点击");
                            m_PropTimeFree.Dismiss();
                            mAnimatorTime.enabled = true;
                        }
                        mUseTimeProp = true;
                        setPropTimeState(3);
                    } else {
                        // Not enough coins: the shop opens instead, and the prop stays unused.
                        ShowShop();
                    }
                }
                AppUtils.Upload101("word_daily_prop", string.Empty, string.Empty, 1, true);
                break;
            case "prop_shuffle" : 
            case "Item_shuffle" : 

                if (GuideProps2 != null) {
                    GuideProps2.Dissmiss();
                    GuideProps2 = null;
                }
                // Nothing happens, apart from the upload, when the matrix reports that it cannot
                // shuffle.
                if (m_LetterMatrix.CanShuffle()) {
                    // Tutorial free shuffle: used once, restores the regular icon and price, and
                    // returns before the analytics upload.
                    if (mFreeShuffleProps) {
                        ConsumeCoin(0);
                        m_LetterMatrix.ShuffleLetters();
                        mFreeShuffleProps = false;
                        SceneUtil.SetImage(m_IconShuffle, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_shuffle 1", true));
                        m_PriceShuffle.SetActive(true);
                        return;
                    }

                    if (m_PropShuffleFree.m_IsFree || ConsumeCoin(m_ShuffleCost)) {
                        m_LetterMatrix.ShuffleLetters();
                        if (m_PropShuffleFree.m_IsFree) {
                            m_PropShuffleFree.Dismiss();
                            mAnimatorShuffle.enabled = true;
                        }
                    } else {
                        ShowShop();
                    }
                }
                AppUtils.Upload101("word_daily_prop", string.Empty, string.Empty, 2, true);
                break;
            case "prop_hint" : 
                // Clicking hint while tutorial step 1 is open closes that step and sets the
                // shuffle animator to state 3.
                if (GuideProps1 != null) {
                    GuideProps1.Dissmiss();
                    GuideProps1 = null;
                    setPropShuffleState(3);
                }
                if (m_LetterMatrix.CanHint()) {
                    // Tutorial free hint: the flag is cleared first so a second click is charged
                    // normally.
                    if (mFreeHintProps) {
                        mFreeHintProps = false;
                        SceneUtil.SetImage(m_IconHint, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_hint", true));
                        m_PriceHint.SetActive(true);
                        ConsumeCoin(0);
                        m_LetterMatrix.Hint(false);
                        m_LetterMatrix.SetHintVisible(true);
                        return;
                    }
                    
                    if (m_PropHintFree.m_IsFree || ConsumeCoin(m_HintCost)) {
                        m_LetterMatrix.Hint(false);
                        m_LetterMatrix.SetHintVisible(true);
                        if (m_PropHintFree.m_IsFree) {
                            m_PropHintFree.Dismiss();
                        }
                    } else {
                        ShowShop();
                    }
                }
                AppUtils.Upload101("word_daily_prop", string.Empty, string.Empty, 3, true);
                break;
            case "pause" : 
                OnBackPressed();
                break;
            case "coin_add":
                ShowShop();
                break;
            case "AwingChest(Clone)" :
                // Instantiate names the chest clone after its prefab with "(Clone)" appended;
                // ShowAwingChest routes its clicks to this method, so mAwingChest is already set
                // here.
                AwingChestController controler = mAwingChest.GetComponent<AwingChestController>();
                ShowAwingChestDialog(AdManager.VIDEO_ENTRANCE_MATRIXMODE_AWING_CHEST, controler);
                break;
            default:
                break;
        }
    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what) {
            case MsgCode.MSG_DAILY_CHALLENGE_START_GAME:
                // arg1 of the start message carries the day hash.
                StartGame(msg.arg1);
                return true;
        }
        return false;
    }

    public override void OnBackPressed()
    {
        PushLayer("DailyChallengePause");
    }

    private void OnTimeUpAnimationEnd()
    {

        m_TimeUpAnimator.gameObject.SetActive(false);
        OnGameOver();
    }

    private void OnGameOver()
    {
        // The message carries the score as arg1, the target as arg2 and the day hash as a string;
        // the tab id goes in extra as text.
        Message msg = Message.Obtain(MsgCode.MSG_ON_DAILY_CHALLENGE_COMPLETE_SHOW, mScore, mTargetScore, mDayHash.ToString());
        msg.extra = mDifficultyTabId+string.Empty;
        m_GameMain.PushLayer("DailyChallengeComplete", msg);
    }

    /// <summary>
    /// LetterMatrix callback for an accepted word; it returns the points earned. count*(count-2)*8
    /// gives 3 letters 24, 4 letters 64, 5 letters 120 and 6 letters 192. During the guide it adds
    /// and returns 0.
    /// </summary>
    private int OnWordRemoved(string word)
    {
        int score = 0;
        if (!mGuideOn) { // score not changed if guiding
            int count = word.Length;
            score = count * (count - 2) * 8;
            mScore += score;
            UpdateScoreBar();
        }
        // Hides any shown hint once a word is taken, and closes the current guide step so the next
        // one can open after the matrix stops falling.
        m_LetterMatrix.SetHintVisible(false);
        ShowMotivateWord(word);
        if (mGuideDialog != null) {
            mGuideDialog.Dissmiss();
            mGuideDialog = null;
        }
        // The thumb icons track whether the score has reached the target, and they are refreshed
        // after each word.
        if (mScore >= mTargetScore) {
            SceneUtil.FindChild(gameObject, "thumb_success").SetActive(true);
            SceneUtil.FindChild(gameObject, "thumb_fail").SetActive(false);
        }else {
            SceneUtil.FindChild(gameObject, "thumb_success").SetActive(false);
            SceneUtil.FindChild(gameObject, "thumb_fail").SetActive(true);
        }

        if (mShowGuideProps) {
            mPropGuideSuccessWord++;
            // Only an exact match with 2 opens step 2, so later words do not open it again.
            if (mPropGuideSuccessWord == 2) {
                ShowGuideProp2();
            }
        }
        
        return score;
    }

    /// <summary>
    /// Each time the letters settle, the guide moves one step forward; ShowNextGuide ignores this
    /// when the guide is off.
    /// </summary>
    private void OnLetterMatrixStopFalling()
    {
        ShowNextGuide();
    }

    private void OnLetterMatrixNoHint()
    {
        // Ends the round at once: the time-up animation is skipped, and Update stops because
        // mGameOver is set.
        mGameOver = true;
        OnGameOver();
    }

    /// <summary>
    /// Deducts only when the balance covers the cost, and then updates the stored coins, the coin
    /// label and the prop states; otherwise it returns false and changes nothing.
    /// </summary>
    private bool ConsumeCoin(int costCoin)
    {
        GameData gd = GameData.GetInstance();
        int coinNumber = gd.GetInt("coins");
        if (coinNumber >= costCoin) {
            gd.SetInt("coins", coinNumber - costCoin);
            SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"),
                string.Empty + (coinNumber - costCoin));
            updatePropTextColor(coinNumber - costCoin);
            return true;
        }
        return false;
    }

    private void ShowNextGuide()
    {
        if (!mGuideOn) return;

        // Incremented before showing, so StartGame's reset to 0 makes the first dialog step 1.
        mGuideState++;
        mGuideDialog = MatrixModeGuideDialog.ShowGuideDialog(mGuideState, this, m_LetterMatrix,
            OnGuideDialogClick);
    }

    /// <summary>
    /// Persists completion so StartGame never turns the guide on again, then shows the target
    /// dialog that starts the clock.
    /// </summary>
    private void FinishGuide()
    {
        if (mGuideDialog != null) {
            mGuideDialog.Dissmiss();
            mGuideDialog = null;
        }
        mGuideOn = false;
        GameData gd = GameData.GetInstance();
        gd.SetBool("daily_challenge_guide_finish", true);
        ShowTargetDialog();
    }

    private void OnGuideDialogClick(Dialog dialog, GameObject go)
    {
       if (go.name == "button_positive") {
            FinishGuide();
        }
    }

    public void OnGuideDialogBackPressed()
    {
        // Back only ends the guide from step 5 onward; earlier steps ignore it.
        if (mGuideState >= 5) { // 如果是时间的tip上面，则可以QUIT
            FinishGuide();
        }
    }

    public override void OnShow()
    {
        AdManager.ShowBanner();
        GameData gd = GameData.GetInstance();
        int coinNumber = gd.GetInt("coins");
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"),
            string.Empty + coinNumber);
        GameMain.PlayBgm("daily_challenge_bgm");
        // Any free props from reward videos are cleared each time this layer is shown.
        ClearFreePropState();
    }
    
    /// <summary>
    /// Only the "coin" type is handled. Above 5 coins, the excess is added at once and 5 are
    /// animated: 12 adds 7 now and 5 as they land.
    /// </summary>
    public void OnRedeem(string type, int value)
    {
        switch(type){
            case "coin":
                int playCount = value;
                if (value > 5) {
                    CoinUtil.AddCoin(value - 5, m_CoinText);
                    playCount = 5;
                }
                CoinUtil.PlayAwingCoinAnim(gameObject, m_CoinIcon, m_AwingCoin,
                        playCount, OnAwingCoinReach);
                break;
        }
    }

    private void OnAwingCoinReach(bool playSound, int entrance, bool lastCoin)
    {
        // Only entrance 0 adds a coin, one per animated coin that arrives.
        if (entrance != 0) return;
        CoinUtil.AddCoin(1, playSound, m_CoinText);
    }

    public override void OnTranslucentShow()
    {
        SetPausing(false, false);
        SupportMain.CheckRedeem(m_GameMain, OnRedeem);
    }

    public override void OnTranslucentHide()
    {
        SetPausing(true, false);
    }

    public override void OnAppResume(float pauseDuration)
    {
        // App pause and resume change the pause state only while this layer is visible.
        if (IsVisible()) {
            SetPausing(false, true);
        }
    }

    public override void OnAppPause()
    {
        if (IsVisible()) {
            SetPausing(true, true);
        }
    }

    private void ShowShop()
    {
        PushLayer("Shop");
        AppUtils.Upload101WithEntrance("word_shop_enter", string.Empty, "6");
    }

    private void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy){
        // Refreshes the coin label only for user purchases that add coins.
        if (userBuy && addCoin > 0) {
            UpdateCoinText();
        }
    }
    private void UpdateCoinText(){
        GameData gd = GameData.GetInstance();
        int coinNumber = gd.GetInt("coins");
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"),
            string.Empty + coinNumber);
    }
    private void OnDestroy(){
        BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
        AdManager.RemoveADUpdateListener(OnADUpdate);
    }

    /// <summary>
    /// Picks at most one encouragement per word, in priority order: first word, first word at 10 s
    /// or less, 6 or more letters, exactly 5 letters, fifth counted word, target reached, else the
    /// plain success sound. During the guide only the success sound plays.
    /// </summary>
    private void ShowMotivateWord(string word) {
        if (mGuideOn) {
            GameMain.PlaySound("daily_challenge_success");
            return;
        }

        int rewardWordType = -1;
        // Counted before the branches, and reset only by the five-word reward. If word 5 is a
        // 6-letter word, the five-word reward goes to the next shorter word, at count 6.
        mCorrectWordSuccessive ++;

        if (mFirstSelectWord == true) {
            rewardWordType = REWARD_WORD_TYPE_FIRST_WORD;
            mFirstSelectWord = false;
            MotivateWordUtil.ShowMotivateWord(rewardWordType, gameObject, m_RewardWordBg, m_RewardWord);
            return;
        }
        
        if ( mRestTime <= 10 && mHasShowLast10seconds == false) {
            mHasShowLast10seconds = true;
            rewardWordType = REWARD_WORD_TYPE_LAST_WORD;
            MotivateWordUtil.ShowMotivateWord(rewardWordType, gameObject, m_RewardWordBg, m_RewardWord);
            return;
        }


        if ( word.Length >= 6 ) {
            rewardWordType = REWARD_WORD_TYPE_LETTER_MAX;
            MotivateWordUtil.ShowMotivateWord(rewardWordType, gameObject, m_RewardWordBg, m_RewardWord);
            return;
        }

        if ( word.Length == 5 ) {
            rewardWordType = REWARD_WORD_TYPE_SPECIAL_WORD;
            MotivateWordUtil.ShowMotivateWord(rewardWordType, gameObject, m_RewardWordBg, m_RewardWord);
            return;
        }

        if ( mCorrectWordSuccessive >= 5  ) {
            rewardWordType = REWARD_WORD_TYPE_FINISH_FIVE_WORD;
            mCorrectWordSuccessive = 0;
            MotivateWordUtil.ShowMotivateWord(rewardWordType, gameObject, m_RewardWordBg, m_RewardWord);
            return;
        }

        // The word that first reaches the target plays the target sound instead of the success one.
        if (mScore >= mTargetScore && !mHasPlayTargetMusic) {
            // If the word that reaches the target wins a reward above, this flag stays false and a
            // later word plays the target sound.
            mHasPlayTargetMusic = true;
            GameMain.PlaySound(ResourceDef.MUSIC_DAILY_CHALLENGE_TARGET);
            return;
        }

        if ( rewardWordType == -1) {
            GameMain.PlaySound("daily_challenge_success");
            return;
        }
    }
    
    private void OnLetterMatrixWordFailed(string word) {

        GameMain.PlaySound("daily_challenge_error");
    }

    private void SetCountDownState(int state) {
        // The integer selects the animation and the trigger makes the animator take it at once;
        // both are needed.
        m_CountDownAnimator.SetInteger("state", state);
        m_CountDownAnimator.SetTrigger("state_trigger");
    }

    //TimeProp : 1点击不可用 正常状态; 2灰黑色不可用; 3 点击后暗下来 
    private void setPropTimeState(int state) {
        // The trigger name differs from the shuffle animator's, so each prop animator must define
        // its own trigger.
        mAnimatorTime.SetInteger("state", state);
        mAnimatorTime.SetTrigger("time_state_trigger");
    }

    //ShuffleProp : 1点击可用 正常状态; 2灰黑色不可用
    private void setPropShuffleState(int state) {
        mAnimatorShuffle.SetInteger("state", state);
        mAnimatorShuffle.SetTrigger("shuffle_state_trigger");
    }

    /// <summary>
    /// Sets the prop panel for preset slot i. Slot 0 hides the panel until the first guide is done.
    /// Slot 1 runs the free-props tutorial only the first time and saves that at once. Any other
    /// slot shows normal prices and states.
    /// </summary>
    private void ShowGuideProp(int i)
    {
        GameData gd = GameData.GetInstance();
        if (i == 0) {
            SceneUtil.FindChild(gameObject, "props").SetActive(gd.GetBool("daily_challenge_guide_finish"));
            mShowGuideProps = false;
            SceneUtil.SetImage(m_IconTime, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_time 1", true));
            SceneUtil.SetImage(m_IconShuffle, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_shuffle 1", true));
            SceneUtil.SetImage(m_IconHint, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_hint 1", true));
            // 取消免费体验时价格显示后恢复价格显示
            m_PriceTime.SetActive(true);
            m_PriceShuffle.SetActive(true);
            m_PriceHint.SetActive(true);
        } else {
            SceneUtil.FindChild(gameObject, "props").SetActive(true);

            if (i == 1){
                if (!gd.GetBool("daily_challenge_prop_guide", false)) {
                    mShowGuideProps = true;
                    // Saved before the round plays, so replaying this day later shows normal
                    // priced props even if the tutorial was not finished.
                    gd.SetBool("daily_challenge_prop_guide", true);
                    SceneUtil.SetImage(m_IconTime, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_time_free 1", true));
                    SceneUtil.SetImage(m_IconShuffle, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_shuffle_free", true));
                    SceneUtil.SetImage(m_IconHint, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_hint_free", true));
                    setPropShuffleState(3);
                    setPropTimeState(3);
                    mFreeHintProps = true;
                    mFreeShuffleProps = true;
                    mFreeTimeProps = true;

                    // 免费体验时价格不显示
                    m_PriceTime.SetActive(false);
                    m_PriceShuffle.SetActive(false);
                    m_PriceHint.SetActive(false);
                    

                } else {
                    mShowGuideProps = false;
                    setPropShuffleState(2);
                    setPropTimeState(2);
                    m_PriceTime.SetActive(true);
                    m_PriceShuffle.SetActive(true);
                    m_PriceHint.SetActive(true);
                    SceneUtil.SetImage(m_IconTime, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_time 1", true));
                    SceneUtil.SetImage(m_IconShuffle, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_shuffle 1", true));
                    SceneUtil.SetImage(m_IconHint, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_hint", true));
                    updatePropTextColor(gd.GetInt("coins"));
                }
            } else{ 
                mShowGuideProps = false;
                setPropShuffleState(2);
                setPropTimeState(2);
                m_PriceTime.SetActive(true);
                m_PriceShuffle.SetActive(true);
                m_PriceHint.SetActive(true);
                SceneUtil.SetImage(m_IconTime, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_time 1", true));
                SceneUtil.SetImage(m_IconShuffle, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_shuffle 1", true));
                SceneUtil.SetImage(m_IconHint, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_hint", true));
                updatePropTextColor(gd.GetInt("coins"));
            }

        }
    }

    private void ShowGuideProp1()
    {
        if (mShowGuideProps) {
            // Step 1 of the props tutorial, opened after the target dialog; its positive button
            // leads to step 2.
            GuideProps1 = GeneralDialog.ShowGeneralDialog("MatrixModeGuideProps1",
                m_GameMain);
            SceneUtil.SetImage(m_PropTime, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_time_gray", true));
            RectTransform rt = SceneUtil.FindChild(GuideProps1.gameObject, "gray").
                GetComponent<RectTransform>();
            // Dims everything around the dialog's "gray" child with a semi-transparent mask so
            // that area is highlighted.
            GuideProps1.AddMaskAround(rt, Vector2.zero, "0x7F000000");
            GuideProps1.listener = delegate(Dialog dialog, GameObject go) {
                switch (go.name) {
                    case "button_positive":
                        GuideProps1.Dissmiss();
                        GuideProps1 = null;
                        ShowGuideProp2();
                        break;
                    default:
                        break;
                }
            };
        }
    }

// 引导2
    private void ShowGuideProp2()
    {
        // Step 2, opened from step 1's button or after the second word during the tutorial; a
        // shuffle click also closes it.
        GuideProps2 = GeneralDialog.ShowGeneralDialog("MatrixModeGuideProps2",
            m_GameMain);
        if (mShowGuideProps) {
            setPropShuffleState(4);
        }
        RectTransform rt = SceneUtil.FindChild(GuideProps2.gameObject, "gray").
            GetComponent<RectTransform>();
        GuideProps2.AddMaskAround(rt, Vector2.zero, "0x7F000000");
        GuideProps2.listener = delegate(Dialog dialog, GameObject go) {
            switch (go.name) {
                case "button_positive":
                    GuideProps2.Dissmiss();
                    GuideProps2 = null;
                    break;
                default:
                    break;
            }
        };
    }

// 引导3
    private void ShowGuideProp3()
    {
        // Step 3, opened by Update at 20 seconds left; clicking the time prop closes it, and the
        // click then proceeds because Update has cleared mShowGuideProps.
        GuideProps3 = GeneralDialog.ShowGeneralDialog("MatrixModeGuideProps3",
            m_GameMain);
        RectTransform rt = SceneUtil.FindChild(GuideProps3.gameObject, "gray").
            GetComponent<RectTransform>();
        GuideProps3.AddMaskAround(rt, Vector2.zero, "0x7F000000");
        GuideProps3.listener = delegate(Dialog dialog, GameObject go) {
            switch (go.name) {
                case "button_positive":
                    GuideProps3.Dissmiss();
                    GuideProps3 = null;
                    break;
                default:
                    break;
            }
        };
    }

    /// <summary>
    /// Overload without arguments that reads the stored balance; it is the form assigned as a
    /// free-prop onDismiss callback.
    /// </summary>
    private void updatePropTextColor()
    {
        GameData gd = GameData.GetInstance();
        updatePropTextColor(gd.GetInt("coins"));
    }

    /** 灰掉不能用的道具 */
    private void updatePropTextColor(int restCoin)
    {
        // The hint price turns red below 30 coins; the hint prop has no state animator.
        SceneUtil.FindChild(m_PriceHint, "hint_price_text").GetComponent<Text>().color 
            = ColorUtil.HexToColor(restCoin < m_HintCost ? "#ff1a1a" : "#ffffff");
        // The time prop animator changes only while its tutorial free use and its once-per-round
        // use are both unspent; otherwise its current state is kept.
        if (restCoin < m_TimeCost && !mFreeTimeProps && !mUseTimeProp) {
            setPropTimeState(1);
        } else if (restCoin >= m_TimeCost && !mFreeTimeProps && !mUseTimeProp) {
            setPropTimeState(2);
        }

        if (restCoin < m_ShuffleCost){
            setPropShuffleState(1);
        } else{
            setPropShuffleState(2);
        }
    }

    private void OnAddTimeAnimationEnd()
    {
        // Uses the snapshot taken at click time, so the clock does not go down during the add-time
        // animation.
        mRestTime = mRestTimeOnAddTime + m_PropAddTime;
        UpdateTimeText();
    }

    public override bool OnBannerChange(int bannerHeight)
    {
        RectTransform rtProps = SceneUtil.FindChildRectTransform(transform, "props");
        RectTransform rtMatrix = SceneUtil.FindChildRectTransform(transform, "letter_matrix");
        // Without a banner, the prop row moves down to y = -54 and the matrix top inset becomes
        // 142; with a banner, they are 0 and 118.
        if (bannerHeight <= 0) {
            rtProps.anchoredPosition = new Vector2(rtProps.anchoredPosition.x, -54);
            rtMatrix.offsetMax = new Vector2(rtMatrix.offsetMax.x, -142);
        } else {
            rtProps.anchoredPosition = new Vector2(rtProps.anchoredPosition.x, 0);
            rtMatrix.offsetMax = new Vector2(rtMatrix.offsetMax.x, -118);
        }
        return true;
    }

    private void ShowAwingChest()
    {
        GameData gd = GameData.GetInstance();

        // The chest is made once per layer and parented here; its clicks go to OnClick, where the
        // clone name is matched.
        if (mAwingChest == null) {
            mAwingChest = GameObject.Instantiate(m_AwingChestPrefab, gameObject.transform);
            SceneUtil.AttachNguiButton(mAwingChest, OnClick, false);
        }
        AwingChestController controler = mAwingChest.GetComponent<AwingChestController>();
        controler.m_GameMain = m_GameMain;
    }

    private void ShowAwingChestDialog(int entrance, AwingChestController controler)
    { 
        // The chest animation pauses while the dialog is open; declining restarts it.
        controler.stopAnim();
        GeneralDialog dialog = GeneralDialog.ShowGeneralDialog("MatrixAwingChestDialog", m_GameMain);
        dialog.listener = delegate(Dialog clickedDialog, GameObject go) {
            switch (go.name) {
                case "button_negative" :
                    dialog.Dissmiss();
                    controler.playAnim();
                    break;
                case "button_positive" :
                    dialog.Dissmiss();
                    // The reward itself is given in OnADUpdate when the video reports finish; a
                    // true return here only ends the chest animation.
                    if (m_GameMain.m_AdManager.WatchVideo(entrance, 0, controler)) {
                        controler.OnAnimFinish();
                    }
                    break;
                default:
                    break;
            }
        };

    }

    private void DestroyAwingChest()
    {
        if (mAwingChest == null) {
            return;
        }
        AwingChestController controler = mAwingChest.GetComponent<AwingChestController>();
        controler.OnAnimFinish();
        // Only the reference is dropped, so a later ShowAwingChest makes a new chest.
        mAwingChest = null;
    }
    
    private void StartAwingChestTimer(int dayHash)
    {
        GameData gd = GameData.GetInstance();
        Debug.Log("抽奖 ： StartAwingChestTimer, dayHash = " + dayHash);
        // Skipped once the day's chest reward was earned, and skipped when this object is
        // inactive, because Unity can't start coroutines on inactive objects.
        if (!gd.GetBool("matrix_level_awing_chest_shown_" + dayHash, false) && gameObject.activeInHierarchy) {
            StartCoroutine(WaitAndShowAwingChest(AWING_CHEST_WAIT_TIME));
        }
    }

    private IEnumerator WaitAndShowAwingChest(float waitTime)
    {
        // WaitForSeconds uses scaled time, so the delay stretches if Time.timeScale is lowered.
        yield return new WaitForSeconds(waitTime);
        ShowAwingChest();
    }

    private void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize)
    {
        if (rewardVideoState == AdManager.REWARD_VIDEO_STATE_FINISH) {
            GameData gd = GameData.GetInstance();
            // Any finished reward video marks today's chest as shown, even one started from
            // another entrance, before the entrance check.
            gd.SetBool("matrix_level_awing_chest_shown_" + mDayHash, true);
            Debug.Log("抽奖 ： OnADUpdate, mDayHash = " + mDayHash);
            int entrance = AdManager.videoEntrance;
            if (entrance == AdManager.VIDEO_ENTRANCE_MATRIXMODE_AWING_CHEST) {
                // The random draw is told whether the time prop was already used this round. The
                // chosen prop's state animator is disabled so the free animation controls it, and
                // onDismiss restores the coin-based states.
                switch (RewardPropUtil.GetRewardRandom(mUseTimeProp)) {
                    case RewardPropUtil.REWARD_PROP.PropTime :
                        Debug.Log("have a free time prop");
                        mAnimatorTime.enabled = false;
                        m_PropTimeFree.PlayTurnToFreeAnim();
                        m_PropTimeFree.onDismiss = updatePropTextColor;
                        SceneUtil.SetImage(m_IconTime, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_time", true));
                        break;
                    case RewardPropUtil.REWARD_PROP.PropShuffle :
                        Debug.Log("have a free shuffle prop");
                        mAnimatorShuffle.enabled = false;
                        m_PropShuffleFree.PlayTurnToFreeAnim();
                        m_PropShuffleFree.onDismiss = updatePropTextColor;
                        SceneUtil.SetImage(m_IconShuffle, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_shuffle", true));
                        break;
                    case RewardPropUtil.REWARD_PROP.PropHint :
                        Debug.Log("have a free hint prop");
                        m_PropHintFree.PlayTurnToFreeAnim();
                        m_PropHintFree.onDismiss = updatePropTextColor;
                        SceneUtil.SetImage(m_IconHint, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_hint", true));
                        break;
                    default:
                        break;
                }

            } else {
                return;
            }
        }

    }

    /// <summary>
    /// Ends all free props, turns the state animators back on, and resets prop states from the
    /// stored balance.
    /// </summary>
    private void ClearFreePropState()
    {
        m_PropTimeFree.Dismiss();
        mAnimatorTime.enabled = true;
        m_PropShuffleFree.Dismiss();
        mAnimatorShuffle.enabled = true;
        m_PropHintFree.Dismiss();
        updatePropTextColor();
    }

    // 奖励幸运道具
    private void TestProp(RewardPropUtil.REWARD_PROP value)
    {
        switch (value) {
            case RewardPropUtil.REWARD_PROP.PropTime :
                Debug.Log("抽奖： have a free time prop");
                mAnimatorTime.enabled = false;
                m_PropTimeFree.PlayTurnToFreeAnim();
                m_PropTimeFree.onDismiss = updatePropTextColor;
                SceneUtil.SetImage(m_IconTime, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_time", true));
                break;
            case RewardPropUtil.REWARD_PROP.PropShuffle :
                Debug.Log("抽奖： have a free shuffle prop");
                mAnimatorShuffle.enabled = false;
                m_PropShuffleFree.PlayTurnToFreeAnim();
                m_PropShuffleFree.onDismiss = updatePropTextColor;
                SceneUtil.SetImage(m_IconShuffle, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_shuffle", true));
                break;
            case RewardPropUtil.REWARD_PROP.PropHint :
                Debug.Log("抽奖： have a free hint prop");
                m_PropHintFree.PlayTurnToFreeAnim();
                m_PropHintFree.onDismiss = updatePropTextColor;
                SceneUtil.SetImage(m_IconHint, ResourceManager.LoadSprite("UIRes/GeneralDialog/icon_hint", true));
                break;
            default:
                break;
        }
    }

}
