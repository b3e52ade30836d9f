/// <summary>
/// Collects the string keys used to read configuration fields and to store player data in GameData,
/// plus a few int settings. Only each string's value reaches stored data: a constant can be renamed
/// freely, but changing its value leaves anything saved under the old key unreachable.
/// DailyChallengeMain and DailyScoreUtil read and write the daily-challenge keys here: coins,
/// stars, completion count, rate-guide flags, the current month with its running score, and the
/// JSON strings of per-day bests and results.
/// </summary>
public class KeyDef
{
    public const string CFG_TOP_LEVEL_NAME = "Name";
    public const string CFG_TOP_LEVEL_LANDMARK = "Landmark";

    public const string CFG_MIDDLE_LEVEL = "Chapter";
    public const string CFG_LEVEL = "Level";
    public const string CFG_LEVEL_REWARD_TICKET = "RewardTicket";
    public const string CFG_LEVEL_UNLOCK_TICKET = "UnlockTicket";
    public const string CFG_LEVEL_COIN = "coin";
    /// <summary>
    /// These two are single-letter field names; their values, not the constant names, are what must
    /// match the data.
    /// </summary>
    public const string CFG_LEVEL_JSON = "H";
    public const string CFG_LEVEL_VERSION_CODE = "I";

    public const string CFG_SHOP_SKU = "id";
    public const string CFG_SHOP_REWARD_COINS = "reward";
    public const string CFG_SHOP_REMOVE_ADS = "remove_ads";
    public const string CFG_SHOP_CONSUMABLE = "consumable";

    /// <summary>
    /// These three are int values, not storage keys.
    /// </summary>
    public const int GD_INIT_COINS = 125;
    public const int GD_MAX_COINS = 1000000;
    public const int GD_CURRENT_VERSION = 2;

    public const int GD_DAILY_CHALLENGE_MIN_LEVEL = 10;

    public const string GD_INITED = "inited";
    public const string GD_VERSION = "version";
    /// <summary>
    /// DailyChallengeMain reads this without a default for its coin label, and refreshes the label
    /// after coin purchases.
    /// </summary>
    public const string GD_COINS = "coins";
    public const string GD_SCORE = "score";
    public const string GD_REMOVE_ADS = "remove_ads";

    /// <summary>
    /// Saved progress nests an array under GD_TOP_LEVELS. Each element holds a GD_MIDDLE_LEVELS
    /// array, and each entry of that array carries a boolean GD_MIDDLE_LEVEL_UNLOCKED field.
    /// CheckShowRateGuide walks this exact path.
    /// </summary>
    public const string GD_TOP_LEVELS = "top_levels";
    public const string GD_TOP_LEVEL_CLEARED = "top_level_cleared";

    public const string GD_MIDDLE_LEVELS = "middle_levels";
    public const string GD_MIDDLE_LEVEL_UNLOCKED = "middle_level_unlocked";
    public const string GD_MIDDLE_LEVEL_PROGRESS = "middle_level_progress";

    public const string GD_LEVELS = "levels";
    public const string GD_LEVEL_STATE = "level_state";
    public const string GD_LEVEL_EXTRA_WORDS = "level_extra_words";
    public const string GD_LEVEL_NEW_EXTAR_WORD_COUNT = "level_extra_word_count";
    public const string GD_LEVEL_NEW_EXTAR_WORD_SCORE = "level_extra_word_score";
    public const string GD_LEVEL_SPECIAL_WORD_COIN_COLLECTED = "level_special_word_coin_collected";
    public const string GD_LEVEL_VERSION_CODE = "level_version_code";
    public const string GD_LEVEL_AWING_CHEST_SHOWN = "level_awing_chest_shown";
    public const string GD_MATRIX_LEVEL_AWING_CHEST_SHOWN_PREFIX = "matrix_level_awing_chest_shown_";

    public const string GD_LAST_LEVEL_ID = "last_level_id";
    public const string GD_LAST_LEVEL_SELECTED_WORDS = "last_level_selected_words";
    public const string GD_LAST_LEVEL_HINT_POS = "last_level_hint_position";

    /// <summary>
    /// Read when the back-to-crossword dialog is clicked, to choose which level to play.
    /// </summary>
    public const string GD_UNLOCKED_LEVEL_ID = "unlocked_level_id";

    public const string GD_GUIDE_NEW_PLAYER = "guide_new_player";
    public const string GD_GUIDE_PROPS = "guide_props";
    public const string GD_GUIDE_SPECIAL_WORD = "guide_special_word";
    public const string GD_GUIDE_EXTRA_WORDS = "guide_extra_words";
    public const string GD_GUIDE_TOP_LEVEL = "guide_top_level";
    public const string GD_GUIDE_RATE = "guide_rate";
    public const string GD_GUIDE_RATE_START_TIME = "guide_rate_start_time";
    /// <summary>
    /// CheckShowRateGuide offers its rate dialog only while this count is 0 or less.
    /// </summary>
    public const string GD_GUIDE_RATE_SHOW_COUNT = "guide_rate_show_count";
    public const string GD_GUIDE_FEEDBACK_TEXT = "guide_feedback_text";
    public const string GD_GUIDE_RATE_LAST_SHOW_TIME = "guide_rate_last_show_time";
    public const string GD_GUIDE_RATE_FINISHED = "guide_rate_finished";
    public const string GD_GUIDE_DAILY_CHALLENGE = "guide_daily_challenge";

