/*
 * Data contracts for activities, activity applications, self-service bonus applications and bonus
 * purchase modes, each derived from SysbaseModel<T> with its key properties marked [PK]. Only
 * members marked [DataMember] take part in DataContract serialization, and every property here
 * carries that attribute.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 活动
    /// </summary>
    [DataContract]
    public class EB_ACTIVE : SysbaseModel<EB_ACTIVE>
    {
        /// <summary>
        /// This is a single-column key; EB_ACTIVEAPPLY refers to an activity through a property of
        /// the same name.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_ACTIVEID { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset start time holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        [DataMember]
        public DateTime EB_STARTTIME { get; set; }
    }

    /// <summary>
    /// 活动报名
    /// </summary>
    [DataContract]
    public class EB_ACTIVEAPPLY : SysbaseModel<EB_ACTIVEAPPLY>
    {
        /// <summary>
        /// EB_ACTIVEID and EB_MOBILE form a composite key, so one mobile number can apply to a
        /// given activity only once; XF_VIPCODE is not part of the key.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_ACTIVEID { get; set; }
        [PK]
        [DataMember]
        public string EB_MOBILE { get; set; }
        [DataMember]
        public string XF_VIPCODE { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
    }

    /// <summary>
    /// 自助积分申请
    /// </summary>
    [DataContract]
    public class EB_VIPBUFFETBONUS : SysbaseModel<EB_VIPBUFFETBONUS>
    {
        /// <summary>
        /// BUFFETCODE alone is the key for an application.
        /// </summary>
        [PK]
        [DataMember]
        public string BUFFETCODE { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_IMAGE1 { get; set; }
        [DataMember]
        public string EB_IMAGE2 { get; set; }
        [DataMember]
        public string EB_IMAGE3 { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// The three EB_OLDIMAGE fields match the three EB_IMAGE slots one for one.
        /// </summary>
        [DataMember]
        public string EB_OLDIMAGE1 { get; set; }
        [DataMember]
        public string EB_OLDIMAGE2 { get; set; }
        [DataMember]
        public string EB_OLDIMAGE3 { get; set; }
        /// <summary>
        /// EB_SHOW and EB_STATUS are strings, so any flag values they hold are compared as text.
        /// </summary>
        [DataMember]
        public string EB_SHOW { get; set; }
        [DataMember]
        public string EB_STATUS { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 积分购买模式
    /// </summary>
    [DataContract]
    public class EB_BONUSPURCHASE_MODE : SysbaseModel<EB_BONUSPURCHASE_MODE>
    {
        /// <summary>
        /// EB_ID is the mode key; EB_GRADE is an ordinary column, so several modes may share a
        /// grade.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_ID { get; set; }
        [DataMember]
        public string EB_GRADE { get; set; }
        /// <summary>
        /// The effective and expiry times are non-nullable DateTime, so an open-ended range has to
        /// be stored as a concrete value.
        /// </summary>
        [DataMember]
        public DateTime EB_EFFECT_DATETIME { get; set; }
        [DataMember]
        public DateTime EB_EXPIRY_DATETIME { get; set; }
        /// <summary>
        /// 是否删除 1:是,0:否
        /// </summary>
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string EB_STATUS { get; set; }
        /// <summary>
        /// Confirm and unconfirm each keep a user and a time; the unconfirm pair is spelled
        /// EB_UNCONFIR... and must be used as spelled.
        /// </summary>
        [DataMember]
        public string EB_CONFIRMBY { get; set; }
        [DataMember]
        public DateTime EB_CONFIRMDATE { get; set; }
        [DataMember]
        public string EB_UNCONFIRBY { get; set; }
        [DataMember]
        public DateTime EB_UNCONFIRDATE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
    }
}
