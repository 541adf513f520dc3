/*
 * Data contracts for member MAC addresses. One row per XF_MACADDRESS links the address to
 * XF_VIPCODE, XF_MOBILE and XF_MALLID. Count rows hold XF_TIMES with an address, XF_MALLID and
 * XF_TXDATE. Both classes derive from SysbaseModel of their own type.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 会员MAC地址
    /// </summary>
    [DataContract]
    public class XF_VIPMACADDRESS : SysbaseModel<XF_VIPMACADDRESS>
    {
        /// <summary>
        /// 列选择（成员名即列名）
        /// </summary>
        [Flags]
        public enum PropertiesEnum
        {
            /// <summary>
            /// This enum has a single flag, so further members need 2, then 4, to stay combinable.
            /// </summary>
            XF_MACADDRESS = 1
        }

        /// <summary>
        /// The address alone is the key, so it maps to one XF_VIPCODE and one XF_MALLID at a time.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_MACADDRESS { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string XF_MALLID { get; set; }
        [DataMember]
        public string XF_MOBILE { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 会员MAC地址在合作方的次数记录
    /// </summary>
    [DataContract]
    public class XF_VIPMACTIMES : SysbaseModel<XF_VIPMACTIMES>
    {
        /// <summary>
        /// There is no [PK] here, so the model does not prevent two rows for the same address,
        /// XF_MALLID and XF_TXDATE. XF_TIMES is a decimal that defaults to 0.
        /// </summary>
        [DataMember]
        public string XF_MACADDRESS { get; set; }
        [DataMember]
        public string XF_MALLID { get; set; }
        [DataMember]
        public decimal XF_TIMES { get; set; }
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }
}
