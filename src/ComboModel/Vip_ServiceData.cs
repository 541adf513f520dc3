/*
 * Carries a member's profile as a data contract: identity and card numbers, names and addresses,
 * contact details, birthday, membership dates, grade, status flags and discount. Every value is a
 * plain get/set property over its own field. The constructor fills most string fields with empty
 * strings and the numeric ones with zero.
 */
using System;
using System.Runtime.Serialization;
namespace VIPCoreLibrary.ComboModel
{
	/// <summary>
	/// Vip_ServiceData:实体类
	/// </summary>
	[Serializable]
    [DataContract]
    public class Vip_ServiceData
    {
        /// <summary>
        /// Each wire name is the property name as written, prefixes and spelling included, so
        /// renaming any property here breaks existing clients of the contract.
        /// </summary>
        private string _vipCode;
        [DataMember]
        public string XF_VIPCODE
        {
            get { return _vipCode; }
            set { _vipCode = value; }
        }

        private string _surname;
        [DataMember]
        public string XF_SURNAME
        {
            get { return _surname; }
            set { _surname = value; }
        }

        private string _address1;
        [DataMember]
        public string XF_ADDRESS1
        {
            get { return _address1; }
            set { _address1 = value; }
        }

        private string _address2;
        [DataMember]
        public string XF_ADDRESS2
        {
            get { return _address2; }
            set { _address2 = value; }
        }

        private string _mobile;
        [DataMember]
        public string EB_MOBILE
        {
            get { return _mobile; }
            set { _mobile = value; }
        }
        private string _telephone;
        [DataMember]
        public string XF_TELEPHONE
        {
            get { return _telephone; }
            set { _telephone = value; }
        }

        /// <summary>
        /// The birthday is split into three decimal parts, for example 1990, 5 and 17 for the 17th
        /// of May 1990. Nothing checks that they form a real date, and the constructor sets all
        /// three to 0.
        /// </summary>
        private decimal _birthdayYear;
        [DataMember]
        public decimal XF_BIRTHDAYYYYY
        {
            get { return _birthdayYear; }
            set { _birthdayYear = value; }
        }

        private decimal _birthdayMonth;
        [DataMember]
        public decimal XF_BIRTHDAYMM
        {
            get { return _birthdayMonth; }
            set { _birthdayMonth = value; }
        }

        private decimal _birthdayDay;
        [DataMember]
        public decimal XF_BIRTHDAYDD
        {
            get { return _birthdayDay; }
            set { _birthdayDay = value; }
        }

        private string _sex;
        [DataMember]
        public string XF_SEX
        {
            get { return _sex; }
            set { _sex = value; }
        }

        /// <summary>
        /// Join and expiry dates are strings, so their format and comparison are left to whoever
        /// reads them.
        /// </summary>
        private string _joinDate;

        [DataMember]
        public string XF_JOINTDATE
        {
            get { return _joinDate; }
            set { _joinDate = value; }
        }

        private string _expiryDate;

        [DataMember]
        public string XF_EXPIRYDATE
        {
            get { return _expiryDate; }
            set { _expiryDate = value; }
        }

        private string _grade;
        [DataMember]
        public string XF_GRADE
        {
            get { return _grade; }
            set { _grade = value; }
        }

        private string _active;
        [DataMember]
        public string XF_ACTIVE
        {
            get { return _active; }
            set { _active = value; }
        }

        private string _postal;
        [DataMember]
        public string XF_POSTAL
        {
            get { return _postal; }
            set { _postal = value; }
        }

        private string _vipEmail;
        [DataMember]
        public string XF_VIPEMAIL
        {
            get { return _vipEmail; }
            set { _vipEmail = value; }
        }

        private string _vipId;
        [DataMember]
        public string XF_VIPID
        {
            get { return _vipId; }
            set { _vipId = value; }
        }

        private string _remark;
        [DataMember]
        public string XF_REMARK
        {
            get { return _remark; }
            set { _remark = value; }
        }
        /// <summary>
        /// Bonus is a string, so any arithmetic on it needs parsing by the caller.
        /// </summary>
        private string _bonus;
        [DataMember]
        public string XF_BONUS
        {
            get { return _bonus; }
            set { _bonus = value; }
        }

        private string _idCardType;
        [DataMember]
        public string XF_IDCARDTYPE
        {
            get { return _idCardType; }
            set { _idCardType = value; }
        }

        private string _weixin;
        [DataMember]
        public string XF_WEIXIN
        {
            get { return _weixin; }
            set { _weixin = value; }
        }

        private string _isFreeze;
        [DataMember]
        public string EB_ISFREEZE
        {
            get { return _isFreeze; }
            set { _isFreeze = value; }
        }

        private string _vipCardNo;
        [DataMember]
        public string XF_VIPCARDNO
        {
            get { return _vipCardNo; }
            set { _vipCardNo = value; }
        }

        /// <summary>
        /// Discount is a decimal that starts at 0 from the constructor; no range is enforced.
        /// </summary>
        private decimal _discount;
        [DataMember]
        public decimal XF_DISCOUNT
        {
            get { return _discount; }
            set { _discount = value; }
        }

        /// <summary>
        /// The constructor does not touch this field or EB_EXTEND_VIPCODE, so both stay null on a
        /// new instance.
        /// </summary>
        private string _sourceCode;
        [DataMember]
        public string EB_SOURCE_CODE
        {
            get { return _sourceCode; }
            set { _sourceCode = value; }
        }

        private string _extendVipCode;
        [DataMember]
        public string EB_EXTEND_VIPCODE
        {
            get { return _extendVipCode; }
            set { _extendVipCode = value; }
        }
        /// <summary>
        /// These empty-string and zero defaults apply only to objects created with new.
        /// DataContractSerializer does not run the constructor when deserializing, so members
        /// missing from an incoming message come back null or zero. Because the strings start as
        /// empty rather than null, callers may concatenate or compare them without null checks on a
        /// freshly built instance.
        /// </summary>
        public Vip_ServiceData()
        {
            XF_VIPCODE = "";
            XF_SURNAME = "";
            XF_ADDRESS1 = "";
            XF_ADDRESS2 = "";
            EB_MOBILE = "";
            XF_TELEPHONE = "";
            XF_BIRTHDAYYYYY = 0;
            XF_BIRTHDAYMM = 0;
            XF_BIRTHDAYDD = 0;
            XF_SEX = "";
            XF_JOINTDATE = "";
            XF_EXPIRYDATE = "";
            XF_GRADE = "";
            XF_ACTIVE = "";
            XF_POSTAL = "";
            XF_VIPEMAIL = "";
            XF_VIPID = "";
            XF_REMARK = "";
            XF_BONUS = "";
            XF_WEIXIN = "";
            XF_IDCARDTYPE = "";
            EB_ISFREEZE = "";
            XF_VIPCARDNO = "";
            XF_DISCOUNT = 0;
        }
    }
}
