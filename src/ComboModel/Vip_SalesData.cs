using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EBLibrary;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 会员销售数据(消费、退货、补录的入参)
    /// A sale is a return of an earlier sale when Parent_DocNo and Parent_StoreId are given.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Vip_SalesData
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
        [PropertyConfig(false)]
        [DataMember]
        public string StoreId { get; set; }

        /// <summary>
        /// 合同门店编码(有值时代替StoreId)
        /// </summary>
        [DataMember]
        public string BscontractStorecode { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        [PropertyConfig(false)]
        [DataMember]
        public string TillId { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        [PropertyConfig(false)]
        [DataMember]
        public string DocNo { get; set; }

        /// <summary>
        /// 发票号
        /// </summary>
        [DataMember]
        public string InvoiceId { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        [DataMember]
        public DateTime TxDateTime { get; set; }

        /// <summary>
        /// 销售总金额
        /// </summary>
        [DataMember]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [DataMember]
        public string User { get; set; }

        /// <summary>
        /// 原单交易时间(退货)
        /// </summary>
        [DataMember]
        public DateTime Parent_TxDateTime { get; set; }

        /// <summary>
        /// 原单门店ID(退货)
        /// </summary>
        [DataMember]
        public string Parent_StoreId { get; set; }

        /// <summary>
        /// 原单收银机号(退货)
        /// </summary>
        [DataMember]
        public string Parent_TillId { get; set; }

        /// <summary>
        /// 原单单号(退货)
        /// </summary>
        [DataMember]
        public string Parent_DocNo { get; set; }

        /// <summary>
        /// 商品清单
        /// </summary>
        [DataMember]
        public List<Item_SalesData> ItemList { get; set; }

        /// <summary>
        /// 付款清单
        /// </summary>
        [DataMember]
        public List<Tender_SalesData> TenderList { get; set; }
    }

    /// <summary>
    /// 销售商品行
    /// </summary>
    [Serializable]
    [DataContract]
    public class Item_SalesData
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        [DataMember]
        public string ItemNo { get; set; }

        /// <summary>
        /// 数量(退货为负)
        /// </summary>
        [DataMember]
        public int ItemQty { get; set; }

        /// <summary>
        /// 单价(促销计算用)
        /// </summary>
        [DataMember]
        public decimal ItemUnitAmount { get; set; }

        /// <summary>
        /// 金额小计(退货为负)
        /// </summary>
        [DataMember]
        public decimal ItemTotalAmount { get; set; }
    }

    /// <summary>
    /// 销售付款行
    /// </summary>
    [Serializable]
    [DataContract]
    public class Tender_SalesData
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
        /// 扩展信息(XF_TRANSSALESTENDER.XF_EXTENDED)
        /// </summary>
        [DataMember]
        public string Extended { get; set; }

        /// <summary>
        /// 是否积分换消费额的付款
        /// </summary>
        [DataMember]
        public bool IsBonusWorth { get; set; }

        /// <summary>
        /// 是否参与满赠(由积分计算按付款方式设置)
        /// </summary>
        [DataMember]
        public bool IsSalesGift_Ticket { get; set; }
    }
}
