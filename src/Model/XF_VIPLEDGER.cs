/*
 * Data contracts for two member-change logs. XF_VIPLEDGER records a change as original and target
 * values with card numbers and dates. XF_VIP_UPDATALEDGER records per-field original and target
 * values under a ledger id. Both derive from SysbaseModel of their own type.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 会员资料变更流水
    /// </summary>
    [DataContract]
    public class XF_VIPLEDGER : SysbaseModel<XF_VIPLEDGER>
    {
        /// <summary>
        /// This class marks no [PK], so its rows have no key of their own in the model.
        /// </summary>
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string EB_REMARK { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        [DataMember]
        public string XF_GRADE { get; set; }
        /// <summary>
        /// XF_ORIGINAL, XF_TARGET and their card-number variants hold before and after values as
        /// strings. The two dates pair an original effect date with a target expiry date rather
        /// than the same kind of date on both sides.
        /// </summary>
        [DataMember]
        public string XF_ORIGINAL { get; set; }
        [DataMember]
        public string XF_ORIGINAL_CARDNO { get; set; }
        [DataMember]
        public DateTime XF_ORIGINAL_EFFECTDATE { get; set; }
        [DataMember]
        public string XF_REASON { get; set; }
        [DataMember]
        public string XF_TARGET { get; set; }
        [DataMember]
        public string XF_TARGET_CARDNO { get; set; }
        [DataMember]
        public DateTime XF_TARGET_EXPIRYDATE { get; set; }
        [DataMember]
        public string XF_TXTYPE { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 会员资料修改日志（逐字段）
    /// </summary>
    [DataContract]
    public class XF_VIP_UPDATALEDGER : SysbaseModel<XF_VIP_UPDATALEDGER>
    {
        /// <summary>
        /// This two-part [PK] lets one XF_LEDGERID group several rows, at most one per XF_TXTYPE.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_LEDGERID { get; set; }
        [PK]
        [DataMember]
        public string XF_TXTYPE { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string XF_ORIGINAL { get; set; }
        [DataMember]
        public string XF_TARGET { get; set; }
    }
}
