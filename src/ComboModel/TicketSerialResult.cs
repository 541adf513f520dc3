/*
 * Holds a ticket serial's identifier, ledger identifier and validity dates as a plain data object
 * for data-contract or binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.SerializableAttribute()]
    public class TicketSerialResult
    {
        /// <summary>
        /// Data-contract serialization goes through the DataMember properties below, while binary
        /// serialization copies these fields directly.
        /// </summary>
        string serialId; string ledgerId; DateTime effectDate; DateTime expiryDate;
        [DataMember]
        public string SerialId { get => serialId; set => serialId = value; }
        [DataMember]
        public string LedgerId { get => ledgerId; set => ledgerId = value; }
        [DataMember]
        public DateTime EffectDate { get => effectDate; set => effectDate = value; }
        [DataMember]
        public DateTime ExpiryDate { get => expiryDate; set => expiryDate = value; }
    }
 }
