/*
 * Defines four serializable record shapes for the sales-gift ledger. The first is a header row
 * keyed by XF_SALESGIFT_LEDGERID. The other three are detail shapes for the gifts handed out, the
 * receipts that qualified and the ticket cost split, and each carries XF_SALESGIFT_LEDGERID to
 * point back at a header. Every class inherits SysbaseModel of itself and marks its stored
 * properties with DataMember, so DataContractSerializer writes only those members. Only the header
 * declares a [PK] member and a PropertiesEnum column mask; the three detail classes declare
 * neither.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 满赠账 (XF_SALESGIFTLEDGER). 键 XF_SALESGIFT_LEDGERID; XF_ACTION "1" 为领取,
    /// XF_PARENT_ID 指向被退回的原记录.
    /// </summary>
    [DataContract]
    public class XF_SALESGIFTLEDGER : SysbaseModel<XF_SALESGIFTLEDGER>
    {
        /// <summary>
        /// Key of the header row; every detail class in this file refers back to it through a
        /// property of the same name.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_SALESGIFT_LEDGERID { get; set; }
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
        [DataMember]
        public string XF_ACTION { get; set; }
        /// <summary>
        /// DateTime cannot be null here, so an unset exchange date reads as DateTime.MinValue
        /// rather than as a missing value.
        /// </summary>
        [DataMember]
        public DateTime XF_EXCHANGEDATE { get; set; }
        [DataMember]
        public string XF_GIFTBAGID { get; set; }
        [DataMember]
        public string XF_GRADE { get; set; }
        /// <summary>
        /// References another row of this same table by its XF_SALESGIFT_LEDGERID, linking a return
        /// row to the claim it reverses, so both directions live in one table.
        /// </summary>
        [DataMember]
        public string XF_PARENT_ID { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
        [DataMember]
        public string XF_SALESGIFTID { get; set; }
        [DataMember]
        public string XF_SOURCE_ID { get; set; }
        [DataMember]
        public string XF_VIPCARDNO { get; set; }
        [DataMember]
        public string XF_VIPCODE { get; set; }
        /// <summary>
        /// An int, unlike the decimal quantities on the detail rows; it also holds the highest bit
        /// of PropertiesEnum below.
        /// </summary>
        [DataMember]
        public int EB_LINENUM { get; set; }

        /// <summary>
        /// 字段标志, 用于按列查询/更新 (可按位组合).
        /// </summary>
        [Flags]
        public enum PropertiesEnum : long
        {
            /// <summary>
            /// Each member is a distinct power of two, so several columns OR together into one
            /// mask; for example XF_ACTION | XF_GRADE is 128 + 1024 = 1152, and testing with &amp;
            /// or HasFlag recovers each column.
            /// </summary>
            XF_SALESGIFT_LEDGERID = 1L << 0,
            EB_CIRCLEID = 1L << 1,
            EB_CREATEBY = 1L << 2,
            EB_CREATE_DATETIME = 1L << 3,
            EB_LASTMODIFYBY = 1L << 4,
            EB_LASTMODIFY_DATETIME = 1L << 5,
            EB_MALLID = 1L << 6,
            XF_ACTION = 1L << 7,
            XF_EXCHANGEDATE = 1L << 8,
            XF_GIFTBAGID = 1L << 9,
            XF_GRADE = 1L << 10,
            XF_PARENT_ID = 1L << 11,
            XF_REMARK = 1L << 12,
            XF_SALESGIFTID = 1L << 13,
            XF_SOURCE_ID = 1L << 14,
            XF_VIPCARDNO = 1L << 15,
            XF_VIPCODE = 1L << 16,
            /// <summary>
            /// The highest shift used is 17, so the long base type leaves plenty of room; a new
            /// column needs the next unused shift to keep every bit unique.
            /// </summary>
            EB_LINENUM = 1L << 17
        }
    }

    /// <summary>
    /// 满赠账所送礼品明细 (XF_SALESGIFTLEDGER_GIFT): XF_TYPE 礼品类型, XF_KEY 礼品编码,
    /// XF_LEDGERID 对应的券账/积分账流水.
    /// </summary>
    [DataContract]
    public class XF_SALESGIFTLEDGER_GIFT : SysbaseModel<XF_SALESGIFTLEDGER_GIFT>
    {
        /// <summary>
        /// Gift code; read it together with XF_TYPE, which says what kind of item this code names.
        /// </summary>
        [DataMember]
        public string XF_KEY { get; set; }
        [DataMember]
        public string XF_LEDGERID { get; set; }
        /// <summary>
        /// A decimal, so fractional quantities can be stored as well as whole ones.
        /// </summary>
        [DataMember]
        public decimal XF_QTY { get; set; }
        [DataMember]
        public string XF_SALESGIFT_LEDGERID { get; set; }
        [DataMember]
        public string XF_TYPE { get; set; }
        /// <summary>
        /// XF_VALUE is text rather than a number, unlike XF_QTY beside it.
        /// </summary>
        [DataMember]
        public string XF_VALUE { get; set; }
    }

    /// <summary>
    /// 满赠账对应的销售小票 (XF_SALESGIFTLEDGER_SALESDATA).
    /// </summary>
    [DataContract]
    public class XF_SALESGIFTLEDGER_SALESDATA : SysbaseModel<XF_SALESGIFTLEDGER_SALESDATA>
    {
        /// <summary>
        /// Store, till, date and document number together match the four-part key of
        /// XF_TRANSSALESTOTAL, which is how a row here names one receipt.
        /// </summary>
        [DataMember]
        public string EB_STOREID { get; set; }
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        [DataMember]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public string XF_SALESGIFT_LEDGERID { get; set; }
        [DataMember]
        public string XF_TILLID { get; set; }
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 满赠券成本分摊 (XF_SALESGIFTLEDGER_TICKETCOST).
    /// </summary>
    [DataContract]
    public class XF_SALESGIFTLEDGER_TICKETCOST : SysbaseModel<XF_SALESGIFTLEDGER_TICKETCOST>
    {
        /// <summary>
        /// Holds the header id, the receipt identity fields and the ticket and serial fields, so
        /// one row ties a ledger header, a receipt and a ticket together.
        /// </summary>
        [DataMember]
        public string XF_SALESGIFT_LEDGERID { get; set; }
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        [DataMember]
        public string EB_STOREID { get; set; }
        [DataMember]
        public string XF_TILLID { get; set; }
        [DataMember]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public decimal XF_SALES_AMOUNT { get; set; }
        [DataMember]
        public string XF_VIPCODE { get; set; }
        [DataMember]
        public string XF_TICKETID { get; set; }
        [DataMember]
        public decimal XF_TICKET_AMOUNT { get; set; }
        /// <summary>
        /// Matches the EB_SERIALID key of XF_TICKETSERIAL, which names the individual ticket code.
        /// </summary>
        [DataMember]
        public string EB_SERIALID { get; set; }
        /// <summary>
        /// Sits beside XF_SALES_AMOUNT and XF_TICKET_AMOUNT; this class only stores the three
        /// figures and does no arithmetic on them.
        /// </summary>
        [DataMember]
        public decimal XF_COST_AMOUNT { get; set; }
    }
}
