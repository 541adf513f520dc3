/*
 * Header and detail data contracts for gift redemption documents. A header is keyed by XF_DOCNO,
 * and each detail row carries XF_DOCNO as an ordinary column under its own key EB_ID, so one
 * header can own many details.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 礼品兑换单表头 (EB_ITEM_GIFTUSEH). 键 XF_DOCNO.
    /// </summary>
    [DataContract]
    public class EB_ITEM_GIFTUSEH : SysbaseModel<EB_ITEM_GIFTUSEH>
    {
        [DataMember]
        [PK]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string EB_TICKETLEDGERID { get; set; }
        /// <summary>
        /// A header holds a ticket ledger id and a bonus ledger id as plain strings, not as typed
        /// references.
        /// </summary>
        [DataMember]
        public string XF_BONUSLEDGERID { get; set; }
        [DataMember]
        public string XF_MALLID { get; set; }
        [DataMember]
        public string XF_PARENTNO { get; set; }
        /// <summary>
        /// 领取日期, 以文本保存.
        /// </summary>
        [DataMember]
        public string XF_RECEIVE_DATE { get; set; }
        [DataMember]
        public string XF_REMARKS { get; set; }
        [DataMember]
        public string XF_STORECODE { get; set; }
        /// <summary>
        /// XF_TXDATE is a DateTime on both the header and the detail.
        /// </summary>
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        [DataMember]
        public string XF_TXTYPE { get; set; }
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 礼品兑换单明细 (EB_ITEM_GIFTUSEITEM). 键 EB_ID.
    /// </summary>
    [DataContract]
    public class EB_ITEM_GIFTUSEITEM : SysbaseModel<EB_ITEM_GIFTUSEITEM>
    {
        /// <summary>
        /// The detail key is EB_ID alone, so the same item may appear more than once in one
        /// document.
        /// </summary>
        [DataMember]
        [PK]
        public string EB_ID { get; set; }
        /// <summary>
        /// EB_ITEMRULEID has the same name as the key of EB_ITEM_RULE.
        /// </summary>
        [DataMember]
        public string EB_ITEMRULEID { get; set; }
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        [DataMember]
        public decimal XF_BONUS { get; set; }
        [DataMember]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public string XF_ITEMNO { get; set; }
        /// <summary>
        /// The quantity is decimal, so fractional quantities can be held.
        /// </summary>
        [DataMember]
        public decimal XF_QTY { get; set; }
        [DataMember]
        public string XF_STORECODE { get; set; }
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        [DataMember]
        public string XF_TYPE { get; set; }
    }
}
