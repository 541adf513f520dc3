/*
 * Declares the rule master entity and two related tables on SysbaseModel. XF_RULEMAIN is keyed by
 * XF_RULEID, XF_RULEMAIN_TICKET by the pair XF_RULEID and XF_TICKETID, and XF_RULECOLLECTION by
 * its own id while also carrying XF_RULEID. Many flag and date-like columns are strings, while
 * amounts, counts and some dates are decimal or DateTime, and that type decides how the base class
 * treats an unset value.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 规则主档（积分规则、满赠、礼品兑换、券规则等共用）
    /// </summary>
    [DataContract]
    public class XF_RULEMAIN : SysbaseModel<XF_RULEMAIN>
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [PK]
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// The EB_BIRTH* flags are strings, so an unset flag is null and left out of inserts; no
        /// value is interpreted here.
        /// </summary>
        [DataMember]
        public string EB_BIRTHFLAG { get; set; }
        [DataMember]
        public string EB_BIRTHMMFLAG { get; set; }
        [DataMember]
        public string EB_BIRTHWEEKFLAG { get; set; }
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_DAYNUM { get; set; }
        /// <summary>
        /// 是否删除 1:是,0:否
        /// </summary>
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string EB_LOGIC { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// 规则类型（BR:促销积分,SG:满赠,IT:礼品兑换,TS/TU:券规则）
        /// </summary>
        [DataMember]
        public string EB_PERFORMTYPE { get; set; }
        /// <summary>
        /// Decimal quantity and count columns such as EB_QOH, EB_QTY and the XF_COUNT_* columns are
        /// always inserted, and zero counts as unassigned in Exist and onlyAssigned updates.
        /// </summary>
        [DataMember]
        public decimal EB_QOH { get; set; }
        [DataMember]
        public decimal EB_QTY { get; set; }
        /// <summary>
        /// These sales dates are strings, so no date conversion happens in this class and an empty
        /// string still counts as assigned.
        /// </summary>
        [DataMember]
        public string EB_SALES_EFFECTDATE { get; set; }
        [DataMember]
        public string EB_SALES_EXPIRATIONDATE { get; set; }
        [DataMember]
        public string EB_WEEK { get; set; }
        [DataMember]
        public string XF_ANTIREVIEWBY { get; set; }
        [DataMember]
        public DateTime XF_ANTIREVIEWBY_DATETIME { get; set; }
        [DataMember]
        public decimal XF_COUNT_DAY { get; set; }
        [DataMember]
        public decimal XF_COUNT_MAX { get; set; }
        [DataMember]
        public decimal XF_COUNT_MONTH { get; set; }
        [DataMember]
        public decimal XF_COUNT_YEAR { get; set; }
        /// <summary>
        /// XF_FROMDATE and XF_TODATE are DateTime, unlike the string sales dates above; unset they
        /// hold DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime XF_FROMDATE { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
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
        [DataMember]
        public string XF_RULEDESCI { get; set; }
        /// <summary>
        /// 顺序
        /// </summary>
        [DataMember]
        public decimal XF_SEQ { get; set; }
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string XF_SHIPPINGTIME { get; set; }
        [DataMember]
        public DateTime XF_TODATE { get; set; }
        [DataMember]
        public string XF_VIPCONDITION { get; set; }
        [DataMember]
        public string EB_TYPE { get; set; }
        [DataMember]
        public string EB_INVOLVEMALLID { get; set; }
        /// <summary>
        /// EB_EXPIRYDATE follows the same DateTime rules and is written on every insert.
        /// </summary>
        [DataMember]
        public DateTime EB_EXPIRYDATE { get; set; }
        [DataMember]
        public string XF_FROMVIPCARDNO { get; set; }
        [DataMember]
        public string XF_TOVIPCARDNO { get; set; }
    }

    /// <summary>
    /// 规则与券的对应
    /// </summary>
    [DataContract]
    public class XF_RULEMAIN_TICKET : SysbaseModel<XF_RULEMAIN_TICKET>
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [PK]
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// Both properties are [PK]; GetByPK(params) needs both values, and with only one the other
        /// key column is bound to null. GetDeleteTransParam matches on both.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_TICKETID { get; set; }
    }

    /// <summary>
    /// 规则的适用范围集合（店铺、业态、品类、项目、物品等）
    /// </summary>
    [DataContract]
    public class XF_RULECOLLECTION : SysbaseModel<XF_RULECOLLECTION>
    {
        /// <summary>
        /// XF_RULECOLLECTIONID is the only key; XF_RULEID below is an ordinary column, so listing a
        /// rule's collection rows needs a condition such as GetList("XF_RULEID=?", ruleId).
        /// </summary>
        [PK]
        [DataMember]
        public string XF_RULECOLLECTIONID { get; set; }
        [DataMember]
        public string EB_SENDTYPE { get; set; }
        /// <summary>
        /// 集合类型（Store、Catalog、Category、Mall、Item、VipGrade...）
        /// </summary>
        [DataMember]
        public string XF_COLLECTTYPE { get; set; }
        /// <summary>
        /// 顺序
        /// </summary>
        [DataMember]
        public decimal XF_SEQ { get; set; }
        /// <summary>
        /// 规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// 集合中的编号（店铺、业态、品类...）
        /// </summary>
        [DataMember]
        public string XF_NCODE { get; set; }
        /// <summary>
        /// 是否有效 1:是,0:否
        /// </summary>
        [DataMember]
        public string XF_ACTIVE { get; set; }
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
        /// The rate, add and discount columns are decimals, so zero cannot be told apart from unset
        /// in Exist and onlyAssigned updates.
        /// </summary>
        [DataMember]
        public decimal EB_BONUSRATE { get; set; }
        [DataMember]
        public decimal EB_ADDBONUS { get; set; }
        [DataMember]
        public decimal XF_DISCOUNT { get; set; }
        /// <summary>
        /// EB_SENDCODE is a string while EB_SENDNUM is decimal; only the string one is dropped from
        /// an insert when left null.
        /// </summary>
        [DataMember]
        public string EB_SENDCODE { get; set; }
        [DataMember]
        public decimal EB_SENDNUM { get; set; }
        /// <summary>
        /// XF_FRMVALUE and XF_TOVALUE are strings; nothing in this class parses or compares them.
        /// </summary>
        [DataMember]
        public string XF_FRMVALUE { get; set; }
        [DataMember]
        public string XF_TOVALUE { get; set; }
        [DataMember]
        public decimal XF_COUNT { get; set; }
        /// <summary>
        /// The last decimal columns, XF_COUNT and XF_LESSBONUS, are always inserted, as 0 when
        /// unset.
        /// </summary>
        [DataMember]
        public decimal XF_LESSBONUS { get; set; }
    }
}
