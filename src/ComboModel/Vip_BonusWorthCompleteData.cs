/*
 * Defines data-contract classes that carry a bonus rule with its per-store rows, plus a small
 * result type for a voided document. Vip_BonusWorthCompleteData bundles one
 * XF_BONUSWORTH_HASPERMIT header with a list of XF_BONUSWORTHSTORE_Info rows. Each store row
 * repeats the header's four decimal bonus fields and XF_HASPERMIT, and points back to the header
 * through XF_BONUSWORTHID. The classes only hold data: nothing here checks that link, the flag
 * values or any ranges.
 */
using System;
using System.Collections.Generic;


namespace VIPCoreLibrary.ComboModel
{
    #region 会员红包业务合一体完整数据
    /// <summary>
    /// Container sent as one unit. IsReference = true makes DataContractSerializer write each
    /// object once with an id and later occurrences as references, so the same store row placed
    /// twice in XF_BONUSWORTHSTORE_List round-trips as one instance. Neither property has an
    /// initializer and the serializer does not run constructors, so a missing list or header
    /// arrives as null and readers must check for it.
    /// </summary>
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public class Vip_BonusWorthCompleteData
    {
        #region 属性
        /// <summary>
        /// 限时红包
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public XF_BONUSWORTH_HASPERMIT XF_BONUSWORTH { get; set; }

        /// <summary>
        /// 门店明细
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<XF_BONUSWORTHSTORE_Info> XF_BONUSWORTHSTORE_List { get; set; }
        #endregion
    }
    #endregion

    #region 限时红包
    /// <summary>
    /// Header of the rule. Yes/no states such as EB_ISDELETE, XF_ISREVIEW and XF_HASPERMIT are
    /// plain strings; the Y/N values in their comments are a convention nothing here enforces, so
    /// any other text or null passes through unchanged. Every date field is a non-nullable
    /// DateTime, so a date that was never set is serialized as DateTime.MinValue rather than left
    /// out. Members without an Order value are written alphabetically by DataContractSerializer, so
    /// renaming a property changes both its element name and its position in the XML.
    /// </summary>
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public class XF_BONUSWORTH_HASPERMIT
    {
        #region 属性  
        /// <summary>
        /// 红包ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_BONUSWORTHID { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_DESCI { get; set; }

        /// <summary>
        /// 生效日期
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime EB_EFFECT_DATETIME { get; set; }

        /// <summary>
        /// 到期日
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime EB_EXPIRYDATE { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_CREATEBY { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }

        /// <summary>
        /// 更新者
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_LASTMODIFYBY { get; set; }

        /// <summary>
        /// 最后更新日期
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }

        /// <summary>
        /// 删除标记(Y-已删除，N-未删除)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_ISDELETE { get; set; }

        /// <summary>
        /// 审核状态（Y-已审核,N-未审核）
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_ISREVIEW { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_REVIEWBY { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime XF_REVIEWBY_DATETIME { get; set; }

        /// <summary>
        /// 反审核人
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_ANTIREVIEWBY { get; set; }

        /// <summary>
        /// 反审核时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime XF_ANTIREVIEWBY_DATETIME { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal XF_SEQ { get; set; }

        /// <summary>
        /// 等级（个人）
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_GRADE { get; set; }

        /// <summary>
        /// 渠道/公众号ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_MALLID { get; set; }

        /// <summary>
        /// 圈子（个人）
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_CIRCLEID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_REMARK { get; set; }

        /// <summary>
        /// 发放权限状态(Y-已发放,N-未发放)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_HASPERMIT { get; set; }

        /// <summary>
        /// 红包基数
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal EB_BASEBONUS { get; set; }

        /// <summary>
        /// 红包基数额度
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal EB_BASEBONUS_TO_AMOUNT { get; set; }

        /// <summary>
        /// 红包累进比例
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal EB_BONUS_INCREMENTAL { get; set; }

        /// <summary>
        /// 红包单次最大金额
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal EB_BASEBONUS_SINGLEMAX_AMOUNT { get; set; }
        #endregion
    }
    #endregion

    #region 限时红包门店
    /// <summary>
    /// Per-store row for one rule. It carries its own copies of the bonus decimals and
    /// XF_HASPERMIT, so a store's values can differ from the header's, and which copy applies is
    /// decided by the code that reads these objects. XF_BONUSWORTHID repeats the header's id field,
    /// but the two are stored separately and nothing keeps them equal.
    /// </summary>
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public class XF_BONUSWORTHSTORE_Info
    {
        #region 属性    
        /// <summary>
        /// 红包ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_BONUSWORTHID { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_STOREID { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_STORENAME { get; set; }

        /// <summary>
        /// 红包基数
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal EB_BASEBONUS { get; set; }

        /// <summary>
        /// 红包基数额度
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal EB_BASEBONUS_TO_AMOUNT { get; set; }

        /// <summary>
        /// 红包累进比例
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal EB_BONUS_INCREMENTAL { get; set; }


        /// <summary>
        /// 红包单次最大金额
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal EB_BASEBONUS_SINGLEMAX_AMOUNT { get; set; }

        /// <summary>
        /// 发放权限状态(Y-已发放,N-未发放)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_HASPERMIT { get; set; }
        #endregion
    }
    #endregion

    #region 作废单WS返回消息
    /// <summary>
    /// Result of a void operation, unrelated to the bonus classes above. It is marked both
    /// [Serializable] and [DataContract] without IsReference, so DataContractSerializer writes only
    /// the two DataMember properties and emits no reference ids.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class GiftUsehResult_WebService
    {
        #region 属性
        /// <summary>
        /// 作废单单号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string GiftUseh_DocNo { get; set; }

        /// <summary>
        /// 抵扣积分
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal GiftUseh_Bonus { get; set; }
        #endregion
    }
    #endregion
}
