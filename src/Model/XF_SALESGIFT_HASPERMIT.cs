/*
 * Defines result shapes for sales-gift rules and for their related malls, stores and amount tiers.
 * The rule, mall and store shapes each carry an XF_HASPERMIT text flag for the current user.
 * Unlike the ledger models, these classes inherit nothing and mark no [PK] member. Child shapes
 * link to the rule through XF_SALESGIFTID, and the mall and store shapes also carry XF_RULEID.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 满赠规则 (取自 XF_RULEMAIN, EB_PERFORMTYPE='SG') 带当前用户数据权限标志.
    /// XF_SALESGIFTID 即 XF_RULEID; XF_HASPERMIT "1" 可编辑, "0" 不可.
    /// </summary>
    [DataContract]
    public class XF_SALESGIFT_HASPERMIT
    {
        [DataMember]
        public string EB_BIRTHFLAG { get; set; }
        [DataMember]
        public string EB_BIRTHMMFLAG { get; set; }
        [DataMember]
        public string EB_BIRTHWEEKFLAG { get; set; }
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_DAYNUM { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string EB_LOGIC { get; set; }
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// EB_QOH sits beside EB_QTY as a decimal pair; XF_TICKET and XF_TICKET_BATCH carry the
        /// same pair of names.
        /// </summary>
        [DataMember]
        public decimal EB_QOH { get; set; }
        [DataMember]
        public decimal EB_QTY { get; set; }
        /// <summary>
        /// 销售有效期起, 以文本保存 (调用方检查为空).
        /// </summary>
        [DataMember]
        public string EB_SALES_EFFECTDATE { get; set; }
        /// <summary>
        /// Like the effective date above, the end of the sales period is text rather than DateTime,
        /// so this class performs no parsing or range check on it.
        /// </summary>
        [DataMember]
        public string EB_SALES_EXPIRATIONDATE { get; set; }
        [DataMember]
        public string EB_WEEK { get; set; }
        [DataMember]
        public string XF_ANTIREVIEWBY { get; set; }
        [DataMember]
        public DateTime XF_ANTIREVIEWBY_DATETIME { get; set; }
        /// <summary>
        /// The same four count fields appear on XF_SALESOFGIFT and XF_SALESOFGIFTTYPE, all as
        /// decimal rather than int.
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
        public string XF_DESCI { get; set; }
        /// <summary>
        /// XF_FROMDATE and XF_TODATE are DateTime, unlike the text EB_SALES_* dates, so they are
        /// never null; an unset value reads as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime XF_FROMDATE { get; set; }
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_ISDAILYSALES { get; set; }
        [DataMember]
        public string XF_ISMULTIPLESHEETS { get; set; }
        [DataMember]
        public string XF_ISREVIEW { get; set; }
        [DataMember]
        public string XF_REVIEWBY { get; set; }
        [DataMember]
        public DateTime XF_REVIEWBY_DATETIME { get; set; }
        /// <summary>
        /// Carries the XF_RULEMAIN rule id under the sales-gift name, so it can be matched against
        /// XF_SALESGIFTID in the ledger models and in the child shapes below.
        /// </summary>
        [DataMember]
        public string XF_SALESGIFTID { get; set; }
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string XF_SHIPPINGTIME { get; set; }
        [DataMember]
        public DateTime XF_TODATE { get; set; }
        [DataMember]
        public string XF_VIPCONDITION { get; set; }
        [DataMember]
        public string XF_FROMVIPCARDNO { get; set; }
        [DataMember]
        public string XF_TOVIPCARDNO { get; set; }
        [DataMember]
        public string EB_INVOLVEMALLID { get; set; }
        [DataMember]
        public decimal XF_SEQ { get; set; }
        /// <summary>
        /// Kept as a string flag; the mall and store shapes below carry a flag of the same name.
        /// </summary>
        [DataMember]
        public string XF_HASPERMIT { get; set; }
    }

    /// <summary>
    /// 满赠规则/项目关系 (XF_RULECOLLECTION, XF_COLLECTTYPE='Mall') 带权限标志.
    /// </summary>
    [DataContract]
    public class XF_SALESGIFTMALL_HASPERMIT
    {
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string XF_SALESGIFTID { get; set; }
        /// <summary>
        /// Carries both XF_SALESGIFTID and XF_RULEID; the class does nothing to keep the two in
        /// step.
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// Display name held next to EB_MALLID; it is not part of any key.
        /// </summary>
        [DataMember]
        public string EB_MALLNAME { get; set; }
        [DataMember]
        public string XF_HASPERMIT { get; set; }
    }

    /// <summary>
    /// 满赠规则/店铺关系 (XF_RULECOLLECTION, XF_COLLECTTYPE='Store') 带权限标志.
    /// </summary>
    [DataContract]
    public class XF_SALESGIFTSTORE_HASPERMIT
    {
        [DataMember]
        public string EB_STOREID { get; set; }
        [DataMember]
        public string XF_SALESGIFTID { get; set; }
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// Display name held next to EB_STOREID, mirroring the mall shape above.
        /// </summary>
        [DataMember]
        public string EB_STORENAME { get; set; }
        [DataMember]
        public string XF_HASPERMIT { get; set; }
    }

    /// <summary>
    /// 满赠规则的金额档次 (XF_RULECOLLECTION, XF_COLLECTTYPE='Range'), 每档送一个礼包.
    /// </summary>
    [DataContract]
    public class XF_SALESGIFTLEVEL_HASPERMIT
    {
        /// <summary>
        /// Unlike the mall and store shapes, this tier shape has no XF_HASPERMIT flag.
        /// </summary>
        [DataMember]
        public decimal EB_QTY { get; set; }
        [DataMember]
        public string XF_GIFTBAGID { get; set; }
        [DataMember]
        public string XF_SALESGIFTID { get; set; }
        [DataMember]
        public string XF_GIFTBAGNAME { get; set; }
        /// <summary>
        /// Lower and upper amount bounds of the tier, both decimal; this class leaves to its
        /// callers whether each end counts as inside the tier.
        /// </summary>
        [DataMember]
        public decimal XF_FRMVALUE { get; set; }
        [DataMember]
        public decimal XF_TOVALUE { get; set; }
    }
}
