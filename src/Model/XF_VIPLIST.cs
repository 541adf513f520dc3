/*
 * Data contracts for member lookup lists tied to XF_VIPCODE: mobile numbers keyed by EB_MOBILE,
 * media accounts under a four-part key, and merge records keyed by XF_BEMERGEVIPCODE.
 * XF_VIPMOBILELIST nests a [Flags] PropertiesEnum like the other models. Each class derives from
 * SysbaseModel of its own type.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 会员手机号列表
    /// </summary>
    [DataContract]
    public class XF_VIPMOBILELIST : SysbaseModel<XF_VIPMOBILELIST>
    {
        /// <summary>
        /// 列选择（成员名即列名）
        /// </summary>
        [Flags]
        public enum PropertiesEnum
        {
            /// <summary>
            /// Values 1 and 2 combine to 3 by bitwise OR, and a new member would take 4.
            /// </summary>
            EB_MOBILE = 1,
            EB_LASTMODIFY_DATETIME = 2
        }

        /// <summary>
        /// EB_MOBILE alone is the key, so each number belongs to one XF_VIPCODE, while one
        /// XF_VIPCODE can hold several numbers.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_MOBILE { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 会员多媒体（社交账号/OpenID）列表
    /// </summary>
    [DataContract]
    public class XF_VIPMEDIALIST : SysbaseModel<XF_VIPMEDIALIST>
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        [PK]
        [DataMember]
        public string XF_VIPCODE { get; set; }
        /// <summary>
        /// The key has four parts: XF_VIPCODE, XF_MEDIABUSINESSID, XF_TYPE and EB_MEDIAID, which is
        /// declared further down. A member can hold several accounts that differ in any one of
        /// these parts.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_MEDIABUSINESSID { get; set; }
        [PK]
        [DataMember]
        public string XF_TYPE { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        /// <summary>
        /// EB_GROUP1 to EB_GROUP10 are declared in the order 1, 10, 2 through 9. That matches the
        /// ordinal alphabetical order DataContractSerializer uses when no Order is set.
        /// </summary>
        [DataMember]
        public string EB_GROUP1 { get; set; }
        [DataMember]
        public string EB_GROUP10 { get; set; }
        [DataMember]
        public string EB_GROUP2 { get; set; }
        [DataMember]
        public string EB_GROUP3 { get; set; }
        [DataMember]
        public string EB_GROUP4 { get; set; }
        [DataMember]
        public string EB_GROUP5 { get; set; }
        [DataMember]
        public string EB_GROUP6 { get; set; }
        [DataMember]
        public string EB_GROUP7 { get; set; }
        [DataMember]
        public string EB_GROUP8 { get; set; }
        [DataMember]
        public string EB_GROUP9 { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        /// <summary>
        /// The fourth [PK] part sits after the audit fields, and any change to the key must include
        /// it.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_MEDIAID { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
    }

    /// <summary>
    /// 会员合并记录
    /// </summary>
    [DataContract]
    public class XF_VIPMERGELIST : SysbaseModel<XF_VIPMERGELIST>
    {
        /// <summary>
        /// Only XF_BEMERGEVIPCODE is the key, so it can appear in one row only, while
        /// XF_MERGEVIPCODE can repeat across rows.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_BEMERGEVIPCODE { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public string XF_MERGEVIPCODE { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
    }
}
