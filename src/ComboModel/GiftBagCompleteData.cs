using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CRM3_0.Model;
using EBLibrary;

namespace VIPCoreLibrary.ComboModel
{
    #region 礼包业务合一体完整数据
    /// <summary>
    /// 礼包缓存数据
    /// </summary>
    [DataContract(IsReference = true)]
    public class GiftBagCompleteData
    {
        /// <summary>
        /// 礼包信息
        /// </summary>
        [DataMember]
        public List<GiftBagInfo> GiftBag_Info { get; set; }
    }

    /// <summary>
    /// 礼包及其内容
    /// </summary>
    [DataContract(IsReference = true)]
    public class GiftBagInfo
    {
        /// <summary>
        /// 礼包
        /// </summary>
        [DataMember]
        public XF_GIFTBAG XF_GIFTBAG { get; set; }

        /// <summary>
        /// 礼包内容
        /// </summary>
        [DataMember]
        public List<XF_GIFTBAG_EXT> XF_GIFTBAG_EXT_List { get; set; }
    }
    #endregion

    /// <summary>
    /// 派发礼包的入参
    /// SourceId is defaulted by GiftBagLogic.SendGiftBag before the class check.
    /// </summary>
    [Serializable, DataContract]
    public class SendGiftBagData
    {
        /// <summary>
        /// 礼包ID
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string GiftBagId { get; set; }

        /// <summary>
        /// 会员(派发积分时必须有)
        /// </summary>
        [DataMember]
        public Vip_BaseData Vip { get; set; }

        /// <summary>
        /// 项目号
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string MallId { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string User { get; set; }

        /// <summary>
        /// 数据来源
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string SourceId { get; set; }

        /// <summary>
        /// 动作(K:游戏 B:满赠…)
        /// </summary>
        [PropertyConfig(default(bool))]
        [DataMember]
        public string Action { get; set; }

        /// <summary>
        /// 动作对应的ID(游戏ID/满赠规则ID)
        /// </summary>
        [DataMember]
        public string Action_T_Id { get; set; }

        /// <summary>
        /// 动作对应的流水ID
        /// </summary>
        [DataMember]
        public string Action_T_LedgerId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 是否扣积分
        /// </summary>
        [DataMember]
        public bool IsLessBonus { get; set; }

        /// <summary>
        /// 销售交易唯一编码
        /// </summary>
        [DataMember]
        public string Sales_TransactionId { get; set; }
    }

    /// <summary>
    /// 派发礼包结果: the tickets and points given to one member, in the shape of GetSalesGiftData.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GetGiftBagResult : GetSalesGiftData
    {
    }

    /// <summary>
    /// 礼品兑换规则计算结果
    /// </summary>
    [DataContract(IsReference = true)]
    public class GiftData
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }

        /// <summary>
        /// 兑换积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }

        /// <summary>
        /// 兑换金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
    }

    /// <summary>
    /// 商品适用的赠送策略
    /// </summary>
    [Serializable]
    [DataContract]
    public class CheckGiftRuleResult
    {
        /// <summary>
        /// 赠送策略ID
        /// </summary>
        [DataMember]
        public string EB_ITEMRULEID { get; set; }

        /// <summary>
        /// 赠送策略类型
        /// </summary>
        [DataMember]
        public string EB_TYPE { get; set; }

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
        /// 折扣
        /// </summary>
        [DataMember]
        public decimal XF_DISCOUNT { get; set; }
    }

    /// <summary>
    /// 满额赠送明细(后台编辑用)
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class SalesGiftInfo_Info
    {
        /// <summary>
        /// 满额赠送
        /// </summary>
        [DataMember]
        public XF_SALESGIFT_HASPERMIT XF_SALESGIFT { get; set; }

        /// <summary>
        /// 项目范围
        /// </summary>
        [DataMember]
        public List<XF_SALESGIFTMALL_HASPERMIT> XF_SALESGIFTMALL_List { get; set; }

        /// <summary>
        /// 门店范围
        /// </summary>
        [DataMember]
        public List<XF_SALESGIFTSTORE_HASPERMIT> XF_SALESGIFTSTORE_List { get; set; }

        /// <summary>
        /// 金额档次
        /// </summary>
        [DataMember]
        public List<XF_SALESGIFTLEVEL_HASPERMIT> XF_SALESGIFTLEVEL_List { get; set; }
    }
}
