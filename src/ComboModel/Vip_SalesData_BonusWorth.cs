using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 积分换消费额的销售数据
    /// </summary>
    [DataContract(IsReference = true)]
    public class Vip_SalesData_BonusWorth
    {
        /// <summary>
        /// 交易唯一编码
        /// </summary>
        [DataMember]
        public string TransactionId { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string VipCode { get; set; }

        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string MallId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public string StoreId { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        [DataMember]
        public string TillId { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        [DataMember]
        public string DocNo { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        [DataMember]
        public DateTime TxDateTime { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [DataMember]
        public string User { get; set; }

        /// <summary>
        /// 数据来源
        /// </summary>
        [DataMember]
        public string SourceId { get; set; }

        /// <summary>
        /// 商品清单
        /// </summary>
        [DataMember]
        public List<Item_SalesData_BonusWorth> ItemList { get; set; }

        /// <summary>
        /// 付款清单
        /// </summary>
        [DataMember]
        public List<Tender_SalesData_BonusWorth> TenderList { get; set; }
    }

    /// <summary>
    /// [Webservice]积分换消费额的销售数据, copied by name into Vip_SalesData_BonusWorth
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class Vip_SalesData_BonusWorth_WebService
    {
        /// <summary>
        /// 交易唯一编码
        /// </summary>
        [DataMember]
        public string TransactionId { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string VipCode { get; set; }

        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string MallId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public string StoreId { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        [DataMember]
        public string TillId { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        [DataMember]
        public string DocNo { get; set; }

        /// <summary>
        /// 交易时间 yyyyMMddHHmmss
        /// </summary>
        [DataMember]
        public string TxDateTime { get; set; }

        /// <summary>
        /// 商品清单
        /// </summary>
        [DataMember]
        public List<Item_SalesData_BonusWorth_WedService> ItemList { get; set; }

        /// <summary>
        /// 付款清单
        /// </summary>
        [DataMember]
        public List<Tender_SalesData_BonusWorth_WedService> TenderList { get; set; }
    }

    /// <summary>
    /// [Webservice]积分换消费额商品行, copied by name into Item_SalesData_BonusWorth
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class Item_SalesData_BonusWorth_WedService
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        [DataMember]
        public string ItemNo { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public int ItemQty { get; set; }
        /// <summary>
        /// 支付额小计
        /// </summary>
        [DataMember]
        public decimal ItemPayAmount { get; set; }
        /// <summary>
        /// 折扣额小计
        /// </summary>
        [DataMember]
        public decimal ItemDiscountAmount { get; set; }
    }

    /// <summary>
    /// [Webservice]积分换消费额付款行, copied by name into Tender_SalesData_BonusWorth
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class Tender_SalesData_BonusWorth_WedService
    {
        /// <summary>
        /// 支付方式ID
        /// </summary>
        [DataMember]
        public string TenderId { get; set; }

        /// <summary>
        /// 支付方式金额
        /// </summary>
        [DataMember]
        public decimal TenderAmount { get; set; }

        /// <summary>
        /// 是否参与计算可获得积分
        /// </summary>
        [DataMember]
        public string IsBonusWorth { get; set; }
    }

    /// <summary>
    /// 积分换消费额支付结果
    /// </summary>
    [DataContract(IsReference = true)]
    public class Vip_PayBonusWorthResult
    {
        /// <summary>
        /// 抵扣金额
        /// </summary>
        [DataMember]
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 使用积分
        /// </summary>
        [DataMember]
        public decimal PayBonus { get; set; }
    }

    /// <summary>
    /// [Webservice]积分换消费额支付结果, copied by name from Vip_PayBonusWorthResult
    /// </summary>
    [Serializable]
    [DataContract]
    public class Vip_PayBonusWorthResult_WebService
    {
        /// <summary>
        /// 抵扣金额
        /// </summary>
        [DataMember]
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 使用积分
        /// </summary>
        [DataMember]
        public decimal PayBonus { get; set; }
    }

    /// <summary>
    /// 积分换消费额查询结果
    /// </summary>
    [DataContract(IsReference = true)]
    public class Vip_BonusWorthResult
    {
        /// <summary>
        /// 基础积分数量
        /// </summary>
        [DataMember]
        public decimal EB_BASEBONUS { get; set; }
        /// <summary>
        /// 可获得积分的单笔基础额度
        /// </summary>
        [DataMember]
        public decimal EB_BASEBONUS_TO_AMOUNT { get; set; }
        /// <summary>
        /// 阶段增量
        /// </summary>
        [DataMember]
        public decimal EB_BONUS_INCREMENTAL { get; set; }
        /// <summary>
        /// 单笔最高上限额度
        /// </summary>
        [DataMember]
        public decimal EB_BASEBONUS_SINGLEMAX_AMOUNT { get; set; }
    }
}
