/*
 * Carries the ticket serials grouped under one bale serial for a member. Vip_BaleSerialData holds
 * the member code, EB_BALESERIAL and a list of TicketSerialData. Each TicketSerialData has its own
 * serial id, ticket id, amount and member code.
 */
using CRM3_0.Model;
using EBLibrary;
using System;
using System.Collections.Generic;
using System.Web;
using VIPCoreLibrary.GiftManage;

namespace VIPCoreLibrary.ComboModel
{
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class Vip_BaleSerialData
    {
        [System.Runtime.Serialization.DataMember]
        public string XF_VIPCODE { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string EB_BALESERIAL { get; set; }

        /// <summary>
        /// Null unless assigned. The outer object and each item both carry a member code, and
        /// nothing here keeps the two the same.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<TicketSerialData> EB_SERIALID_List { get; set; }
    }

    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class TicketSerialData
    {
        [System.Runtime.Serialization.DataMember]
        public string EB_SERIALID { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string XF_TICKETID { get; set; }

        /// <summary>
        /// A decimal value type, so it reads 0 when never set, not null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal XF_AMOUNT { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string XF_VIPCODE { get; set; }
    }
}
