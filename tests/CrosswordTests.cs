/*
 * Plays crossword levels through TestSupport's Run commands and reads the outcome back from the
 * scene and from saved data. Cells spells the grid panel as one character per cell, KeyPositions
 * gives the rounded anchored positions of the first three keyboard keys, Sound names the clip on
 * the main object's second AudioSource, and Motivate pulls the encouragement word out of the text
 * a drag prints. StartPlaying runs before every test and leaves level 0 on screen with 125 coins,
 * and PlayLevel is used to reach other level ids. The grids and word lists in the comments fix the
 * expected cells, coins and scores.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

/// <summary>
/// Playing crossword levels from the player's start: words, bonus and special words, hint and
/// shuffle, encouragement, restore, completion, pause and the one-time guides.
/// </summary>
public class CrosswordTests
{
    public CrosswordTests()
    {
        StartPlaying();
    }

    private static GameData Data
    {
        get { return GameData.GetInstance(); }
    }

    private static string Sound()
    {
        // Index 1 is the main object's second AudioSource; tests compare its clip name after each
        // drag.
        return GameScene.Main.GetComponents<AudioSource>()[1].clip.name;
    }

    private static Transform Crossword()
    {
        return GameScene.Layers.Find("Crossword");
    }

    /// <summary>The grid in cell order: '.' hidden, '?' hinted, the letter when found.</summary>
    private static string Cells()
    {
        string cells = string.Empty;
        Transform panel = Crossword().Find("CrosswordPanel");
        for (int i = 0; i < panel.childCount; i++)
        {
            LetterCell cell = panel.GetChild(i).GetComponent<LetterCell>();
            cells += cell.letterState == LetterState.Visible ? cell.letter
                : cell.letterState == LetterState.Hint ? '?' : '.';
        }
        return cells;
    }

    // Level 0: "##c|##a|act" (cat down, the special word; act across), keyboard "atc".
    [Fact]
    public void DraggedWordsFillTheGridOnceAndOthersChangeNothing()
    {
        Run("drag a c t");
        Assert.Equal("spell_correct", Sound());
        // Cells run c, a down the third column, then a, c, t along the last row, so act shows only
        // the last three: ..act.
        Assert.Equal("..act", Cells());
        Assert.Equal("act", Data.GetString("last_level_selected_words"));

        // Repeating a found word and spelling a non-word each get their own sound and change
        // neither the grid, the saved words nor the coins.
        Run("drag a c t");
        Assert.Equal("spell_word_exist", Sound());
        Run("drag t c a");
        Assert.Equal("spell_error", Sound());
        Assert.Equal("..act", Cells());
        Assert.Equal("act", Data.GetString("last_level_selected_words"));
        // act is not the special word, so the starting 125 coins stay as they were.
        Assert.Equal(125, Data.GetInt("coins"));
    }

    // Level id 2: "dare|#r##|dear" (+ are), bonus ear|era|read|red, special dear.
    [Fact]
    public void BonusWordCountsOnceIsListedAndPaysAtTheEnd()
    {
        PlayLevel(2);
        // The first button_negative closes the GuideProps guide shown on entering level 2, the
        // second the GuideExtraWords guide that the first ear opens; the second ear is a repeat.
        Run("click button_negative", "drag e a r", "click button_negative", "drag e a r");
        Assert.Equal(1, Data.GetIntInArray("level_extra_word_count", 2));
        Assert.Equal(1, Data.GetIntInArray("level_extra_word_score", 2));
        Assert.Equal("ear", Data.GetStringInArray("level_extra_words", 2));
        // The bonus is recorded for level id 2 but pays nothing until the level is complete.
        Assert.Equal(125, Data.GetInt("coins"));

        Run("click extra_words");
        Assert.Equal("ExtraWords", Top());
        Assert.Equal("EAR", TextOf("words/word"));
        // No second entry: the repeated ear was not listed again.
        Assert.Null(Commands.Find("words/word#2"));
        Run("click close");

        Run("drag a r e", "drag d a r e", "drag d e a r", "wait 3");
        Assert.Equal("Complete", Top());
        // dear's 3 coins (its e came with are) and 1 for the bonus word; score 3+3+1 and 1 for it.
        Assert.Equal(129, Data.GetInt("coins"));
        Assert.Equal(8, Data.GetInt("score"));
        // Completion resets the level's bonus count to 0.
        Assert.Equal(0, Data.GetIntInArray("level_extra_word_count", 2));
    }

    [Fact]
    public void SpecialWordCoinsFlyToTheLabelOncePerLevel()
    {
        Run("drag c a t");
        // cat is the special word: its 3 coins take the label from 125 to 128 at once, and the
        // flying coin object is gone by then.
        Assert.Equal("128", TextOf("Crossword/coin_text"));
        Assert.Null(Commands.Find("CrosswordPanel/c/coin"));
        Assert.True(Data.GetBoolInArray("level_special_word_coin_collected", 0));

        // Coming back to the level replays cat without paying again.
        Run("click pause", "click home", "click play", "wait 3");
        // cat covers cells 0, 1 and 4, so it comes back as ca..t while act stays unfound.
        Assert.Equal("ca..t", Cells());
        Assert.Equal("128", TextOf("Crossword/coin_text"));
        Assert.Equal(128, Data.GetInt("coins"));
    }

    private static List<string> KeyPositions()
    {
        List<string> keys = new List<string>();
        Transform keyboard = Crossword().Find("Keyboard");
        // Level 0's keyboard has three keys: a, t and c.
        for (int i = 0; i < 3; i++)
        {
            Vector2 p = ((RectTransform)keyboard.GetChild(i)).anchoredPosition;
            keys.Add(Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y));
        }
        return keys;
    }

    [Fact]
    public void HintCostsCoinsOrOpensShopAndShuffleMovesTheKeys()
    {
        List<string> before = KeyPositions();
        Run("click shuffle");
        List<string> after = KeyPositions();
        for (int i = 0; i < 3; i++)
        {
            // Every key has moved, but only to a position another key held before, so the shuffle
            // swaps positions among the keys.
            Assert.NotEqual(before[i], after[i]);
            Assert.Contains(before[i], after);
        }

        // From 125 coins a hint takes 50, leaving 75, or 76 with the special coin noted below.
        Run("click hint", "wait 3");
        // The hinted cell is saved as its row and column, separated by a space.
        string[] hint = Data.GetString("last_level_hint_position").Trim().Split(' ');
        Assert.Equal(2, hint.Length);
        // The hinted cell pays its coin if it was on the special word (row 2, col 2 is cat's t).
        Assert.Equal(hint[0] == "2" && hint[1] == "2" ? 76 : 75, Data.GetInt("coins"));
        // Splitting on '?' gives one more piece than there are hinted cells.
        Assert.Equal(1, Cells().Split('?').Length - 1);

        Run("click hint", "wait 3");
        int coins = Data.GetInt("coins");
        // After the second hint fewer than 50 coins remain; the third hint opens the shop, charges
        // nothing and hints no cell.
        Assert.True(coins < 50);
        Run("click hint");
        Assert.Equal("Shop", Top());
        Assert.Equal(coins, Data.GetInt("coins"));
        Assert.Equal(2, Cells().Split('?').Length - 1);
    }

    /// <summary>The encouragement word that flashed by during the drag, as the player printed it; empty for none.</summary>
    private static string Motivate(string drag)
    {
        // When nothing matches, group 1 is empty and the empty string stands for no word.
        return Regex.Match(Run(drag), "shown: reward_word \"(.*)\"").Groups[1].Value;
    }

    [Fact]
    public void EncouragementWordsFollowTheirOrder()
    {
        Assert.Equal("Awesome", Motivate("drag c a t"));      // special word
        Assert.Equal("Excellent", Motivate("drag a c t"));    // last word
        Run("wait 3", "click next");
        PlayLevel(2);                                         // dare, dear, are
        // Closes the GuideProps guide that level 2 opens on entry.
        Run("click button_negative");
        Assert.Equal(string.Empty, Motivate("drag a r e"));
        Assert.Equal("Amazing", Motivate("drag d a r e"));    // longest word
        PlayLevel(3);                                         // "#s#s|#a#a|stay": stay, sat, say
        Assert.Equal("Great", Motivate("drag s t a y"));      // first try, longer than the shortest
        PlayLevel(20);                                        // tin, sit, into, pint, points
        Run("drag t i n", "drag s i t", "drag i n t o", "drag p i n t");
        Assert.Equal("Unbelievable", Motivate("drag p o i n t s"));
        // The encouragement word is not left on screen afterwards.
        Assert.False(Crossword().Find("reward_word").gameObject.activeSelf);
    }

    [Fact]
    public void HalfDoneLevelComesBackAfterARestart()
    {
        Run("drag c a t", "click hint", "wait 3");
        string cells = Cells();
        // cat shows three letters and the hint one '?', so four cells are not '.'.
        Assert.Equal(4, cells.Replace(".", string.Empty).Length);

        Restart();
        // After the restart and a fresh build, play has to bring back the same cells from saved
        // progress.
        GameScene.Build();
        Run("click play");
        Assert.Equal("Crossword", Top());
        Assert.Equal(cells, Cells());
    }

    [Fact]
    public void LastWordCompletesTheLevelAndNextPlaysTheFollowingOne()
    {
        Run("drag c a t", "drag a c t", "wait 3");
        Assert.Equal("Complete", Top());
        Assert.Equal("2", TextOf("Complete/score"));
        Assert.Equal("128", TextOf("Complete/coin_text"));
        Assert.Equal("1/8", TextOf("progress_text"));
        // Level 0 is saved as done (state 2), and level 1 is opened (state 1).
        Assert.Equal(2, SaveNode(0, 0, 0)["level_state"].AsInt);
        Assert.Equal(1, SaveNode(0, 0, 1)["level_state"].AsInt);
        Assert.Equal(1, Data.GetInt("unlocked_level_id"));
        // An ordinary level shows next, not the collect button.
        Assert.Null(Commands.Find("collect"));

        Run("click next");
        Assert.Equal("Crossword", Top());
        // Titles number levels from 1, so id 1 is Level 02.
        Assert.Equal("Level 02", TextOf("Crossword/title"));
        Assert.Equal(".....", Cells());
    }

    // Level id 7: "#e#s#|#a#a#|state", special sat, the chapter's last level with 20 chapter coins.
    [Fact]
    public void SpecialLastWordWaitsForItsCoinsAndCollectPaysTheChapter()
    {
        PlayLevel(7);
        // t#2 picks the keyboard's second t, since state needs two; sat, the special word, is
        // dragged last.
        Run("drag s t a t#2 e", "drag e a t", "drag s a t");
        Assert.Equal("Complete", Top());
        Assert.Equal("127", TextOf("Complete/coin_text"));
        Assert.Equal("8/8", TextOf("progress_text"));
        Assert.Equal("20", TextOf("collect/get_coin"));
        Assert.Null(Commands.Find("next"));
        Assert.True(SaveNode(0, 1)["middle_level_unlocked"].AsBool);
        Assert.Equal(8, Data.GetInt("unlocked_level_id"));

        Run("click collect", "wait 3");
        // Collecting adds the chapter's 20 coins, 127 + 20 = 147, and leads back to the chapter
        // list.
        Assert.Equal(147, Data.GetInt("coins"));
        Assert.Equal("TopLevels", Top());

        // The next level's redeemed coins land without completing it.
        Run("click Chapter 2/chapter", "click level 1/play_button", "click pause", "click settings", "click arrow_key",
            "click support", "host SupportDialog OnRedeemCodeChecked 4113|1|0|coin/3", "click button_positive", "wait 3");
        // The redeemed coin/3 adds 3, 147 + 3 = 150, and the crossword stays on top.
        Assert.Equal(("Crossword", 150), (Top(), Data.GetInt("coins")));
    }

    [Fact]
    public void PastTheLastLevelComingSoonShows()
    {
        PlayLevel(51);
        Run("host Game HandleAppMessage 4104|1|0|switch_fast_finish_level", "key escape", "click golden_finger", "wait 3");
        Assert.Equal("Complete", Top());
        Run("click collect", "wait 3");
        // Collecting after the last level opens the coming-soon dialog instead of a new chapter.
        Assert.Equal("ComingSoonDialog", Top());
        Assert.Equal("New levels are coming soon!\nPress back to close.", TextOf("ComingSoonDialog/content"));
    }

    [Fact]
    public void PauseResumesOrLeavesForChapterSettingsAndHome()
    {
        Run("key escape");
        Assert.Equal("Pause", Top());
        Run("click resume");
        Assert.Equal("Crossword", Top());
        Run("click pause", "click settings");
        Assert.Equal("Settings", Top());
        Run("key escape");
        Assert.Equal("Pause", Top());
        Run("click home");
        Assert.Equal("Home", Top());
        Run("click play", "click pause", "click chapter");
        Assert.Equal("TopLevels", Top());
        // Going to the chapter list leaves the crossword layer in place but inactive.
        Assert.False(Crossword().gameObject.activeSelf);
    }

    [Fact]
    public void GuidesShowOnceAndAreSaved()
    {
        PlayLevel(2);
        Assert.Equal("GuideProps", Top());
        Run("click button_negative");
        // Dismissing saves the guide as shown, so going home and back opens the crossword with no
        // guide.
        Assert.True(Data.GetBool("guide_props"));
        Run("click pause", "click home", "click play");
        Assert.Equal("Crossword", Top());

        Run("drag e a r");
        Assert.Equal("GuideExtraWords", Top());
        // A second bonus word after the guide is closed does not bring the guide back.
        Run("click button_negative", "drag e r a");
        Assert.True(Data.GetBool("guide_extra_words"));
        Assert.Equal("Crossword", Top());
        Assert.NotNull(Commands.Find("extra_words"));

        PlayLevel(9);
        // Level id 9 shows the special-word guide, which is saved once dismissed.
        Assert.Equal("GuideSpecialWord", Top());
        Run("click button_negative");
        Assert.True(Data.GetBool("guide_special_word"));
        Run("click pause", "click home", "click play");
        Assert.Equal("Crossword", Top());
    }
}
