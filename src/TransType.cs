/// <summary>
/// 会员流水(XF_VIPLEDGER.XF_TXTYPE)动作类型
/// The values are written as numbers into the same column as VipGradeEnum (1, 2, 5, 6), so they
/// start after those.
/// </summary>
public enum TransType
{
    /// <summary>
    /// 会员开卡
    /// </summary>
    会员开卡 = 7,
    /// <summary>
    /// 修改手机号
    /// </summary>
    修改手机号 = 8,
    /// <summary>
    /// 修改有效无效状态
    /// </summary>
    修改有效无效状态 = 9,
    /// <summary>
    /// 修改冻结状态
    /// </summary>
    修改冻结状态 = 10,
    /// <summary>
    /// 修改会员卡面编
    /// </summary>
    修改会员卡面编 = 11,
    /// <summary>
    /// 修改开卡项目号
    /// </summary>
    修改开卡项目号 = 12,
    /// <summary>
    /// 修改会员合并
    /// </summary>
    修改会员合并 = 13
}
