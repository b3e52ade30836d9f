using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

/// <summary>
/// The daily challenge's matrix mode, played from Home: the guide, the target, words and props.
/// </summary>
public class MatrixModeTests
{
    public MatrixModeTests()
    {
        Fresh();
    }

    private static GameObject Letter(int row, int col)
    {
        return Commands.Find("letter_matrix").GetComponent<LetterMatrix>().GetCell(row, col).gameObject;
    }

    /// <summary>The letters of the 6x5 board, row by row.</summary>
    private static GameObject[] Board()
    {
        return Enumerable.Range(0, 30).Select(i => Letter(i / 5, i % 5)).ToArray();
    }

    /// <summary>Drags through the letters that `show` places at these (row, col), row 0 at the bottom.</summary>
    private static string Drag(params (int, int)[] cells)
    {
        string[] shown = Commands.Show().Split('\n');
        return Run("drag " + string.Join(" ", cells.Select(c =>
        {
            int at = Array.FindIndex(shown, line => line.EndsWith(" (" + c.Item1 + "," + c.Item2 + ")"));
            string name = shown[at].Trim().Split(' ')[0];
            return name + "#" + shown.Take(at + 1).Count(line => line.Trim().Split(' ')[0] == name);
        })));
    }

    /// <summary>A player at level id 10 (after one run), then Home -> daily_challenge -> start.</summary>
    private static string StartToday(Action<GameData> save = null)
    {
        GameScene.Build();
        Run("host Game HandleAppMessage 4104|10|0|set_level");
        Restart();
        save?.Invoke(GameData.GetInstance());
        GameScene.Build();
        Run("key escape");
        Run("click daily_challenge");
        return Run("click start");
    }

    [Fact]
    public void FirstDayRunsTheGuideThenScoresWordsAgainstTheTarget()
    {
        Assert.EndsWith("DailyChallenge > MatrixMode > MatrixModeGuide1\n", StartToday());
        // The preset board "zword|staci|adglm|yowae|ainma|busde": word, cat, game, then any word.
        Drag((5, 1), (5, 2), (5, 3), (5, 4));
        Assert.EndsWith("> MatrixModeGuide2\n", Run("wait 3"));
        Drag((4, 3), (4, 2), (4, 1));
        Assert.EndsWith("> MatrixModeGuide3\n", Run("wait 3"));
        Drag((3, 2), (2, 3), (1, 3), (0, 4));
        Assert.EndsWith("> MatrixModeGuide4\n", Run("wait 3"));
        Drag((0, 0), (0, 1), (0, 2));
        Assert.EndsWith("> MatrixModeGuide5\n", Run("wait 3"));
        Assert.Equal(("0", "3:00"), (TextOf("score_text"), TextOf("time_text")));

        Assert.EndsWith("> MatrixMode > DailyChallengeTargetScore\n", Run("click button_positive"));
        DateTime today = DateTime.Today;
        Assert.Equal(ChallengeCalendar.GetMonthShortName(today.Month) + " " + today.Day, TextOf("date_text"));
        Assert.Equal(("EASY", "100"), (TextOf("difficulty"), TextOf("target_score")));
        Run("click ok");

        // z-s-a is no word: refused, nothing moves.
        GameObject z = Letter(4, 0);
        Drag((4, 0), (3, 0), (2, 0));
        Run("wait 3");
        Assert.Equal("0", TextOf("score_text"));
        Assert.Same(z, Letter(4, 0));
        // d-o-w-n scores 4*2*8; the letter above the column-1 gap falls in and the board is full again.
        GameObject above = Letter(3, 1);
        Drag((2, 1), (1, 1), (1, 2), (0, 2));
        Run("wait 3");
        Assert.Equal(("64", "100"), (TextOf("score_text"), TextOf("target_score_text")));
        Assert.Same(above, Letter(1, 1));
        Assert.Null(Commands.Find("score_popup"));
        Assert.All(Board(), letter => Assert.True(letter.activeSelf));
        Assert.StartsWith("2:5", TextOf("time_text"));
    }

    [Fact]
    public void PropsCostTheirCoinsAndOpenTheShopWhenShort()
    {
        // Two other days hold the first preset boards: today gets the third, with priced props.
        StartToday(gd =>
        {
            gd.SetIntInArray("daily_challenge_day_hashes", 0, 1);
            gd.SetIntInArray("daily_challenge_day_hashes", 1, 2);
        });
        Assert.Equal("150", TextOf("target_score"));
        Run("click ok");
        Assert.Null(Commands.Find("arrow"));
        Run("click prop_hint");
        Assert.Equal("95", TextOf("coin_text"));
        Assert.NotNull(Commands.Find("arrow"));
        GameObject[] board = Board();
        Run("click prop_shuffle");
        Assert.Equal("85", TextOf("coin_text"));
        Assert.NotEqual(board, Board());
        // +60 s once, after the count-down's add-time event; a second press neither charges nor adds.
        Run("click prop_time");
        Run("click prop_time");
        Assert.Equal("65", TextOf("coin_text"));
        Assert.StartsWith("3:5", TextOf("time_text"));

        // An even day of the month, from the calendar, gets a bigger 7x6 board: it shuffles too.
        DateTime today = DateTime.Today;
        int day = today.Day == 2 ? 4 : 2;
        Run("click pause", "click calendar", "click button_negative");
        Run("click day_item(Clone)#" + ((int)today.AddDays(1 - today.Day).DayOfWeek + day), "click start", "click ok");
        Run("click prop_shuffle");
        Assert.Equal("55", TextOf("coin_text"));
        Assert.NotNull(Letter(6, 5));

        Run("host Game HandleAppMessage 4104|25|0|set_coin");
        Assert.EndsWith("> MatrixMode > Shop\n", Run("click prop_hint"));
        Assert.Equal(25, GameData.GetInstance().GetInt("coins"));
    }
}
