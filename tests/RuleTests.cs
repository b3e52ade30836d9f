using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestSupport;

/// <summary>
/// The rules the jobs rest on: the level tree and its progress, letters, the word tree, day
/// hashes, daily scores and key-frame animations.
/// </summary>
public class RuleTests
{
    // A: chapter 1 with three levels, chapter 2 with one; B..H: one level each (ids 4..10).
    private const string LAYOUT = "A1 A1 A1 A2 B1 C1 D1 E1 F1 G1 H1";

    public RuleTests()
    {
        Fresh();
    }

    private static MiddleLevelConfig Middle(int top, int middle)
    {
        return LevelManager.mTopLevelConfigs[top].middleLevels[middle];
    }

    private static int Unlocked()
    {
        return GameData.GetInstance().GetInt("unlocked_level_id");
    }

    [Fact]
    public void LoadLevelsGroupsRowsIntoTopLevelsAndChapters()
    {
        LoadLevels(LAYOUT);

        List<TopLevelConfig> tops = LevelManager.mTopLevelConfigs;
        Assert.Equal("ABCDEFGH", string.Concat(tops.ConvertAll(t => t.name)));
        TopLevelConfig a = tops[0];
        Assert.Equal("mA", a.landmark);
        Assert.Equal(new[] { 3, 1 }, a.middleLevels.ConvertAll(m => m.levels.Count));
        MiddleLevelConfig ch2 = a.middleLevels[1];
        Assert.Equal((1, 0), (ch2.index, ch2.parentIndex));
        Assert.Same(a, ch2.parent);
        LevelConfig level = a.middleLevels[0].levels[2];
        Assert.Equal((2, 2, 0, 2, 3), (level.id, level.index, level.parentIndex, level.coin, level.versionCode));
        Assert.Same(a.middleLevels[0], level.parent);
        Assert.Contains("cat|#c#|#t#", level.json);
        // C's first row starts its own chapter although B ended on the same chapter number.
        Assert.Single(tops[1].middleLevels[0].levels);
        Assert.Equal((2, 0), (tops[2].middleLevels[0].parentIndex, tops[2].middleLevels[0].index));
        // Only the first 7 top levels are playable: H (id 10) is left out of the flat list.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, LevelManager.mAllLevelConfigs.ConvertAll(l => l.id));
    }

    [Fact]
    public void OnCompleteLevelMarksTheLevelAndUnlocksWhatFollows()
    {
        LoadLevels(LAYOUT);

        // The last level of the last chapter of B opens the next top level C.
        Assert.True(LevelManager.OnCompleteLevel(Middle(1, 0), 0));
        Assert.Equal(2, SaveNode(1, 0, 0)["level_state"].AsInt);
        Assert.True(SaveNode(1)["top_level_cleared"].AsBool);
        Assert.True(SaveNode(2, 0)["middle_level_unlocked"].AsBool);
        Assert.Equal(5, Unlocked());

        // A level inside a chapter unlocks the next one; unlocked_level_id never goes down.
        Assert.True(LevelManager.OnCompleteLevel(Middle(0, 0), 1));
        Assert.Equal(1, SaveNode(0, 0, 2)["level_state"].AsInt);
        Assert.Equal(5, Unlocked());

        // A completed next level stays completed; a second completion counts nothing.
        Assert.True(LevelManager.OnCompleteLevel(Middle(0, 0), 0));
        Assert.False(LevelManager.OnCompleteLevel(Middle(0, 0), 0));
        Assert.Equal(2, SaveNode(0, 0, 1)["level_state"].AsInt);
        Assert.Equal(2, SaveNode(0, 0)["middle_level_progress"].AsInt);

        // The last level of a chapter opens the next chapter.
        Assert.False(SaveNode(0, 1)["middle_level_unlocked"].AsBool);
        Assert.True(LevelManager.OnCompleteLevel(Middle(0, 0), 2));
        Assert.True(SaveNode(0, 1)["middle_level_unlocked"].AsBool);
        Assert.False(SaveNode(0)["top_level_cleared"].AsBool);

        // All chapters done clears the top level and opens the next one's first chapter.
        Assert.True(LevelManager.OnCompleteLevel(Middle(0, 1), 0));
        Assert.True(SaveNode(0)["top_level_cleared"].AsBool);
        Assert.True(SaveNode(1, 0)["middle_level_unlocked"].AsBool);
        Assert.Equal(5, Unlocked());
    }

