/*
 * Checks save-backed game code through its public callers; the constructor gives each test a new
 * empty save with all statics reset. A Restart inside a test reopens the same save file, so the
 * assertions after it show what was written rather than what sits in memory. Level tests build a
 * small sheet with LoadLevels and read the saved tree through SaveNode. Reward tests seed Random
 * so their counts repeat on each run.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

/// <summary>
/// The project's own classes the jobs rest on: the save (GameData) through its callers, the host
/// message text, colours, coins, and the mended reward draws.
/// </summary>
public class SaveTests
{
    public SaveTests()
    {
        Fresh();
    }

    private static MiddleLevelConfig Middle(int top, int middle)
    {
        return LevelManager.mTopLevelConfigs[top].middleLevels[middle];
    }

    [Fact]
    public void NewSaveGetsItsCoinsOnceAndCoinUtilKeepsTheLimits()
    {
        Text text = new GameObject("coins").AddComponent<Text>();
        text.text = "-";

        // A new save holds 125 coins: zero is refused, -126 would drop below zero and GD_MAX_COINS
        // - 124 would end one above the limit, and none of these refusals touches the label.
        Assert.False(CoinUtil.AddCoin(0, false, text));
        Assert.False(CoinUtil.AddCoin(-126, false, text));
        Assert.False(CoinUtil.AddCoin(KeyDef.GD_MAX_COINS - 124, false, text));
        Assert.Equal("-", text.text);
        // Spending 25 succeeds: 125 - 25 = 100 shows on the label.
        Assert.True(CoinUtil.AddCoin(-25, text));
        Assert.Equal("100", text.text);

        // A restart keeps the spent coins: the initial 125 are given to a new save only.
        Restart();
        text = new GameObject("coins").AddComponent<Text>();
        // The 100 saved coins plus GD_MAX_COINS - 100 land exactly on the limit, which is
        // accepted.
        Assert.True(CoinUtil.AddCoin(KeyDef.GD_MAX_COINS - 100, false, text));
        Assert.Equal(KeyDef.GD_MAX_COINS.ToString(), text.text);
    }

    [Fact]
    public void CompletedLevelsAreSavedAndLiveNodesWaitForSaveJson()
    {
        // Layout A1 A1 B1 gives top level 0 one middle level with two levels and top level 1 one
        // middle level with one level; next is the live node of the second level.
        LoadLevels("A1 A1 B1");
        JSONObject next = SaveNode(0, 0, 1);
        // As MiddleLevelMain does: a change to a saved node without SaveJson.
        SaveNode(1, 0, 0)["level_state"].AsInt = 1;

        // The completion sets next to 1 in place, before any restart.
        Assert.True(LevelManager.OnCompleteLevel(Middle(0, 0), 0));
        Assert.Equal(1, next["level_state"].AsInt);

        Restart();
        Assert.Equal(2, SaveNode(0, 0, 0)["level_state"].AsInt);
        Assert.Equal(1, SaveNode(0, 0, 1)["level_state"].AsInt);
        Assert.Equal(1, SaveNode(0, 0)["middle_level_progress"].AsInt);
        // This node was changed without SaveJson, yet it reads 1 after the restart because the
        // completion's save writes out the same live tree.
        Assert.Equal(1, SaveNode(1, 0, 0)["level_state"].AsInt);
        Assert.Equal(1, GameData.GetInstance().GetInt("unlocked_level_id"));
        LoadLevels("A1 A1 B1");
        // A reloaded sheet sees level 0 as completed, so a second completion returns false.
        Assert.False(LevelManager.OnCompleteLevel(Middle(0, 0), 0));
    }

    [Fact]
    public void VersionUpdateScoresExtraWordsOfOldSavesOnce()
    {
        LoadLevels("A1 A1 A1");
        GameData gd = GameData.GetInstance();
        gd.SetInt("score", 100);
        // A new save is already at the current version.
        GameDataUpdater.CheckGameDataVersionUpdate();
        Assert.Equal(100, gd.GetInt("score"));

        LevelManager.OnCompleteLevel(Middle(0, 0), 0);
        gd.SetStringInArray("level_extra_words", 0, "ta|tact");
        gd.SetStringInArray("level_extra_words", 1, "acts");
        gd.SetStringInArray("level_extra_words", 2, "cats");
        gd.SetIntInArray("level_extra_word_score", 2, 9);
        // Version 1 marks the save as old, so the next check rescores it.
        gd.SetInt("version", 1);

        GameDataUpdater.CheckGameDataVersionUpdate();
        // Completed level 0: its map words cat, act (1 + 1) and its extra words ta, tact (0 + 3).
        Assert.Equal(5, gd.GetInt("score"));
        Assert.Equal(0, gd.GetIntInArray("level_extra_word_score", 0));
        // Unlocked level 1 keeps its extra-word score for later; locked level 2 is skipped.
        Assert.Equal(3, gd.GetIntInArray("level_extra_word_score", 1));
        Assert.Equal(9, gd.GetIntInArray("level_extra_word_score", 2));

        gd.SetInt("score", 50);
        // The first update moved the save to the current version, so this check leaves the set
        // score of 50 alone.
        GameDataUpdater.CheckGameDataVersionUpdate();
        Assert.Equal(50, gd.GetInt("score"));
    }

    [Fact]
    public void HostMessageTextReadsBackAsTheSameMessage()
    {
        List<string> sent = new List<string>();
        // The stub checks that every message goes to NativeBridge.sendHostMessage and records its
        // single text argument.
        EngineHost.AndroidBridge = (cls, method, args) =>
        {
            Assert.Equal(("com.unity3d.player.NativeBridge", "sendHostMessage"), (cls, method));
            sent.Add((string)args[0]);
            return null;
        };

        AppUtils.SendHostMessage(4005, 1, 2, "coins_a|x");
        AppUtils.SendHostMessage(12, -3, 4);

        // Obtain parses the text back: the extra coins_a|x comes back whole even though it holds
        // the separator, a message without an extra reads back null, and a bare 4113 gives both
        // args 0.
        Message msg = Message.Obtain(sent[0]);
        Assert.Equal((4005, 1, 2, "coins_a|x"), (msg.what, msg.arg1, msg.arg2, msg.extra));
        msg = Message.Obtain(sent[1]);
        Assert.Equal((12, -3, 4, (string)null), (msg.what, msg.arg1, msg.arg2, msg.extra));
        msg = Message.Obtain("4113");
        Assert.Equal((4113, 0, 0, (string)null), (msg.what, msg.arg1, msg.arg2, msg.extra));
    }

    [Theory]
    [InlineData("#99000000", 0f, 0f, 0f, 0.6f)]
    [InlineData("#ff1a1a", 1f, 0.102f, 0.102f, 1f)]
    [InlineData("0x7F000000", 0f, 0f, 0f, 0.498f)]
    public void HexToColorReadsRgbAndAlphaFirstForms(string hex, float r, float g, float b, float a)
    {
        // Each two-digit channel is divided by 255. In the eight-digit forms the first pair is
        // alpha: 0x99 = 153 gives 0.6 and 0x7F = 127 gives 0.498. The six-digit form gets alpha 1,
        // and 0x1a = 26 gives 0.102.
        Color c = ColorUtil.HexToColor(hex);

        Assert.Equal(new[] { r, g, b, a }, new[] { c.r, c.g, c.b, c.a }, (x, y) => Mathf.Abs(x - y) < 0.001f);
    }

    [Fact]
    public void LoginRewardIsDrawnOncePerSessionWithWeights35_25_15_5()
    {
        Random.InitState(7);
        Dictionary<int, int> counts = new Dictionary<int, int> { { 15, 0 }, { 25, 0 }, { 50, 0 }, { 75, 0 } };
        const int N = 80000;
        for (int i = 0; i < N; i++)
        {
            // Clearing the cached bean forces a new draw, and the call with true must hand back
            // that same bean.
            LuckyConfig.mRewardBean = null;
            RewardBean bean = LuckyConfig.GetLuckyReward(false);
            Assert.Same(bean, LuckyConfig.GetLuckyReward(true));
            counts[bean.mCoinCount]++;
        }

        // Weights 35, 25, 15 and 5 sum to 80, so 80000 draws expect 35000, 25000, 15000 and 5000
        // of the 15, 25, 50 and 75 coin rewards.
        Assert.InRange(counts[15], N * 35 / 80 - 320, N * 35 / 80 + 320);
        Assert.InRange(counts[25], N * 25 / 80 - 320, N * 25 / 80 + 320);
        Assert.InRange(counts[50], N * 15 / 80 - 320, N * 15 / 80 + 320);
        Assert.InRange(counts[75], N * 5 / 80 - 320, N * 5 / 80 + 320);
    }

    [Fact]
    public void FreePropDrawSplits30_20_50AndWithoutTime40_60()
    {
        Random.InitState(11);
        Dictionary<RewardPropUtil.REWARD_PROP, int> withTime = new Dictionary<RewardPropUtil.REWARD_PROP, int>();
        Dictionary<RewardPropUtil.REWARD_PROP, int> withoutTime = new Dictionary<RewardPropUtil.REWARD_PROP, int>();
        const int N = 10000;
        for (int i = 0; i < N; i++)
        {
            // With the time prop allowed, 30% and 20% of 10000 draws give about 3000 time and 2000
            // shuffle; the other half goes to props not checked here.
            RewardPropUtil.REWARD_PROP p = RewardPropUtil.GetRewardRandom(false);
            withTime[p] = withTime.GetValueOrDefault(p) + 1;
            // true: the time prop was already used.
            p = RewardPropUtil.GetRewardRandom(true);
            withoutTime[p] = withoutTime.GetValueOrDefault(p) + 1;
        }

        Assert.InRange(withTime[RewardPropUtil.REWARD_PROP.PropTime], 3000 - 200, 3000 + 200);
        Assert.InRange(withTime[RewardPropUtil.REWARD_PROP.PropShuffle], 2000 - 200, 2000 + 200);
        // With true the time prop does not come once in 10000 draws, and shuffle's share doubles
        // to 40%, about 4000.
        Assert.False(withoutTime.ContainsKey(RewardPropUtil.REWARD_PROP.PropTime));
        Assert.InRange(withoutTime[RewardPropUtil.REWARD_PROP.PropShuffle], 4000 - 200, 4000 + 200);
    }
}
