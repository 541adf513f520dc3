/// <summary>
/// 会员动作模块
/// </summary>
public enum VipOperationEnum
{
    /// <summary>
    /// 黑名单
    /// </summary>
    Black,
    /// <summary>
    /// 升等
    /// </summary>
    Upgrade,
    /// <summary>
    /// 降等
    /// </summary>
    Downgrade,
    /// <summary>
    /// 换卡
    /// </summary>
    Exchange,
    /// <summary>
    /// 建卡
    /// </summary>
    Create,
    /// <summary>
    /// 续卡
    /// </summary>
    Extend,
    /// <summary>
    /// 调整等级
    /// </summary>
    GradeAdj,
    /// <summary>
    /// 冻结卡
    /// </summary>
    FreeZe,
    /// <summary>
    /// 更改手机
    /// </summary>
    UpdateMobile,
    /// <summary>
    /// 会员合并
    /// </summary>
    MergeVipCode,
    /// <summary>
    /// 发卡店铺变更
    /// </summary>
    ChangeOpenCardMallId
}
