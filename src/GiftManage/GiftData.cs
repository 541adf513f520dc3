using System.Runtime.Serialization;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// 礼品兑换规则计算结果（GiftRuleLogic.CalculateGift）
    /// </summary>
    [DataContract]
    public class GiftData
    {
        /// <summary>
        /// 命中的礼品兑换规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// 兑换积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
        /// <summary>
        /// 兑换金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
    }
}
