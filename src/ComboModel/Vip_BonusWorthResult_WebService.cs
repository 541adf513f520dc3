/*
 * Returns bonus-earning rules as four decimals: base bonus, per-transaction base amount, step
 * increment and per-transaction cap. Each is zero until it is set. The class computes nothing, so
 * how these values combine is decided where they are read.
 */
using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    [Serializable]
    [DataContract]
    public class Vip_BonusWorthResult_WebService
    {
        /// <summary>
        /// 基础积分数量
        /// </summary>
        [DataMember]
        public decimal BaseBonus { get; set; }
        /// <summary>
        /// 可获得积分的单笔基础额度
        /// </summary>
        [DataMember]
        public decimal BaseBonus_To_Amount { get; set; }
        /// <summary>
        /// 阶段增量
        /// </summary>
        [DataMember]
        public decimal Bonus_Incremental { get; set; }
        /// <summary>
        /// 单笔最高上限额度
        /// </summary>
        [DataMember]
        public decimal BaseBonus_SingleMAX_Amount { get; set; }
    }
}
