using System.Runtime.Serialization;

namespace VIPCoreLibrary.MemberManage
{
    /// <summary>
    /// 会员升降等 SIGN类型
    /// </summary>
    [DataContract]
    public enum VipGradeEnum
    {
        /// <summary>
        /// 升等
        /// </summary>
        [EnumMember]
        UpGrade = 1,
        /// <summary>
        ///降等
        /// </summary>
        [EnumMember]
        DownGrade = 2,
        /// <summary>
        /// 换等
        /// </summary>
        [EnumMember]
        ChangeGrade = 6,
        /// <summary>
        /// 保持
        /// </summary>
        [EnumMember]
        KeepGrade = 5
    }
}
