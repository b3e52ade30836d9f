/*
 * Shows the result screen after a daily challenge attempt. HandleMessage receives score, target,
 * day hash and difficulty, works out a percentage capped at 100, and switches between the failed
 * layout (leave or retry, bar filled by a coroutine) and the completed layout (bar driven by an
 * Animator). It reads the stored best score before saving the new one, so the displayed day score
 * is the higher of the two, then shows the monthly total. On a full score, leaving through the
 * complete button or back returns to the DailyChallenge layer and then sends it a message with the
 * day hash; a purchase listener, added in Start and removed in OnDestroy, refreshes the coin
 * label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;


public class DailyChallengeCompleteMain : LayerMain
{
    public GameObject m_Progressbar;
    public GameObject m_Complete;
    public GameObject m_TryAagin;
    public GameObject m_Leave;
    public GameObject m_StarComplete;
    public GameObject m_StarFail;
    public Text m_TotalPointsText;
    public Text m_TodayPointsText;
    public Text m_TotalText;
    public Text m_TodayText;
    public Material m_StarGrayMaterial;
    public Material m_StarLightMaterial;
    
    
    private int mProgress; // 实际每日挑战成绩百分比
    /// <summary>
    /// Overwritten by each show message; used as the divisor for mProgress.
    /// </summary>
    private int mTargetPoints = 100;

    private int mScore;
    private int mDayHash;
    private int mCurrentDayHash;
    /// <summary>
    /// Current fill step of PlayProgressBar; reset to 0 when the fill finishes so the next show
    /// starts empty.
    /// </summary>
    private int mAnimProgress;
    private int mDifficultyTabId;

    public void Start()
    {
        // Paired with the removal in OnDestroy.
        BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
    }

    /// <summary>
    /// Refreshes the coin label and builds the month label from the en-us full month name cut to
    /// three letters and uppercased.
    /// </summary>
    public override void OnShow()
    {
        int coins = GameData.GetInstance().GetInt("coins");
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), coins.ToString());

        //总分月份显示
        SceneUtil.SetText(m_TotalText.gameObject, "TOTAL SCORE OF " + DateTime.Now.ToString("MMMM", new CultureInfo("en-us")).Substring(0,3).ToUpper()  + ":" );
    }

    public void Update()
    {
        // GetKey reports the held state, so this runs on every frame while Escape stays down.
        if (Input.GetKey(KeyCode.Escape))
        {
            OnBackPressed();
        }
    }

    public override void OnClick(GameObject go)
    {
        switch (go.name)
        {
            case "complete":
                AdManager.ShowFullScreenAd();
                PopToLayer("DailyChallenge");
                //根据_dayHash找到对应天数加星，成绩大于的时候没有切页面加星的动作，再进入挑战的时候重置进度为0
                //在Layer pop了以后再发送加 星星数。
                if (mProgress == 100)
                {
                    // Sent after the pop, so the DailyChallenge layer is on top when it handles
                    // the message.
                    Message msgAddStar = Message.Obtain(
                        MsgCode
                            .MSG_ON_DAILY_CHALLENGE_COMPLETE_HIDE, mDayHash);
                    m_GameMain.DispatchMessage("DailyChallenge", msgAddStar);
                }

                break;
            case "coin_add":
                PushLayer("Shop");
                AppUtils.Upload101WithEntrance("word_shop_enter", string.Empty,
                    ((int) ShopEntrance.DailyChallengeEntrance).ToString());
                break;
            case "try_again":
                AdManager.ShowFullScreenAd();
                // Restarts the same day by pushing the game layer with the day hash.
                Message msgRestart = Message.Obtain(MsgCode
                    .MSG_DAILY_CHALLENGE_START_GAME, mDayHash);
                m_GameMain.PushLayer("MatrixMode", false, msgRestart);
                AppUtils.Upload101("word_daily_replay", string.Empty, string.Empty, mDifficultyTabId, true);
                break;
            case "leave":
                AdManager.ShowFullScreenAd();
                PopToLayer("DailyChallenge");
                break;
        }
    }

    public override void OnBackPressed()
    {
        PopToLayer("DailyChallenge");
        
        // Same full-score message as the complete button, so leaving by back also triggers the
        // DailyChallenge layer's handling.
        if (mProgress == 100)
        {
            Message msgAddStar = Message.Obtain(
                MsgCode
                    .MSG_ON_DAILY_CHALLENGE_COMPLETE_HIDE, mDayHash);
            m_GameMain.DispatchMessage("DailyChallenge", msgAddStar);
        }
    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
            case MsgCode.MSG_ON_DAILY_CHALLENGE_COMPLETE_SHOW:
               
                //进度条显示部分,成绩超过100，显示100%成功
                mScore = msg.arg1;
                mTargetPoints = msg.arg2;
                // Integer percent capped at 100: 45 of 60 gives 4500 / 60 = 75, and 130 of 100
                // gives 100; arg2 must be nonzero or the integer division throws.
                mProgress = Mathf.Min(mScore*100/mTargetPoints, 100);
                // The day hash arrives as the message object and is parsed from its string form.
                mDayHash = int.Parse(msg.obj.ToString());
                mDifficultyTabId = Convert.ToInt32(msg.extra);

                mCurrentDayHash = DailyScoreUtil.DateToDayHash(DateTime.Now);

                GameData gameData = GameData.GetInstance();


                // Below 100 shows the failed layout with a gray star, animated by PlayProgressBar;
                // a full score shows the lit star and uses the Animator instead.
                if (mProgress < 100)
                {
                    
                    //设置界面按钮状态
                    m_Leave.SetActive(true);
                    m_TryAagin.SetActive(true);
                    m_Complete.SetActive(false);
                    m_StarFail.SetActive(true);
                    m_StarComplete.SetActive(false);
                    m_Progressbar.GetComponent<Animator>().enabled = false;

                    //初始化进度条状态
                    SceneUtil.FindChild(m_Progressbar, "bar").GetComponent<Image>().fillAmount = 0;
                    SceneUtil.FindChild(m_Progressbar, "star_success").GetComponent<Image>().material =
                        m_StarGrayMaterial;
                    SceneUtil.FindChild(m_Progressbar, "trail1").SetActive(false);
                    SceneUtil.FindChild(m_Progressbar, "unlockparticle1 (2)").SetActive(false);
                    StartCoroutine(PlayProgressBar());
                }
                else
                {
                    // Counted only for full-score results.
                    gameData.AddInt("daily_challenge_complete_count", 1);
                    //设置界面按钮状态
                    m_Leave.SetActive(false);
                    m_TryAagin.SetActive(false);
                    m_Complete.SetActive(true);
                    m_StarComplete.SetActive(true);
                    m_StarFail.SetActive(false);

                    AppUtils.Upload101("word_daily_win", "" + mScore, string.Empty, mDifficultyTabId, true);
			
                    //初始化进度条状态
                    SceneUtil.FindChild(m_Progressbar, "bar").GetComponent<Image>().fillAmount = 0;
                    SceneUtil.FindChild(m_Progressbar, "star_success").GetComponent<Image>().material =
                        m_StarLightMaterial;
                    SceneUtil.FindChild(m_Progressbar, "trail1").SetActive(true);
                    SceneUtil.FindChild(m_Progressbar, "unlockparticle1 (2)").SetActive(true);
                    // The completed bar is animated by the Animator rather than by
                    // PlayProgressBar.
                    m_Progressbar.GetComponent<Animator>().enabled = true;
                }

                //显示日期信息
                if (mCurrentDayHash == mDayHash)
                {
                    SceneUtil.SetText(m_TodayText.gameObject, "TODAY");
                }
                else
                {
                    // Only the day comes from the hash; the month name is taken from the current
                    // date.
                    int dayOfMonth = ChallengeCalendar.GetDayFromHash(mDayHash);
                    SceneUtil.SetText(m_TodayText.gameObject,
                        DateTime.Now.ToString("MMMM", new CultureInfo("en-us")).Substring(0, 3) + " " + dayOfMonth);
                }

                //保存当前得分，并显示每日挑战分数为最高分（存储的相同结构的key）
                int dailyMaxScore = DailyScoreUtil.GetDailyHightestScore(mDayHash);
                // The best score is read before SaveScore, so this compares against the previous
                // best.
                if (mScore < dailyMaxScore)
                {
                    m_TodayPointsText.text = dailyMaxScore.ToString();
                }
                else
                {
                    m_TodayPointsText.text = mScore.ToString();
                }

                // Saved before reading the monthly total, so the total below can include this
                // attempt.
                DailyScoreUtil.SaveScore(mDayHash, mScore);

                //显示月总分
                m_TotalPointsText.text = DailyScoreUtil.GetMonthlyScore(mDayHash).ToString();

                // Difficulty tabs up to 3 report as group 1, higher tabs as group 2.
                AppUtils.Upload101("word_daily_end ", "" + mScore, string.Empty, mDifficultyTabId <= 3 ? 1 : 2, true);
                break;
        }

        return true;
    }


    
//当购买完成的时候更新金币显示ui
    private void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy)
    {
        // The label is refreshed only for user purchases that added coins.
        if (userBuy && addCoin > 0)
        {
            UpdateCoinText();
        }
    }
    
    //更上金币显示值
    private void UpdateCoinText()
    {
        GameData gameData = GameData.GetInstance();
        int coin = gameData.GetInt("coins");
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), "" + coin);
    }

    private void OnDestroy()
    {
        // Removes the listener so the billing manager does not keep calling into a destroyed
        // screen.
        BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
    }

    IEnumerator PlayProgressBar()
    {
        while (true)
        {
            // Runs from 0 to mProgress inclusive, e.g. 75 gives 76 steps of 0.02 s, about 1.5 s.
            if (mAnimProgress > mProgress)
            {
                mAnimProgress = 0;
                break;
            }
            
            // fillAmount takes 0–1, so the percent step is divided by 100.
            SceneUtil.FindChild(m_Progressbar, "bar").GetComponent<Image>().fillAmount = mAnimProgress / 100f;
            mAnimProgress ++;
            yield return new WaitForSeconds(0.02f);
        }
    }
    
}
