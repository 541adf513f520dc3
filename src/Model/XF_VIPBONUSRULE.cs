/*
 * Data contracts for the promotional bonus rule. A rule header is keyed by XF_RULEID, and
 * catalog-code and store detail rows use XF_RULEID as the first part of a two-part [PK]. Four
 * query-result shapes end in _HASPERMIT. The base models derive from SysbaseModel of their own
 * type, while the result shapes derive from nothing and mark no [PK]. A detail row belongs to its
 * rule through the shared XF_RULEID value, and every property carries [DataMember], so each one is
 * written when the type is serialized with DataContractSerializer.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 促销积分规则（XF_RULEMAIN 中 EB_PERFORMTYPE='BR' 的规则）
    /// </summary>
    [DataContract]
    public class XF_VIPBONUSRULE : SysbaseModel<XF_VIPBONUSRULE>
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [PK]
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// No [DataMember] in this file sets Order, so DataContractSerializer writes members in
        /// alphabetical order rather than declaration order. Moving declarations around does not
        /// change the serialized output.
        /// </summary>
        [DataMember]
        public string EB_BIRTHFLAG { get; set; }
        [DataMember]
        public string EB_BIRTHMMFLAG { get; set; }
        [DataMember]
        public string EB_BIRTHWEEKFLAG { get; set; }
        [DataMember]
        public string EB_DAYNUM { get; set; }
        [DataMember]
        public string EB_LOGIC { get; set; }
        [DataMember]
        public string EB_WEEK { get; set; }
        /// <summary>
        /// XF_FROMDATE is a non-nullable DateTime, so an unassigned value is DateTime.MinValue
        /// rather than null. XF_TODATE, which closes the range, behaves the same way.
        /// </summary>
        [DataMember]
        public DateTime XF_FROMDATE { get; set; }
        [DataMember]
        public string XF_FROMVIPCARDNO { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        [DataMember]
        public string XF_GRADE { get; set; }
        /// <summary>
        /// 顺序
        /// </summary>
        [DataMember]
        public decimal XF_SEQ { get; set; }
        /// <summary>
        /// XF_SEX, like the other string members, is null until assigned, and the model puts no
        /// limit on the values it holds.
        /// </summary>
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string XF_SHIPPINGTIME { get; set; }
        [DataMember]
        public DateTime XF_TODATE { get; set; }
        [DataMember]
        public string XF_TOVIPCARDNO { get; set; }
        /// <summary>
        /// EB_CREATE_DATETIME also falls back to DateTime.MinValue when never assigned.
        /// </summary>
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_TYPE { get; set; }
        /// <summary>
        /// 是否删除 1:是,0:否
        /// </summary>
        [DataMember]
        public string EB_ISDELETE { get; set; }
    }

    /// <summary>
    /// 促销积分规则的业态比例（XF_RULECOLLECTION 中 Catalog 类）
    /// </summary>
    [DataContract]
    public class XF_VIPBONUSRULECATALOG : SysbaseModel<XF_VIPBONUSRULECATALOG>
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [PK]
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// This second [PK] forms a two-part key with XF_RULEID. One rule can hold at most one row
        /// per XF_CATALOGCODE, while one catalog code can appear under many rules.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_CATALOGCODE { get; set; }
        /// <summary>
        /// EB_ADDBONUS and EB_BONUSRATE are decimals that default to 0 when unassigned, so an
        /// omitted value cannot be told apart from an explicit zero.
        /// </summary>
        [DataMember]
        public decimal EB_ADDBONUS { get; set; }
        [DataMember]
        public decimal EB_BONUSRATE { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
    }

    /// <summary>
    /// 促销积分规则的店铺比例（XF_RULECOLLECTION 中 Store 类）
    /// </summary>
    [DataContract]
    public class XF_VIPBONUSRULESTORE : SysbaseModel<XF_VIPBONUSRULESTORE>
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [PK]
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// 店铺
        /// </summary>
        [PK]
        [DataMember]
        public string EB_STOREID { get; set; }
        /// <summary>
        /// These are the same decimal pair as in the catalog class. The store row differs only in
        /// keying on EB_STOREID instead of XF_CATALOGCODE, with the same rule of one row per rule
        /// and key.
        /// </summary>
        [DataMember]
        public decimal EB_ADDBONUS { get; set; }
        [DataMember]
        public decimal EB_BONUSRATE { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
    }

    /// <summary>
    /// 促销积分规则（带数据权限标记，查询结果）
    /// </summary>
    [DataContract]
    public class XF_VIPBONUSRULE_HASPERMIT
    {
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        /// <summary>
        /// This shape holds every member of XF_VIPBONUSRULE plus header columns such as
        /// EB_CIRCLEID, EB_MALLID, EB_INVOLVEMALLID and XF_RULEDESCI, the creator and last-modifier
        /// pair, and XF_HASPERMIT. It neither derives from SysbaseModel nor marks a [PK], so it is
        /// a flat result row with no key of its own.
        /// </summary>
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        /// <summary>
        /// EB_EXPIRYDATE has no counterpart on XF_VIPBONUSRULE and exists only in this result
        /// shape.
        /// </summary>
        [DataMember]
        public DateTime EB_EXPIRYDATE { get; set; }
        /// <summary>
        /// 是否删除 1:是,0:否
        /// </summary>
        [DataMember]
        public string EB_ISDELETE { get; set; }
        /// <summary>
        /// EB_LASTMODIFY_DATETIME and EB_LASTMODIFYBY pair with EB_CREATE_DATETIME and EB_CREATEBY.
        /// Each DateTime here is DateTime.MinValue when the row leaves it unset.
        /// </summary>
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string EB_LOGIC { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string EB_TYPE { get; set; }
        [DataMember]
        public string XF_RULEDESCI { get; set; }
        /// <summary>
        /// 规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// 顺序
        /// </summary>
        [DataMember]
        public decimal XF_SEQ { get; set; }
        [DataMember]
        public DateTime XF_TODATE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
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
        /// <summary>
        /// XF_VIPCONDITION appears only in this result shape, not on XF_VIPBONUSRULE.
        /// </summary>
        [DataMember]
        public string XF_VIPCONDITION { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_FROMVIPCARDNO { get; set; }
        [DataMember]
        public string XF_TOVIPCARDNO { get; set; }
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string EB_INVOLVEMALLID { get; set; }
        [DataMember]
        public string EB_BIRTHWEEKFLAG { get; set; }
        /// <summary>
        /// 当前用户是否有权限 1:是,0:否
        /// </summary>
        [DataMember]
        public string XF_HASPERMIT { get; set; }
    }

    /// <summary>
    /// 促销积分规则的业态比例（查询结果）
    /// </summary>
    [DataContract]
    public class XF_VIPBONUSRULECATALOG_HASPERMIT
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// XF_CATALOGCODE is a plain field here rather than a key. EB_CATALOGDESCI below is the one
        /// column this shape adds to XF_VIPBONUSRULECATALOG, and unlike the store result it has no
        /// XF_HASPERMIT flag.
        /// </summary>
        [DataMember]
        public string XF_CATALOGCODE { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
        /// <summary>
        /// These decimals default to 0 when the row does not supply them.
        /// </summary>
        [DataMember]
        public decimal EB_BONUSRATE { get; set; }
        [DataMember]
        public decimal EB_ADDBONUS { get; set; }
        [DataMember]
        public string EB_CATALOGDESCI { get; set; }
    }

    /// <summary>
    /// 促销积分规则的品类比例（查询结果）
    /// </summary>
    [DataContract]
    public class XF_VIPBONUSRULECATEGORY_HASPERMIT
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// EB_CATEGORYID plays the part that XF_CATALOGCODE plays in the catalog result, with
        /// EB_CATEGORYDESCI as its description. This shape also has no XF_HASPERMIT flag.
        /// </summary>
        [DataMember]
        public string EB_CATEGORYID { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
        [DataMember]
        public decimal EB_BONUSRATE { get; set; }
        [DataMember]
        public decimal EB_ADDBONUS { get; set; }
        [DataMember]
        public string EB_CATEGORYDESCI { get; set; }
    }

    /// <summary>
    /// 促销积分规则的店铺比例（带数据权限标记，查询结果）
    /// </summary>
    [DataContract]
    public class XF_VIPBONUSRULESTORE_HASPERMIT
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// 店铺
        /// </summary>
        [DataMember]
        public string EB_STOREID { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
        /// <summary>
        /// The two decimals match XF_VIPBONUSRULESTORE. XF_STORENAME and XF_HASPERMIT are the
        /// columns this shape adds to it.
        /// </summary>
        [DataMember]
        public decimal EB_BONUSRATE { get; set; }
        [DataMember]
        public decimal EB_ADDBONUS { get; set; }
        [DataMember]
        public string XF_STORENAME { get; set; }
        /// <summary>
        /// 当前用户是否有权限 1:是,0:否
        /// </summary>
        [DataMember]
        public string XF_HASPERMIT { get; set; }
    }
}
