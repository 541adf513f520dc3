/*
 * Holds one flat, serializable row of member, card, grade and bonus values for precision
 * marketing; with no Order on its [DataMember] properties, DataContractSerializer writes them
 * alphabetically.
 */
using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 会员精准营销基础数据(QueryModel.GetVipBaseData 的一行)
    /// A member with cards in several circles has one row per card.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Vip_PrecisionData
    {
        [DataMember]
        public string XF_VIPCODE { get; set; }
        [DataMember]
        public string XF_SURNAME { get; set; }
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string XF_VIPID { get; set; }
        [DataMember]
        public string EB_MOBILE { get; set; }
        [DataMember]
        public string XF_ACTIVE { get; set; }
        /// <summary>
        /// EB_CIRCLEID and XF_VIPCARDNO change from row to row for the same XF_VIPCODE, so members
        /// must be counted by distinct XF_VIPCODE, not by rows.
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string XF_VIPCARDNO { get; set; }
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_GRADENAME { get; set; }
        /// <summary>
        /// XF_EXPIRYDATE is a non-nullable DateTime, so an unset value is sent as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime XF_EXPIRYDATE { get; set; }
        /// <summary>
        /// 当前有效积分
        /// </summary>
        [DataMember]
        public decimal EB_EFFECTBONUS { get; set; }
    }
}
