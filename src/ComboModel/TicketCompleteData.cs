using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CRM3_0.Model;
using VIPCoreLibrary.TicketManage;

namespace VIPCoreLibrary.ComboModel
{
    #region 电子券业务合一体完整数据
    /// <summary>
    /// 电子券主档缓存数据
    /// </summary>
    [DataContract(IsReference = true)]
    public class TicketCompleteData
    {
        /// <summary>
        /// 电子券信息
        /// </summary>
        [DataMember]
        public List<TicketInfo> TicketInfo { get; set; }
    }

    /// <summary>
    /// 电子券信息
    /// </summary>
    [DataContract(IsReference = true)]
    public class TicketInfo
    {
        /// <summary>
        /// 电子券
        /// </summary>
        [DataMember]
        public XF_TICKET XF_TICKET { get; set; }
    }
    #endregion

    #region 电子券明细(后台编辑用)
    /// <summary>
    /// 电子券与其发券、用券规则及范围
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class TicketInfo_Info
    {
        /// <summary>
        /// 电子券
        /// </summary>
        [DataMember]
        public XF_TICKET_HASPERMIT XF_TICKET { get; set; }

        /// <summary>
        /// 门店范围
        /// </summary>
        [DataMember]
        public List<XF_TICKETSTORE_HASPERMIT> XF_TICKETSTORE_List { get; set; }

        /// <summary>
        /// 专区范围
        /// </summary>
        [DataMember]
        public List<XF_TICKETCATALOG_HASPERMIT> XF_TICKETCATALOG_List { get; set; }

        /// <summary>
        /// 会员等级范围
        /// </summary>
        [DataMember]
        public List<XF_TICKETVIPGRADE_HASPERMIT> XF_TICKETVIPGRADE_List { get; set; }

        /// <summary>
        /// 金额段
        /// </summary>
        [DataMember]
        public List<XF_TICKETAMOUNT_HASPERMIT> XF_TICKETAMOUNT_List { get; set; }

        /// <summary>
        /// 发券规则
        /// </summary>
        [DataMember]
        public XF_RULEMAIN SendTicketRule { get; set; }

        /// <summary>
        /// 用券规则
        /// </summary>
        [DataMember]
        public XF_RULEMAIN UseTicketRule { get; set; }
    }
    #endregion

    /// <summary>
    /// 礼品兑换券、核销券、计次券的信息
    /// </summary>
    [Serializable]
    [DataContract]
    public class TicketInfo_ByGiftOrCancelAfterVerificationOrTime
    {
        /// <summary>
        /// 券ID
        /// </summary>
        [DataMember]
        public string XF_TICKETID { get; set; }

        /// <summary>
        /// 券名称
        /// </summary>
        [DataMember]
        public string XF_TICKETDESCI { get; set; }

        /// <summary>
        /// 券类型
        /// </summary>
        [DataMember]
        public string XF_TYPE { get; set; }

        /// <summary>
        /// 券备注
        /// </summary>
        [DataMember]
        public string XF_TICKET_REMARK { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public decimal XF_QTY { get; set; }

        /// <summary>
        /// 礼品编码(礼品兑换券)
        /// </summary>
        [DataMember]
        public string XF_ITEMNO { get; set; }

        /// <summary>
        /// 礼品名称(礼品兑换券)
        /// </summary>
        [DataMember]
        public string XF_ITEMDESCI { get; set; }

        /// <summary>
        /// 礼品备注(礼品兑换券)
        /// </summary>
        [DataMember]
        public string XF_ITEM_REMARK { get; set; }
    }

    /// <summary>
    /// 电子券使用结果
    /// </summary>
    [DataContract(IsReference = true)]
    public class TicketValueData
    {
        /// <summary>
        /// 交易唯一编码
        /// </summary>
        [DataMember]
        public string TransactionId { get; set; }

        /// <summary>
        /// 该交易已用券金额合计
        /// </summary>
        [DataMember]
        public decimal TransactionId_Amount { get; set; }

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
    /// CRM付款码(电子券作为付款方式)
    /// </summary>
    [Serializable]
    [DataContract]
    public class CRMTender
    {
        /// <summary>
        /// CRM付款码(兑换码)
        /// </summary>
        [DataMember]
        public string TenderID { get; set; }

        /// <summary>
        /// 券表主键
        /// </summary>
        [DataMember]
        public string Tender_TicketId { get; set; }

        /// <summary>
        /// 付款码类型
        /// </summary>
        [DataMember]
        public string TenderType { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [DataMember]
        public string TenderDesci { get; set; }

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
        /// 起始日期
        /// </summary>
        [DataMember]
        public string EffectDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        [DataMember]
        public string ExpiryDate { get; set; }
    }

    /// <summary>
    /// 退券结果
    /// </summary>
    [Serializable]
    [DataContract]
    public class SendBackCRMTenderReturn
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
        public List<CRMTender> CRMTender_List { get; set; }
    }

    /// <summary>
    /// 电子券使用流水(误用查询)
    /// </summary>
    [Serializable]
    [DataContract]
    public class TicketLedger
    {
        /// <summary>
        /// 流水ID
        /// </summary>
        [DataMember]
        public string EB_LEDGERID { get; set; }

        /// <summary>
        /// 券ID
        /// </summary>
        [DataMember]
        public string XF_TICKETID { get; set; }

        /// <summary>
        /// 批次ID
        /// </summary>
        [DataMember]
        public string XF_BATCHID { get; set; }

        /// <summary>
        /// 券名称
        /// </summary>
        [DataMember]
        public string XF_DESCI { get; set; }

        /// <summary>
        /// 兑换码
        /// </summary>
        [DataMember]
        public string EB_SERIALID { get; set; }

        /// <summary>
        /// 使用时间
        /// </summary>
        [DataMember]
        public DateTime XF_TXDATETIME { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public string EB_STOREID { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        [DataMember]
        public string XF_TILLID { get; set; }

        /// <summary>
        /// 兑换码生效日期
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EFFECTDATE { get; set; }

        /// <summary>
        /// 兑换码到期日期
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EXPIRATIONDATE { get; set; }

        /// <summary>
        /// 兑换码状态
        /// </summary>
        [DataMember]
        public string XF_ACTIVE { get; set; }
    }

    /// <summary>
    /// 发出的电子券兑换码(礼包、游戏、满赠结果)
    /// Extends TicketSerialData with the ledger id and the ticket description.
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class TICKETSERIAL : TicketSerialData
    {
        /// <summary>
        /// 发券流水ID
        /// </summary>
        [DataMember]
        public string EB_TICKETLEDGERID { get; set; }

        /// <summary>
        /// 券名称
        /// </summary>
        [DataMember]
        public string XF_DESCI { get; set; }
    }
}
