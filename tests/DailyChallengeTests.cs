/*
 * Drives the daily challenge through TestSupport's scripted commands and checks the screen stack,
 * texts and GameData keys that result. xUnit builds a new instance for each test, so the
 * constructor's Fresh() runs before every test. OpenCalendar writes the save before
 * GameScene.Build so Home reads it. Result pushes the DailyChallengeComplete layer directly, as
 * MatrixMode does when its time is up, so each test can pick a score and a day. The tests cover
 * month navigation, best scores, star-to-chest coin rewards, the back-to-crossword prompt, the
 * pause dialog and clock, and the guide chain after level 10.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

/// <summary>
/// The daily challenge around its matrix game: the calendar, the result screen with stars and
/// chests, the pause dialog and the clock, and the onboarding chain that leads to it.
/// </summary>
public class DailyChallengeTests
{
    /// <summary>
    /// Read once for the whole class, so every test and sTodayHash refer to the same date.
    /// </summary>
    private static readonly DateTime sToday = DateTime.Today;
    /// <summary>
    /// Uses the same packing as ChallengeCalendar.DayHash: 2024-03-15 gives 2024*512 + 3*32 + 15.
    /// </summary>
    private static readonly int sTodayHash = DailyScoreUtil.DateToDayHash(sToday);

    /// <summary>
    /// Runs before each test because xUnit makes one instance per test method.
    /// </summary>
    public DailyChallengeTests()
    {
        Fresh();
    }

    private static string MonthName(DateTime date)
    {
        // The fixed en-us culture keeps the month name in English whatever the machine's culture
        // is; upper-cased to match the calendar label, such as "MARCH".
        return date.ToString("MMMM", new CultureInfo("en-us")).ToUpper();
    }

    /// <summary>The calendar cell of a day of the current month, as `click` counts it.</summary>
    private static string Day(int day)
    {
        // Empty cells come before the 1st, one per weekday before it. If the month starts on a
        // Wednesday (DayOfWeek 3), day 1 is the fourth day_item clone, "#4".
        return "day_item(Clone)#" + ((int)new DateTime(sToday.Year, sToday.Month, 1).DayOfWeek + day);
    }

    /// <summary>A save past level id 10, on the Home screen, with the calendar open.</summary>
    private static void OpenCalendar(int coins, int stars)
    {
        // These keys are written before GameScene.Build so the rebuilt Home screen starts from
        // them. The guide flags are set so the click lands on the calendar rather than a guide.
        GameData gd = GameData.GetInstance();
        gd.SetInt("unlocked_level_id", 10);
        gd.SetInt("coins", coins);
        gd.SetInt("daily_challenge_stars_num", stars);
        gd.SetBool("daily_challenge_guide_finish", true);
        gd.SetBool("daily_challenge_rate_guide_shown", true);
        GameScene.Build();
        Run("click daily_challenge");
    }

    /// <summary>What MatrixMode does when its time is up.</summary>
    private static void Result(int score, int target, int dayHash)
    {
        // Carries the score, the target and the day hash as a string, so a test can score any day,
        // not only today.
        Message msg = Message.Obtain(20006, score, target, dayHash.ToString());
        msg.extra = "4";
        GameScene.Main.PushLayer("DailyChallengeComplete", msg);
        // Lets the pushed layer finish building before the caller reads its texts.
        Commands.Settle();
    }

    [Fact]
    public void CalendarOpensFromHomeFromLevel10AndStartsTheChosenDay()
    {
        // Before level 10 the entry shows its lock text, and clicking it leaves Home on top.
        GameScene.Build();
        Run("key escape");
        Run("click pause");
        Run("click home");
        Assert.Equal("LV 10 TO UNLOCK", TextOf("daily_challenge_text"));
        Run("click daily_challenge");
        Assert.Equal("Home", Top());

        // With the level set to 10, the entry opens the calendar once the guide is marked
        // finished.
        Run("host Game HandleAppMessage 4104|10|0|set_level");
        DateTime lastMonth = sToday.AddMonths(-1);
        // The first challenge month is set to last month's 1st, so the calendar allows exactly one
        // earlier month; prev_month hides after one step back.
        GameData.GetInstance().SetInt("first_chllenge_month_hash", ChallengeCalendar.DayHash(lastMonth.Year, lastMonth.Month, 1));
        GameData.GetInstance().SetBool("daily_challenge_guide_finish", true);
        Run("click daily_challenge");
        Assert.Equal("DailyChallenge", Top());
        GameObject calendar = Commands.Find("DailyChallenge");
        Text calendarCoins = Commands.Find("DailyChallenge/coin_text").GetComponent<Text>();
        Assert.Equal(MonthName(sToday), TextOf("month"));
        // bg_today marks the selected cell; its sibling "number" holds that cell's day.
        Assert.Equal("" + sToday.Day, Commands.Find("bg_today").transform.parent.Find("number").GetComponent<Text>().text);
        Assert.Equal("0", TextOf("total_point"));
        // next_month is hidden on the current month, so the calendar cannot go past today.
        Assert.False(Shown("next_month"));

        Run("click prev_month");
        Assert.Equal(MonthName(lastMonth), TextOf("month"));
        Assert.False(Shown("prev_month"));
        Run("click next_month");
        Assert.Equal(MonthName(sToday), TextOf("month"));
        Assert.False(Shown("next_month"));

        // Choosing day 1 moves bg_today onto that cell, so the same lookup now reads "1".
        Run("click " + Day(1));
        Assert.Equal("1", Commands.Find("bg_today").transform.parent.Find("number").GetComponent<Text>().text);
        Run("click start");
        Assert.Equal("DailyChallengeTargetScore", Top());
        // The date uses the month's first three letters, e.g. "MAR 1".
        Assert.Equal(MonthName(sToday).Substring(0, 3) + " 1", TextOf("date_text"));

        // Once the calendar screen is destroyed, a purchase no longer updates it.
        string coins = calendarCoins.text;
        // Closes the target-score dialog, then the calendar is destroyed while calendarCoins still
        // holds its Text.
        Run("click ok");
        UnityEngine.Object.Destroy(calendar);
        // Purchases complete only while this static flag is set; the finally block clears it even
        // if the click throws, so later tests see unpaid purchases.
        NativeSide.PurchasesPaid = true;
        try
        {
            Run("click coin_add", "click coins_500/buy");
        }
        finally
        {
            NativeSide.PurchasesPaid = false;
        }
        // The Shop's count changed, so the purchase landed, while the destroyed calendar's text
        // kept the old value.
        Assert.NotEqual(coins, TextOf("Shop/coin_text"));
        Assert.Equal(coins, calendarCoins.text);
    }

    [Fact]
    public void ResultShowsScoreBestAndMonthAndCompleteGivesTheStarOnce()
    {
        // Starts with 2 stars, so a single completion reaches the 3 that open the first chest.
        OpenCalendar(100, 2);
        // 60 is under the target of 100, so the fail buttons show. Today's and the month's points
        // are both 60, as no other day scored.
        Result(60, 100, sTodayHash);
        Assert.Equal(("TODAY", "60", "60"), (TextOf("today_text"), TextOf("today_points"), TextOf("total_points")));
        Assert.True(Shown("try_again") && Shown("leave") && Shown("star_fail"));
        Assert.False(Shown("complete"));
        Run("click leave");
        Assert.Equal("DailyChallenge", Top());
        Assert.Equal("60", TextOf("total_point"));

        // A lower score keeps the day's best of 60.
        Result(40, 100, sTodayHash);
        Assert.Equal(("60", "60"), (TextOf("today_points"), TextOf("total_points")));
        Run("click try_again");
        Assert.Equal("DailyChallengeTargetScore", Top());
        Run("click ok");

        // 150 meets the target, so only complete shows.
        Result(150, 100, sTodayHash);
        Assert.Equal(("150", "150"), (TextOf("today_points"), TextOf("total_points")));
        Assert.True(Shown("complete") && Shown("star_complete"));
        Assert.False(Shown("try_again") || Shown("leave"));
        Run("click complete");
        // Gives the star and chest animations time to end before the save is read.
        Run("wait 6");
        Assert.Equal("DailyChallenge", Top());
        GameData gd = GameData.GetInstance();
        // The third star opens the first chest: +20 coins.
        Assert.Equal((3, 120, 1), (gd.GetInt("daily_challenge_stars_num"), gd.GetInt("coins"), gd.GetInt("daily_challenge_complete_count")));
        Assert.Equal("120", TextOf("coin_text"));
        Assert.True(Shown("chest1/light1"));
        Assert.True(DailyScoreUtil.GetDailyChallengeResult(sTodayHash));

        // A second completion of the same day adds no star and no coins, but its better score
        // raises the month's total to 200.
        Result(200, 100, sTodayHash);
        Run("click complete");
        Run("wait 6");
        Assert.Equal((3, 120), (gd.GetInt("daily_challenge_stars_num"), gd.GetInt("coins")));
        Assert.Equal("200", TextOf("total_point"));
    }

    [Fact]
    public void SevenAndNineStarsOpenTheOtherChestsAndTheCountWraps()
    {
        GameData.GetInstance().SetBool("daily_challenge_back_to_crossword", true);
        OpenCalendar(100, 6);
        GameData gd = GameData.GetInstance();
        // From 6 stars and 100 coins: the 7th star's chest adds 50 (150), the 8th adds nothing,
        // and the 9th adds 125 (275) and empties the bar.
        int[] coins = { 150, 150, 275 };
        for (int i = 0; i < 3; i++)
        {
            // Each pass scores a different day (today, then one and two days back), since a day
            // gives its star once.
            Result(300, 100, DailyScoreUtil.DateToDayHash(sToday.AddDays(-i)));
            Run("click complete");
            Run("wait 6");
            Assert.Equal(coins[i], gd.GetInt("coins"));
        }
        Assert.Equal(0, gd.GetInt("daily_challenge_stars_num"));
        Assert.True(Shown("chest3/light1"));

        // From the full bar, 3 stars open the first chest again; 8 + 2 stars fill the bar, keep one.
        DailyChallengeChestsController chests = Commands.Find("chests").GetComponent<DailyChallengeChestsController>();
        // 0+3 stars reach the first chest (+20, 295); 3+5 passes 7 (+50, 345); 8+2 passes 9 (+125,
        // 470) with 1 star left over.
        foreach ((int add, int total) in new[] { (3, 295), (5, 345), (2, 470) })
        {
            chests.AddStars(add);
            Run("wait 10");
            Assert.Equal(total, gd.GetInt("coins"));
        }
        Assert.Equal(1, gd.GetInt("daily_challenge_stars_num"));
    }

    [Fact]
    public void BackToCrosswordAfterThreeCompletionsPlaysTheUnlockedLevel()
    {
        // With three completions saved, opening the calendar puts BackToCrossword on top.
        GameData.GetInstance().SetInt("daily_challenge_complete_count", 3);
        OpenCalendar(100, 0);
        Assert.Equal("BackToCrossword", Top());
        Run("click button_positive");
        Assert.Equal("Crossword", Top());
        Assert.Equal(10, GameData.GetInstance().GetInt("last_level_id"));
    }

    [Fact]
    public void PauseAndBackKeyOpenThePauseDialogAndPausesStopTheClock()
    {
        OpenCalendar(100, 0);
        Run("click start");
        Run("click ok");
        // After 2 s the clock has moved off its 3:00 start.
        Run("wait 2");
        string time = TextOf("time_text");
        Assert.NotEqual("3:00", time);
        // Between the app message starting with 12 and the one starting with 13, the clock holds
        // its text through a 5 s wait; after the second it runs again.
        Run("host Game HandleAppMessage 12|0|0|1000");
        Run("wait 5");
        Assert.Equal(time, TextOf("time_text"));
        Run("host Game HandleAppMessage 13|0|0|6000");
        Run("wait 2");
        Assert.NotEqual(time, TextOf("time_text"));

        // The pause dialog stops the clock on its own as well.
        Run("click pause");
        Assert.Equal("DailyChallengePause", Top());
        time = TextOf("time_text");
        Run("wait 3");
        Assert.Equal(time, TextOf("time_text"));
        Run("click resume");
        Assert.Equal("MatrixMode", Top());
        Run("key escape");
        Assert.Equal("DailyChallengePause", Top());
        // Home in the pause dialog asks first; its positive button returns to the pause dialog.
        Run("click home");
        Assert.Equal("QuitDailyChallengeDialog", Top());
        Run("click button_positive");
        Assert.Equal("DailyChallengePause", Top());
        // The calendar button also asks, and the negative answer leads to the calendar.
        Run("click calendar");
        Run("click button_negative");
        Assert.Equal("DailyChallenge", Top());
    }

    [Fact]
    public void NextOnCompleteAfterLevel10LeadsToTheCalendarsStart()
    {
        GameScene.Build();
        Run("key escape");
        Run("host Game HandleAppMessage 4104|10|0|set_level");
        Run("click pause");
        Run("click home");
        Run("click play");
        // Fast finish and golden_finger complete the level, so next runs with level 10 reached.
        Run("host Game HandleAppMessage 4104|1|0|switch_fast_finish_level");
        Run("click golden_finger");
        Run("click next");
        Assert.Equal("GuideDailyChallenge1", Top());
        Run("click button_positive");
        Assert.Equal("GuideDailyChallenge2", Top());
        // The dialog has one child besides the four strips.
        Assert.Equal(4, Commands.Find("GuideDailyChallenge2").transform.childCount - 1);
        Run("click daily_challenge");
        Assert.EndsWith("DailyChallenge > GuideDailyChallenge3", Commands.Stack());
        // The four strips leave a hole where start is.
        RectTransform start = (RectTransform)Commands.Find("start").transform;
        RectTransform top = (RectTransform)Commands.Find("GuideDailyChallenge3").transform.GetChild(1);
        // The top strip's lower edge meets start's upper edge within 1 unit.
        Assert.Equal(start.TransformPoint(start.rect.max).y, top.TransformPoint(top.rect.min).y, 1);
    }
}
