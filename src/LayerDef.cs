/// <summary>
/// Names the layers and dialogs pushed or popped by string. DayliChangePause compares its target
/// against LAYER_DAILLY_CHALLENGE to decide whether to log a stat, so these string values are what
/// layers are matched by.
/// </summary>
public class LayerDef
{
    public const string LAYER_HOME = "Home";
    public const string LAYER_TOP_LEVELS = "TopLevels";
    public const string LAYER_MIDDLE_LEVEL = "MiddleLevel";
    public const string LAYER_CROSSWORD = "Crossword";
    public const string LAYER_COMPLETE = "Complete";
    public const string LAYER_MATRIX_MODE = "MatrixMode";
    public const string LAYER_DAILLY_CHALLENGE = "DailyChallenge";
    public const string LAYER_DAILY_CHALLENGE_COMPLETE = "DailyChallengeComplete";

    public const string DIALOG_PAUSE = "Pause";
    public const string DIALOG_SHOP = "Shop";
    public const string DIALOG_SETTINGS = "Settings";
    public const string DIALOG_EXTRA_WORDS = "ExtraWords";
    public const string DIALOG_DAILY_CHALLENGE_PAUSE = "DailyChallengePause";
}
