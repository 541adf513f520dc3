/*
 * Holds the request to bind a media id to a member: the member code, the media id, the media type
 * and system, ten spare string slots, the operator and a remark. VipCode, MediaId and User carry
 * PropertyConfig(false); the other fields do not. Every property is serialized through DataMember.
 */
using CRM3_0.Model;
using EBLibrary;
using System;
using System.Web;
using VIPCoreLibrary.GiftManage;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 此为逆推资料对象
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class VipBindMediaIdData_WebSrevice
    {
        /// <summary>
        /// 会员Id
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string VipCode { get; set; }

        /// <summary>
        /// 媒介ID
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string MediaId { get; set; }

        /// <summary>
        /// 媒介类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Type { get; set; }

        /// <summary>
        /// 媒介系统
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string MediabusinessId { get; set; }

        /// <summary>
        /// Group1 to Group10 are unlabeled spare strings. Each one stays null unless it is sent,
        /// and this class gives none of them a meaning.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Group1 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Group2 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Group3 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Group4 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Group5 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Group6 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Group7 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Group8 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Group9 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Group10 { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string User { get; set; }

        /// <summary>
        /// A free-text remark with no PropertyConfig marker, unlike User above it.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Remark { get; set; }

    }
}
