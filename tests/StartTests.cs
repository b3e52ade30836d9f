/*
 * Follows the game's start on a new save. The constructor builds the scene, and the local Restart
 * rebuilds it after reopening the save, so each later start is seen as the player would see it. A
 * first start opens the crossword under the guide, a later start opens Home with a daily login
 * reward, and play picks the level from unlocked_level_id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

/// <summary>
/// The start: a first start's guide, a later start's Home with the login reward, play and quit.
/// </summary>
public class StartTests
{
    public StartTests()
    {
        Fresh();
        GameScene.Build();
    }

    /// <summary>
    /// Hides TestSupport.Restart in this class, since a restart on its own leaves an empty scene.
    /// </summary>
    private static void Restart()
    {
        TestSupport.Restart();
        GameScene.Build();
    }

    [Fact]
    public void FirstStartOpensTheFirstLevelUnderTheThreePageGuide()
    {
        Assert.Equal("stack: Crossword > GuideNewPlayer", Commands.Stack());
        Assert.Equal("Level 01", TextOf("title"));
        Commands.Run("click next_page_1");
        Assert.NotNull(Commands.Find("page2"));
        Commands.Run("click next_page_2");
        Commands.Run("click got_it");

        Assert.Equal("stack: Crossword", Commands.Stack());
        Assert.True(GameData.GetInstance().GetBool("guide_new_player"));
        // The guide is destroyed on close: pushing it again throws, and later pushes still work.
        Assert.Throws<Exception>(() => GameScene.Main.PushLayer("GuideNewPlayer"));
        Commands.Run("click pause");
        Assert.Equal("stack: Crossword > Pause", Commands.Stack());
    }

    [Fact]
    public void LaterStartShowsHomeAndTheLoginRewardOncePerDay()
    {
        Commands.Run("click next_page_1");
        Commands.Run("click next_page_2");
        Commands.Run("click got_it");
        // Closing the guide saved guide_new_player, so this second start goes to Home instead.
        Restart();

        Assert.Equal("stack: Home > LoginRewardDialog", Commands.Stack());
        Assert.Equal("125", TextOf("Home/coin_text"));
        Assert.Equal("0", TextOf("score"));
        Assert.NotNull(Commands.Find("chest_close_3"));
        // The reward amount appears only once a chest is opened, so it is read from get_coin
        // rather than fixed.
        Commands.Run("click chest_close_2");
        int reward = int.Parse(TextOf("get_coin"));
        Commands.Run("click collect_coin");
        Commands.Run("wait 3");

        Assert.Equal("" + (125 + reward), TextOf("Home/coin_text"));
        Assert.Equal(125 + reward, GameData.GetInstance().GetInt("coins"));
        // The third start falls on the same day, so the login reward is not offered again.
        Restart();
        Assert.Equal("stack: Home", Commands.Stack());
    }

    [Fact]
    public void PlayOpensTheFirstLevelNotCompletedAndBackAsksToQuit()
    {
        GameData.GetInstance().SetBool("guide_new_player", true);
        GameData.GetInstance().SetInt("unlocked_level_id", 3);
        // Today's date in yyyy-MM-dd as the last reward time keeps the login dialog from opening.
        GameData.GetInstance().SetString("last_login_reward_time", DateTime.Now.ToString("yyyy-MM-dd"));
        Restart();

        Commands.Run("click play");
        Assert.Equal("stack: Home > Crossword", Commands.Stack());
        Assert.Equal(3, GameData.GetInstance().GetInt("last_level_id"));
        // Level id 3 shows as Level 04: titles count from 1 and use two digits.
        Assert.Equal("Level 04", TextOf("title"));
        Commands.Run("click pause");
        Commands.Run("click home");
        Commands.Run("key escape");
        Assert.Equal("stack: Home > QuitGameDialog", Commands.Stack());
        Commands.Run("click button_negative");
        Assert.True(EngineHost.QuitRequested);
    }
}
