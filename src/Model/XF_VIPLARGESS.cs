/*
 * Data contracts for a gift rule keyed by XF_LARGESSID and for the rows that attach that rule to
 * EB_MALLID values. Both derive from SysbaseModel of their own type.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 开卡礼/生日礼规则 (XF_VIPLARGESS). 键 XF_LARGESSID.
    /// </summary>
    [DataContract]
    public class XF_VIPLARGESS : SysbaseModel<XF_VIPLARGESS>
    {
        [DataMember]
        [PK]
        public string XF_LARGESSID { get; set; }
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        /// <summary>
        /// EB_COUNT and XF_BONUS are decimals defaulting to 0. EB_EFFECTDATE and EB_EXPIRATIONDATE
        /// default to DateTime.MinValue when unset.
        /// </summary>
        [DataMember]
        public decimal EB_COUNT { get; set; }
        [DataMember]
        public DateTime EB_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_EXPIRATIONDATE { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public string XF_ACTIVE { get; set; }
        [DataMember]
        public decimal XF_BONUS { get; set; }
        [DataMember]
        public string XF_DESCI { get; set; }
        [DataMember]
        public string XF_LARGESSTYPE { get; set; }
        [DataMember]
        public string XF_TICKETID { get; set; }
    }

    /// <summary>
    /// 开卡礼/生日礼规则适用项目 (XF_VIPLARGESS_MALL).
    /// </summary>
    [DataContract]
    public class XF_VIPLARGESS_MALL : SysbaseModel<XF_VIPLARGESS_MALL>
    {
        /// <summary>
        /// This two-part [PK] lets a rule appear at most once per EB_MALLID, while one rule can be
        /// attached to many EB_MALLID values.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_LARGESSID { get; set; }
        [DataMember]
        [PK]
        public string EB_MALLID { get; set; }
    }
}
