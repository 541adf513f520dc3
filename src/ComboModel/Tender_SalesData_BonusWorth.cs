/*
 * Describes one payment on a sale: its tender id and amount, plus whether it counts toward
 * earnable bonus.
 */
using System.Runtime.Serialization;
using EBLibrary;

namespace VIPCoreLibrary.ComboModel
{
    [DataContract(IsReference = true)]
    public class Tender_SalesData_BonusWorth
    {
        /// <summary>
        /// 支付方式ID
        /// </summary>
        [DataMember]
        public string TenderId { get; set; }

        /// <summary>
        /// 支付方式金额
        /// </summary>
        [DataMember]
        public decimal TenderAmount { get; set; }

        /// <summary>
        /// 是否参与计算可获得积分
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string IsBonusWorth { get; set; }
    }
}
