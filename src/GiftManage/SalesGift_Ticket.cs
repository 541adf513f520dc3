/*
 * Describes one gift ticket as a data contract: its id, name, type, quantity, document, batch and
 * serial numbers, validity window, amount and discount. The class has no constructor or logic.
 * Strings start as null, decimals as zero and dates as DateTime.MinValue until a caller sets them.
 */
using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// IsReference = true makes the serializer emit Id/Ref attributes so a repeated instance is
    /// written once.
    /// </summary>
    [DataContract(IsReference = true)]
    public class SalesGift_Ticket
    {
        private string _ticketId;

        [DataMember]
        public string TicketId
        {
            get { return _ticketId; }
            set { _ticketId = value; }
        }

        private string _ticketName;

        [DataMember]
        public string TicketName
        {
            get { return _ticketName; }
            set { _ticketName = value; }
        }

        private string _type;

        [DataMember]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Qty is a decimal, so fractional quantities are accepted; nothing limits it to whole or
        /// positive numbers.
        /// </summary>
        private decimal _qty;

        [DataMember]
        public decimal Qty
        {
            get { return _qty; }
            set { _qty = value; }
        }

        private string _docNo;

        [DataMember]
        public string DocNo
        {
            get { return _docNo; }
            set { _docNo = value; }
        }

        private string _batchId;

        [DataMember]
        public string BatchId
        {
            get { return _batchId; }
            set { _batchId = value; }
        }

        private string _serialId;

        [DataMember]
        public string SerialId
        {
            get { return _serialId; }
            set { _serialId = value; }
        }

        /// <summary>
        /// DateTime is not nullable, so an unset effect date is DateTime.MinValue rather than
        /// missing.
        /// </summary>
        private DateTime _effectDate;

        [DataMember]
        public DateTime EffectDate
        {
            get { return _effectDate; }
            set { _effectDate = value; }
        }

        /// <summary>
        /// Nothing requires the expiry date to fall after EffectDate.
        /// </summary>
        private DateTime _expiryDate;

        [DataMember]
        public DateTime ExpiryDate
        {
            get { return _expiryDate; }
            set { _expiryDate = value; }
        }

        private decimal _amount;

        [DataMember]
        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        private decimal _discount;

        [DataMember]
        public decimal Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }
    }
}
