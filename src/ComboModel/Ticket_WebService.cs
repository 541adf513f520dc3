using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// [Webservice]电子券信息
    /// </summary>
    [Serializable]
    [DataContract]
    public class TicketInfo_WebService
    {
        /// <summary>
        /// 兑换码
        /// </summary>
        [DataMember]
        public string SerialId { get; set; }

        /// <summary>
        /// 券ID
        /// </summary>
        [DataMember]
        public string TicketId { get; set; }

        /// <summary>
        /// 券类型
        /// </summary>
        [DataMember]
        public string TicketType { get; set; }

        /// <summary>
        /// 券名称
        /// </summary>
        [DataMember]
        public string TicketDesci { get; set; }

        /// <summary>
        /// 起点金额
        /// </summary>
        [DataMember]
        public decimal MinAmt { get; set; }

        /// <summary>
        /// 付款实增金额
        /// </summary>
        [DataMember]
        public decimal IncreaseAmt { get; set; }

        /// <summary>
        /// 上限金额
        /// </summary>
        [DataMember]
        public decimal MaxAmt { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        [DataMember]
        public decimal Discount { get; set; }

        /// <summary>
        /// 生效日期
        /// </summary>
        [DataMember]
        public string EffectDate { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        [DataMember]
        public string ExpiryDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }
    }

    /// <summary>
    /// [Webservice]电子券使用/查询结果
    /// </summary>
    [Serializable]
    [DataContract]
    public class TicketValueData_WbeService
    {
        /// <summary>
        /// 校验码
        /// </summary>
        [DataMember]
        public string CRC { get; set; }

        /// <summary>
        /// 交易唯一编码
        /// </summary>
        [DataMember]
        public string TransactionId { get; set; }

        /// <summary>
        /// 券状态 0:未使用 1:已使用
        /// </summary>
        [DataMember]
        public string TicketStatus { get; set; }

        /// <summary>
        /// 使用时间
        /// </summary>
        [DataMember]
        public string TicketTxDateTime { get; set; }

        /// <summary>
        /// 使用门店
        /// </summary>
        [DataMember]
        public string Ticket_StoreId { get; set; }

        /// <summary>
        /// 可使用金额
        /// </summary>
        [DataMember]
        public decimal CanUseAmount { get; set; }

        /// <summary>
        /// 可使用折扣
        /// </summary>
        [DataMember]
        public decimal CanUseDiscount { get; set; }
    }

    /// <summary>
    /// [Webservice]退券结果
    /// </summary>
    [Serializable]
    [DataContract]
    public class TicketReturnData_WbeService
    {
        /// <summary>
        /// 退货交易唯一编码
        /// </summary>
        [DataMember]
        public string TransactionId { get; set; }

        /// <summary>
        /// 退回的电子券
        /// </summary>
        [DataMember]
        public List<TicketInfo_WebService> TicketInfo_List { get; set; }
    }

    /// <summary>
    /// [Webservice]发出的电子券兑换码
    /// </summary>
    [Serializable]
    [DataContract]
    public class TicketSerial_WebService
    {
        /// <summary>
        /// 券ID
        /// </summary>
        [DataMember]
        public string TicketId { get; set; }

        /// <summary>
        /// 券名称
        /// </summary>
        [DataMember]
        public string TicketDesci { get; set; }

        /// <summary>
        /// 兑换码
        /// </summary>
        [DataMember]
        public string SerialId { get; set; }
    }
}
