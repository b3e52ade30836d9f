/*
 * Shows star progress toward three daily-challenge chests on a 0–100 bar and pays coin rewards
 * when the bar passes a chest. A persisted star count is mapped piecewise to bar progress;
 * AddStars animates the bar up one unit at a time, and ChechChests fires each chest once when its
 * exact progress point is reached. Each chest's coins are split into an immediate grant plus five
 * flying coins that add one each on arrival, and mCoinAnimPlaying stays true while those coins
 * fly. After a gain the stored count wraps modulo the third threshold, so a full cycle restarts
 * from zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DailyChallengeChestsController : MonoBehaviour
{
    private const int PROGRESS_ADD = 1;
   

    //进度条显示份数是0-100,宝箱对应的进度点为最终值，那么宝箱对应的进度条的进度条份数要进行相应变化，进度间隔是10，下一个宝箱间隔8，在下一个是19
    private const int CHESTS_OPEN_SCORE_FIRST = 3;
    private const int CHESTS_OPEN_SCORE_SECOND = 7;
    private const int CHESTS_OPEN_SCORE_THREE = 9;

    /// <summary>
    /// Bar positions of the chests at 3, 7 and 9 stars; the segments cost 10, 8 and 19 progress per
    /// star.
    /// </summary>
    private const int CHESTS_OPEN_PROGRESS_FIRST = 30;
    private const int CHESTS_OPEN_PROGRESS_SECOND = 62;
    private const int CHESTS_OPEN_PROGRESS_THREE = 100;

    /// <summary>
    /// Total coins per chest; five of them arrive one by one through OnCoinReach.
    /// </summary>
    private const int CHESTS_OPEN_COIN_REWARD_FIRST = 20;
    private const int CHESTS_OPEN_COIN_REWARD_SECOND = 50;
    private const int CHESTS_OPEN_COIN_REWARD_THREE = 125;

    public MaskProgressBar m_MaskProgressBar;
    public GameObject m_Chest1;
    public Sprite m_Chest1Open;
    public Sprite m_Chest1Close;
    public GameObject m_Chest2;
    public Sprite m_Chest2Open;
    public Sprite m_Chest2Close;
    public GameObject m_Chest3;
    public Sprite m_Chest3Open;
    public Sprite m_Chest3Close;

    public GameObject m_AwingCoinPrefab;
    public Text m_CoinText;
    public GameObject m_CoinIcon;


    private GameData mGameData;

    private bool mCoinAnimPlaying;

    // Use this for initialization
    void Start()
    {
        mGameData = GameData.GetInstance();
        // The bar is placed directly, without animation, from the saved count.
        int starsNum = mGameData.GetInt("daily_challenge_stars_num", 0);
        int progress = StarsNumToProgress(starsNum);
        m_MaskProgressBar.SetProgress(progress);
        mCoinAnimPlaying = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnShow(int starsNum)
    {
        if (mGameData == null)
        {
            mGameData = GameData.GetInstance();
        }

        initChests(starsNum);
    }

    private void initChests( int starsNum)
    {
        // Chest opened state depends only on the star count passed in; lights, text and animator
        // are reset so the opened look is static.
        bool chest1Open = starsNum >= CHESTS_OPEN_SCORE_FIRST;
        bool chest2Open = starsNum >= CHESTS_OPEN_SCORE_SECOND;
        bool chest3Open = starsNum >= CHESTS_OPEN_SCORE_THREE;

        //判断是否达到星星个数，是否需要恢复宝箱动画
        chestOpen(chest1Open, m_Chest1, m_Chest1Open, m_Chest1Close);
        chestOpen(chest2Open, m_Chest2, m_Chest2Open, m_Chest2Close);
        chestOpen(chest3Open, m_Chest3, m_Chest3Open, m_Chest3Close);

    }

    //判断时候达到星星个数，是否需要恢复宝箱动画
    private void chestOpen(bool open, GameObject chest,Sprite openSprite,Sprite closeSprite)
    {
        if (open)
        {
            chest.GetComponent<Image>().sprite = openSprite;
        }
        else
        {
            chest.GetComponent<Image>().sprite = closeSprite;
        }

        SceneUtil.FindChild(chest, "light1").SetActive(false);
        SceneUtil.FindChild(chest, "light2").SetActive(false);
        SceneUtil.FindChild(chest, "Text").SetActive(false);
        chest.GetComponent<Animator>().enabled = false;
    }

    IEnumerator PlayOpenChestAnim(GameObject chest)
    {
        chest.GetComponent<Animator>().enabled = true;
        chest.GetComponent<Animator>().SetBool("openChest", true);

        // Lights and label appear one second after the opening animation starts.
        yield return new WaitForSeconds(1f);
        SceneUtil.FindChild(chest, "light1").SetActive(true);
        SceneUtil.FindChild(chest, "light2").SetActive(true);
        SceneUtil.FindChild(chest, "Text").SetActive(true);
    }

    public void AddStars(int starsAdd)
    {
        mGameData = GameData.GetInstance();
        int starsNum = mGameData.GetInt("daily_challenge_stars_num", 0);
        // Progress is capped at the last chest: 7 stored plus 3 added gives min(10, 9) = 9 and
        // progress 100.
        int progress = StarsNumToProgress(Mathf.Min(starsNum+starsAdd, CHESTS_OPEN_SCORE_THREE)); 
        SetProgress(progress);
        // Wraps the stored count for the next cycle: 10 % 9 = 1.
        starsNum = (starsNum + starsAdd) % CHESTS_OPEN_SCORE_THREE;
        mGameData.SetInt("daily_challenge_stars_num",starsNum);
    }

    public void SetProgress(int toProgress)
    {
        StartCoroutine(SetProgressWithAnim(toProgress));
    }


    private IEnumerator SetProgressWithAnim(int toProgress)
    {
        // Captured before any reset so ChechChests knows which chest points the bar already
        // passed.
        int fromProgress = m_MaskProgressBar.m_Progress;

        //进度条动画
        GameObject thumb = SceneUtil.FindChild(m_MaskProgressBar.gameObject, "thumb");
        thumb.GetComponent<Animator>().Play("thumbanm2");
        yield return new WaitForSeconds(1.5f);

        // A bar already full from an earlier cycle restarts at 0, so every chest can fire again.
        if (m_MaskProgressBar.m_Progress >= CHESTS_OPEN_PROGRESS_THREE)
        {
            m_MaskProgressBar.SetProgress(0);
            fromProgress = 0;
        }
        // When the target is below the bar, the bar jumps down and the loop below does not run, so
        // no chest fires.
        if (m_MaskProgressBar.m_Progress>toProgress)
        {
            m_MaskProgressBar.SetProgress(toProgress);
        }

        // Steps of one every 0.01 s guarantee the bar lands exactly on 30, 62 and 100 when it
        // passes them.
        while (m_MaskProgressBar.m_Progress < toProgress)
        {
            m_MaskProgressBar.SetProgress(m_MaskProgressBar.m_Progress + 1);
            ChechChests(fromProgress, m_MaskProgressBar.m_Progress);
            yield return new WaitForSeconds(0.01f);
        }
    }

    //星星个数转换为进度条进度，进度间隔是10，下一个宝箱间隔8，再下一个是19
    private int StarsNumToProgress(int starsNum)
    {
        if (starsNum <= CHESTS_OPEN_SCORE_FIRST)
        {
            // Integer division gives exact whole rates here: 30/3 = 10 per star.
            float progress1 = (CHESTS_OPEN_PROGRESS_FIRST - 0) / CHESTS_OPEN_SCORE_FIRST;
            return (int)(progress1 * starsNum);
        }
        else if (starsNum <= CHESTS_OPEN_SCORE_SECOND && starsNum > CHESTS_OPEN_SCORE_FIRST)
        {
            // (62 - 30) / (7 - 3) = 8 per star, so 5 stars give 30 + 8 * 2 = 46.
            float progress2 = (CHESTS_OPEN_PROGRESS_SECOND - CHESTS_OPEN_PROGRESS_FIRST) / (CHESTS_OPEN_SCORE_SECOND - CHESTS_OPEN_SCORE_FIRST);
            return (int)(CHESTS_OPEN_PROGRESS_FIRST + progress2 * (starsNum - CHESTS_OPEN_SCORE_FIRST));

        }
        else if (starsNum <= CHESTS_OPEN_SCORE_THREE && starsNum > CHESTS_OPEN_SCORE_SECOND)
        {
            // (100 - 62) / (9 - 7) = 19 per star, so 9 stars give exactly 100.
            float progress3 = (CHESTS_OPEN_PROGRESS_THREE - CHESTS_OPEN_PROGRESS_SECOND) / (CHESTS_OPEN_SCORE_THREE - CHESTS_OPEN_SCORE_SECOND);
            return (int)(CHESTS_OPEN_PROGRESS_SECOND + progress3 * (starsNum - CHESTS_OPEN_SCORE_SECOND));
        }

        // Counts above 9 fall through to 0; negative counts take the first branch and give
        // negative progress.
        return 0;
    }

    //检查是否有宝箱达到开启的进度
    private void ChechChests(int fromProgress, int progress)
    {
        //fristchest

        if (ReachChestsProgress(fromProgress, progress, CHESTS_OPEN_PROGRESS_FIRST))
        {
            //置开启的图片
            StartCoroutine(PlayOpenChestAnim(m_Chest1));
           
            // Immediate part of the reward: 20 - 5 = 15 now, and the five flying coins bring the
            // total to 20.
            CoinUtil.AddCoin(CHESTS_OPEN_COIN_REWARD_FIRST-5, false, m_CoinText);

            StartCoroutine(PlayCoinAnim(m_Chest1, 5));//数量5为奖励wordcoin的5份
            AppUtils.Upload101("word_daily_reward","","",1,true);
        }

        //secondChest
        if (ReachChestsProgress(fromProgress, progress, CHESTS_OPEN_PROGRESS_SECOND))
        {
            //置开启的图片
            StartCoroutine(PlayOpenChestAnim(m_Chest2));

            CoinUtil.AddCoin(CHESTS_OPEN_COIN_REWARD_SECOND-5, false, m_CoinText);
            
            StartCoroutine(PlayCoinAnim(m_Chest2, 5));//数量5为奖励wordcoin的5份
            AppUtils.Upload101("word_daily_reward", "", "", 2,true);
        }

        //thirdChest
        if (ReachChestsProgress(fromProgress, progress, CHESTS_OPEN_PROGRESS_THREE))
        {
            //置开启的图片
            StartCoroutine(PlayOpenChestAnim(m_Chest3));

            CoinUtil.AddCoin(CHESTS_OPEN_COIN_REWARD_THREE-5, false, m_CoinText);
            
            StartCoroutine(PlayCoinAnim(m_Chest3, 5));//数量5为奖励wordcoin的5份
            AppUtils.Upload101("word_daily_reward","","",3,true);
        }
    }

    //刚到达进度点的时候返回true,否则返回false
    private bool ReachChestsProgress(int fromProgress, int progress, int chestProgress)
    {
        // True only on the step that lands on the chest point, and only if this run started below
        // it, so a chest never fires twice in one animation.
        if (progress == chestProgress && fromProgress < chestProgress)
        {
            return true;
        }

        return false;
    }

    public bool IsCoinAnimPlaying()
    {
        return mCoinAnimPlaying;
    }

    //播放金币动画
    IEnumerator PlayCoinAnim(GameObject chest, int coinNum)
    {
        yield return new WaitForSeconds(2f);
        // The flag is set after the two-second delay, so it reads false until the coins actually
        // start flying.
        mCoinAnimPlaying = true;
        CoinUtil.PlayAwingCoinAnim(chest, m_CoinIcon, m_AwingCoinPrefab, coinNum, OnCoinReach, AwingCoinController.AWING_COIN_LAYER_DAILY_CHALLENGE);
    }

    private void OnCoinReach(bool playSound, int entrance, bool lastCoin)
    {
        // The callback is shared by coin animations; coins from other layers are ignored here.
        if (entrance != AwingCoinController.AWING_COIN_LAYER_DAILY_CHALLENGE)
        {
            return;
        }

        CoinUtil.AddCoin(1, playSound, m_CoinText);

        // Only the last coin clears the flag, so callers waiting on IsCoinAnimPlaying see the
        // whole flight finish.
        if (lastCoin)
        {
            mCoinAnimPlaying = false;
        }
    }
}
