/*
 * Declares the ticket master and the ticket group it belongs to. XF_TICKET links to XF_TICKETGROUP
 * through XF_TICKETGROUPID. Both classes carry a string EB_ISDELETE flag and creator and
 * last-modify audit fields. The ticket also holds a stock pair, a single use-expiry DateTime, and
 * amount and discount figures as decimal.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 券主档 (XF_TICKET). 键 XF_TICKETID; EB_ISDELETE 为软删除标志 ("0" 有效).
    /// </summary>
    [DataContract]
    public class XF_TICKET : SysbaseModel<XF_TICKET>
    {
        /// <summary>
        /// Referenced through an XF_TICKETID property by XF_TICKETLEDGER, XF_TICKETSERIAL,
        /// XF_TICKET_BATCH, the gift-type detail table and the sales-gift ticket cost rows.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_TICKETID { get; set; }
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_ISCOMMON { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public decimal EB_QOH { get; set; }
        [DataMember]
        public decimal EB_QTY { get; set; }
        /// <summary>
        /// One fixed expiry on the ticket; XF_TICKET_BATCH carries its own effect mode and dates,
        /// and XF_TICKETSERIAL carries its own per-code dates.
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EXPIRATIONDATE { get; set; }
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        [DataMember]
        public string XF_DESCI { get; set; }
        /// <summary>
        /// XF_DISAMOUNT and XF_DISCOUNT are separate decimal fields; this class does not derive
        /// either one from XF_AMOUNT.
        /// </summary>
        [DataMember]
        public decimal XF_DISAMOUNT { get; set; }
        [DataMember]
        public decimal XF_DISCOUNT { get; set; }
        [DataMember]
        public string XF_ISONSHELVES { get; set; }
        [DataMember]
        public string XF_ISREVIEW { get; set; }
        [DataMember]
        public string XF_ITEMNO { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
        [DataMember]
        public string XF_REVIEWBY { get; set; }
        [DataMember]
        public DateTime XF_REVIEWBY_DATETIME { get; set; }
        [DataMember]
        public string XF_SERIALPASSWORD { get; set; }
        [DataMember]
        public decimal XF_SINGLEMIN_AMOUNT { get; set; }
        /// <summary>
        /// Links the ticket to an XF_TICKETGROUP row by that class's key.
        /// </summary>
        [DataMember]
        public string XF_TICKETGROUPID { get; set; }
        [DataMember]
        public string XF_TYPE { get; set; }
        /// <summary>
        /// "1" 券须属会员所有.
        /// </summary>
        [DataMember]
        public string XF_VIPOWN { get; set; }
    }

    /// <summary>
    /// 券组 (XF_TICKETGROUP). 键 XF_TICKETGROUPID.
    /// </summary>
    [DataContract]
    public class XF_TICKETGROUP : SysbaseModel<XF_TICKETGROUP>
    {
        [DataMember]
        [PK]
        public string XF_TICKETGROUPID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        /// <summary>
        /// A string flag, as on XF_TICKET; group rows are flagged rather than removed.
        /// </summary>
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string XF_DESCI { get; set; }
    }
}
