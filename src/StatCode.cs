/// <summary>
/// 上报日志数据中url参数使用的code，如果是基于原来项目改代码，code不变
/// </summary>
public class StatCode
{
    /// <summary>
    /// 加载game_main后,进入游戏由unity上报该code
    /// </summary>
    public const string WORD_GAME_BEGIN = "word_game_begin";

    /// <summary>
    /// 开始关卡，a参数为开始的关卡号
    /// </summary>
    public const string WORD_LEVEL_BEGIN = "word_level_begin";

    /// <summary>
    /// 胜利通关，a参数为关卡号
    /// </summary>
    public const string WORD_LEVEL_WIN = "word_level_win";

    /// <summary>
    /// 商城入口
    /// </summary>
    public const string WORD_SHOP_ENTER = "word_shop_enter";


    /// <summary>
    /// 点击关卡提示
    /// </summary>
    public const string WORD_HINT_CLICK = "word_hint_click";

    /// <summary>
    /// 使用关卡提示
    /// </summary>
    public const string WORD_HINT_USE = "word_hint_use";

    /// <summary>
    /// 道具shuffle使用
    /// </summary>
    public const string WORD_SHUFFLE_USE = "word_shuffle_use";


    /// <summary>
    /// 触发业务积分点
    /// </summary>
    public const string WORD_PAY_CLICK = "word_pay_click";

    /// <summary>
    /// 购买支付点
    /// </summary>
    public const string WORD_PAY_BUY = "word_pay_buy";

    /// <summary>
    /// rategame弹出上报
    /// </summary>
    public const string WORD_RATE_SHOW = "word_rate_show";


    /// <summary>
    /// 反馈问题弹出上报
    /// </summary>
    public const string WORD_FEEDBACK_SHOW = "word_feedback_show";

    /// <summary>
    /// 反馈上报
    /// </summary>
    public const string WORD_FEEDBACK_SEND = "word_feedback_send";

    /// <summary>
    /// 五星弹出上报
    /// </summary>
    public const string WORD_STAR_SHOW = "word_star_show";

    /// <summary>
    /// 五星评论到商城上报
    /// </summary>
    public const string WORD_STAR_GP = "word_star_gp";

    /// <summary>
    /// 提示框展示
    /// </summary>
    public const string WORD_HINTBOX_SHOW = "word_hintbox_show";

    /// <summary>
    /// 点击看广告
    /// </summary>
    public const string WORD_HINTBOX_CLICK = "word_hintbox_click";

    /// <summary>
    /// 看完一条广告
    /// </summary>
    public const string WORD_HINTBOX_WATCH = "word_hintbox_watch";

    public const string WORD_FACEBOOK_INSTALL = "word_facebook_install";

    /// <summary>
    /// 插屏次数
    /// </summary>
    public const string WORD_OFFER_SHOW = "word_offer_show";

    /// <summary>
    /// 插屏点击次数
    /// </summary>
    public const string WORD_OFFER_CLICK = "word_offer_click";

    /// <summary>
    /// 原生插屏广告显示次数
    /// </summary>
    public const string WORD_NATIVEOFFER_SHOW = "word_nativeoffer_show";

    /// <summary>
    /// 原生插屏广告点击次数
    /// </summary>
    public const string WORD_NATIVEOFFER_CLICK = "word_nativeoffer_click";


    /// <summary>
    /// 每日登陆奖励展示
    /// </summary>
    public const string WORD_LOGIN_SHOW = "word_login_show";

    /// <summary>
    /// 每日登陆奖励领取
    /// </summary>
    public const string WORD_LOGIN_AWARD = "word_login_award";


    /// <summary>
    /// 进入每日挑战界面
    /// </summary>
    public const string WORD_DAILY_ENTER = "word_daily_enter";

    /// <summary>
    /// 每日挑战宝箱领奖
    /// </summary>
    public const string WORD_DAILY_REWARD = "word_daily_reward";

    /// <summary>
    /// 开始每日挑战
    /// </summary>
    public const string WORD_DAILY_START = "word_daily_start";

    /// <summary>
    /// 结束每日挑战，包含相应的胜利和失败
    /// </summary>
    public const string WORD_DAILY_END = "word_daily_end ";

    /// <summary>
    /// 每日挑战道具使用
    /// </summary>
    public const string WORD_DAILY_Props = "word_daily_prop";

    /// <summary>
    /// 每日挑战再玩一次
    /// </summary>
    public const string WORD_DAILY_REPLAY = "word_daily_replay";

    /// <summary>
    /// 每日挑战胜利数量
    /// </summary>
    public const string WORD_DAILY_WIN = "word_daily_win";

    /// <summary>
    /// 兑换码成功
    /// </summary>
    public const string REDEEM_CODE_EXCHANGE_SUCCESS = "word_compensation";

    /// <summary>
    /// 进入游戏
    /// </summary>
    public const string GAME_ENTER = "word_enter";

    /// <summary>
    /// 退出游戏
    /// </summary>
    public const string GAME_EXIT = "word_exit";

    public const string WORD_VIDEO_READY = "word_video_ready";

    public const string WORD_VIDEO_START = "word_video_start";
}
