/*
 * Drives the settings, About and support dialogs through text commands; the constructor starts
 * each test from a fresh first start, paused into Settings. Sound and music switches are checked
 * across a restart of the same save. The support dialog sends a redeem code to the native side as
 * message 4112, and replies come back as 4113 through host commands.
 */
using UnityEngine;
using Xunit;
using static TestSupport;

/// <summary>
/// Settings, About and the support (redeem code) dialog, from the player's start.
/// </summary>
public class SettingsTests
{
    public SettingsTests()
    {
        StartPlaying();
        Run("click pause", "click settings");
    }

    [Fact]
    public void SwitchesAreKeptAcrossARestartAndAboutLinksGoNative()
    {
        Run("click SoundSwitch", "click MusicSwitch");
        Assert.True(Shown("SoundSwitch/off") && Shown("MusicSwitch/off"));
        Assert.False(GameMain.m_BgmAudioSource.isPlaying);

        Restart();
        // Restart empties the scene, so it is rebuilt and the player goes through play, pause and
        // settings again; the off switches and silent music come from the saved settings.
        GameScene.Build();
        Run("click play", "click pause", "click settings");
        Assert.True(Shown("SoundSwitch/off") && Shown("MusicSwitch/off"));
        Assert.False(GameMain.m_BgmAudioSource.isPlaying);
        Run("click SoundSwitch", "click MusicSwitch");
        Assert.True(Shown("SoundSwitch/on") && Shown("MusicSwitch/on"));
        Assert.Equal("game_bgm", GameMain.m_BgmAudioSource.clip.name);
        Assert.True(GameMain.m_BgmAudioSource.isPlaying);

        // Rate sends message 4110 with both args 0 to the native side.
        Assert.Contains("native <- 4110|0|0", Run("click rate"));
        Run("click arrow_key");
        Assert.Equal(("AboutUsDialog", "V1.0"), (Top(), TextOf("version")));
        string urls = Run("click follow", "click ad_choice", "click privacy");
        Assert.Contains("OpenURL " + SettingsMain.FOLLOW_US_ON_FACEBOOK, urls);
        Assert.Contains("OpenURL " + SettingsMain.AD_CHOICE, urls);
        Assert.Contains("OpenURL " + SettingsMain.PRIVACY_POLICY, urls);
        Run("click support");
        Assert.Equal("SupportDialog", Top());
    }

    [Fact]
    public void SupportRefusesBadLengthsItselfAndShowsTheNativeRefusal()
    {
        Run("click arrow_key", "click support");
        // Neither an empty code nor one of 31 characters reaches the native side as 4112; the
        // dialog shows its own refusal instead.
        string log = Run("click ok", "type code 1234567890123456789012345678901", "click ok");
        Assert.DoesNotContain("4112", log);
        Assert.Equal("Code is wrong, please try again.", TextOf("msg"));

        // Cleared, so the text below is the native refusal's.
        Commands.Find("msg").GetComponent<UnityEngine.UI.Text>().text = string.Empty;
        log = Run("type code ABC123", "click ok");
        // A six-character code goes out as the extra of 4112, and the INVALID_CODE reply is shown
        // in the same dialog.
        Assert.Contains("native <- 4112|0|0|ABC123", log);
        Assert.Contains("native -> SupportDialog.OnRedeemCodeChecked 4113|0|0|INVALID_CODE", log);
        Assert.Equal(("SupportDialog", "Code is wrong, please try again."), (Top(), TextOf("msg")));
    }

    [Fact]
    public void RedeemRepliesMapTheirErrorsAndAGrantPaysOnTheScreenBelow()
    {
        Run("click arrow_key", "click support");
        // Each reply is injected as 4113 with arg1 0 and an error word in the extra; an empty
        // extra is shown as a connection failure.
        Run("host SupportDialog OnRedeemCodeChecked 4113|0|0|EXPIRED");
        Assert.Equal("Code is expired.", TextOf("msg"));
        Run("host SupportDialog OnRedeemCodeChecked 4113|0|0|LIMIT_REACH");
        Assert.Equal("Code has been used.", TextOf("msg"));
        Run("host SupportDialog OnRedeemCodeChecked 4113|0|0|");
        Assert.Equal("Connection fail, please try again later.", TextOf("msg"));

        // A grant closes every dialog; the crossword below then offers the coins.
        Run("host SupportDialog OnRedeemCodeChecked 4113|1|0|coin/50");
        Assert.Equal("RedeemCoinDialog", Top());
        Assert.Equal("Code accepted! You get 50 coins.", TextOf("content"));
        Run("click button_positive", "wait 3");
        // The 125 starting coins plus 50 give 175, and the pending sAddCoin is back at 0 once
        // paid.
        Assert.Equal(("Crossword", 175), (Top(), GameData.GetInstance().GetInt("coins")));
        Assert.Equal(0, SupportMain.sAddCoin);
    }
}
