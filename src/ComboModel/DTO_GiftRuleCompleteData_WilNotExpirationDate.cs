using CRM3_0.Model;
using EBLibrary;
using System;
using System.Collections.Generic;
using System.Web;
using VIPCoreLibrary.GiftManage;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 此为方法对象数组
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class GiftRuleCompleteData_Info
    {
        /// <summary>
        /// 赠送策略 明细 数组
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<GiftRuleInfo_Info> GiftRuleInfo { get; set; }
    }

    /// <summary>
    /// 赠送策略
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class GiftRuleInfo_Info
    {
        /// <summary>
        /// 赠送策略
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public EB_ITEM_RULE_HASPERMIT EB_ITEM_RULE { get; set; }

        /// <summary>
        /// 赠送策略 门店范围
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<EB_ITEM_RULE_MALL_HASPERMIT> EB_ITEM_RULE_MALL_List { get; set; }

        /// <summary>
        /// 赠送策略 涉及商品
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<EB_ITEM_RULE_INVOLVEDITEM_HASPERMIT> EB_ITEM_RULE_INVOLVEDITEM_List { get; set; }
    }
}