    [Fact]
    public void GoldenFingerCompletesEverythingBeforeTheLevelAndUnlocksIt()
    {
        LoadLevels(LAYOUT);
        LevelManager.OnCompleteLevel(Middle(0, 0), 0);

        LevelManager.GoldenFingerUnlockLevels(4);

        Restart();
        Assert.Equal(new[] { 2, 2, 2 }, new[] { 0, 1, 2 }.Select(k => SaveNode(0, 0, k)["level_state"].AsInt));
        // Progress is counted again from zero, not added to the level completed before.
        Assert.Equal(3, SaveNode(0, 0)["middle_level_progress"].AsInt);
        Assert.Equal(1, SaveNode(0, 1)["middle_level_progress"].AsInt);
        Assert.True(SaveNode(0)["top_level_cleared"].AsBool);
        Assert.True(SaveNode(1, 0)["middle_level_unlocked"].AsBool);
        Assert.Equal(1, SaveNode(1, 0, 0)["level_state"].AsInt);
        Assert.False(SaveNode(1)["top_level_cleared"].AsBool);
        Assert.False(SaveNode(2, 0)["middle_level_unlocked"].AsBool);
        Assert.Equal(4, Unlocked());
    }

    [Theory]
    [InlineData("act", "atc")]
    [InlineData("tone", "eotn")] // first pass prepends
    [InlineData("bat", "abt")]   // second pass prepends
    public void RearrangeLettersReordersByLetterParity(string letters, string shown)
    {
        Assert.Equal(shown, LevelManager.RearrangeLetters(letters));
    }

    [Fact]
    public void TrieTreeKnowsWholeWordsOnly()
    {
        TrieTree tree = new TrieTree();
        tree.Insert("cart");
        tree.Insert("cat");
        tree.Insert("cat");

        Assert.True(tree.Query("cat"));
        Assert.True(tree.Query("cart"));
        Assert.False(tree.Query("car"));
        Assert.False(tree.Query("carts"));
        Assert.Equal(6, tree.nodeCount);
        tree.Insert("car");
        Assert.True(tree.Query("car"));
        Assert.Equal(6, tree.nodeCount);
        Assert.Throws<Exception>(() => tree.Insert("Cat"));
        Assert.Throws<Exception>(() => tree.Query("ca-t"));
    }

    [Fact]
    public void DayHashesPackTheDateInOrder()
    {
        int hash = ChallengeCalendar.DayHash(2024, 3, 15);

        Assert.Equal(2024 * 512 + 3 * 32 + 15, hash);
        Assert.Equal(hash, DailyScoreUtil.DateToDayHash(new DateTime(2024, 3, 15)));
        Assert.Equal((2024, 3, 15), (ChallengeCalendar.GetYearFromHash(hash), ChallengeCalendar.GetMonthFromHash(hash),
            ChallengeCalendar.GetDayFromHash(hash)));
        Assert.Equal((2024, 3, 15), (DailyScoreUtil.GetYearDayHash(hash), DailyScoreUtil.GetMonthDayHash(hash),
            DailyScoreUtil.GetDayDayHash(hash)));
        Assert.True(ChallengeCalendar.DayHash(2023, 12, 31) < ChallengeCalendar.DayHash(2024, 1, 1));
        Assert.True(ChallengeCalendar.DayHash(2024, 2, 29) < ChallengeCalendar.DayHash(2024, 3, 1));
    }

