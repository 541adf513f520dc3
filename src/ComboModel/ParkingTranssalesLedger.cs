/*
 * Data-contract classes that carry a parking payment record. ParkingTranssalesLedger holds a
 * transaction header with its amounts, parking times, member and car details, plus three lists of
 * entries for points, tickets and tenders. ParkingPayAmountLedgerData repeats only the trade
 * number, paid amount and the same three lists. BonusChangeResult_WebService returns points
 * figures and a document number. None of the classes hold logic: [DataContract] with [DataMember]
 * makes DataContractSerializer write only the marked properties, and [Serializable] also allows
 * runtime serialization.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    [Serializable]
    [DataContract]
    public class ParkingTranssalesLedger
    {
        /// <summary>
        /// Identifiers are plain strings with no format or null check here, so any validation
        /// belongs to the code that fills them.
        /// </summary>
        [DataMember]
        public string LedgerId { get; set; }
        [DataMember]
        public string TradeNo { get; set; }
        /// <summary>
        /// The three amounts are set independently; nothing in this class computes one from the
        /// others or checks that they agree.
        /// </summary>
        [DataMember]
        public decimal TotalAmount { get; set; }
        [DataMember]
        public decimal PayAmount { get; set; }

        [DataMember]
        public decimal ParkDiscount { get; set; }
        /// <summary>
        /// TxDate and the string TxDateTime are separate fields that the class does not keep in
        /// step. Unset DateTime properties hold DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public DateTime TxDate { get; set; }
        [DataMember]
        public string TxDateTime { get; set; }
        [DataMember]
        public DateTime ParkStartDateTime { get; set; }
        [DataMember]
        public DateTime ParkEndDateTime { get; set; }
        /// <summary>
        /// ParkDuration is stored as text and is not derived from ParkStartDateTime and
        /// ParkEndDateTime, so a caller that changes either time must update it too.
        /// </summary>
        [DataMember]
        public string ParkDuration { get; set; }
        [DataMember]
        public string ParkArea { get; set; }
        /// <summary>
        /// Group1 to Group5 are five free-text slots whose meaning is not fixed by this class.
        /// </summary>
        [DataMember]
        public string Group1 { get; set; }
        [DataMember]
        public string Group2 { get; set; }
        [DataMember]
        public string Group3 { get; set; }
        [DataMember]
        public string Group4 { get; set; }
        [DataMember]
        public string Group5 { get; set; }
        [DataMember]
        public string Remark { get; set; }
        [DataMember]
        public string ParkId { get; set; }
        [DataMember]
        public string VipCode { get; set; }
        [DataMember]
        public string MallId { get; set; }
        [DataMember]
        public string CircleId { get; set; }
        [DataMember]
        public string Grade { get; set; }
        [DataMember]
        public string GradeName { get; set; }
        [DataMember]
        public string VipCardNo { get; set; }
        [DataMember]
        public string CarNumber { get; set; }
        /// <summary>
        /// The lists have no initializer and stay null unless assigned or deserialized, so readers
        /// must check for null before iterating.
        /// </summary>
        [DataMember]
        public List<ParkingBonusWorthLedger> ParkingBonusWorthLedger_List { get; set; }
        [DataMember]
        public List<ParkingTicketLedger> ParkingTicketLedger_List { get; set; }
        [DataMember]
        public List<ParkingTenderLedger> ParkingTenderLedger_List { get; set; }
    }

    /// <summary>
    /// ParkingBonusWorthLedger is one entry in the points list, giving a document number, points,
    /// amount and time.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ParkingBonusWorthLedger
    {
        [DataMember]
        public string BonusWorth_DocNo { get; set; }
        [DataMember]
        public decimal BonusWorth_Bonus { get; set; }
        [DataMember]
        public decimal BonusWorth_Amount { get; set; }
        [DataMember]
        public DateTime BonusWorth_TxDateTime { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ParkingTicketLedger
    {
        [DataMember]
        public string Ticket_LedgerId { get; set; }
        [DataMember]
        public decimal Ticket_Amount { get; set; }
        [DataMember]
        public DateTime Ticket_TxDateTime { get; set; }
    }
    [Serializable]
    [DataContract]
    public class ParkingTenderLedger
    {
        [DataMember]
        public string Tender_DocNo { get; set; }
        [DataMember]
        public decimal Tender_Amount { get; set; }
        [DataMember]
        public DateTime Tender_TxDateTime { get; set; }
    }


    /// <summary>
    /// ParkingPayAmountLedgerData uses the same entry types as the full ledger, so its lists can be
    /// copied between the two.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ParkingPayAmountLedgerData
    {
        [DataMember]
        public string TradeNo { get; set; }
        [DataMember]
        public decimal PayAmount { get; set; }
        [DataMember]
        public List<ParkingBonusWorthLedger> ParkingBonusWorthLedger_List { get; set; }
        [DataMember]
        public List<ParkingTicketLedger> ParkingTicketLedger_List { get; set; }
        [DataMember]
        public List<ParkingTenderLedger> ParkingTenderLedger_List { get; set; }
    }

    /// <summary>
    /// BonusChangeResult_WebService holds the points outcome that is returned to a web-service
    /// caller.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BonusChangeResult_WebService
    {
        [DataMember]
        public decimal BonusEarn { get; set; }//剔除積分機制外的積分
        [DataMember]
        public string DocNo { get; set; } //單據號
        [DataMember]
        public decimal CurrentBonus { get; set; }//流程結束後的會員積分

    }


}
