/*
 * Declares the member master, the member card list, the member group and the member-number prefix
 * table. XF_VIP is keyed by XF_VIPCODE. XF_VIPCARDLIST rows carry the same XF_VIPCODE to link each
 * card to its member, while the card itself is keyed by XF_VIPCARDNO. XF_VIPGROUP exposes only
 * XF_VIPCODE, and XF_VIPPREFIX pairs a prefix with a serial-number string.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 会员主档
    /// </summary>
    [DataContract]
    public class XF_VIP : SysbaseModel<XF_VIP>
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        [PK]
        [DataMember]
        public string XF_VIPCODE { get; set; }
        /// <summary>
        /// The birthday is held three ways: this DateTime, the EB_BIRTHMMDD string and three
        /// decimal parts below; setting one property does not change the others.
        /// </summary>
        [DataMember]
        public DateTime EB_BIRTHDAY { get; set; }
        [DataMember]
        public string EB_BIRTHMMDD { get; set; }
        [DataMember]
        public string EB_CARDTYPE { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_DEFAULTMOBILE { get; set; }
        [DataMember]
        public string EB_ISSPECIAL { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string EB_QU { get; set; }
        [DataMember]
        public string EB_SHENG { get; set; }
        [DataMember]
        public string EB_SHI { get; set; }
        [DataMember]
        public string EB_SOURCE { get; set; }
        /// <summary>
        /// 是否有效 1:是,0:否
        /// </summary>
        [DataMember]
        public string XF_ACTIVE { get; set; }
        [DataMember]
        public string XF_ADDRESS1 { get; set; }
        [DataMember]
        public string XF_ADDRESS2 { get; set; }
        /// <summary>
        /// Day, month and year as separate decimals; the fifteenth of June gives XF_BIRTHDAYDD 15
        /// and XF_BIRTHDAYMM 6.
        /// </summary>
        [DataMember]
        public decimal XF_BIRTHDAYDD { get; set; }
        [DataMember]
        public decimal XF_BIRTHDAYMM { get; set; }
        [DataMember]
        public decimal XF_BIRTHDAYYYYY { get; set; }
        [DataMember]
        public string XF_CONSTELLATION { get; set; }
        [DataMember]
        public string XF_EDUCATIONLEVEL { get; set; }
        [DataMember]
        public string XF_INCOMERANGE { get; set; }
        [DataMember]
        public string XF_JOB { get; set; }
        [DataMember]
        public string XF_POSTAL { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string XF_SURNAME { get; set; }
        [DataMember]
        public string XF_TELEPHONE { get; set; }
        [DataMember]
        public string XF_VIPEMAIL { get; set; }
        /// <summary>
        /// A separate field from the XF_VIPCODE key, and this class gives it no key role.
        /// </summary>
        [DataMember]
        public string XF_VIPID { get; set; }
        [DataMember]
        public string XF_ZODIAC { get; set; }
    }

    /// <summary>
    /// 会员卡（每个商圈一张）
    /// </summary>
    [DataContract]
    public class XF_VIPCARDLIST : SysbaseModel<XF_VIPCARDLIST>
    {
        /// <summary>
        /// 列选择（成员名即列名）
        /// </summary>
        [Flags]
        public enum PropertiesEnum
        {
            /// <summary>
            /// Uses the default int base, unlike the long-based masks elsewhere, with powers of two
            /// written out; for example EB_ISFREEZE | EB_MALLID is 4 + 8 = 12.
            /// </summary>
            XF_VIPCARDID = 1,
            XF_VIPCARDNO = 2,
            EB_ISFREEZE = 4,
            EB_MALLID = 8,
            EB_LASTMODIFY_DATETIME = 16,
            /// <summary>
            /// Six bits cover only part of the card's columns, so a column not listed here cannot
            /// be named in this mask.
            /// </summary>
            EB_LASTMODIFYBY = 32
        }

        /// <summary>
        /// 会员卡面编号
        /// </summary>
        [PK]
        [DataMember]
        public string XF_VIPCARDNO { get; set; }
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public decimal EB_EFFECTBONUS { get; set; }
        [DataMember]
        public string EB_EXTEND_VIPCODE { get; set; }
        /// <summary>
        /// 是否冻结 1:是,0:否
        /// </summary>
        [DataMember]
        public string EB_ISFREEZE { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string EB_SOURCE_CODE { get; set; }
        /// <summary>
        /// XF_EFFECTDATE, XF_EXPIRYDATE and XF_JOINTDATE are non-nullable DateTime; a missing value
        /// reads as DateTime.MinValue, not null.
        /// </summary>
        [DataMember]
        public DateTime XF_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime XF_EXPIRYDATE { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public DateTime XF_JOINTDATE { get; set; }
        [DataMember]
        public string XF_PASSWORD { get; set; }
        [DataMember]
        public string XF_VIPCARDTYPE { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string XF_VIPCODE { get; set; }
        /// <summary>
        /// Not the key, which is XF_VIPCARDNO, even though PropertiesEnum gives XF_VIPCARDID the
        /// lowest bit.
        /// </summary>
        [DataMember]
        public string XF_VIPCARDID { get; set; }
    }

    /// <summary>
    /// 会员群组
    /// </summary>
    [DataContract]
    public class XF_VIPGROUP : SysbaseModel<XF_VIPGROUP>
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        [PK]
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 会员号前缀及流水号
    /// </summary>
    [DataContract]
    public class XF_VIPPREFIX : SysbaseModel<XF_VIPPREFIX>
    {
        /// <summary>
        /// Key of the prefix row; EB_SERIALNO beside it is a string, so any numeric use of it needs
        /// parsing outside this class.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_PREFIX { get; set; }
        [DataMember]
        public string EB_SERIALNO { get; set; }
    }
}
