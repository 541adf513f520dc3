/*
 * Holds one parking fee payment for a member: the trade number, mall and car park ids, card
 * number, the start and end of the stay, and the money involved. Times are plain strings with no
 * format checked in this class. TotalTime is a decimal count of minutes, and the three amounts are
 * decimals in yuan. The class does not derive any amount from another, so a caller that wants
 * TotalAmount = PayAmount + DiscountAmount (for example 20 = 15 + 5) has to set all three. The
 * properties that identify the member and the trade carry PropertyConfig(false); the fee detail
 * fields do not.
 */
using CRM3_0.Model;
using EBLibrary;
using System;
using System.Web;
using VIPCoreLibrary.GiftManage;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 此为逆推资料对象
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class ParkingFee_CompleteData
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string VipCode { get; set; }

        /// <summary>
        /// 交易唯一编码
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string TradeNo { get; set; }

        /// <summary>
        /// [实体账本]交易时间 可选
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string TxDateTime { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string User { get; set; }

        /// <summary>
        /// 商场编号
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string MallId { get; set; }

        /// <summary>
        /// 停车编号，来表示某停车场的编号
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string ParkId { get; set; }

        /// <summary>
        /// 卡号，表示停车计费卡的ID
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string CardNumber { get; set; }

        /// <summary>
        /// 收费区域
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ParkArea { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ParkStartDateTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ParkEndDateTime { get; set; }

        /// <summary>
        /// 停车总计 单位：分钟
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public decimal TotalTime { get; set; }

        /// <summary>
        /// 应付总额 单位：元
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 实际支付 单位：元
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 优惠额度 单位：元
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal DiscountAmount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 商场编码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Group1 { get; set; }

        /// <summary>
        /// 缴费方式(1现金、2订单) 订单必填 
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Group2 { get; set; }

        /// <summary>
        /// 小票号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Group3 { get; set; }

        /// <summary>
        /// A spare string slot with no label. Like Group1 to Group3, it has no PropertyConfig
        /// marker, but it is still serialized because it carries DataMember.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Group4 { get; set; }

        /// <summary>
        /// A second unlabeled spare string. It stays null unless the sender fills it, and it is
        /// passed through with no checks in this class.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Group5 { get; set; }
    }
}
