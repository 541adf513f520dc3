/*
 * Declares two ledger entities that SysbaseModel maps to tables named after the classes, one
 * column per [DataMember] property. XF_BONUSLEDGER is keyed by XF_BONUSLEDGERID alone;
 * XF_BONUSLEDGER_BONUSRULE is keyed by the pair XF_BONUSLEDGERID and EB_RULECODE and repeats many
 * of the ledger's transaction columns. Neither class has behaviour of its own; all reading and
 * statement building comes from the base class.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 积分流水
    /// </summary>
    [DataContract]
    public class XF_BONUSLEDGER : SysbaseModel<XF_BONUSLEDGER>
    {
        /// <summary>
        /// The only key column, so GetByPK takes one argument and GetDeleteTransParam deletes by
        /// this value.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_BONUSLEDGERID { get; set; }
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
        public DateTime EB_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_EXPIRYDATE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// Decimal amounts and bonuses count as unassigned at zero, so a zero value never narrows
        /// Exist or GetRecordByField and is skipped by updates with onlyAssigned.
        /// </summary>
        [DataMember]
        public decimal EB_PAYAMOUNT { get; set; }
        [DataMember]
        public decimal EB_PAYBONUS { get; set; }
        [DataMember]
        public decimal EB_RULEBONUS { get; set; }
        [DataMember]
        public string EB_RULECODE { get; set; }
        /// <summary>
        /// 店铺
        /// </summary>
        [DataMember]
        public string EB_STOREID { get; set; }
        /// <summary>
        /// 动作（S:销售,E:退货,M:购买,T:...）
        /// </summary>
        [DataMember]
        public string XF_ACTION { get; set; }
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
        /// String columns such as XF_DOCNO are left out of inserts when null, so the table's
        /// defaults apply, but an empty string is written and counts as assigned.
        /// </summary>
        [DataMember]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public string XF_GAMEID { get; set; }
        [DataMember]
        public string XF_GAME_LEDGERID { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_LARGESSID { get; set; }
        [DataMember]
        public string XF_PARENT_DOCNO { get; set; }
        [DataMember]
        public string XF_PARENT_STOREID { get; set; }
        [DataMember]
        public string XF_PARENT_TILLID { get; set; }
        [DataMember]
        public string XF_PARENT_TRANSACTIONID { get; set; }
        /// <summary>
        /// XF_PARENT_TXDATE follows the same DateTime rule, so a row whose XF_PARENT_ strings stay
        /// null still gets DateTime.MinValue here unless set.
        /// </summary>
        [DataMember]
        public DateTime XF_PARENT_TXDATE { get; set; }
        [DataMember]
        public string XF_REASONCODE { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
        [DataMember]
        public string XF_SALESGIFTID { get; set; }
        [DataMember]
        public string XF_SALESGIFT_LEDGERID { get; set; }
        [DataMember]
        public string XF_SOURCE_ID { get; set; }
        [DataMember]
        public string XF_TICKETID { get; set; }
        [DataMember]
        public string XF_TILLID { get; set; }
        [DataMember]
        public string XF_TRANSACTIONID { get; set; }
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        [DataMember]
        public DateTime XF_TXDATETIME { get; set; }
        /// <summary>
        /// 会员卡面编号
        /// </summary>
        [DataMember]
        public string XF_VIPCARDNO { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 积分流水对应的促销积分规则
    /// </summary>
    [DataContract]
    public class XF_BONUSLEDGER_BONUSRULE : SysbaseModel<XF_BONUSLEDGER_BONUSRULE>
    {
        /// <summary>
        /// First of two [PK] properties; GetByPK(params) takes the keys in the order PKColumns
        /// lists them, which follows the reflection order of the properties.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_BONUSLEDGERID { get; set; }
        /// <summary>
        /// With a second key, GetByPK(key, fields) can bind only one key column and leaves the
        /// other bound to null, so full-key reads go through GetByPK(params object[]).
        /// </summary>
        [PK]
        [DataMember]
        public string EB_RULECODE { get; set; }
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        /// <summary>
        /// Has no initializer, so it must be set before insert or it is written as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public DateTime EB_EXPIRYDATE { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// An update without fields on an entity built in code writes every non-key column, so
        /// zeros here overwrite stored values unless onlyAssigned is true.
        /// </summary>
        [DataMember]
        public decimal EB_RULEBONUS { get; set; }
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
        [DataMember]
        public string XF_DOCNO { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_PARENT_DOCNO { get; set; }
        [DataMember]
        public string XF_PARENT_STOREID { get; set; }
        [DataMember]
        public string XF_PARENT_TILLID { get; set; }
        [DataMember]
        public string XF_PARENT_TRANSACTIONID { get; set; }
        [DataMember]
        public DateTime XF_PARENT_TXDATE { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
        [DataMember]
        public string XF_TILLID { get; set; }
        [DataMember]
        public string XF_TRANSACTIONID { get; set; }
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        /// <summary>
        /// The two transaction date columns are separate DateTime properties; each needs its own
        /// value, as nothing in the class derives one from the other.
        /// </summary>
        [DataMember]
        public DateTime XF_TXDATETIME { get; set; }
        /// <summary>
        /// 会员卡面编号
        /// </summary>
        [DataMember]
        public string XF_VIPCARDNO { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }
}
