/*
 * Declares the sales receipt header and its line items. Both share a four-part key of date, store,
 * till and document number, and each item adds EB_LINENUM. A return header names its original
 * receipt through the four XF_PARENT_* fields, which mirror that key. Only the item class offers a
 * PropertiesEnum column mask.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 销售小票表头 (XF_TRANSSALESTOTAL). 键 XF_TXDATE + EB_STOREID + XF_TILLID + XF_DOCNO;
    /// XF_PARENT_* 指向退货对应的原小票.
    /// </summary>
    [DataContract]
    public class XF_TRANSSALESTOTAL : SysbaseModel<XF_TRANSSALESTOTAL>
    {
        /// <summary>
        /// 本单积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
        /// <summary>
        /// 来源
        /// </summary>
        [DataMember]
        public string XF_SOURCE_ID { get; set; }
        /// <summary>
        /// 小票照片路径
        /// </summary>
        [DataMember]
        public string XF_PHOTOPATH { get; set; }
        /// <summary>
        /// A key member of type DateTime; the full transaction time is kept separately in
        /// XF_TXDATETIME.
        /// </summary>
        [DataMember]
        [PK]
        public DateTime XF_TXDATE { get; set; }
        [DataMember]
        [PK]
        public string EB_STOREID { get; set; }
        [DataMember]
        [PK]
        public string XF_TILLID { get; set; }
        [DataMember]
        [PK]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string XF_BSCONTRACTSTORECODE { get; set; }
        [DataMember]
        public string XF_INVOICEID { get; set; }
        /// <summary>
        /// A decimal net amount on the header; item amounts sit on XF_TRANSSALESITEM.XF_AMOUNT.
        /// </summary>
        [DataMember]
        public decimal XF_NETAMOUNT { get; set; }
        [DataMember]
        public string XF_PARENT_DOCNO { get; set; }
        [DataMember]
        public string XF_PARENT_STOREID { get; set; }
        [DataMember]
        public string XF_PARENT_TILLID { get; set; }
        /// <summary>
        /// Non-nullable, so a header that is not a return still holds DateTime.MinValue here, while
        /// the three string parent fields can be null.
        /// </summary>
        [DataMember]
        public DateTime XF_PARENT_TXDATE { get; set; }
        [DataMember]
        public string XF_TRANSACTIONID { get; set; }
        [DataMember]
        public DateTime XF_TXDATETIME { get; set; }
        /// <summary>
        /// Same member code as XF_VIP.XF_VIPCODE; the sales-gift and ticket ledgers carry it too.
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
        [DataMember]
        public string XF_ACTION { get; set; }
    }

    /// <summary>
    /// 销售小票明细 (XF_TRANSSALESITEM). 键 为小票键 + EB_LINENUM.
    /// </summary>
    [DataContract]
    public class XF_TRANSSALESITEM : SysbaseModel<XF_TRANSSALESITEM>
    {
        [DataMember]
        [PK]
        public DateTime XF_TXDATE { get; set; }
        [DataMember]
        [PK]
        public string EB_STOREID { get; set; }
        [DataMember]
        [PK]
        public string XF_TILLID { get; set; }
        [DataMember]
        [PK]
        public string XF_DOCNO { get; set; }
        [DataMember]
        [PK]
        public int EB_LINENUM { get; set; }
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        [DataMember]
        public string XF_PLU { get; set; }
        [DataMember]
        public decimal XF_QTY { get; set; }

        /// <summary>
        /// 字段标志, 用于按列查询/更新 (可按位组合).
        /// </summary>
        [Flags]
        public enum PropertiesEnum : long
        {
            /// <summary>
            /// One bit per column, key columns first; XF_DOCNO | EB_LINENUM is 8 + 16 = 24 and
            /// selects just those two columns.
            /// </summary>
            XF_TXDATE = 1L << 0,
            EB_STOREID = 1L << 1,
            XF_TILLID = 1L << 2,
            XF_DOCNO = 1L << 3,
            EB_LINENUM = 1L << 4,
            XF_AMOUNT = 1L << 5,
            XF_PLU = 1L << 6,
            /// <summary>
            /// The highest bit is 7, so the mask with every column set is 255.
            /// </summary>
            XF_QTY = 1L << 7
        }
    }
}
