/// <summary>
/// Holds resource folder paths and asset names as strings. The folder constants end in "/", so
/// appending a name gives a path inside that folder. The sheet names and the MUSIC_ names carry no
/// folder or extension.
/// </summary>
public class ResourceDef
{
    public const string SHEET_DIR = "Excel2Json/";
    public const string ANIM_DIR = "Animation/";

    public const string EXCEL_KEY = "excel";
    public const string LEVEL_CONFIG_SHEET = "levels_Sheet1";
    public const string SHOP_CONFIG_SHEET = "shop_Sheet1";

    public const string GENERAL_DIALOG = "UIRes/GeneralDialog/";
    public const string PLAYER_GUIDE_DIALOG = "UIRes/PlayerGuide/";
    public const string ABOUT_US_DIALOG = "UIRes/AboutUs/";
    public const string LOGIN_REWARD = "UIRes/LoginReward/";
    public const string COMMON_DIR = "UIRes/Common/";
    /// <summary>
    /// The MUSIC_ values are bare asset names, unlike the UIRes/ folder paths above.
    /// </summary>
    public const string MUSIC_HOME_BGM = "home_bgm";
    public const string MUSIC_GAME_BGM = "game_bgm";
    public const string MUSIC_BUTTON_ERROR = "button_error";
    public const string MUSIC_BUTTON_CLICK = "button_click";
    public const string MUSIC_GAME_SETTLEMENT = "game_settlement";
    public const string MUSIC_GET_COIN = "get_coin";
    public const string MUSIC_HINT_SUCCESS = "hint_success";
    public const string MUSIC_LINE_BY_LETTER = "line_by_letter";
    public const string MUSIC_REWARD_WORD = "reward_word";
    public const string MUSIC_SPELL_CORRECT = "spell_correct";
    public const string MUSIC_SPELL_ERROR = "spell_error";
    public const string MUSIC_SPELL_WORD_EXIST = "spell_word_exist";
    /// <summary>
    /// The six entries from here down belong to the daily challenge, separate from the home and
    /// game background music above.
    /// </summary>
    public const string MUSIC_DAILY_CHALLENGE_BGM = "daily_challenge_bgm";
    public const string MUSIC_DAILY_CHALLENGE_ERROR = "daily_challenge_error";
    public const string MUSIC_DAILY_CHALLENGE_SUCCESS = "daily_challenge_success";
    public const string MUSIC_DAILY_CHALLENGE_LAST_5_SECONDS = "daily_challenge_last_5seconds";
    public const string MUSIC_DAILY_CHALLENGE_TARGET = "daily_challenge_target";
    public const string MUSIC_DAILY_CHALLENGE_TIME_OUT = "daily_challenge_time_out";
}
