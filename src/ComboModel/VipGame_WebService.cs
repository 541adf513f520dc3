/*
 * Data contracts for the member web service's game gifts, gift redemption, gift lists, talent info
 * and bonus ledger; the types hold data only and have no behaviour. A game result nests one
 * VipGame_Gift_WebService, whose Serial_List reuses TicketSerial_WebService from the ticket
 * contracts and whose Bonus_List holds VipBonus_WebService rows, while a redemption request
 * carries its lines as a list of VipGiftUsehItemData_WebService. Every type here is marked both
 * [Serializable] and [DataContract], so DataContractSerializer sends only the [DataMember]
 * properties, and because no Order is set it writes them alphabetically by name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// [Webservice]会员游戏赠送结果
    /// </summary>
    [Serializable]
    [DataContract]
    public class GetVipGameResult_WebService
    {
        /// <summary>
        /// 赠送流水编号
        /// </summary>
        [DataMember]
        public string LedgerId { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string VipCode { get; set; }

        /// <summary>
        /// 赠送内容
        /// </summary>
        [DataMember]
        public VipGame_Gift_WebService VipGame_Gift { get; set; }
    }

    /// <summary>
    /// [Webservice]会员游戏赠送内容
    /// </summary>
    [Serializable]
    [DataContract]
    public class VipGame_Gift_WebService
    {
        /// <summary>
        /// 游戏礼品ID
        /// </summary>
        [DataMember]
        public string GameGiftId { get; set; }

        /// <summary>
        /// 游戏礼品名称
        /// </summary>
        [DataMember]
        public string GameGiftDesci { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 赠送的电子券
        /// </summary>
        [DataMember]
        public List<TicketSerial_WebService> Serial_List { get; set; }

        /// <summary>
        /// 赠送的积分
        /// </summary>
        [DataMember]
        public List<VipBonus_WebService> Bonus_List { get; set; }
    }

    /// <summary>
    /// [Webservice]赠送的积分
    /// </summary>
    [Serializable]
    [DataContract]
    public class VipBonus_WebService
    {
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal Bonus { get; set; }

        /// <summary>
        /// 原因代码
        /// </summary>
        [DataMember]
        public string ReasonCode { get; set; }

        /// <summary>
        /// 到期日
        /// </summary>
        [DataMember]
        public string ExpiryDate { get; set; }
    }

    /// <summary>
    /// [Webservice]兑换礼品入参
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class VipGiftUsehData_WebService
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [DataMember]
        public string VipCode { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [DataMember]
        public string StoreId { get; set; }

        /// <summary>
        /// 交易时间 yyyyMMddHHmmss
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [DataMember]
        public string TxDateTime { get; set; }

        /// <summary>
        /// 原单号
        /// </summary>
        [DataMember]
        public string ParentDocNo { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [DataMember]
        public string User { get; set; }

        /// <summary>
        /// 兑换的礼品
        /// </summary>
        [DataMember]
        public List<VipGiftUsehItemData_WebService> VipGiftUsehItem { get; set; }
    }

    /// <summary>
    /// [Webservice]兑换礼品明细
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [DataContract] //不要删除标记
    public class VipGiftUsehItemData_WebService
    {
        /// <summary>
        /// 礼品编码
        /// </summary>
        [DataMember]
        public string ItemNo { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public decimal QTY { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal Bonus { get; set; }

        /// <summary>
        /// 金额(大于零为加价购)
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// [Webservice]礼品列表
    /// </summary>
    [Serializable]
    [DataContract]
    public class GetGiftListResult_WebService
    {
        /// <summary>
        /// 图片路径
        /// </summary>
        [DataMember]
        public string PhotoPath { get; set; }

        /// <summary>
        /// 礼品编码
        /// </summary>
        [DataMember]
        public string ItemNo { get; set; }

        /// <summary>
        /// 礼品名称
        /// </summary>
        [DataMember]
        public string ItemDesci { get; set; }

        /// <summary>
        /// 兑换积分
        /// </summary>
        [DataMember]
        public decimal Bonus { get; set; }

        /// <summary>
        /// 兑换金额
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }

        /// <summary>
        /// 库存
        /// </summary>
        [DataMember]
        public decimal QOH { get; set; }

        /// <summary>
        /// 0:积分兑换 1:金额兑换
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        [DataMember]
        public string BarCode { get; set; }

        /// <summary>
        /// 生效日期
        /// </summary>
        [DataMember]
        public DateTime EffectDate { get; set; }

        /// <summary>
        /// 截止日期
        /// </summary>
        [DataMember]
        public DateTime CutoffDate { get; set; }
    }

    /// <summary>
    /// [Webservice]微信会员的天赋信息
    /// </summary>
    [Serializable]
    [DataContract]
    public class GetVIPTalentInfoResult_WebService
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }

        /// <summary>
        /// 美食天赋
        /// </summary>
        [DataMember]
        public string FOOD_TALENT { get; set; }

        /// <summary>
        /// 时尚天赋
        /// </summary>
        [DataMember]
        public string FASHION_TALENT { get; set; }

        /// <summary>
        /// 生活天赋
        /// </summary>
        [DataMember]
        public string LIVE_TALENT { get; set; }
    }

    /// <summary>
    /// [Webservice]积分流水
    /// </summary>
    [Serializable]
    [DataContract]
    public class BonusLedger_WebService
    {
        /// <summary>
        /// Ledger rows have no XML summaries; each property is a [DataMember], so renaming one
        /// changes the element name that callers of the web service must match.
        /// </summary>
        [DataMember]
        public string VipCode { get; set; }
        /// <summary>
        /// TxDateTime and TxDate are both non-nullable DateTime, so an unset one is sent as
        /// DateTime.MinValue rather than left out; nothing in this type ties the two values
        /// together.
        /// </summary>
        [DataMember]
        public DateTime TxDateTime { get; set; }
        [DataMember]
        public DateTime TxDate { get; set; }
        /// <summary>
        /// StoreId, TillId and DocNo describe this row's own document, in parallel with the Parent*
        /// fields at the end, which name the original document when the row is a return.
        /// </summary>
        [DataMember]
        public string StoreId { get; set; }
        [DataMember]
        public string StoreName { get; set; }
        [DataMember]
        public string TillId { get; set; }
        [DataMember]
        public string DocNo { get; set; }
        /// <summary>
        /// Action and ActionDesci are both free strings; nothing here limits Action to a fixed set
        /// of codes.
        /// </summary>
        [DataMember]
        public string Action { get; set; }
        [DataMember]
        public string ActionDesci { get; set; }
        /// <summary>
        /// Amount and Bonus are decimal, so fractional values stay exact, and an unset one is sent
        /// as 0, which a reader cannot tell apart from a real zero.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public decimal Bonus { get; set; }
        [DataMember]
        public string Remark { get; set; }
        [DataMember]
        public string MallId { get; set; }
        [DataMember]
        public string CircleId { get; set; }
        /// <summary>
        /// CreateDateTime is non-nullable like TxDateTime, whereas ParentTxDate below is DateTime?,
        /// so it can be absent on rows that are not returns.
        /// </summary>
        [DataMember]
        public DateTime CreateDateTime { get; set; }
        [DataMember]
        public string CreateBy { get; set; }
        /// <summary>
        /// Grade and VipCardNo are copied into each row as strings; apart from VipCode, this type
        /// has no link to a member object.
        /// </summary>
        [DataMember]
        public string Grade { get; set; }
        [DataMember]
        public string VipCardNo { get; set; }
        /// <summary>
        /// ReasonCode has the same name and type as the ReasonCode in VipBonus_WebService above;
        /// ReasonDesci has no counterpart there.
        /// </summary>
        [DataMember]
        public string ReasonCode { get; set; }
        [DataMember]
        public string ReasonDesci { get; set; }
        /// <summary>
        /// 原单(退货时有值)
        /// </summary>
        [DataMember]
        public DateTime? ParentTxDate { get; set; }
        /// <summary>
        /// ParentTxStoreId, ParentTillId and ParentDocNo complete the original-document reference
        /// that starts with ParentTxDate; as strings, they default to null when the row has no
        /// original document.
        /// </summary>
        [DataMember]
        public string ParentTxStoreId { get; set; }
        [DataMember]
        public string ParentTillId { get; set; }
        [DataMember]
        public string ParentDocNo { get; set; }
    }
}
