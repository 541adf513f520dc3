using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CRM3_0.Model;

namespace VIPCoreLibrary.ComboModel
{
    #region 积分规则业务合一体完整数据
    /// <summary>
    /// 积分规则数据
    /// </summary>
    [DataContract(IsReference = true)]
    public class Vip_BonusRuleCompleteData
    {
        /// <summary>
        /// 积分规则信息
        /// </summary>
        [DataMember]
        public List<BonusRuleInfo> BonusRuleInfo { get; set; }
    }

    /// <summary>
    /// 积分规则及其专区、门店
    /// </summary>
    [DataContract(IsReference = true)]
    public class BonusRuleInfo
    {
        /// <summary>
        /// 积分规则
        /// </summary>
        [DataMember]
        public XF_VIPBONUSRULE XF_VIPBONUSRULE { get; set; }

        /// <summary>
        /// 规则专区
        /// </summary>
        [DataMember]
        public List<XF_VIPBONUSRULECATALOG> XF_VIPBONUSRULECATALOG_List { get; set; }

        /// <summary>
        /// 规则门店
        /// </summary>
        [DataMember]
        public List<XF_VIPBONUSRULESTORE> XF_VIPBONUSRULESTORE_List { get; set; }
    }
    #endregion

    /// <summary>
    /// 积分规则明细(后台编辑用)
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class BonusRuleInfo_Info
    {
        /// <summary>
        /// 积分规则
        /// </summary>
        [DataMember]
        public XF_VIPBONUSRULE_HASPERMIT XF_VIPBONUSRULE { get; set; }

        /// <summary>
        /// 规则门店
        /// </summary>
        [DataMember]
        public List<XF_VIPBONUSRULESTORE_HASPERMIT> XF_VIPBONUSRULESTORE_List { get; set; }

        /// <summary>
        /// 规则专区
        /// </summary>
        [DataMember]
        public List<XF_VIPBONUSRULECATALOG_HASPERMIT> XF_VIPBONUSRULECATALOG_List { get; set; }

        /// <summary>
        /// 规则专柜
        /// </summary>
        [DataMember]
        public List<XF_VIPBONUSRULECATEGORY_HASPERMIT> XF_VIPBONUSRULECATEGORY_List { get; set; }
    }

    /// <summary>
    /// 会员本次销售适用的积分规则配置
    /// </summary>
    public class Vip_BonusRuleConfig
    {
        /// <summary>
        /// 积分规则ID
        /// </summary>
        public string BonusRuleID { get; set; }

        /// <summary>
        /// 积分规则类型
        /// </summary>
        public string BonusRuleType { get; set; }

        /// <summary>
        /// 适用范围类型(Store/Catalog…)
        /// </summary>
        public string BonusRuleStyle { get; set; }

        /// <summary>
        /// 适用范围ID
        /// </summary>
        public string BonusRuleStyleID { get; set; }

        /// <summary>
        /// 满多少金额
        /// </summary>
        public decimal BonusRuleAmount { get; set; }

        /// <summary>
        /// 奖励积分数量
        /// </summary>
        public decimal BonusRuleBonus { get; set; }

        /// <summary>
        /// 积分倍率
        /// </summary>
        public decimal BonusRuleBonusRate { get; set; }

        /// <summary>
        /// 额外积分
        /// </summary>
        public decimal BonusRuleAddBonus { get; set; }
    }

    /// <summary>
    /// 发出的积分(礼包、游戏、满赠结果)
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class VIPBONUS
    {
        /// <summary>
        /// 积分流水ID
        /// </summary>
        [DataMember]
        public string XF_BONUSLEDGERID { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }

        /// <summary>
        /// 原因代码
        /// </summary>
        [DataMember]
        public string XF_REASONCODE { get; set; }

        /// <summary>
        /// 到期日
        /// </summary>
        [DataMember]
        public string EB_EXPIRYDATE { get; set; }
    }
}
