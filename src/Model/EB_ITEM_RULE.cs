/*
 * Data contracts for gift redemption rules, their mall and item links, and three
 * permission-flagged views of the same data. The three stored classes derive from SysbaseModel<T>:
 * a rule is keyed by EB_ITEMRULEID, and the mall and item links each use a two-part key of rule id
 * plus mall or item. The three *_HASPERMIT classes derive from nothing and mark no key; they carry
 * rule fields plus extras such as XF_HASPERMIT, EB_MALLNAME or XF_ITEMDESCI.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 礼品兑换规则 (EB_ITEM_RULE). 键 EB_ITEMRULEID.
    /// </summary>
    [DataContract]
    public class EB_ITEM_RULE : SysbaseModel<EB_ITEM_RULE>
    {
        [DataMember]
        [PK]
        public string EB_ITEMRULEID { get; set; }
        /// <summary>
        /// The birth, birth-month, week and day-number conditions are all strings, not booleans or
        /// numbers.
        /// </summary>
        [DataMember]
        public string EB_BIRTHFLAG { get; set; }
        [DataMember]
        public string EB_BIRTHMMFLAG { get; set; }
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_DAYNUM { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string EB_LOGIC { get; set; }
        [DataMember]
        public string EB_TYPE { get; set; }
        [DataMember]
        public string EB_WEEK { get; set; }
        /// <summary>
        /// The rule's date range runs from XF_FROMDATE to XF_TODATE, and both are non-nullable
        /// DateTime.
        /// </summary>
        [DataMember]
        public DateTime XF_FROMDATE { get; set; }
        /// <summary>
        /// The card-number bounds are strings, so any range comparison on them is textual.
        /// </summary>
        [DataMember]
        public string XF_FROMVIPCARDNO { get; set; }
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string XF_SHIPPINGTIME { get; set; }
        [DataMember]
        public DateTime XF_TODATE { get; set; }
        [DataMember]
        public string XF_TOVIPCARDNO { get; set; }
        /// <summary>
        /// XF_SEQ is decimal here, unlike the string XF_SEQ on EB_ITEM_GROUP.
        /// </summary>
        [DataMember]
        public decimal XF_SEQ { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
    }

    /// <summary>
    /// 礼品兑换规则适用项目 (EB_ITEM_RULE_MALL).
    /// </summary>
    [DataContract]
    public class EB_ITEM_RULE_MALL : SysbaseModel<EB_ITEM_RULE_MALL>
    {
        /// <summary>
        /// Rule id plus mall id as the key allows each mall at most once per rule.
        /// </summary>
        [DataMember]
        [PK]
        public string EB_ITEMRULEID { get; set; }
        [DataMember]
        [PK]
        public string EB_MALLID { get; set; }
    }

    /// <summary>
    /// 礼品兑换规则所含物品及其兑换积分/金额 (EB_ITEM_RULE_INVOLVEDITEM).
    /// </summary>
    [DataContract]
    public class EB_ITEM_RULE_INVOLVEDITEM : SysbaseModel<EB_ITEM_RULE_INVOLVEDITEM>
    {
        /// <summary>
        /// Rule id plus item number as the key allows each item at most once per rule, with its own
        /// amount, bonus and discount.
        /// </summary>
        [DataMember]
        [PK]
        public string EB_ITEMRULEID { get; set; }
        [DataMember]
        [PK]
        public string XF_ITEMNO { get; set; }
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        [DataMember]
        public decimal XF_BONUS { get; set; }
        [DataMember]
        public decimal XF_DISCOUNT { get; set; }
    }

    /// <summary>
    /// 礼品兑换规则 (取自 XF_RULEMAIN, EB_PERFORMTYPE='IT') 带当前用户数据权限标志.
    /// EB_ITEMRULEID 即 XF_RULEID.
    /// </summary>
    [DataContract]
    public class EB_ITEM_RULE_HASPERMIT
    {
        /// <summary>
        /// This class is not derived from SysbaseModel&lt;T&gt; and marks no [PK], so it only
        /// carries data. Beyond the fields of EB_ITEM_RULE it adds, among others, EB_MALLID,
        /// XF_REMARK, XF_VIPCONDITION, EB_BIRTHWEEKFLAG and XF_HASPERMIT.
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string EB_ITEMRULEDESCI { get; set; }
        [DataMember]
        public string EB_ITEMRULEID { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string EB_LOGIC { get; set; }
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string EB_TYPE { get; set; }
        [DataMember]
        public decimal XF_SEQ { get; set; }
        [DataMember]
        public DateTime XF_TODATE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
        [DataMember]
        public DateTime XF_FROMDATE { get; set; }
        [DataMember]
        public string EB_BIRTHFLAG { get; set; }
        [DataMember]
        public string EB_WEEK { get; set; }
        [DataMember]
        public string EB_DAYNUM { get; set; }
        [DataMember]
        public string EB_BIRTHMMFLAG { get; set; }
        [DataMember]
        public string XF_SHIPPINGTIME { get; set; }
        [DataMember]
        public string XF_VIPCONDITION { get; set; }
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_FROMVIPCARDNO { get; set; }
        [DataMember]
        public string XF_TOVIPCARDNO { get; set; }
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string EB_BIRTHWEEKFLAG { get; set; }
        /// <summary>
        /// XF_HASPERMIT is a string flag rather than a bool.
        /// </summary>
        [DataMember]
        public string XF_HASPERMIT { get; set; }
    }

    /// <summary>
    /// 礼品兑换规则/项目关系 (XF_RULECOLLECTION, XF_COLLECTTYPE='Mall') 带权限标志.
    /// </summary>
    [DataContract]
    public class EB_ITEM_RULE_MALL_HASPERMIT
    {
        /// <summary>
        /// This class extends the mall link with the mall's name and a permission flag.
        /// </summary>
        [DataMember]
        public string EB_ITEMRULEID { get; set; }
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string EB_MALLNAME { get; set; }
        [DataMember]
        public string XF_HASPERMIT { get; set; }
    }

    /// <summary>
    /// 礼品兑换规则/物品关系 (XF_RULECOLLECTION, XF_COLLECTTYPE='Item'), 附物品描述.
    /// </summary>
    [DataContract]
    public class EB_ITEM_RULE_INVOLVEDITEM_HASPERMIT
    {
        /// <summary>
        /// This class mirrors EB_ITEM_RULE_INVOLVEDITEM, adds the item description and marks no
        /// key.
        /// </summary>
        [DataMember]
        public string EB_ITEMRULEID { get; set; }
        [DataMember]
        public string XF_ITEMNO { get; set; }
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        [DataMember]
        public decimal XF_BONUS { get; set; }
        [DataMember]
        public decimal XF_DISCOUNT { get; set; }
        [DataMember]
        public string XF_ITEMDESCI { get; set; }
    }
}
