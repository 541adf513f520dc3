/*
 * Data contracts for the result of a sales-gift check: identifying strings plus three SalesGifts
 * groups, each pairing a decimal bonus with a ticket list. IsReference = true keeps object
 * identity, so a SalesGifts instance shared across properties is serialized once and referenced.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// 檢查是否有足夠銷售禮的傳回內容
    /// </summary>
    [DataContract(IsReference = true)]
    public class CheckHaveSalesGiftResult
    {
        [DataMember]
        public string CheckHaveSalesGift_Id { get; set; }

        [DataMember]
        public string VipCode { get; set; }

        [DataMember]
        public string MallId { get; set; }

        [DataMember]
        public string CircleId { get; set; }

        /// <summary>
        /// The status is a string, so callers compare text rather than a boolean.
        /// </summary>
        [DataMember]
        public string IsHaveSalesGift_Status { get; set; }

        [DataMember]
        public string SalesGiftId { get; set; }

        [DataMember]
        public string SalesGiftLedgerId { get; set; }

        [DataMember]
        public string SalesGiftName { get; set; }

        [DataMember]
        public SalesGifts GetSalesGift { get; set; }

        [DataMember]
        public SalesGifts HaveSalesGift { get; set; }

        [DataMember]
        public SalesGifts LackSalesGift { get; set; }
    }

    /// <summary>
    /// 銷售禮群組
    /// </summary>
    [DataContract(IsReference = true)]
    public class SalesGifts
    {
        [DataMember]
        public decimal Bonus { get; set; }

        /// <summary>
        /// No list is created by default, so this stays null unless assigned.
        /// </summary>
        [DataMember]
        public List<SalesGift_Ticket> SalesGift_Ticket { get; set; }
    }
}
