/*
 * Holds three decimal quantities about a ticket batch as a data contract, each a plain get/set
 * property over its own backing field with no checks, defaults beyond zero, or values derived from
 * one another.
 */
using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    [Serializable]
    [DataContract]
    public class GetTicket_Batch_QohResult
    {
        private decimal _totalQty;
        [DataMember]
        public decimal TOTAL_QTY
        {
            get { return _totalQty; }
            set { _totalQty = value; }
        }

        private decimal _totalQoh;
        [DataMember]
        public decimal TOTAL_QOH
        {
            get { return _totalQoh; }
            set { _totalQoh = value; }
        }

        private decimal _canReceiveQoh;
        [DataMember]
        public decimal CANRECEIVE_QOH
        {
            get { return _canReceiveQoh; }
            set { _canReceiveQoh = value; }
        }
    }
}
