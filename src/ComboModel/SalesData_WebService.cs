using System;
using System.Collections.Generic;
using EBLibrary;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// [Webservice]销售数据入参
    /// Copied by property name into Vip_SalesData. The dates travel as yyyyMMddHHmmss strings and
    /// are converted by the caller.
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class SalesData_WebService
    {
        /// <summary>
        /// 交易唯一编码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string TransactionId { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string VipCode { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string StoreId { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string TillId { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string DocNo { get; set; }

        /// <summary>
        /// 交易时间 yyyyMMddHHmmss
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string TxDateTime { get; set; }

        /// <summary>
        /// 原单交易时间 yyyyMMddHHmmss(退货)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Parent_TxDateTime { get; set; }

        /// <summary>
        /// 原单门店ID(退货)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Parent_StoreId { get; set; }

        /// <summary>
        /// 原单收银机号(退货)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Parent_TillId { get; set; }

        /// <summary>
        /// 原单单号(退货)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Parent_DocNo { get; set; }

        /// <summary>
        /// 商品清单
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<Item_SalesData_WebService> ItemList { get; set; }

        /// <summary>
        /// 付款清单
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<Tender_SalesData_WebService> TenderList { get; set; }
    }

    /// <summary>
    /// [Webservice]销售商品行, copied by name into Item_SalesData
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class Item_SalesData_WebService
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ItemNo { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int ItemQty { get; set; }

        /// <summary>
        /// 金额小计
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal ItemTotalAmount { get; set; }
    }

    /// <summary>
    /// [Webservice]销售付款行, copied by name into Tender_SalesData
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class Tender_SalesData_WebService
    {
        /// <summary>
        /// 支付方式ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string TenderId { get; set; }

        /// <summary>
        /// 支付方式金额
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal TenderAmount { get; set; }

        /// <summary>
        /// 是否积分换消费额的付款
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool IsBonusWorth { get; set; }
    }

    /// <summary>
    /// [Webservice]电子券使用时的销售信息
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class SalesData_Ticket_WebService
    {
        /// <summary>
        /// 交易唯一编码(为空时由系统生成)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string TransactionId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string StoreId { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string TillId { get; set; }

        /// <summary>
        /// 销售总金额
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal TotalAmount { get; set; }
    }
}
