/*
 * Declares the individual ticket code and the log kept when its use window changes. A log row
 * names the code through EB_SERIALID and stores the old and new effect and expiry dates side by
 * side. A change can therefore be traced from both values without a second lookup. All dates in
 * both classes are non-nullable DateTime.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 券兑换码 (XF_TICKETSERIAL). 键 EB_SERIALID; XF_ACTIVE: "0" 未生效, "1" 有效, "2" 已使用.
    /// </summary>
    [DataContract]
    public class XF_TICKETSERIAL : SysbaseModel<XF_TICKETSERIAL>
    {
        /// <summary>
        /// Key of one code; XF_TICKETLEDGER and XF_SALESGIFTLEDGER_TICKETCOST point here through
        /// their EB_SERIALID.
        /// </summary>
        [DataMember]
        [PK]
        public string EB_SERIALID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        /// <summary>
        /// A per-code use window, separate from the batch window and from the ticket's single
        /// expiry.
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_USE_EXPIRATIONDATE { get; set; }
        [DataMember]
        public string XF_ACTIVE { get; set; }
        /// <summary>
        /// Links the code to its XF_TICKET_BATCH row, and XF_TICKETID links it to the ticket
        /// master.
        /// </summary>
        [DataMember]
        public string XF_BATCHID { get; set; }
        [DataMember]
        public string XF_TICKETID { get; set; }
        /// <summary>
        /// Member the code is held by; XF_TICKET.XF_VIPOWN says whether a ticket requires one.
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 兑换码有效期修改日志 (XF_TICKETSERIAL_LOG), 记录新旧日期. 键 EB_LOGID.
    /// </summary>
    [DataContract]
    public class XF_TICKETSERIAL_LOG : SysbaseModel<XF_TICKETSERIAL_LOG>
    {
        [DataMember]
        [PK]
        public string EB_LOGID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_SERIALID { get; set; }
        /// <summary>
        /// New values; each _OLD field keeps the date it replaced, so a move of the expiry by one
        /// month leaves the earlier expiry in EB_USE_EXPIRATIONDATE_OLD.
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_USE_EFFECTDATE_OLD { get; set; }
        [DataMember]
        public DateTime EB_USE_EXPIRATIONDATE { get; set; }
        [DataMember]
        public DateTime EB_USE_EXPIRATIONDATE_OLD { get; set; }
    }
}
