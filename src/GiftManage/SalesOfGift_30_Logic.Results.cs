using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using VIPCoreLibrary.ComboModel;


namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// 查询是否有永久兑赠礼规则实体类
    /// </summary>
    [DataContract(IsReference = true)]
    public class CheckHaveSalesOfGiftResult
    {
        #region 属性
        /// <summary>
        /// 是否有兑赠礼规则状态（Nothing，None，Have）
        /// </summary>
        [DataMember]
        public string IsHaveSalesOfGift_Status { get; set; }

        /// <summary>
        /// 兑赠礼规则ID
        /// </summary>
        [DataMember]
        public string SalesOfGiftID { get; set; }

        /// <summary>
        /// 兑赠礼规则账本ID
        /// </summary>
        [DataMember]
        public string SalesOfGiftLedgerID { get; set; }

        /// <summary>
        /// 兑赠礼规则名称
        /// </summary>
        [DataMember]
        public string SalesOfGiftName { get; set; }

        /// <summary>
        /// 可兑的赠礼码
        /// </summary>
        [DataMember]
        public SalesOfGifts GetSalesOfGift { get; set; }

        /// <summary>
        /// 有券
        /// </summary>
        [DataMember]
        public SalesOfGifts HaveSalesOfGift { get; set; }

        /// <summary>
        /// 缺券
        /// </summary>
        [DataMember]
        public SalesOfGifts LackSalesOfGift { get; set; }
        #endregion
    }

    /// <summary>
    /// 赠送的券集合
    /// </summary>
    [DataContract(IsReference = true)]
    public class SalesOfGifts
    {
        #region 属性
        /// <summary>
        /// 红包
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }

        /// <summary>
        /// 赠送的券集合
        /// </summary>
        [DataMember]
        public List<SalesOfGift_Ticket> SalesOfGift_Ticket { get; set; }
        #endregion
    }

    /// <summary>
    /// 赠送的券
    /// </summary>
    [DataContract(IsReference = true)]
    public class SalesOfGift_Ticket
    {
        #region 属性
        /// <summary>
        /// 券ID
        /// </summary>
        [DataMember]
        public string XF_TICKETID { get; set; }

        /// <summary>
        /// 券名称
        /// </summary>
        [DataMember]
        public string XF_TICKETNAME { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public decimal XF_QTY { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [DataMember]
        public string XF_DOCNO { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        [DataMember]
        public string EB_SERIALID { get; set; }
        #endregion
    }

    /// <summary>
    /// 兑赠礼
    /// </summary>
    public static partial class SalesOfGift_30_Logic
    {
    }
}
