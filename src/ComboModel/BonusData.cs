using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.IntegralManage
{
    /// <summary>
    /// 积分计算结果
    /// XF_BONUS is the points of the sale; XF_RULEBONUS the part that a bonus rule added, with that
    /// rule's id and point expiry date.
    /// </summary>
    [DataContract(IsReference = true)]
    public class BonusData
    {
        /// <summary>
        /// 本次积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }

        /// <summary>
        /// 命中的积分规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }

        /// <summary>
        /// 规则积分
        /// </summary>
        [DataMember]
        public decimal XF_RULEBONUS { get; set; }

        /// <summary>
        /// 规则积分到期日
        /// </summary>
        [DataMember]
        public DateTime? EB_EXPIRYDATE { get; set; }
    }
}

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 积分清空请求
    /// The lowercase property names are the serialized names.
    /// </summary>
    [DataContract(IsReference = true)]
    public class BonusClearRequest
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string vipcode { get; set; }

        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string mallid { get; set; }

        /// <summary>
        /// 清空范围开始日期
        /// </summary>
        [DataMember]
        public DateTime start { get; set; }

        /// <summary>
        /// 清空范围结束日期
        /// </summary>
        [DataMember]
        public DateTime end { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [DataMember]
        public string user { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string remark { get; set; }
    }
}
