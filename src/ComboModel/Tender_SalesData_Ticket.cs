/*
 * Holds one tender line of a sales ticket as a data-contract object with a tender id, an amount
 * and an extension string, stored exactly as assigned; IsReference = true keeps an instance that
 * is shared within a serialized graph as one object.
 */
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    [DataContract(IsReference = true)]
    public class Tender_SalesData_Ticket
    {
        private string _TenderId;
        private decimal _TenderAmount;
        private string _Extended;
        #region 属性
        [DataMember]
        public string TenderId
        {
            get { return _TenderId; }
            set { this._TenderId = value; }
        }
        [DataMember]
        public decimal TenderAmount
        {
            get { return _TenderAmount; }
            set { this._TenderAmount = value; }
        }
        [DataMember]
        public string Extended
        {
            get { return _Extended; }
            set { this._Extended = value; }
        }

        #endregion        
    }
}
