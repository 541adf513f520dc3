/*
 * Chooses whether a card lookup checks the card number (0) or the member code (1).
 */
using System.Runtime.Serialization;

[DataContract]
public enum VipCardListFiltersEnum
{
    [EnumMember]
    Check_VIPCardno=0,
    [EnumMember]
    Check_VIPCode=1

}
