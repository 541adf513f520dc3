/*
 * Declares the ticket batch and its stock ledger. A batch belongs to one ticket through
 * XF_TICKETID and has an issue window from EB_FROMDATE to EB_TODATE. It also carries the stock
 * pair EB_QTY and EB_QOH and the use-validity rule held in EB_EFFECTMODE. Stock changes are
 * written as new XF_TICKET_BATCH_LEDGER rows tied to the batch by XF_BATCHID.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 券批次 (XF_TICKET_BATCH): 发放时间段、库存与使用有效期规则. 键 XF_BATCHID.
    /// </summary>
    [DataContract]
    public class XF_TICKET_BATCH : SysbaseModel<XF_TICKET_BATCH>
    {
        /// <summary>
        /// Referenced by XF_TICKETSERIAL, XF_TICKETLEDGER and the batch stock ledger through their
        /// XF_BATCHID.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_BATCHID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        /// <summary>
        /// 使用有效期方式: "1" 按天, "2" 按月, "3" 按年 (以 EB_EFFECTPERIOD 计), 否则取
        /// EB_USE_EFFECTDATE 至 EB_USE_EXPIRATIONDATE.
        /// </summary>
        [DataMember]
        public string EB_EFFECTMODE { get; set; }
        /// <summary>
        /// Read only under modes "1", "2" and "3"; for example mode "2" with a period of 3 means
        /// three months. As a decimal it can also hold a fractional period.
        /// </summary>
        [DataMember]
        public decimal EB_EFFECTPERIOD { get; set; }
        /// <summary>
        /// Issue window of the batch, kept apart from the use window further down.
        /// </summary>
        [DataMember]
        public DateTime EB_FROMDATE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        /// <summary>
        /// Stock on hand beside the total quantity; each stock change adds a row to the batch stock
        /// ledger below.
        /// </summary>
        [DataMember]
        public decimal EB_QOH { get; set; }
        [DataMember]
        public decimal EB_QTY { get; set; }
        [DataMember]
        public DateTime EB_TODATE { get; set; }
        [DataMember]
        public DateTime EB_USE_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_USE_EXPIRATIONDATE { get; set; }
        [DataMember]
        public string XF_BATCHNAME { get; set; }
        [DataMember]
        public string XF_ISREVIEW { get; set; }
        [DataMember]
        public string XF_REVIEWBY { get; set; }
        [DataMember]
        public DateTime XF_REVIEWBY_DATETIME { get; set; }
        [DataMember]
        public string XF_TICKETID { get; set; }
        [DataMember]
        public decimal EB_LENGTH { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
    }

    /// <summary>
    /// 券批次库存账 (XF_TICKET_BATCH_LEDGER), 只插入不更新, 无主键.
    /// </summary>
    [DataContract]
    public class XF_TICKET_BATCH_LEDGER : SysbaseModel<XF_TICKET_BATCH_LEDGER>
    {
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        /// <summary>
        /// A decimal stock snapshot stored with the batch and ticket ids and the creator; with no
        /// key, nothing here prevents two identical rows.
        /// </summary>
        [DataMember]
        public decimal EB_QOH { get; set; }
        [DataMember]
        public string XF_BATCHID { get; set; }
        [DataMember]
        public string XF_TICKETID { get; set; }
    }
}
