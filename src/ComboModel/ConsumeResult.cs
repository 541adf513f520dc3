using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 会员消费结果
    /// </summary>
    [DataContract(IsReference = true)]
    public class ConsumeResult
    {
        /// <summary>
        /// 本次获得积分
        /// </summary>
        [DataMember]
        public decimal BonusEarn { get; set; }

        /// <summary>
        /// 积分换消费额:抵扣金额
        /// </summary>
        [DataMember]
        public decimal BonusWorth_Amount { get; set; }

        /// <summary>
        /// 积分换消费额:使用积分
        /// </summary>
        [DataMember]
        public decimal BonusWorth_Bonus { get; set; }
    }

    /// <summary>
    /// 验证消费(试算积分)结果
    /// </summary>
    [DataContract(IsReference = true)]
    public class Vip_CheckConsumeData
    {
        /// <summary>
        /// 试算可获得积分
        /// </summary>
        [DataMember]
        public decimal FinalBonus { get; set; }

        /// <summary>
        /// 命中的积分规则名称
        /// </summary>
        [DataMember]
        public string BonusRuleDesci { get; set; }

        /// <summary>
        /// 0:第一次补录 1:已有非会员销售 2:已有会员销售
        /// </summary>
        [DataMember]
        public string SalesAction { get; set; }

        /// <summary>
        /// 这一单的二维码(有积分时)
        /// </summary>
        [DataMember]
        public string QRCode { get; set; }
    }

    /// <summary>
    /// [Webservice]试算积分结果
    /// </summary>
    [Serializable]
    [DataContract]
    public class Vip_CheckConsumeData_WebService
    {
        /// <summary>
        /// 交易唯一编码
        /// </summary>
        [DataMember]
        public string TransactionId { get; set; }

        /// <summary>
        /// 试算可获得积分
        /// </summary>
        [DataMember]
        public decimal BonusEarn { get; set; }

        /// <summary>
        /// 会员当前积分
        /// </summary>
        [DataMember]
        public decimal CurrentBonus { get; set; }

        /// <summary>
        /// 流水号(同传入的DocNo)
        /// </summary>
        [DataMember]
        public string Traceno { get; set; }

        /// <summary>
        /// 这一单的二维码
        /// </summary>
        [DataMember]
        public string QRCode { get; set; }
    }
}
