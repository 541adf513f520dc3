/*
 * Ticket serial states, numbered 0, 1 and 2 in declaration order and exposed by name via
 * EnumMember.
 */
using System.Runtime.Serialization;

namespace VIPCoreLibrary.FactoryManage
{
    [DataContract]
    public enum TicketSerialActiveEnum
    {
        [EnumMember]
        NotActive,//未启用
        [EnumMember]
        Active,//启用
        [EnumMember]
        Used //已用
    }
}
