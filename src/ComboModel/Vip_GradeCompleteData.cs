using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CRM3_0.Model;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary.ComboModel
{
    #region 会员等级业务合一体完整数据
    /// <summary>
    /// 会员等级缓存数据
    /// </summary>
    [DataContract(IsReference = true)]
    public class Vip_GradeCompleteData
    {
        /// <summary>
        /// 会员等级信息
        /// </summary>
        [DataMember]
        public List<VipGradeInfo> VipGradeInfo { get; set; }
    }

    /// <summary>
    /// 会员等级及其专区、专柜、门店
    /// </summary>
    [DataContract(IsReference = true)]
    public class VipGradeInfo
    {
        /// <summary>
        /// 会员等级
        /// </summary>
        [DataMember]
        public XF_VIPGRADE XF_VIPGRADE { get; set; }

        /// <summary>
        /// 等级专区
        /// </summary>
        [DataMember]
        public List<XF_VIPGRADECATALOG> XF_VIPGRADECATALOG_List { get; set; }

        /// <summary>
        /// 等级专柜
        /// </summary>
        [DataMember]
        public List<XF_VIPGRADECATEGORY> XF_VIPGRADECATEGORY_List { get; set; }

        /// <summary>
        /// 等级门店
        /// </summary>
        [DataMember]
        public List<XF_VIPGRADESTORE> XF_VIPGRADESTORE_List { get; set; }
    }
    #endregion

    /// <summary>
    /// 会员等级明细(后台编辑用)
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class VipGradeInfo_Info
    {
        /// <summary>
        /// 会员等级
        /// </summary>
        [DataMember]
        public XF_VIPGRADE XF_VIPGRADE { get; set; }

        /// <summary>
        /// 等级门店
        /// </summary>
        [DataMember]
        public List<XF_VIPGRADESTORE_Info> XF_VIPGRADESTORE_List { get; set; }

        /// <summary>
        /// 等级专区
        /// </summary>
        [DataMember]
        public List<XF_VIPGRADECATALOG_Info> XF_VIPGRADECATALOG_List { get; set; }

        /// <summary>
        /// 等级专柜
        /// </summary>
        [DataMember]
        public List<XF_VIPGRADECATEGORY_Info> XF_VIPGRADECATEGORY_List { get; set; }

        /// <summary>
        /// 升级标准
        /// </summary>
        [DataMember]
        public List<XF_VIPGRADE_UPGRADE> XF_VIPGRADE_UPGRADE { get; set; }
    }

    /// <summary>
    /// 会员可升到的等级集合
    /// </summary>
    public class Vip_UpgradeConfig
    {
        /// <summary>
        /// 可升等级
        /// </summary>
        public List<VipUpGradeData> VipUpGradeDataList { get; set; }
    }

    /// <summary>
    /// 可升等级的升级标准
    /// </summary>
    public class VipUpGradeData
    {
        /// <summary>
        /// 等级编码
        /// </summary>
        public string GradeID { get; set; }

        /// <summary>
        /// 等级名称
        /// </summary>
        public string GradeDesc { get; set; }

        /// <summary>
        /// 等级顺序
        /// </summary>
        public decimal Seq { get; set; }

        /// <summary>
        /// 单笔消费金额标准
        /// </summary>
        public decimal StandardAmt { get; set; }

        /// <summary>
        /// 单笔积分标准
        /// </summary>
        public decimal StandardBonus { get; set; }

        /// <summary>
        /// 当日累计金额标准
        /// </summary>
        public decimal DaystandardAmt { get; set; }

        /// <summary>
        /// 当日累计积分标准
        /// </summary>
        public decimal DaystandardBonus { get; set; }

        /// <summary>
        /// 期间累计金额标准
        /// </summary>
        public decimal MonthstandardAmt { get; set; }

        /// <summary>
        /// 期间累计积分标准
        /// </summary>
        public decimal MonthstandardBonus { get; set; }
    }

    /// <summary>
    /// 会员完整数据(续卡/降等用): the base member data with all of the member's cards.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Vip_CompleteData : Vip_BaseData
    {
        /// <summary>
        /// 会员卡
        /// </summary>
        [DataMember]
        public List<XF_VIPCARDLIST> XF_VIPCARD_LIST { get; set; }
    }
}
