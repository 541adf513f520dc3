/*
 * Defines the data contracts passed for VIP members and for web service replies. Vip_BaseData
 * bundles one member's VIP row, card row, group and merge list, and Vip_CompleteDataByCircle
 * extends it with media and mobile lists. With IsReference = true, DataContractSerializer writes
 * an object reached twice only once and refers back to it by id, so shared or cyclic references
 * survive a round trip. The other classes carry ticket, consume and gift results; each is marked
 * both Serializable and DataContract, so field-based formatters copy the fields while
 * DataContractSerializer sends only DataMember properties.
 */
using CRM3_0.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using VIPCoreLibrary.SalesManage;
using EB_CORE;
using Newtonsoft.Json.Linq;
using EB_CORE.Transform;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 基础数据获取表
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    public class Vip_BaseData
    {
        /// <summary>
        /// Backing fields stay null until set; nothing here creates the rows or the lists.
        /// </summary>
        private CRM3_0.Model.XF_VIP _XF_VIP;

        private CRM3_0.Model.XF_VIPCARDLIST _XF_VIPCARD;

        /// <summary>
        /// Unlike the single rows beside it, this holds any number of merge entries, and a null
        /// list and an empty list serialize differently.
        /// </summary>
        private System.Collections.Generic.List<CRM3_0.Model.XF_VIPMERGELIST> _XF_VIPMERGE_LIST;

        private CRM3_0.Model.XF_VIPGROUP _XF_VIPGROUP;

        /// <summary>
        /// A DataMember with no Name uses the property name as the element name, so renaming a
        /// property here changes the wire contract for every client.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CRM3_0.Model.XF_VIP XF_VIP
        {
            get
            {
                return this._XF_VIP;
            }
            set
            {
                this._XF_VIP = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public CRM3_0.Model.XF_VIPCARDLIST XF_VIPCARD
        {
            get
            {
                return this._XF_VIPCARD;
            }
            set
            {
                this._XF_VIPCARD = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<CRM3_0.Model.XF_VIPMERGELIST> XF_VIPMERGE_LIST
        {
            get
            {
                return this._XF_VIPMERGE_LIST;
            }
            set
            {
                this._XF_VIPMERGE_LIST = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public CRM3_0.Model.XF_VIPGROUP XF_VIPGROUP
        {
            get
            {
                return this._XF_VIPGROUP;
            }
            set
            {
                this._XF_VIPGROUP = value;
            }
        }
    }

    /// <summary>
    /// Serialized members of the base class come before this class's own, and within each class
    /// they go in alphabetical order by default.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    public class Vip_CompleteDataByCircle : Vip_BaseData
    {

        /// <summary>
        /// These two lists are the only additions to the base data; like the base lists they start
        /// as null.
        /// </summary>
        private System.Collections.Generic.List<CRM3_0.Model.XF_VIPMEDIALIST> _XF_VIPMEDIA_LIST;

        private System.Collections.Generic.List<CRM3_0.Model.XF_VIPMOBILELIST> _XF_VIPMOBILE_LIST;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<CRM3_0.Model.XF_VIPMEDIALIST> XF_VIPMEDIA_LIST
        {
            get
            {
                return this._XF_VIPMEDIA_LIST;
            }
            set
            {
                this._XF_VIPMEDIA_LIST = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<CRM3_0.Model.XF_VIPMOBILELIST> XF_VIPMOBILE_LIST
        {
            get
            {
                return this._XF_VIPMOBILE_LIST;
            }
            set
            {
                this._XF_VIPMOBILE_LIST = value;
            }
        }
    }

    /// <summary>
    /// Serializable lets field-based formatters copy the private fields below, while the
    /// DataContract attribute limits the contract to the DataMember properties, so both views carry
    /// the same nine values.
    /// </summary>
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class TicketByNoVipInfo_WebSerivce
    {
        private string _TicketId;
        private string _TicketDesci;
        /// <summary>
        /// The nested TicketSerialResult items are serialized inside this object, so their type
        /// must be serializable as well.
        /// </summary>
        private List<TicketSerialResult> _SerialId_List;
        private string _TicketType;
        /// <summary>
        /// The amount fields are decimal, so they default to 0 rather than null and are always
        /// written; a receiver cannot tell an unset amount from a zero.
        /// </summary>
        private decimal _MinAmt;
        private decimal _IncreaseAmt;
        private decimal _MaxAmt;
        private decimal _Discount;
        /// <summary>
        /// The expiry is kept as a string, so no date parsing or time zone change happens in
        /// serialization; its format is whatever the sender puts in.
        /// </summary>
        private string _ExpiryDate;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TicketId
        {
            get { return this._TicketId; }
            set { this._TicketId = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TicketDesci
        {
            get { return this._TicketDesci; }
            set { this._TicketDesci = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<TicketSerialResult> SerialId_List
        {
            get { return this._SerialId_List; }
            set { this._SerialId_List = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TicketType
        {
            get { return this._TicketType; }
            set { this._TicketType = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal MinAmt
        {
            get { return this._MinAmt; }
            set { this._MinAmt = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal IncreaseAmt
        {
            get { return this._IncreaseAmt; }
            set { this._IncreaseAmt = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal MaxAmt
        {
            get { return this._MaxAmt; }
            set { this._MaxAmt = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Discount
        {
            get { return this._Discount; }
            set { this._Discount = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExpiryDate
        {
            get { return this._ExpiryDate; }
            set { this._ExpiryDate = value; }
        }
    }
    /// <summary>
    /// Four plain values with no logic; BonusEarn and CurrentBonus default to 0 and the two strings
    /// to null when a sender leaves them out.
    /// </summary>
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ConsumeResult_WebService
    {
        private decimal _BonusEarn;
        private string _Traceno;
        private decimal _CurrentBonus;
        private string _QRCode;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal BonusEarn
        {
            get { return this._BonusEarn; }
            set { this._BonusEarn = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Traceno
        {
            get { return this._Traceno; }
            set { this._Traceno = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal CurrentBonus
        {
            get { return this._CurrentBonus; }
            set { this._CurrentBonus = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string QRCode
        {
            get { return this._QRCode; }
            set { this._QRCode = value; }
        }
    }
    /// <summary>
    /// The status is a string rather than a bool, so callers compare its text, and the three
    /// SalesOfGifts_WebService members are separate objects that may each be null.
    /// </summary>
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class CheckHaveSalesOfGiftResult_WebService
    {
        private string _IsHaveSalesOfGift_Status;
        private string _SalesOfGiftID;
        private string _SalesOfGiftLedgerID;
        private string _SalesOfGiftName;
        /// <summary>
        /// Get, Have and Lack each hold their own bonus amount and ticket list; setting one does
        /// not touch the others.
        /// </summary>
        private SalesOfGifts_WebService _GetSalesOfGift;
        private SalesOfGifts_WebService _HaveSalesOfGift;
        private SalesOfGifts_WebService _LackSalesOfGift;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IsHaveSalesOfGift_Status
        {
            get { return this._IsHaveSalesOfGift_Status; }
            set { this._IsHaveSalesOfGift_Status = value; }

        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SalesOfGiftID
        {
            get { return this._SalesOfGiftID; }
            set { this._SalesOfGiftID = value; }

        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SalesOfGiftLedgerID
        {
            get { return this._SalesOfGiftLedgerID; }
            set { this._SalesOfGiftLedgerID = value; }
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SalesOfGiftName
        {
            get { return this._SalesOfGiftName; }
            set { this._SalesOfGiftName = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public SalesOfGifts_WebService GetSalesOfGift
        {
            get { return this._GetSalesOfGift; }
            set { this._GetSalesOfGift = value; }
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SalesOfGifts_WebService HaveSalesOfGift
        {
            get { return this._HaveSalesOfGift; }
            set { this._HaveSalesOfGift = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public SalesOfGifts_WebService LackSalesOfGift
        {
            get { return this._LackSalesOfGift; }
            set { this._LackSalesOfGift = value; }
        }
    }
    /// <summary>
    /// Pairs a decimal bonus with a list of ticket lines, and is the shape used for each of the
    /// three gift views above.
    /// </summary>
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SalesOfGifts_WebService
    {
        private decimal _XF_BONUS;
        private List<SalesOfGift_Ticket_WebService> _SalesOfGift_Ticket;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal XF_BONUS
        {
            get { return this._XF_BONUS; }
            set { this._XF_BONUS = value; }

        }

        /// <summary>
        /// The list is not created here, so code reading it must handle null as well as empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<SalesOfGift_Ticket_WebService> SalesOfGift_Ticket
        {
            get { return this._SalesOfGift_Ticket; }
            set { this._SalesOfGift_Ticket = value; }

        }

    }
    /// <summary>
    /// One ticket line in a gift view, with ids and names kept as strings.
    /// </summary>
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SalesOfGift_Ticket_WebService
    {
        private string _XF_TICKETID;
        private string _XF_TICKETNAME;
        /// <summary>
        /// Quantity is decimal, so fractional counts such as 1.5 pass through unchanged.
        /// </summary>
        private decimal _XF_QTY;
        private string _XF_DOCNO;
        private string _EB_SERIALID;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_TICKETID
        {
            get { return this._XF_TICKETID; }
            set { this._XF_TICKETID = value; }

        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_TICKETNAME
        {
            get { return this._XF_TICKETNAME; }
            set { this._XF_TICKETNAME = value; }

        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal XF_QTY
        {
            get { return this._XF_QTY; }
            set { this._XF_QTY = value; }

        }

        /// <summary>
        /// Document number and serial id are plain strings; null and empty are distinct values on
        /// the wire.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_DOCNO
        {
            get { return this._XF_DOCNO; }
            set { this._XF_DOCNO = value; }

        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EB_SERIALID
        {
            get { return this._EB_SERIALID; }
            set { this._EB_SERIALID = value; }

        }

    }
}
