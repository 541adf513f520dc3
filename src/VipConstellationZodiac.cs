using System.Runtime.Serialization;

namespace CRM3_0.Model
{
/// <summary>
/// 会员星座生肖
/// </summary>
[DataContract]
public enum VipConstellationZodiac
{
    /// <summary>
    ///会员星座
    /// </summary>
    [EnumMember]
    Constellation = 0,
    /// <summary>
    /// 会员生肖
    /// </summary>
    [EnumMember]
    Zodiac = 1
}
}
