using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.IntegralManage
{
    /// <summary>
    /// 积分计算结果（BonusLogic.CalculateBonus）
    /// </summary>
    [DataContract]
    public class BonusData
    {
        /// <summary>
        /// 命中的促销积分规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// 最终积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
        /// <summary>
        /// 规则积分
        /// </summary>
        [DataMember]
        public decimal XF_RULEBONUS { get; set; }
        /// <summary>
        /// 规则积分到期日
        /// </summary>
        [DataMember]
        public DateTime EB_EXPIRYDATE { get; set; }
    }
}
