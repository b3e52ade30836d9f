/*
 * Drives the game as a player would, through TestSupport's Run commands (clicks, drags, keys,
 * waits, typing and host messages), and checks the outcome with Top for the uppermost screen,
 * TextOf and Commands.Find for what is shown, and GameData, PlayerPrefs and SaveNode for what is
 * saved. xUnit builds a new instance for each test, so StartPlaying runs before every one. Host
 * messages whose last field names a golden-finger action set the unlocked level or coins, delete a
 * key or switch on a fast-finish button, and CompleteLevel chains them to finish a chosen level.
 * The pause test hooks a LayerMain subclass into the main's layer list to count what reaches it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

/// <summary>
/// Chapters and levels, the rating guide, the golden finger and app pause, from the player's start.
/// </summary>
public class ChapterTests
{
    public ChapterTests()
    {
        StartPlaying();
    }

    private static GameData Data
    {
        get { return GameData.GetInstance(); }
    }

    /// <summary>From a crossword screen to level id through the golden finger, then solved by its button.</summary>
    private static string CompleteLevel(int id)
    {
        // The pause, home, play round trip after set_level reopens the crossword at the level just
        // set; golden_finger is absent until switch_fast_finish_level is on, and wait 2 gives the
        // completion screen time to open.
        return Run("host Game HandleAppMessage 4104|" + id + "|0|set_level", "click pause", "click home", "click play",
            "host Game HandleAppMessage 4104|1|0|switch_fast_finish_level", "click golden_finger", "wait 2");
    }

    [Fact]
    public void ChaptersOpenTheirLevelsAndShowACompletedOne()
    {
        Run("click pause", "click chapter");
        Assert.Equal("TopLevels", Top());
        // Fresh start: none of the eight levels in Paris chapter 1 is done.
        Assert.Equal("0/8", TextOf("Paris/chapters/Chapter 1/progress"));
        Assert.NotNull(Commands.Find("New York/chapters/Chapter 1/progress"));
        // Locked chapters have no button: nothing opens.
        Assert.Contains("not found", Run("click Pisa/chapters/Chapter 1/chapter"));
        // Paris chapter 2 is locked as well, so it has no chapter button either.
        Assert.Null(Commands.Find("Paris/chapters/Chapter 2/chapter"));
        Assert.Equal("TopLevels", Top());

        // The short path reaches Paris's Chapter 1, as the title and subtitle checks below
        // confirm.
        Run("click Chapter 1/chapter");
        Assert.Equal("MiddleLevel", Top());
        Assert.Equal(("Paris", "Chapter 1"), (TextOf("MiddleLevel/title"), TextOf("subtitle")));
        Transform icon = Commands.Find("level 1/icon").transform;
        Assert.Equal(3, icon.childCount);
        Assert.Equal("T", icon.GetChild(1).GetComponent<Text>().text);
        // Level 2 has no play button until level 1 is done; the end of this test checks that it
        // then appears.
        Assert.Null(Commands.Find("level 2/play_button"));
        Run("click back");
        Assert.Equal("TopLevels", Top());

        Run("click Chapter 1/chapter", "click level 1/play_button");
        Assert.Equal(("Crossword", "Level 01"), (Top(), TextOf("Crossword/title")));
        // Level 0 holds cat and act, so these two drags finish it.
        Run("drag c a t", "drag a c t", "wait 2");
        Assert.Equal("Complete", Top());
        // Escape on the completion screen goes back to the chapter list, where Paris chapter 1 now
        // reads 1/8.
        Run("key escape");
        Assert.Equal(("TopLevels", "1/8"), (Top(), TextOf("Paris/chapters/Chapter 1/progress")));
        Run("click Chapter 1/chapter");
        Assert.NotNull(Commands.Find("level 2/play_button"));
    }

    [Fact]
    public void AfterLevel11CompleteAsksForFunAndLoveItRates()
    {
        CompleteLevel(11);
        // Finishing level id 11 brings up the first step of the rating guide.
        Assert.Equal("GuideHavingFun", Top());
        Run("click button_love_it");
        Assert.Equal("GuideRateUs", Top());
        // Agreeing to rate sends a native message, returns to the completion screen and marks the
        // guide finished.
        Assert.Contains("native <- 4110|0|0", Run("click button_rate_sure"));
        Assert.Equal("Complete", Top());
        Assert.True(Data.GetBool("guide_rate_finished"));
    }

    [Fact]
    public void RateGuideWaits48HoursAtMostThreeTimesAndFeedbackGoesNative()
    {
        Data.SetBool("guide_daily_challenge", true);
        CompleteLevel(11);
        // Closes the first ask; the next completion falls inside the 48-hour wait.
        Run("click close");
        // Within 48 hours of the last ask: no guide.
        Run("click next", "click golden_finger", "wait 2");
        Assert.Equal("Complete", Top());

        // 49 * 3600 * 1000 = 176,400,000 ms puts the last ask 49 hours back, past the wait, yet a
        // show count of 3 still blocks the guide.
        long past = TimeUtil.GetCurrentTimeStamp() - 49 * 3600 * 1000L;
        Data.SetLong("guide_rate_last_show_time", past);
        Data.SetInt("guide_rate_show_count", 3);
        Run("click next", "click golden_finger", "wait 2");
        Assert.Equal("Complete", Top());

        // At a count of 2 another ask is allowed, and showing it raises the count to 3.
        Data.SetInt("guide_rate_show_count", 2);
        Run("click next", "click golden_finger", "wait 2");
        Assert.Equal("GuideHavingFun", Top());
        // Declining opens a feedback box; the typed text travels as the last field of the native
        // message.
        Run("click button_not_really", "type feedback_text More levels");
        Assert.Contains("native <- 4111|0|0|More levels", Run("click button_feedback_ok"));
        Assert.Equal((3, true), (Data.GetInt("guide_rate_show_count"), Data.GetBool("guide_rate_finished")));
    }

    [Fact]
    public void GoldenFingerSetsLevelsCoinsSolvesAndDeletesKeys()
    {
        // With eight levels in chapter 1 (ids 0 to 7), id 10 is chapter index 1, level index 2:
        // the level before it is saved as done (state 2) and it is open (state 1), so chapter 2
        // reads 2/8.
        Run("host Game HandleAppMessage 4104|10|0|set_level");
        Assert.Equal(10, Data.GetInt("unlocked_level_id"));
        Assert.Equal(2, SaveNode(0, 1, 1)["level_state"].AsInt);
        Assert.Equal(1, SaveNode(0, 1, 2)["level_state"].AsInt);
        Run("click pause", "click chapter");
        Assert.Equal("8/8", TextOf("Paris/chapters/Chapter 1/progress"));
        Assert.Equal("2/8", TextOf("Paris/chapters/Chapter 2/progress"));
        Assert.NotNull(Commands.Find("Paris/chapters/Chapter 2/chapter"));

        // A negative amount leaves the coins at 0 rather than below it.
        Run("host Game HandleAppMessage 4104|-5|0|set_coin");
        Assert.Equal(0, Data.GetInt("coins"));
        Run("host Game HandleAppMessage 4104|300|0|set_coin");
        Assert.Equal(300, Data.GetInt("coins"));

        Run("click Chapter 2/chapter", "click level 3/play_button");
        // The crossword has no golden finger until the fast-finish switch is on.
        Assert.Null(Commands.Find("golden_finger"));
        Run("host Game HandleAppMessage 4104|1|0|switch_fast_finish_level", "click golden_finger", "wait 2");
        Assert.Equal("Complete", Top());
        // Level 3 of chapter 2 is id 10, so finishing it unlocks id 11.
        Assert.Equal(11, Data.GetInt("unlocked_level_id"));

        Assert.True(PlayerPrefs.HasKey("guide_new_player"));
        // The part after delete_key: names the PlayerPrefs key to remove.
        Run("host Game HandleAppMessage 4104|0|0|delete_key:guide_new_player");
        Assert.False(PlayerPrefs.HasKey("guide_new_player"));
    }

    /// <summary>
    /// Counts pause calls and records each resume duration instead of acting on them.
    /// </summary>
    private class PauseSpy : LayerMain
    {
        public List<float> resumes = new List<float>();
        public int pauses;

        public override void OnAppPause()
        {
            pauses++;
        }

        public override void OnAppResume(float pauseDuration)
        {
            resumes.Add(pauseDuration);
        }
    }

    [Fact]
    public void AppPauseAndResumeReachEveryLayerWithTheSecondsAway()
    {
        GameObject go = new GameObject("Spy");
        go.transform.SetParent(GameScene.Layers);
        PauseSpy spy = go.AddComponent<PauseSpy>();
        // Added to m_Layers by hand so the main passes app pause and resume on to the spy.
        GameScene.Main.m_Layers.Add(spy);

        // From this message until the resume one, IsAppPausing reports true.
        Run("host Game HandleAppMessage 12|0|0|1000");
        Assert.Equal(1, spy.pauses);
        Assert.True(GameScene.Main.IsAppPausing());
        // The last fields 1000 and 3500 are 2500 apart, and the layer is told 2f.
        Run("host Game HandleAppMessage 13|0|0|3500");
        Assert.Equal(new List<float> { 2f }, spy.resumes);
        Assert.False(GameScene.Main.IsAppPausing());
    }
}
