/*
 * Drives a six-week month grid for daily challenges: SetMonth fills the 42 day cells of one of two
 * calendar panels, and Start rebuilds the current month and sets which month buttons are shown.
 * Day identity travels as a packed int from DayHash, stored as each cell's tag data and compared
 * against mTodayHash and currentChooseDayHash. Clicks go through OnClick, which either slides to
 * the previous or next month or moves the selection and refreshes the start button in
 * DailyChallengeMain. Init reads mTodayItem and mTodayHash, which Start fills in, so Start must
 * run before Init; GetValidDayItem then auto-selects the first unfinished day still open for play.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeCalendar : MonoBehaviour
{
    /// <summary>
    /// Six rows of seven cells: a 31-day month whose 1st falls on Saturday (offset 6) ends at cell
    /// 36, so every month fits.
    /// </summary>
    private const int MAX_DAYS = 6 * 7;

    public GameObject m_Calendar1;
    public GameObject m_Calendar2;
    public GameObject m_DayItemPrefab;
    public Text m_MonthText;

    public Text m_TotalPoint;
    public GameObject m_PrevMonthButton;
    public GameObject m_NextMonthButton;

    public int m_SpacingY5 = 15; // 5行月历的上下间距
    public int m_SpacingY6 = 6; // 6行月历的上下间距

    private GameObject mTodayItem;
    public DailyChallengeMain m_DailyChallengeMain;

    private DateTime mCurrentDate;
    private int mTodayHash; // 今天的日期
    private int mFirstMonthHash; // 第一次挑战日所在月份

    private float mScreenWidth;
    /// <summary>
    /// Chooses which of the two panels is on screen; GotoMonth fills the hidden one and slides it
    /// in, then flips this flag.
    /// </summary>
    private bool mShowingCalendar2;

    /// <summary>
    /// Index 0 is empty so a month number 1–12 indexes its name directly.
    /// </summary>
    private static readonly string[] MONTHS = new string[]
    {
        "", "January", "February", "March", "April", "May", "June", "July", "August", "September", "October",
        "November", "December"
    };

    /// <summary>
    /// Packed hash of the selected day, matched against each cell's tag in SetMonth to find
    /// currentChooseDayItem again after a redraw.
    /// </summary>
    private int currentChooseDayHash;
    private GameObject currentChooseDayItem;

    public int todayHash
    {
        get { return mTodayHash; }
    }

    public int GetCurrentChooseDayHash()
    {
        return currentChooseDayHash;
    }

    /// <summary>
    /// Selects today, or the first unfinished day if today is done, then rebuilds the grid via
    /// Start so the highlight follows the new selection.
    /// </summary>
    public void Init()
    {
        SceneUtil.AttachNguiButton(m_PrevMonthButton, OnClick);
        SceneUtil.AttachNguiButton(m_NextMonthButton, OnClick);
    
        currentChooseDayHash = mTodayHash;
        currentChooseDayItem = mTodayItem;
        SceneUtil.FindChild(currentChooseDayItem,"bg_today").SetActive(true);
        UpdateStartButton(currentChooseDayHash);
        
        //初始化的时候也要检查下，如果今天挑战完了并且也没有其他未完成的挑战，自动点击未完成的挑战
        GameObject validDayItem = GetValidDayItem();
        // Null means today and every earlier visible day are already finished, so the selection
        // stays on today.
        if (validDayItem!=null)
        {
            OnClick(validDayItem);
        }
        // Start redraws the visible panel with the chosen hash, keeping bg_today consistent with
        // the selection made above.
        Start();
    }

    /// <summary>
    /// Instantiate 42 items.
    /// </summary>
    public void Start()
    {
        // Resets the view to the current month; mScreenWidth captured here is the slide distance
        // used by GotoMonth.
        mCurrentDate = DateTime.Today;
        mTodayHash = DayHash(mCurrentDate.Year, mCurrentDate.Month, mCurrentDate.Day);
        mScreenWidth = (transform as RectTransform).rect.width;
        
        GameObject calendar = mShowingCalendar2 ? m_Calendar2 : m_Calendar1;
        SetMonth(mCurrentDate, 0, calendar);

        // 记录首次打开日历页面的年月
        GameData gameData = GameData.GetInstance();
        // Zero means no stored first month, so the first month becomes the 1st of the current
        // month and going back from it is blocked.
        mFirstMonthHash = gameData.GetInt("first_chllenge_month_hash");
        if (mFirstMonthHash == 0)
        {
            mFirstMonthHash = DayHash(mCurrentDate.Year, mCurrentDate.Month, 1);
            gameData.SetInt("first_chllenge_month_hash", mTodayHash);
        }

        if (m_PrevMonthButton != null)
        {
            // Hidden in the earliest allowed month; the next button is hidden in the current
            // month, because future months cannot be browsed.
            m_PrevMonthButton.SetActive(!IsFirstMonth());
        }
        if (m_NextMonthButton != null)
        {
            m_NextMonthButton.SetActive(!IsCurrentMonth(mCurrentDate));
        }

        CheckIfDayChange();
    }

    //如果停留页面时间跨午夜，需要跳转
    private void CheckIfDayChange()
    {
        // Nothing is selected yet, so there is nothing to move.
        if (currentChooseDayItem == null)
        {
            return;
        }
        
        // Only the month of the selected hash is compared, so the selection jumps back to today
        // when the current month no longer matches it, then auto-advances like Init.
        if (DateTime.Now.Month != DailyScoreUtil.GetMonthDayHash(currentChooseDayHash))
        {
            SceneUtil.FindChild(currentChooseDayItem, "bg_today").SetActive(false);

            currentChooseDayHash = mTodayHash;
            currentChooseDayItem = mTodayItem;
            SceneUtil.FindChild(currentChooseDayItem, "bg_today").SetActive(true);

            UpdateStartButton(currentChooseDayHash);
            //初始化的时候也要检查下，如果今天挑战完了并且也没有其他未完成的挑战，自动点击未完成的挑战
            GameObject validDayItem = GetValidDayItem();
            if (validDayItem!=null)
            {
                OnClick(validDayItem);
            }
        }
    }
    
    /// <summary>
    /// Shows the month deltaMonths away from date in calenderObj, writes each cell's number, hash,
    /// click handler and state backgrounds, sums the month's best scores and sets row spacing; it
    /// also updates mTodayItem and currentChooseDayItem as a side effect.
    /// </summary>
    private void SetMonth(DateTime date, int deltaMonths, GameObject calenderObj)
    {
        // Moves to the target month, then to its 1st: day 17 gives AddDays(-16).
        date = date.AddMonths(deltaMonths);
        date = date.AddDays(1 - date.Day);
        // Recomputed on each redraw so a day change while the page is open is reflected in the
        // highlights.
        mTodayHash = DayHash(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        Transform daysTransform = SceneUtil.FindChildTransform(calenderObj.transform, "days");
        int spacingY = m_SpacingY5;
        // The 42 cells are created only on the panel's first use and reused afterwards.
        if (daysTransform.childCount <= 0)
        {
            for (int i = 0; i < MAX_DAYS; i++)
            {
                GameObject item = Instantiate(m_DayItemPrefab, daysTransform);
            }
        }

        // Sunday is 0, so a month starting on Wednesday puts day 1 in cell 3.
        int start = (int) date.DayOfWeek; // 1号从星期几开始
        int daysInMonth = DateTime.DaysInMonth(date.Year, date.Month); // 本月有几天
        long monthPoints = 0;
        for (int i = 0; i < MAX_DAYS; i++)
        {
            Transform day = daysTransform.GetChild(i);
            // Cells before the 1st get zero or negative numbers and trailing cells exceed
            // daysInMonth; showNumber is false for both.
            int day_num = i - start + 1;
            // Out-of-month cells still get a hash here, so every check below that must ignore them
            // also tests showNumber.
            int dayHash = DayHash(date.Year, date.Month, day_num);
            bool showNumber = 1 <= day_num && day_num <= daysInMonth; // 有数字的才显示，否则显示空框
            bool challengeFinished = DailyScoreUtil.GetDailyChallengeResult(dayHash);
            // Only days of the real current month get a click handler; OnClick repeats this month
            // check on its own.
            bool isCurrentMonth = date.Month == DateTime.Now.Month && date.Year == DateTime.Now.Year; // 当月的日期才可以点击
            day.GetChild(0).gameObject.SetActive(showNumber);
            SceneUtil.SetTitle(day.gameObject, "" + day_num);
            SceneUtil.SetTagData(day.gameObject, dayHash);
            if (isCurrentMonth)
            {
                //只有本月的才能点击
                SceneUtil.AttachNguiButton(day.gameObject, OnClick);
            }

            if (showNumber)
            {
                monthPoints += DailyScoreUtil.GetDailyHightestScore(dayHash);
            }

            // Matching the hash keeps the selection pointing at the right cell after the panel is
            // redrawn.
            if (currentChooseDayHash == dayHash && showNumber)
            {
                currentChooseDayItem = day.gameObject;
            }

            // bg_today marks the selected day, not the calendar date; bg_before marks unfinished
            // days up to today.
            SceneUtil.FindChildTransform(day, "bg_today").gameObject
                .SetActive(isCurrentMonth && currentChooseDayHash == dayHash && showNumber); //判断的时候必须判断chosen
            SceneUtil.FindChildTransform(day, "bg_before").gameObject
                .SetActive(dayHash <= mTodayHash && isCurrentMonth && !challengeFinished && showNumber);
            SceneUtil.FindChildTransform(day, "star").gameObject.SetActive(challengeFinished);
            // Set only when the shown month contains today; otherwise the previous value is kept.
            if (dayHash == mTodayHash)
            {
                mTodayItem = day.gameObject;
                //用来自动继续挑战
            }

            // Cell 35 starts the sixth row, e.g. a 31-day month starting Friday puts day 31 there,
            // so the tighter six-row spacing is used.
            if (showNumber && i == 35)
            {
                // 月历的34格之后的格子还有数字，说明6行
                spacingY = m_SpacingY6;
            }
        }

        // 调整行距
        GridLayoutGroup grid = daysTransform.GetComponent<GridLayoutGroup>();
        // Padding and spacing are read, changed and assigned back; Vector2 is a struct, so the
        // spacing change only takes effect on reassignment.
        RectOffset padding = grid.padding;
        padding.top = spacingY;
        grid.padding = padding;
        Vector2 spacing = grid.spacing;
        spacing.y = spacingY;
        grid.spacing = spacing;

        if (m_MonthText != null)
        {
            // date.Month is 1–12, matching the padded MONTHS table.
            m_MonthText.text = MONTHS[date.Month].ToUpper();
        }

        if (m_TotalPoint != null)
        {
            m_TotalPoint.text = "" + monthPoints;
        }

        // Stored as the 1st of the shown month; IsFirstMonth and IsCurrentMonth compare against
        // this.
        mCurrentDate = date;
    }

    /// <summary>
    /// Refuses to go before the first recorded month or past the current month, then fills the
    /// hidden panel and slides both panels by one panel width, direction set by the sign of
    /// deltaMonth.
    /// </summary>
    public void GotoMonth(bool next)
    {
        if (IsFirstMonth() && !next)
        {
            return;
        }

        if (next && IsCurrentMonth(mCurrentDate))
        {
            return;
        }

        float duration = 0.35f;
        int deltaMonth = next ? 1 : -1;

        // Fill and animate the panel that is not showing, then flip the flag so later lookups use
        // the new one.
        GameObject from = mShowingCalendar2 ? m_Calendar2 : m_Calendar1;
        GameObject to = mShowingCalendar2 ? m_Calendar1 : m_Calendar2;
        mShowingCalendar2 = !mShowingCalendar2;

        // set month before animate to ensure correct size
        SetMonth(mCurrentDate, deltaMonth, to);

        // The outgoing and incoming panels move by mScreenWidth in opposite senses, signed by
        // deltaMonth so next and previous slide opposite ways.
        TranslateAnimation anim1 = new TranslateAnimation(0, 0, -deltaMonth * mScreenWidth, 0);
        TranslateAnimation anim2 = new TranslateAnimation(deltaMonth * mScreenWidth, 0, 0, 0);
        anim1.duration = anim2.duration = duration;
        anim1.Start(from);
        anim2.Start(to);
        // Button visibility is set only once the incoming panel's animation ends.
        anim2.endListener = anim =>
        {
            if (m_PrevMonthButton != null)
            {
                m_PrevMonthButton.SetActive(!IsFirstMonth());
            }
            if (m_NextMonthButton != null)
            {
                m_NextMonthButton.SetActive(!IsCurrentMonth(mCurrentDate));
            }
        };
    }

    /// <summary>
    /// Buttons are told apart by GameObject name; day cells keep the prefab clone name.
    /// </summary>
    public void OnClick(GameObject go)
    {
        switch (go.name)
        {
            case "prev_month":
                GotoMonth(false);
                break;
            case "next_month":
                GotoMonth(true);
                break;
            case "day_item(Clone)":
                // The day's packed hash was stored on the cell by SetMonth.
                int dayHash = SceneUtil.GetTagData(go);
                
                //只有本月的日期才可以点击。。bg根据日期显示的，要判断方便点击
                if (DailyScoreUtil.GetMonthDayHash(dayHash) != DateTime.Now.Month || DailyScoreUtil.GetYearDayHash(dayHash) != DateTime.Now.Year)
                {
                    return;
                }

                // The old cell drops its highlight before the new one gets it, so only one
                // bg_today is visible.
                currentChooseDayHash = dayHash;
                ChangeDayItemChooseState(currentChooseDayItem,false);
                currentChooseDayItem = go;
                ChangeDayItemChooseState(currentChooseDayItem, true);

                UpdateStartButton(currentChooseDayHash);
                break;
        }
    }

    /// <summary>
    /// A finished day (star shown) never shows bg_before; an unfinished day shows it when
    /// deselected and on or before today.
    /// </summary>
    void ChangeDayItemChooseState(GameObject dayItem, bool choose)
    {
        // activeInHierarchy also requires the cell itself to be active, not just the star.
        if (SceneUtil.FindChild(dayItem,"star").activeInHierarchy)
        {
            SceneUtil.FindChild(dayItem, "bg_before").SetActive(false);
            SceneUtil.FindChild(dayItem, "bg_today").SetActive(choose);
        }
        else
        {
            // Tag hash compared with today's hash; later days in the month stay plain.
            SceneUtil.FindChild(dayItem, "bg_before").SetActive(!choose && SceneUtil.GetTagData(dayItem) <= mTodayHash);
            SceneUtil.FindChild(dayItem, "bg_today").SetActive(choose);
        }
    }

    #region 挑战成功相关操作

    //播放日历上的星星动画
    public void PlayCalendarStarAnim(int dayHash)
    {
        // The star is still played on the currently selected cell even when the hashes differ.
        if (dayHash != currentChooseDayHash)
        {
            Debug.LogWarning("播放完成的星星动画的dayhash不对");
        }
        if (currentChooseDayItem!=null)
        {
            SceneUtil.FindChild(currentChooseDayItem, "star").SetActive(true);
            Animator star = SceneUtil.FindChild(currentChooseDayItem, "star").GetComponent<Animator>();
            star.Play("thumbanm");
        }
       
    }

    //挑战成功
    public void OnChallengeSuccess(int dayHash)
    {
        // After a win, selection moves to the next unfinished playable day; with none left, only
        // the start button is refreshed for the won day.
        GameObject dayItem = GetValidDayItem();
        if (dayItem != null)
        {
            OnClick(dayItem);
        }
        else
        {
            UpdateStartButton(dayHash);
        }
    }

    //更新页面开始挑战按钮
    void UpdateStartButton(int dayHash)
    {
        // A zero hash is replaced by today's, and the selection is also set to today.
        if (dayHash==0)//填0的情况不多
        {
            DateTime dateTime = DateTime.Now;
            int todayDayHash = DailyScoreUtil.DateToDayHash(dateTime);
            currentChooseDayHash = DailyScoreUtil.DateToDayHash(dateTime);
            dayHash = todayDayHash;
        }
        m_DailyChallengeMain.UpdateStartButton(dayHash);
    }

    #endregion
    /// <summary>
    /// Packs day into bits 0–4, month into 5–8 and year from bit 9, so comparing hashes orders
    /// dates chronologically; month 3, day 14 of year Y gives Y*512 + 96 + 14.
    /// </summary>
    public static int DayHash(int year, int month, int day)
    {
        return (year << 9) | (month << 5) | day;
    }
    
    public static int GetDayFromHash(int hash)
    {
        // Low five bits, range 0–31.
        return hash & 31;
    }
    
    public static int GetMonthFromHash(int hash)
    {
        // Four bits after shifting past the day, range 0–15, enough for 1–12.
        return (hash >> 5) & 15;
    }
    
    public static int GetYearFromHash(int hash)
    {
        // Everything above the month bits.
        return hash >> 9;
    }
    
    public static string GetMonthShortName(int month)
    {
        // month must be 1–12; index 0 is the empty entry, which has no three characters to take.
        return MONTHS[month].Substring(0, 3).ToUpper();
    }

    #region Private methods

    private bool IsFirstMonth()
    {
        // Because hashes are chronological, any shown month at or before the stored first month
        // counts as first.
        return DayHash(mCurrentDate.Year, mCurrentDate.Month, 1) <= mFirstMonthHash;
    }

    private bool IsCurrentMonth(DateTime date)
    {
        return DateTime.Now.Month == date.Month && date.Year == DateTime.Now.Year;
    }

    #endregion
    
    //需要继续完成挑战的时候找到今天的
    public GameObject GetTodayItem()
    {
        return mTodayItem;
    }
    
    //继续挑战的时候，找到日历上能挑战的天数：
    //如果今天的没有完成，那么返回今天的，如果今天的已经完成就继续找今天及之前有没有没完成的。
    public GameObject GetValidDayItem()
    {
        // Today wins when it is unfinished.
        if (mTodayItem!=null)
        {
            int dayHash = SceneUtil.GetTagData(mTodayItem);
            if (!DailyScoreUtil.GetDailyChallengeResult(dayHash))
            {
                return mTodayItem;
            }
            
        }

        // Scans the panel on screen in grid order, so the earliest unfinished day on or before
        // today is returned; it may belong to a browsed earlier month, which OnClick then ignores.
        GameObject calendar = mShowingCalendar2 ? m_Calendar2 : m_Calendar1;
        Transform daysTransform = SceneUtil.FindChildTransform(calendar.transform, "days");
        for (int i = 0; i < MAX_DAYS; i++)
        {
            Transform day = daysTransform.transform.GetChild(i);
            bool showNumber = day.GetChild(0).gameObject.activeSelf;// 有数字的才显示
            if (!showNumber)
            {
                continue;
            }
            
            int dayHash = SceneUtil.GetTagData(day.gameObject);
            // Cells after today are skipped even when unfinished.
            if (dayHash<=todayHash)
            {
                bool challengeFinished = DailyScoreUtil.GetDailyChallengeResult(dayHash);
                if (!challengeFinished)
                {
                    return day.gameObject;
                }
            }
        }
        return null;
    }
}
