/*
 * Kinds of member-data change, numbered 0 to 6 in declaration order, so inserting a member shifts
 * the numbers of all members after it.
 */
using System.Runtime.Serialization;

[DataContract]
public enum VipDataModifyEnum
{
    [EnumMember]
    Modify_Mobile,
    [EnumMember]
    Modify_Action_ON,
    [EnumMember]
    Modify_Action_OFF,     
    [EnumMember]
    Modify_FREEZE_ON,
    [EnumMember]
    Modify_FREEZE_OFF,
    [EnumMember]
    Modify_VIPCardNo,
    [EnumMember]
    Modify_OpenCardMallId,
}
