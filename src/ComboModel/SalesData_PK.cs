using System;
using System.Runtime.Serialization;
using EBLibrary;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 销售单主键(交易日期、门店、收银机、单号),满赠与退券用
    /// </summary>
    [Serializable, DataContract]
    public class SalesData_PK
    {
        /// <summary>
        /// 交易日期
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public DateTime TxDate { get; set; }

        /// <summary>
        /// 交易时间(有值时代替TxDate)
        /// </summary>
        [DataMember]
        public DateTime TxDateTime { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string StoreId { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string TillId { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string DocNo { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }

        /// <summary>
        /// 交易唯一编码
        /// </summary>
        [DataMember]
        public string TransactionId { get; set; }
    }

    /// <summary>
    /// 参与满赠的销售单
    /// </summary>
    [Serializable, DataContract]
    public class VIP_SalesOfGift_SalesData
    {
        /// <summary>
        /// 交易时间
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public DateTime TxDateTime { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string StoreId { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string TillId { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string DocNo { get; set; }

        /// <summary>
        /// 金额(由积分流水取得)
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// 会员满赠次数统计
    /// </summary>
    [Serializable, DataContract]
    public class Vip_SalesOfGift_CountData
    {
        /// <summary>
        /// 当天还可兑换份数(年、月、日限制中最小者,可为负)
        /// </summary>
        [DataMember]
        public decimal Vip_Day_Over_Count { get; set; }

        /// <summary>
        /// 今天已兑换份数
        /// </summary>
        [DataMember]
        public decimal Vip_Day_HasBeen_Count { get; set; }
    }

    /// <summary>
    /// 满赠活动金额档次
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_SALESOFGIFTLEVEL_Info
    {
        /// <summary>
        /// 满赠金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }

        /// <summary>
        /// 赠礼类型名称
        /// </summary>
        [DataMember]
        public string XF_SALESOFGIFT_GIFTTYPEDESCI { get; set; }

        /// <summary>
        /// 赠礼剩余库存
        /// </summary>
        [DataMember]
        public decimal EB_QOH { get; set; }
    }
}
