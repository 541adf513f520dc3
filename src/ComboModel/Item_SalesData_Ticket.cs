/*
 * Holds one sold item line of a sales ticket as a data-contract object: item code, quantity, paid,
 * discount and unit amounts, and a free-text extension string. Each property reads and writes its
 * own private field with no checks, so null strings, zero or negative quantities and any amounts
 * pass through unchanged.
 */
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// IsReference = true makes the serializer keep object identity, so one instance referenced
    /// twice is written once and comes back as one shared object.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Item_SalesData_Ticket
    {
        private string _ItemNo;
        private int _ItemQty;
        private decimal _ItemPayAmount;
        private decimal _ItemDiscountAmount;
        private decimal _ItemUnitAmount;
        private string _Extended;
        #region 属性
        [DataMember]
        public string ItemNo
        {
            get { return _ItemNo; }
            set { this._ItemNo = value; }
        }
        [DataMember]
        public int ItemQty
        {
            get { return _ItemQty; }
            set { this._ItemQty = value; }
        }
        [DataMember]
        public decimal ItemPayAmount
        {
            get { return _ItemPayAmount; }
            set { this._ItemPayAmount = value; }
        }
        [DataMember]
        public decimal ItemDiscountAmount
        {
            get { return _ItemDiscountAmount; }
            set { this._ItemDiscountAmount = value; }
        }
        [DataMember]
        public decimal ItemUnitAmount
        {
            get { return _ItemUnitAmount; }
            set { this._ItemUnitAmount = value; }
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
