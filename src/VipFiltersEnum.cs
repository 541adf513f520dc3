using System.Runtime.Serialization;

/// <summary>
/// Values are implicit, so inserting a member shifts the integers of every member after it.
/// </summary>
[DataContract]
public enum VipFiltersEnum
{
    //check vipcode
    [EnumMember]
    Check_VIPCode,
    [EnumMember]
    Check_NotEqualVIPCode,
    //check vipcode vipid
    [EnumMember]
    Check_VIPID,
    //check vipcode vipemail
    [EnumMember]
    Check_VIPEmail
}
