/*
 * Data contracts for member grades. The grade is keyed by XF_GRADE, and catalog-code, category and
 * store rows each pair XF_GRADE with one more key. Upgrade criteria are keyed by XF_UPGRADE_ID.
 * XF_VIPGRADE and XF_VIPGRADE_UPGRADE each nest a [Flags] PropertiesEnum whose two members share
 * names with properties of the class. Every class derives from SysbaseModel of its own type and
 * marks each property as a [DataMember].
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 会员等级
    /// </summary>
    [DataContract]
    public class XF_VIPGRADE : SysbaseModel<XF_VIPGRADE>
    {
        /// <summary>
        /// 列选择（成员名即列名）
        /// </summary>
        [Flags]
        public enum PropertiesEnum
        {
            /// <summary>
            /// The values are distinct powers of two, so they combine by bitwise OR: EB_CIRCLEID |
            /// XF_SEQ is 3, and (3 &amp; XF_SEQ) != 0 recovers XF_SEQ. A new member must take the
            /// next power, 4, or its bits would overlap an existing member.
            /// </summary>
            EB_CIRCLEID = 1,
            XF_SEQ = 2
        }

        /// <summary>
        /// 等级
        /// </summary>
        [PK]
        [DataMember]
        public string XF_GRADE { get; set; }
        /// <summary>
        /// Every amount and bonus column below is a decimal that defaults to 0 when unassigned.
        /// XF_EFFECTIVE_DATE likewise defaults to DateTime.MinValue.
        /// </summary>
        [DataMember]
        public decimal XF_CONTINUEDAMT { get; set; }
        [DataMember]
        public decimal XF_DAYSTANDARDAMT { get; set; }
        [DataMember]
        public decimal XF_DAYSTANDARDBONUS { get; set; }
        [DataMember]
        public decimal XF_DEFAULTAMT { get; set; }
        [DataMember]
        public decimal XF_DEFAULTBONUS { get; set; }
        [DataMember]
        public string XF_DESCI { get; set; }
        [DataMember]
        public DateTime XF_EFFECTIVE_DATE { get; set; }
        [DataMember]
        public decimal XF_MONTHSTANDARDAMT { get; set; }
        [DataMember]
        public decimal XF_MONTHSTANDARDBONUS { get; set; }
        /// <summary>
        /// XF_PERIOD is a decimal, so the model allows fractional values.
        /// </summary>
        [DataMember]
        public decimal XF_PERIOD { get; set; }
        /// <summary>
        /// 顺序
        /// </summary>
        [DataMember]
        public decimal XF_SEQ { get; set; }
        [DataMember]
        public decimal XF_STANDARDAMT { get; set; }
        [DataMember]
        public decimal XF_STANDARDBONUS { get; set; }
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
    }

    /// <summary>
    /// 等级业态积分比例
    /// </summary>
    [DataContract]
    public class XF_VIPGRADECATALOG : SysbaseModel<XF_VIPGRADECATALOG>
    {
        /// <summary>
        /// 等级
        /// </summary>
        [PK]
        [DataMember]
        public string XF_GRADE { get; set; }
        /// <summary>
        /// This second [PK] allows one XF_AMOUNT and XF_BONUS pair per grade and catalog code.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_CATALOGCODE { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
    }

    /// <summary>
    /// 等级品类积分比例
    /// </summary>
    [DataContract]
    public class XF_VIPGRADECATEGORY : SysbaseModel<XF_VIPGRADECATEGORY>
    {
        /// <summary>
        /// 等级
        /// </summary>
        [PK]
        [DataMember]
        public string XF_GRADE { get; set; }
        /// <summary>
        /// This second [PK] allows one XF_AMOUNT and XF_BONUS pair per grade and category.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_CATEGORYID { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
    }

    /// <summary>
    /// 等级店铺积分比例
    /// </summary>
    [DataContract]
    public class XF_VIPGRADESTORE : SysbaseModel<XF_VIPGRADESTORE>
    {
        /// <summary>
        /// 等级
        /// </summary>
        [PK]
        [DataMember]
        public string XF_GRADE { get; set; }
        /// <summary>
        /// 店铺
        /// </summary>
        [PK]
        [DataMember]
        public string EB_STOREID { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        [DataMember]
        public decimal XF_BONUS { get; set; }
    }

    /// <summary>
    /// 会员等级升级标准
    /// </summary>
    [DataContract]
    public class XF_VIPGRADE_UPGRADE : SysbaseModel<XF_VIPGRADE_UPGRADE>
    {
        /// <summary>
        /// 列选择（成员名即列名）
        /// </summary>
        [Flags]
        public enum PropertiesEnum
        {
            /// <summary>
            /// This follows the same scheme as the grade enum: 1 and 2 combine to 3, and a third
            /// member would take 4.
            /// </summary>
            XF_GRADE = 1,
            XF_UPGRADE_ORDER = 2
        }

        /// <summary>
        /// The key is XF_UPGRADE_ID alone and XF_GRADE is an ordinary field, so several upgrade
        /// rows can target the same grade.
        /// </summary>
        [PK]
        [DataMember]
        public string XF_UPGRADE_ID { get; set; }
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        /// <summary>
        /// EB_UPGRADE_EFFECTDATE and EB_UPGRADE_EXPIRATIONDATE are non-nullable, so an open end
        /// must be stored as a concrete DateTime rather than null.
        /// </summary>
        [DataMember]
        public DateTime EB_UPGRADE_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_UPGRADE_EXPIRATIONDATE { get; set; }
        [DataMember]
        public string XF_DATA_FORMAT { get; set; }
        [DataMember]
        public string XF_DESCI { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        [DataMember]
        public string XF_GRADE { get; set; }
        /// <summary>
        /// XF_ISJUMPGRADE is a string rather than a bool, and the model does not restrict its
        /// values.
        /// </summary>
        [DataMember]
        public string XF_ISJUMPGRADE { get; set; }
        [DataMember]
        public decimal XF_QTY { get; set; }
        [DataMember]
        public decimal XF_UPGRADEAMT { get; set; }
        [DataMember]
        public decimal XF_UPGRADEBONUS { get; set; }
        [DataMember]
        public string XF_UPGRADE_TYPE { get; set; }
        /// <summary>
        /// XF_UPGRADE_ORDER is a string while XF_SEQ below is a decimal. Sorting on
        /// XF_UPGRADE_ORDER therefore compares text, so "10" sorts before "9".
        /// </summary>
        [DataMember]
        public string XF_UPGRADE_ORDER { get; set; }
        /// <summary>
        /// 优先级
        /// </summary>
        [DataMember]
        public decimal XF_SEQ { get; set; }
    }
}
