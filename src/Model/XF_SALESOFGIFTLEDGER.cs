/*
 * Declares the claim ledger for the single-receipt gift campaign and the receipts attached to each
 * claim. A ledger row records the campaign, its category, the member, a decimal count and the
 * claim time. The receipt class has no key of its own and joins to a ledger row through EB_ID. A
 * return is stored as another ledger row whose XF_PARENT_ID names the original.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 单张小票赠礼领取账 (XF_SALESOFGIFTLEDGER). 键 EB_ID; XF_ACTION "1" 为领取,
    /// XF_PARENT_ID 指向被退回的原记录.
    /// </summary>
    [DataContract]
    public class XF_SALESOFGIFTLEDGER : SysbaseModel<XF_SALESOFGIFTLEDGER>
    {
        [DataMember]
        [PK]
        public string EB_ID { get; set; }
        [DataMember]
        public DateTime XF_EXCHANGE_DATETIME { get; set; }
        [DataMember]
        public string XF_SALESOFGIFTID { get; set; }
        /// <summary>
        /// Stored alongside XF_SALESOFGIFTID, so limits can be counted per category as well as per
        /// campaign.
        /// </summary>
        [DataMember]
        public string XF_SALESOFGIFTTYPEID { get; set; }
        [DataMember]
        public decimal EB_COUNT { get; set; }
        [DataMember]
        public string XF_VIPCODE { get; set; }
        [DataMember]
        public string XF_ACTION { get; set; }
        [DataMember]
        public string XF_PARENT_ID { get; set; }
    }

    /// <summary>
    /// 单张小票赠礼账对应的小票 (XF_SALESOFGIFTLEDGER_SALESDATA).
    /// </summary>
    [DataContract]
    public class XF_SALESOFGIFTLEDGER_SALESDATA : SysbaseModel<XF_SALESOFGIFTLEDGER_SALESDATA>
    {
        /// <summary>
        /// Same name as the ledger key, and this is the only link from a receipt row to its claim.
        /// </summary>
        [DataMember]
        public string EB_ID { get; set; }
        [DataMember]
        public string EB_STOREID { get; set; }
        [DataMember]
        public string XF_TILLID { get; set; }
        [DataMember]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        /// <summary>
        /// Also present on receipt rows, mirroring the XF_PARENT_ID of the ledger row.
        /// </summary>
        [DataMember]
        public string XF_PARENT_ID { get; set; }
    }
}
