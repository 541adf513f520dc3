using CRM3_0.Model;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VIPCoreLibrary.ComboModel;

namespace VIPCoreLibrary.RuleFlowManage
{
    /// <summary>
    /// 规则主档（xf_rulemain 一行，加上 XF_RULEMAIN_TICKET 关联的券号）
    /// EB_PERFORMTYPE: BR 促销积分, IT 礼品兑换, SG 满赠, TS 领券, TU 核销券
    /// </summary>
    [DataContract]
    public class RuleData
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        [DataMember]
        public string XF_RULEID { get; set; }
        /// <summary>
        /// 规则场景（BR/IT/SG/TS/TU）
        /// </summary>
        [DataMember]
        public string EB_PERFORMTYPE { get; set; }
        /// <summary>
        /// 规则计算类型（B0/B1/B2、I0..I3）
        /// </summary>
        [DataMember]
        public string EB_TYPE { get; set; }
        /// <summary>
        /// 顺序，大者优先
        /// </summary>
        [DataMember]
        public decimal XF_SEQ { get; set; }
        /// <summary>
        /// 生效时间
        /// </summary>
        [DataMember]
        public DateTime XF_FROMDATE { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        public DateTime XF_TODATE { get; set; }
        /// <summary>
        /// 规则积分到期日
        /// </summary>
        [DataMember]
        public DateTime EB_EXPIRYDATE { get; set; }
        /// <summary>
        /// 销售生效时间（满赠）
        /// </summary>
        [DataMember]
        public DateTime? EB_SALES_EFFECTDATE { get; set; }
        /// <summary>
        /// 销售结束时间（满赠）
        /// </summary>
        [DataMember]
        public DateTime? EB_SALES_EXPIRATIONDATE { get; set; }
        /// <summary>
        /// 条件类型：No / And / Or
        /// </summary>
        [DataMember]
        public string EB_LOGIC { get; set; }
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_FROMVIPCARDNO { get; set; }
        [DataMember]
        public string XF_TOVIPCARDNO { get; set; }
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string EB_BIRTHFLAG { get; set; }
        [DataMember]
        public string EB_BIRTHWEEKFLAG { get; set; }
        [DataMember]
        public string EB_BIRTHMMFLAG { get; set; }
        [DataMember]
        public string EB_WEEK { get; set; }
        [DataMember]
        public string EB_DAYNUM { get; set; }
        [DataMember]
        public string XF_SHIPPINGTIME { get; set; }
        /// <summary>
        /// 圈子
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string XF_ISREVIEW { get; set; }
        /// <summary>
        /// 每人每天/每月/每年/总共次数（满赠、领券）
        /// </summary>
        [DataMember]
        public decimal XF_COUNT_DAY { get; set; }
        [DataMember]
        public decimal XF_COUNT_MONTH { get; set; }
        [DataMember]
        public decimal XF_COUNT_YEAR { get; set; }
        [DataMember]
        public decimal XF_COUNT_MAX { get; set; }
        /// <summary>
        /// 券规则对应的券ID（XF_RULEMAIN_TICKET）
        /// </summary>
        [DataMember]
        public string XF_TICKETID { get; set; }
    }

    /// <summary>
    /// 规则值集（xf_rulecollection 一行）
    /// XF_COLLECTTYPE: Mall, Store, Catalog, Category, Item, VipGrade, Range
    /// </summary>
    [DataContract]
    public class RuleCollection : XF_RULECOLLECTION
    {
    }

    /// <summary>
    /// 规则集：一条规则和它的一行值集，场景按它计算
    /// </summary>
    public class RuleSetObject
    {
        public RuleData ruleData { get; set; }
        public RuleCollection ruleCollection { get; set; }
    }

    /// <summary>
    /// 交易参数信息
    /// </summary>
    public class ParamData
    {
        /// <summary>
        /// 计算金额
        /// </summary>
        public decimal RangeAmount { get; set; }
        /// <summary>
        /// 交易时间
        /// </summary>
        public DateTime RangeDate { get; set; }
        public Vip_BaseData Vip { get; set; }
        public EB_CATALOG Catalog { get; set; }
        public EB_CATEGORY Category { get; set; }
        public EB_MALL Mall { get; set; }
        public EB_STORE Store { get; set; }
        /// <summary>
        /// 兑换物品
        /// </summary>
        public EB_ITEM_LIBRARY Item { get; set; }
        public Vip_SalesData SalesData { get; set; }
        /// <summary>
        /// 以规则或券ID为键的已获得次数：当天、当月、当年、总共
        /// </summary>
        public Dictionary<string, decimal> Count_Day { get; set; }
        public Dictionary<string, decimal> Count_Month { get; set; }
        public Dictionary<string, decimal> Count_Year { get; set; }
        public Dictionary<string, decimal> Count_Max { get; set; }
    }
}
