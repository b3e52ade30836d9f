/*
 * Checks coins and offers from a started game: StartPlaying runs before each test, and the tests
 * drive the UI with Run. They then read the log of messages to and from the native side, the top
 * screen, texts and GameData. Purchases stay unpaid unless NativeSide.PurchasesPaid is set; the
 * one test that sets it clears it in a finally block. Rewarded videos, chests, banners,
 * full-screen ads, the growth gift and promotional gift configs are covered by log, layout and
 * save assertions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

/// <summary>
/// Coins and offers from the player's start: the Shop, rewarded videos, ads, growth and promotional gifts.
/// </summary>
public class OfferTests
{
    /// <summary>
    /// The JSON stops at endTime, so each test appends its millisecond timestamp and the closing
    /// brace.
    /// </summary>
    private const string PROMO = "host Game OnGetPromotionalGiftConfig {\"fileName\": \"spring_offer\", \"skuId\": \"promo_pack_1\", "
        + "\"remove\": true, \"coinAdd\": 500, \"endTime\": ";

    public OfferTests()
    {
        StartPlaying();
    }

    /// <summary>
    /// The vertical anchored position shows whether the banner pushed a layer up: 0 without it, 150
    /// with it.
    /// </summary>
    private static float Y(string spec)
    {
        return ((RectTransform)Commands.Find(spec).transform).anchoredPosition.y;
    }

    [Fact]
    public void ShopPurchaseIsUnpaidUnlessPaidThenAddsCoinsAndRemovesTheBanner()
    {
        PlayLevel(12);
        // Unpaid, the request goes out and a reply comes back, yet coins stay at 125.
        string log = Run("click coin_add", "click coins_500/buy");
        Assert.Contains("native <- 4004|1|0|coins_500", log);
        Assert.Contains("native -> BillingManager.HandleMessage 4005|1|0|coins_500", log);
        Assert.Equal("125", TextOf("Shop/coin_text"));

        // The flag is static, so the finally block clears it even if the click throws.
        NativeSide.PurchasesPaid = true;
        try
        {
            log = Run("click coins_3000_no_ads/buy");
        }
        finally
        {
            NativeSide.PurchasesPaid = false;
        }
        // 125 + 3000 gives 3125. Once this pack is bought, the gift entrance sits at 0 and
        // replaying logs nothing with 6416.
        Assert.Contains("native <- 4302|6416|0", log);
        Assert.Equal("3125", TextOf("Shop/coin_text"));
        Run("click close");
        Assert.Equal("3125", TextOf("Crossword/coin_text"));
        Assert.Equal(0, Y("Crossword/gift_entrance"));
        Assert.DoesNotContain("6416", Run("click pause", "click home", "click play"));
    }

    [Fact]
    public void RewardedVideoGivesShopCoinsAndAFreeHintFromTheCrosswordChest()
    {
        PlayLevel(12);
        Run("click coin_add");
        Assert.Contains("native <- 4304|1|", Run("click video"));
        // The video adds 25 coins: 125 becomes 150.
        Assert.Equal("150", TextOf("Shop/coin_text"));

        // The 91 s wait lets the chest appear on the crossword.
        Run("click close", "wait 91");
        Assert.Contains("native <- 4304|2|12", Run("click AwingChest(Clone)", "click button_positive"));
        Assert.Null(Commands.Find("AwingChest(Clone)"));
        // The hint position holds two tokens, so a free hint was placed; the coins are unchanged.
        Assert.Equal(2, GameData.GetInstance().GetString("last_level_hint_position").Trim().Split(' ').Length);
        Assert.Equal("150", TextOf("Crossword/coin_text"));
        Assert.True(GameData.GetInstance().GetBoolInArray("level_awing_chest_shown", 12));
    }

    [Fact]
    public void LoadingDialogWaitsForTheVideoToBeReady()
    {
        Run("click coin_add");
        // The video plays elsewhere: none is ready, and the native side does not answer the check.
        Func<string, string, object[], object> bridge = EngineHost.AndroidBridge;
        EngineHost.AndroidBridge = null;
        EngineHost.SendMessage("AdManager", "HandleMessage", "4309|0|0");
        EngineHost.AndroidBridge = bridge;

        Assert.DoesNotContain("4304", Run("click video"));
        Assert.Equal("RewardVideoLodingDialog", Top());
        // The ready message plays the pending video, closes the loading dialog and pays the 25
        // coins.
        Assert.Contains("native <- 4304|1|", Run("host AdManager HandleMessage 4308|0|0"));
        Assert.Equal("Shop", Top());
        Assert.Equal("150", TextOf("Shop/coin_text"));
    }

    [Fact]
    public void MatrixModeChestVideoGivesAFreeProp()
    {
        // The three preset days are taken, so today's board gets the chest.
        GameData data = GameData.GetInstance();
        // Day hashes 1000 to 1002 fill the three preset slots, so today gets a board with the
        // chest.
        for (int i = 0; i < 3; i++)
        {
            data.SetIntInArray("daily_challenge_day_hashes", i, 1000 + i);
        }
        Run("host Game HandleAppMessage 4104|10|0|set_level", "click pause", "click home", "click daily_challenge", "click start",
            "click ok", "wait 31");
        Assert.Contains("native <- 4304|4|0", Run("click AwingChest(Clone)", "click button_positive"));
        Assert.Null(Commands.Find("AwingChest(Clone)"));
        // At least one of the three props is free after the chest's video.
        Assert.Contains(new[] { "prop_time", "prop_shuffle", "prop_hint" },
            prop => Commands.Find(prop).GetComponent<FreePropAnimController>().m_IsFree);
        DateTime today = DateTime.Now;
        Assert.True(data.GetBool("matrix_level_awing_chest_shown_" + ChallengeCalendar.DayHash(today.Year, today.Month, today.Day)));
    }

    [Fact]
    public void BannerFromLevel12MovesTheLayerAndFullScreenAdFollowsCompleteFromLevel13()
    {
        // Level 11 sends no banner; level 13 does, and the gift entrance moves up to 150.
        Assert.DoesNotContain("4301", PlayLevel(11));
        string log = PlayLevel(13);
        Assert.Contains("native <- 4301|6416|6416", log);
        Assert.Contains("native -> AdManager.HandleMessage 4306|6416|150", log);
        Assert.Equal(150, Y("Crossword/gift_entrance"));

        Run("host Game HandleAppMessage 4104|1|0|switch_fast_finish_level", "click golden_finger");
        Assert.Equal("Complete", Top());
        Assert.Contains("native <- 4301|6415|6415", Run("click next"));
    }

    [Fact]
    public void GrowthGiftAtLevel15ShowsOnceCountsDownAndBuysRow8()
    {
        PlayLevel(15);
        Assert.Equal("GrowthGiftDialog", Top());
        Assert.Equal("OFFER ENDS IN: 1D, 23H", TextOf("lv1_time_text"));
        Run("click close");
        Assert.Equal("1D 23H", TextOf("Crossword/gift_entrance/gift_entrance_1(Clone)/text"));
        Assert.Contains("native <- 4004|8|0|growth_gift_lv1", Run("click gift_entrance_1(Clone)", "click button_growth_gift_lv1"));

        Run("click close", "click pause", "click home");
        Assert.Equal("1D 23H", TextOf("Home/gift_entrance/gift_entrance_1(Clone)/text"));
        Run("click play");
        Assert.Equal("Crossword", Top());
    }

    [Fact]
    public void PromotionalGiftConfigShowsEntranceAndOneDialogOnHomeUntilItsEnd()
    {
        long now = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        // An endTime a second in the past shows no entrance.
        Run(PROMO + (now - 1000) + "}");
        Assert.Null(Commands.Find("gift_entrance(Clone)"));

        // 3 days and 90 minutes ahead shows "3D 1H"; the half hour does not count.
        Run(PROMO + (now + (3 * 24 * 60 + 90) * 60000L) + "}");
        Assert.Equal("3D 1H", TextOf("Crossword/gift_entrance/gift_entrance(Clone)/text"));

        // After a restart, Home opens the dialog, and the unpaid purchase leaves coins at 125.
        Restart();
        GameScene.Build();
        Assert.Equal("PromotionalGiftDialog", Top());
        Assert.NotNull(Commands.Find("Home/gift_entrance/gift_entrance(Clone)"));
        Assert.Contains("native <- 4004|-1|0|promo_pack_1", Run("click purchase"));
        Assert.Equal(125, GameData.GetInstance().GetInt("coins"));
        Run("click close");

        // The dialog has already shown, so this restart does not open it again.
        Restart();
        GameScene.Build();
        Assert.NotEqual("PromotionalGiftDialog", Top());

        // Tapping play under the day's offer leaves the login reward for the home screen.
        GameData.GetInstance().SetString(KeyDef.GD_LAST_PROMOTIONAL_GIFT_DIALOG_SHOW_TIME, string.Empty);
        // With the last show time cleared, the dialog is due again when play is tapped.
        Restart();
        GameScene.Build();
        Assert.DoesNotContain("error", Run("click play"));
        Assert.Equal("Crossword", Top());
    }
}