    public const string GD_MUSIC_CLOSE = "music_open";
    public const string GD_SOUND_CLOSE = "sound_open";

    public const string GD_LAST_GOT_CHAPTER_COIN_LEVEL = "last_got_chapter_coin_level";
    public const string GD_UNLOCK_ANIM_TOP_LEVEL_PLAYED = "unlock_anim_top_level_played";
    public const string GD_UNLOCK_ANIM_MID_LEVEL_PLAYED = "unlock_anim_mid_level_played";
    public const string GD_PLAYING_LEVEL_ID = "playing_level_id";
    public const string GD_LAST_PROMOTIONAL_GIFT_BUY_NAME = "last_promotional_gift_last_buy_name";
    public const string GD_LAST_PROMOTIONAL_GIFT_DIALOG_SHOW_TIME = "last_promotional_gift_show_show_time";

    public const string GD_HINT_ACTIVITY_CONFIG_CACHE = "hint_activity_config_cache";
    public const string GD_PROMOTIONAL_GIFT_CONFIG_CACHE = "promotiuonal_gift_confid_cache";
    public const string GD_LAST_LOGIN_REWARD_TIME = "last_login_reward_time";

    public const string GD_HAS_DISCOUNT = "has_discount";
    public const string GD_DISCOUNT_END_TIME = "discount_end_time";
    public const string GD_GROWTH_GIFT_LV1_START_TIME = "growth_gift_lv1_start_time";
    public const string GD_GROWTH_GIFT_LV2_START_TIME = "growth_gift_lv2_start_time";
    public const string GD_GROWTH_GIFT_LV3_START_TIME = "growth_gift_lv3_start_time";
    public const string GD_GROWTH_GIFT_LV1_BUYED = "growth_gift_lv1_buyed";
    public const string GD_GROWTH_GIFT_LV2_BUYED = "growth_gift_lv2_buyed";
    public const string GD_GROWTH_GIFT_LV3_BUYED = "growth_gift_lv3_buyed";
    public const string GD_GROWTH_GIFT_LV1_DIALOG_SHOWN = "growth_gift_lv1_dialog_shown";
    public const string GD_GROWTH_GIFT_LV2_DIALOG_SHOWN = "growth_gift_lv2_dialog_shown";
    public const string GD_GROWTH_GIFT_LV3_DIALOG_SHOWN = "growth_gift_lv3_dialog_shown";
    public const string GD_FIRST_CALLENGE_MONTH_HASH = "first_chllenge_month_hash";
    public const string GD_DAILY_CHALLENGE_GUIDE_FINISH = "daily_challenge_guide_finish";

    public const string GD_DAILY_CHALLENGE_DAY_HASHES = "daily_challenge_day_hashes";
    /// <summary>
    /// CheckShowRateGuide compares this count against 2 for the rate dialog and against 3 for the
    /// back-to-crossword prompt.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_COMPLETE_COUNT = "daily_challenge_complete_count";

    // for rate guide
    public const string GD_DAILY_CHALLENGE_RATE_GUIDE_SHOWN= "daily_challenge_rate_guide_shown";
    /// <summary>
    /// Set to true before the back-to-crossword prompt is weighed, so the prompt is considered at
    /// most once while this flag stays saved.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_BACK_TO_CROSSWORD = "daily_challenge_back_to_crossword";

    /// <summary>
    /// Holds the dayHash / 32 value written by MonthChange. When the key is absent, IsCurrentMonth
    /// reads -1, which forces a month change.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_CURRENT_MONTH = "daily_challenge_current_month";
    /// <summary>
    /// A running sum that UpdateMonthlyScore adjusts and that each month change resets to 0.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE = "daily_challenge_current_monthly_score";
    public const string GD_DAILY_CHALLENGE_CURRENT_DAILY_HIGHTEST_SCORE= "daily_challenge_current_daily_hightest_score";

    /// <summary>
    /// The false argument makes each use a compiler warning rather than an error. The stored value
    /// is a JSON object string that maps prefix plus dayHash to "True" or "False".
    /// </summary>
    [System.ObsoleteAttribute( "不再使用该字段存储每日挑战结果，改为使用GD_ARRAY_KEY_DAILY_CHALLENGE_SUCCESS", false )]
    public const string GD_DAILY_CHALLENGE_SUCCESS_JSONARRAY = "daily_challenge_success_jsonarray";
    public const string GD_ARRAY_KEY_DAILY_CHALLENGE_SUCCESS = "array_key_daily_challenge_success";

    /// <summary>
    /// Also marked with false, so uses only warn. The stored value is a JSON object string that
    /// maps prefix plus dayHash to a score string.
    /// </summary>
    [System.ObsoleteAttribute( "不再使用该字段存储每日挑战成绩,改为使用GD_ARRAY_KEY_DAILY_CHALLENGE_HIGHTEST_SCORE", false )]
    public const string GD_DAILY_CHALLENGE_HIGHTEST_SCORE_JSONARRAY = "daily_challenge_hightest_score_jsonarray";
    public const string GD_ARRAY_KEY_DAILY_CHALLENGE_HIGHTEST_SCORE = "array_key_daily_challenge_hightest_score";
    /// <summary>
    /// Read with a default of 0 each time the daily-challenge screen is shown, then passed to the
    /// chests controller.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_STARS_NUM = "daily_challenge_stars_num";

    public const string GD_DAILY_CHALLENGE_PROP_GUIDE = "daily_challenge_prop_guide";
}
