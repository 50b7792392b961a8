/// <summary>
/// Notice codes handled by AntiAddictionData.Init. Any other code produces no notice.
/// </summary>
public class AntiAddctionConstants {

    /// <summary>
    /// 达到游戏时长
    /// </summary>
    public const int REACH_GAME_TIME = 2101;

    /// <summary>
    /// 达到限定整点
    /// </summary>
    public const int BAN_GAME_TIME = 3101;

    /// <summary>
    /// 一次性购买超过10元
    /// </summary>
    public const int BAN_PAY = 4411;

    /// <summary>
    /// 单次达到支付上限
    /// </summary>
    public const int MORE_SINGLE_LIMIT = 4311;

    /// <summary>
    /// 累计支付达到上线
    /// </summary>
    public const int MORE_ACCUMULATIVE_LIMIT = 4211;
}
