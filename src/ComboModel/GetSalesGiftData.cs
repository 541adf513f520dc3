// file: ComboModel/GetSalesGiftData.cs
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel {
    /// <summary>
    /// Serializable together with DataContract lets this go through binary and data-contract
    /// serialization. All four properties are data members, and both lists stay null until a caller
    /// assigns them.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GetSalesGiftData {
        [DataMember]
        public string EB_ID { get; set; }
        [DataMember]
        public string XF_VIPCODE { get; set; }
        [DataMember]
        public List<TICKETSERIAL> XF_SERIAL_LIST { get; set; }
        [DataMember]
        public List<VIPBONUS> XF_BONUS_LIST { get; set; }
    }
}
