/*
 * Declares the table models for the single-receipt gift campaign: the campaign itself, its amount
 * levels, its categories with claim limits, and the gift types with their ticket lists. Each class
 * inherits SysbaseModel of itself, and most mark key columns with [PK]. XF_SALESOFGIFT points at
 * its category through XF_SALESOFGIFTTYPEID. XF_SALESOFGIFT_GIFTTYPE_EXT links a gift type to
 * tickets through XF_TICKETID.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 单张小票赠礼活动 (XF_SALESOFGIFT). 键 XF_SALESOFGIFTID.
    /// </summary>
    [DataContract]
    public class XF_SALESOFGIFT : SysbaseModel<XF_SALESOFGIFT>
    {
        [DataMember]
        [PK]
        public string XF_SALESOFGIFTID { get; set; }
        /// <summary>
        /// These are the same four count fields as on XF_SALESOFGIFTTYPE, the category this row
        /// references through XF_SALESOFGIFTTYPEID.
        /// </summary>
        [DataMember]
        public decimal XF_COUNT_DAY { get; set; }
        [DataMember]
        public decimal XF_COUNT_MAX { get; set; }
        [DataMember]
        public decimal XF_COUNT_MONTH { get; set; }
        [DataMember]
        public decimal XF_COUNT_YEAR { get; set; }
        [DataMember]
        public string XF_SALESOFGIFTTYPEID { get; set; }
        /// <summary>
        /// 软删除标志 ("0" 有效); Public.Query 据此过滤已删除行.
        /// </summary>
        [DataMember]
        public string EB_ISDELETE { get; set; }
    }

    /// <summary>
    /// 单张小票赠礼档次 (XF_SALESOFGIFTLEVEL), 供通用查询使用.
    /// </summary>
    [DataContract]
    public class XF_SALESOFGIFTLEVEL : SysbaseModel<XF_SALESOFGIFTLEVEL>
    {
        /// <summary>
        /// Two [PK] members form a composite key, so one campaign can hold many levels as long as
        /// each XF_AMOUNT differs; the same campaign-and-amount pair twice would be the same key.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_SALESOFGIFTID { get; set; }
        [DataMember]
        [PK]
        public decimal XF_AMOUNT { get; set; }
    }

    /// <summary>
    /// 单张小票赠礼类别 (XF_SALESOFGIFTTYPE) 及其领取次数限制. 键 XF_SALESOFGIFTTYPEID.
    /// </summary>
    [DataContract]
    public class XF_SALESOFGIFTTYPE : SysbaseModel<XF_SALESOFGIFTTYPE>
    {
        /// <summary>
        /// Referenced by XF_SALESOFGIFT and by the claim ledger through their XF_SALESOFGIFTTYPEID.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_SALESOFGIFTTYPEID { get; set; }
        [DataMember]
        public decimal XF_COUNT_DAY { get; set; }
        [DataMember]
        public decimal XF_COUNT_MAX { get; set; }
        [DataMember]
        public decimal XF_COUNT_MONTH { get; set; }
        [DataMember]
        public decimal XF_COUNT_YEAR { get; set; }
    }

    /// <summary>
    /// 单张小票赠礼礼品类型 (XF_SALESOFGIFT_GIFTTYPE), 供通用查询使用.
    /// </summary>
    [DataContract]
    public class XF_SALESOFGIFT_GIFTTYPE : SysbaseModel<XF_SALESOFGIFT_GIFTTYPE>
    {
        [DataMember]
        [PK]
        public string XF_SALESOFGIFT_GIFTTYPEID { get; set; }
        [DataMember]
        public string XF_SALESOFGIFT_GIFTTYPE_DESCI { get; set; }
    }

    /// <summary>
    /// 单张小票赠礼礼品类型明细 (XF_SALESOFGIFT_GIFTTYPE_EXT).
    /// </summary>
    [DataContract]
    public class XF_SALESOFGIFT_GIFTTYPE_EXT : SysbaseModel<XF_SALESOFGIFT_GIFTTYPE_EXT>
    {
        /// <summary>
        /// No [PK] here, so nothing in this class stops one gift type from appearing on several
        /// rows, one per XF_TICKETID.
        /// </summary>
        [DataMember]
        public string XF_SALESOFGIFT_GIFTTYPEID { get; set; }
        [DataMember]
        public string XF_TICKETID { get; set; }
    }
}
