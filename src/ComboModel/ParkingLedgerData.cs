/*
 * Wraps a list of ParkingTranssalesLedger entries in one serializable container object.
 */
using CRM3_0.Model;
using EBLibrary;
using System;
using System.Collections.Generic;
using System.Web;
using VIPCoreLibrary.GiftManage;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 此为方法对象数组
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class ParkingLedgerData
    {
        /// <summary>
        /// Null until assigned, so a null list and an empty list are different states for callers.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<ParkingTranssalesLedger> ParkingTranssalesLedger_List { get; set; }

    }
}
