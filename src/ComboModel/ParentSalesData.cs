/*
 * Holds four string keys for a parent sale: transaction date, store, till and document number.
 * Each one carries PropertyConfig with false (default(bool)) and is serialized as a data member.
 */
using System;
using System.Runtime.Serialization;
using EBLibrary;

namespace VIPCoreLibrary.ComboModel
{
    [Serializable, DataContract]
    public class ParentSalesData
    {
        [PropertyConfig(default(bool))]
        [DataMember]
        public string Parent_TxDate { get; set; }
        [PropertyConfig(default(bool))]
        [DataMember]
        public string Parent_StoreId { get; set; }
        [PropertyConfig(default(bool))]
        [DataMember]
        public string Parent_TillId { get; set; }
        [PropertyConfig(default(bool))]
        [DataMember]
        public string Parent_DocNo { get; set; }
    }
}
