/*
 * Feature-switch keys. With no explicit values, ChangeOpenCardMallId is 0 and
 * VIPConusme_NoHaveSalesData is 1.
 */
using System.Runtime.Serialization;

namespace VIPCoreLibrary
{
    [DataContract]
    public enum IsOpenFunctionEnum
    {
        /// <summary>
        /// 功能開關: 發卡店鋪更改功能
        /// </summary>
        [EnumMember]
        ChangeOpenCardMallId,
        [EnumMember]
        VIPConusme_NoHaveSalesData
    }
}