    [Fact]
    public void DailyScoresKeepTheBestPerDayAndTotalTheMonth()
    {
        int march5 = ChallengeCalendar.DayHash(2024, 3, 5);
        int march6 = ChallengeCalendar.DayHash(2024, 3, 6);
        int april1 = ChallengeCalendar.DayHash(2024, 4, 1);

        Assert.Equal(0, DailyScoreUtil.GetMonthlyScore(march5));
        DailyScoreUtil.SaveScore(march5, 120);
        DailyScoreUtil.SaveScore(march5, 100);
        Assert.Equal(120, DailyScoreUtil.GetDailyHightestScore(march5));
        DailyScoreUtil.SaveScore(march5, 150);
        DailyScoreUtil.SaveScore(march6, 64);
        Assert.Equal(150, DailyScoreUtil.GetDailyHightestScore(march5));
        Assert.Equal(214, DailyScoreUtil.GetMonthlyScore(march6));

        // Another month starts its total again; the day's best stays.
        DailyScoreUtil.SaveScore(april1, 24);
        Assert.Equal(24, DailyScoreUtil.GetMonthlyScore(april1));
        Assert.Equal(150, DailyScoreUtil.GetDailyHightestScore(march5));

        Assert.False(DailyScoreUtil.GetDailyChallengeResult(march5));
        DailyScoreUtil.SetDailyChallengeResult(march5, true);
        Restart();
        Assert.True(DailyScoreUtil.GetDailyChallengeResult(march5));
        Assert.False(DailyScoreUtil.GetDailyChallengeResult(march6));
        DailyScoreUtil.SetDailyChallengeResult(march5, false);
        Assert.False(DailyScoreUtil.GetDailyChallengeResult(march5));
    }

    [Fact]
    public void ButtonClickAnimationPlaysToItsEndBeforeTheClick()
    {
        GameObject go = new GameObject("play");
        go.tag = "Button";
        int clicks = 0;
        UnityEngine.UI.Button button = SceneUtil.AttachNguiButton(go, g => clicks++);

        // The press loads the animation on a device whose locale writes 0,9; the file's 0.9 still reads as 0.9.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        button.onClick.Invoke();
        CultureInfo.CurrentCulture = culture;
        EngineHost.Wait(0.1f);
        // Animation/button_click scales to 0.9 at frame 3 of 6 (24 fps); a press meanwhile is ignored.
        Assert.InRange(go.transform.localScale.x, 0.85f, 0.95f);
        Assert.True(UIAnimationManager.IsAnimatingClick(go.transform));
        button.onClick.Invoke();
        Assert.Equal(0, clicks);

        EngineHost.Wait(0.2f);
        Assert.Equal(1, clicks);
        Assert.Equal(1f, go.transform.localScale.x, 0.001f);
        Assert.False(UIAnimationManager.IsAnimating(go.transform));
    }

    [Fact]
    public void KeyFrameAnimationReadsTimesPercentagesAndInheritingChildren()
    {
        GameObject root = new GameObject("dialog");
        new GameObject("bg").transform.SetParent(root.transform);
        new GameObject("icon").transform.SetParent(root.transform);
        // end_time "1-0" is 24 frames, 2 s at 12 fps; "icon" (spawn 1) takes bg's alpha frames.
        TextAsset text = new TextAsset("{\"fps\":12,\"end_time\":\"1-0\",\"translate_frames\":[0,0,0, 12,\"120\",0],"
            + "\"children\":[{\"name\":\"bg\",\"alpha_frames\":[0,\"0%\", 24,\"100%\"]},{\"spawn\":1,\"name\":\"icon\"}]}");
        bool ended = false;

        UIAnimation anim = UIAnimationManager.StartAnimation(text, root.transform);
        anim.endListener = a => ended = true;
        EngineHost.Wait(0.5f);
        Assert.Equal(60f, root.transform.localPosition.x, 0.5f);
        Assert.Equal(0.25f, root.transform.Find("bg").GetComponent<CanvasGroup>().alpha, 0.01f);
        Assert.Equal(0.25f, root.transform.Find("icon").GetComponent<CanvasGroup>().alpha, 0.01f);
        // Restarted while running, it plays from its start again at its own speed.
        UIAnimationManager.RestartAnimation(anim);
        EngineHost.Wait(0.5f);
        Assert.Equal(60f, root.transform.localPosition.x, 0.5f);

        EngineHost.Wait(1.4f);
        Assert.False(ended);
        Assert.Equal(120f, root.transform.localPosition.x, 0.01f);
        EngineHost.Wait(0.2f);
        Assert.True(ended);
        Assert.False(UIAnimationManager.IsAnimating(root.transform));

        // A target not found leaves its named children without one too: nothing moves, nothing throws.
        UIAnimationManager.StartAnimation(new TextAsset("{\"name\":\"missing\",\"children\":[{\"name\":\"bg\",\"alpha_frames\":[0,0]}]}"), root.transform);
        Assert.Equal(1f, root.transform.Find("bg").GetComponent<CanvasGroup>().alpha);
    }
}
