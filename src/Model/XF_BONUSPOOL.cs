/*
 * Declares three bonus-pool entities on SysbaseModel: the pool and its detail rows, each keyed by
 * EB_ID, and a negative-ledger table with no [PK] property. Only XF_BONUSPOOL gives a column an
 * initial value, which changes how inserts and assigned-value checks treat a freshly created
 * object.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 积分池
    /// </summary>
    [DataContract]
    public class XF_BONUSPOOL : SysbaseModel<XF_BONUSPOOL>
    {
        /// <summary>
        /// GetByPK and deletes match on EB_ID alone.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_ID { get; set; }
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        /// <summary>
        /// 创建时间（如库表默认 sysdate：新建时不赋值即为当前时间）
        /// </summary>
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; } = DateTime.Now;
        /// <summary>
        /// Unlike EB_CREATE_DATETIME above, these dates start at DateTime.MinValue. That
        /// initializer makes EB_CREATE_DATETIME always count as assigned, so Exist() and
        /// onlyAssigned updates on a new object include its construction time, and inserts always
        /// send a value for it.
        /// </summary>
        [DataMember]
        public DateTime EB_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_EXPIRYDATE { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
        /// <summary>
        /// XF_BONUS_ORI is a decimal separate from XF_BONUS; zero in either counts as unassigned.
        /// </summary>
        [DataMember]
        public decimal XF_BONUS_ORI { get; set; }
        [DataMember]
        public string XF_REASONCODE { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 积分池扣减明细
    /// </summary>
    [DataContract]
    public class XF_BONUSPOOL_DETAIL : SysbaseModel<XF_BONUSPOOL_DETAIL>
    {
        /// <summary>
        /// Keyed by its own EB_ID; XF_BONUSPOOL_ID below holds a separate value.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_ID { get; set; }
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public DateTime EB_EXPIRYDATE { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string EB_ORIGINMALLID { get; set; }
        /// <summary>
        /// 店铺
        /// </summary>
        [DataMember]
        public string EB_STOREID { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
        /// <summary>
        /// XF_BONUSLEDGERID and XF_BONUSPOOL_ID carry the names of key columns of XF_BONUSLEDGER
        /// and XF_BONUSPOOL, but nothing here checks that such rows exist.
        /// </summary>
        [DataMember]
        public string XF_BONUSLEDGERID { get; set; }
        [DataMember]
        public string XF_BONUSPOOL_ID { get; set; }
        [DataMember]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public string XF_REASONCODE { get; set; }
        [DataMember]
        public string XF_TILLID { get; set; }
        /// <summary>
        /// XF_TXDATETIME has no initializer, so a detail built in code must set it or it is
        /// inserted as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime XF_TXDATETIME { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 积分池负积分流水
    /// </summary>
    [DataContract]
    public class XF_BONUSPOOL_NEGATIVELEDGER : SysbaseModel<XF_BONUSPOOL_NEGATIVELEDGER>
    {
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        /// <summary>
        /// This class declares no [PK] property, so PKColumns is empty and rows are found through
        /// condition strings or column sets passed by the caller.
        /// </summary>
        [DataMember]
        public string EB_CRATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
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
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
        /// <summary>
        /// Strings left null are omitted from inserts; the decimal XF_BONUS above is always
        /// written, zero included.
        /// </summary>
        [DataMember]
        public string XF_DOCNO { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_REASONCODE { get; set; }
        [DataMember]
        public string XF_TILLID { get; set; }
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        /// <summary>
        /// Both DateTime columns are always part of an insert and count as unassigned while they
        /// hold DateTime.MinValue.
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
