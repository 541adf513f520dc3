/*
 * Declares the ticket ledger row, a flat record that repeats the whole context of one ticket
 * movement. That context covers the ticket and serial, the batch, the member and card, the store,
 * till and document of the sale, and the sales-gift or game entry behind it. A reversal is a
 * separate row linked back through XF_PARENT_DOCNO rather than an edit of the original. Amount,
 * bonus, discount and quantity are decimal, and all date fields are non-nullable DateTime.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 券账 (XF_TICKETLEDGER): 每次发券、用券、退券各记一行. 键 EB_LEDGERID;
    /// XF_ACTION 为动作代码, XF_PARENT_DOCNO 指向被冲回的原流水.
    /// </summary>
    [DataContract]
    public class XF_TICKETLEDGER : SysbaseModel<XF_TICKETLEDGER>
    {
        /// <summary>
        /// Key of the movement row; XF_SALESGIFTLEDGER_GIFT.XF_LEDGERID can hold this id to tie a
        /// handed-out gift to its ticket movement.
        /// </summary>
        [DataMember]
        [PK]
        public string EB_LEDGERID { get; set; }
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// Names one XF_TICKETSERIAL code, while XF_BATCHID and XF_TICKETID identify the batch and
        /// the ticket master.
        /// </summary>
        [DataMember]
        public string EB_SERIALID { get; set; }
        [DataMember]
        public string EB_STOREID { get; set; }
        /// <summary>
        /// The same pair of use dates also exists on XF_TICKETSERIAL and XF_TICKET_BATCH, so a
        /// ledger row holds its own copy of the window.
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_USE_EXPIRATIONDATE { get; set; }
        [DataMember]
        public string XF_ACTION { get; set; }
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        [DataMember]
        public string XF_BATCHID { get; set; }
        [DataMember]
        public decimal XF_BONUS { get; set; }
        [DataMember]
        public decimal XF_DISCOUNT { get; set; }
        /// <summary>
        /// Together with EB_STOREID and XF_TILLID this echoes the receipt key of
        /// XF_TRANSSALESTOTAL, although the time here is XF_TXDATETIME rather than XF_TXDATE.
        /// </summary>
        [DataMember]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public string XF_GAMEID { get; set; }
        [DataMember]
        public string XF_GAME_LEDGERID { get; set; }
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_ITEMDOCNO { get; set; }
        [DataMember]
        public string XF_LARGESSID { get; set; }
        [DataMember]
        public string XF_MEDIABUSINESSID { get; set; }
        [DataMember]
        public string XF_PARENT_DOCNO { get; set; }
        /// <summary>
        /// A decimal, so a movement can record a fractional quantity as well as a count.
        /// </summary>
        [DataMember]
        public decimal XF_QTY { get; set; }
        [DataMember]
        public string XF_REASONCODE { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
        /// <summary>
        /// XF_SALESGIFTID names the rule and XF_SALESGIFT_LEDGERID the XF_SALESGIFTLEDGER header
        /// that produced this movement.
        /// </summary>
        [DataMember]
        public string XF_SALESGIFTID { get; set; }
        [DataMember]
        public string XF_SALESGIFT_LEDGERID { get; set; }
        [DataMember]
        public string XF_SERIAL_TYPE { get; set; }
        [DataMember]
        public string XF_SOURCE_ID { get; set; }
        [DataMember]
        public string XF_TICKETID { get; set; }
        [DataMember]
        public string XF_TILLID { get; set; }
        [DataMember]
        public string XF_TRANSACTIONID { get; set; }
        /// <summary>
        /// 交易时间; DateTime 不可为空, 未赋值时为 DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime XF_TXDATETIME { get; set; }
        [DataMember]
        public string XF_VIPCARDNO { get; set; }
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }
}
