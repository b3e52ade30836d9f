/// <summary>
/// Defines the int codes carried in Message.what. Handlers such as DailyChallengeMain.HandleMessage
/// switch on these values, so a code's value, not its name, decides which case runs. The codes sit
/// in bands: low life-cycle codes, the 41xx and 43xx blocks, ad-module IDs in the 35xx to 47xx
/// range, the 4000 to 4008 purchase block and the 200xx codes used between game layers.
/// </summary>
public class MsgCode
{
    /************************* wordcross message code Start **************************/

    // code should not duplicated with prize code.

    // app life cycle message code begin
    public const int MSG_ON_PAUSE = 12;
    /// <summary>
    /// MSG_ON_PAUSE and MSG_ON_RESUME form a pair. Like every code here, each must differ from all
    /// the others, or one message would land in another's case.
    /// </summary>
    public const int MSG_ON_RESUME = 13;
    // app life cycle message code end

     //共享模块把Banner应该移出界面的消息
    public const int MSG_DISMISS_NATIVE_BANNER = 23;
    /**
     * 调用Unity的退出游戏接口
     */
     public const int MSG_ON_BACK_PRESSED_TO_EXIT_VIA_UNITY = 4100;

     /**
      * 播放广告视频的消息
      */
     public const int MSG_PLAY_VIDEO = 4101;

     /**
      * 调用Unity的显示金手指消息
      */
     public const int MSG_SHOW_GOLDEN_FINGER_VIA_UNITY = 4102;

     /**
      * 调用Unity的退出游戏接口消息
      */
     public const int MSG_EXIT_GAME_VIA_UNITY = 4103;

     /**
      * 将从Unity中Pop出来的消息使用Unity处理消息
      */
     public const int MSG_HANDLE_GOLDEN_FINGER_TO_UNITY = 4104;

     public const int MSG_START_CHECK_UPDATE_FROM_UNITY = 4105;

     public const int MSG_ON_CHECK_UPDATE_TO_UNITY = 4107;

     public const int MSG_BROWSE_MARKET_VIA_UNITY = 4108;

     public const int MSG_SEND_FEEDBACK_VIA_UNITY = 4109;

     public const int MSG_TURN_TO_GP_VIA_UNITY = 4110;

     public const int MSG_SEND_FEEDBACK_TEXT_VIA_UNITY = 4111;

     /// <summary>
     /// The request and result codes for redeem checks sit next to each other, result after
     /// request.
     /// </summary>
     public const int MSG_CHECK_REDEEM_CODE = 4112;
     public const int MSG_RESULT_CHECK_REDEEM_CODE = 4113;

     // 使用Gomo模块的默认ID
     public const int BELVERIO_AD_MODULE_DEFAULT = 3562; 
     /// <summary>
     /// These module IDs live among the message codes, so 3562, 4540, 4724 and 4726 must also stay
     /// distinct from every message value.
     /// </summary>
     public const int BELVERIO_AD_MODULE_FAIL_DIALOG_CLOSE = 4726;
     public const int BELVERIO_AD_MODULE_PASS_DIALOG_NEXT = 4724;  //关卡胜利图片选择下一关
     public const int BELVERIO_AD_MODULE_BANNER = 4540;
     /**
     * 开始加载Gomo模块
     */
     public const int MSG_START_LOAD_BELVERIO_AD = 4300;

     /**
     * 开始展示Gomo模块
     */
     public const int MSG_START_SHOW_BELVERIO_AD = 4301;

     /**
      * 把Banner拉到视图下面（就是Hide）
      */
     public const int MSG_START_HIDE_BELVERIO_AD = 4302;

     /**
     * 检查是否有激励视频
     */
     public const int MSG_CHECK_REWARDED_VIDEO_STATE = 4303;

     /**
     * 开始播放激励视频
     */
     public const int MSG_START_SHOW_REWARDED_VIDEO = 4304;

     /**
      * 通知Unity广告模块加载完成
      */
     public const int MSG_NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_LOADED = 4305;


     /**
     * 通知Unity广告模块开始展示
     */
     public const int MSG_NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_SHOWN = 4306;

     /**
     * 通知Unity广告模块已经关闭完成
     */
     public const int MSG_NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_CLOSED = 4307;

     /**
      * 通知Unity有激励视频可以播放
      */
     public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_READY = 4308;


     /**
     * 通知Unity激励视频开始播放
     */
     public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_STARTED = 4309;

     /**
     * 通知激励视频播放完成
     */
     public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_FINISHED = 4310;

     /**
      * 通知激励视频出错
      */
     public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_ERROR = 4311;

     /**
      * 通知激励视频取消播放
      */
     public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_CANCEL = 4312;

     /**
      * 通知Unity，Banner被关闭
      */
     public const int MSG_NOTIFY_TO_UNITY_BANNER_CLOSE = 4313;
     /************************* wordcross message code End **************************/


     /************************* iap message code start **********************/

     // code should not duplicated with prize code.

     public const int MSG_CODE_START_IAP = 4000;

     /**
      * GP查询库存完成
      */
     public const int MSG_GP_INVENTORY_QUERIED = 4001;

     /// <summary>
     /// MSG_GP_VERIFYING and MSG_GP_PURCHASE_VERIFY_SUCCEED fall inside the purchase block that
     /// starts at MSG_CODE_START_IAP.
     /// </summary>
     public const int MSG_GP_VERIFYING = 4002;

     public const int MSG_GP_PURCHASE_VERIFY_SUCCEED = 4003;

     /**
      * GP支付订单
      */
     public const int MSG_GP_START_PURCHASE = 4004;

     /**
      * 通知游戏购买已经完成
      */
     public const int MSG_IAP_NOTIFY_PURCHASE_TO_UNITY = 4005;

    /**
     * 向GP发送查询请求
     */
     public const int MSG_IAP_START_QUERY = 4006;

     public const int MSG_GP_PURCHASED = 4007;

     public const int MSG_SHOW_PAY_FAIL_DIALOG = 4008;
     /************************* iap message code end **********************/

     public const int MSG_GET_SERVER_TIME = 4404;
     /// <summary>
     /// Codes from 20001 up are messages passed between game layers.
     /// </summary>
     public const int MSG_START_MIDDLE_LEVEL = 20001;
     public const int MSG_START_CROSSWORD = 20002;
     public const int MSG_COMPLETE_CROSSWORD = 20003;
     public const int MSG_NOTIFY_SOURCE_DATA_CHANGED = 20004;
     public const int MSG_SET_EXTRA_WORDS = 20005;
     public const int MSG_ON_DAILY_CHALLENGE_COMPLETE_SHOW = 20006;
     /// <summary>
     /// DailyChallengeMain handles this code by reading msg.arg1 as the finished day's hash and
     /// awarding that day once.
     /// </summary>
     public const int MSG_ON_DAILY_CHALLENGE_COMPLETE_HIDE = 20007;
     /// <summary>
     /// DailyChallengeMain sends this code, carrying the calendar's selected day hash, when it
     /// pushes the matrix-mode layer.
     /// </summary>
     public const int MSG_DAILY_CHALLENGE_START_GAME = 20008;
     public const int MSG_DAILY_CHALLENGE_GUIDE_HOME = 20010;
     /// <summary>
     /// DailyChallengeMain handles this code by opening the GuideDailyChallenge3 dialog with a mask
     /// around its start button.
     /// </summary>
     public const int MSG_DAILY_CHALLENGE_GUIDE_MAIN = 20011;
}
