/*
 * Carries one member's profile as a flat set of text fields for a web service exchange, marked
 * both for DataContractSerializer and for the runtime's [Serializable] formatters. Each public
 * property only reads or writes its own private field, with no parsing or validation, so dates,
 * flags, bonus and discount all travel as strings in whatever format the sender used. The class
 * keeps no state beyond these fields and needs no particular order of calls.
 */
using System;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// [Serializable] lets formatters that ignore data contracts copy the private fields by name,
    /// while DataContractSerializer uses only the DataMember properties; renaming a field changes
    /// one format and renaming a property changes the other. The contract does not set IsReference,
    /// so an instance that is reached twice is written twice.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class Vip_ServiceData_WebService
    {
        /// <summary>
        /// No field has an initializer, so every property of a fresh object reads null until it is
        /// assigned.
        /// </summary>
        private string _vipCode;
        private string _vipCardNo;
        private string _surName;
        private string _address1;
        private string _address2;
        private string _mobile;
        private string _telephone;
        /// <summary>
        /// The birthday is split into year, month and day strings that are never combined or
        /// checked here, so a month of 13 or a day of 31 in February is stored exactly as given.
        /// </summary>
        private string _birthdayYYYY;
        private string _birthdayMM;
        private string _birthdayDD;
        private string _sex;
        /// <summary>
        /// JoinDate, EffectDate and ExpiryDate are plain strings that nothing here compares, so an
        /// expiry earlier than the join date is not caught in this class.
        /// </summary>
        private string _joinDate;
        private string _effectDate;
        private string _expiryDate;
        private string _grade;
        private string _active;
        private string _postal;
        private string _vipEmail;
        private string _vipId;
        private string _remark;
        /// <summary>
        /// Bonus and Discount are text rather than numbers, so a reader must parse them and handle
        /// empty or non-numeric values itself.
        /// </summary>
        private string _bonus;
        private string _idCardType;
        private string _openId;
        /// <summary>
        /// IsFreeze and IsThisCircle, like Active, are text flags rather than bools and accept any
        /// value.
        /// </summary>
        private string _isFreeze;
        private string _isThisCircle;
        private string _openCardMallId;
        private string _circleId;
        private string _discount;

        /// <summary>
        /// DataMember without a Name uses the property name as the element name, so this member is
        /// written as VipCode; changing a property name changes the message shape.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string VipCode
        {
            get { return _vipCode; }
            set { _vipCode = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string VipCardNo
        {
            get { return _vipCardNo; }
            set { _vipCardNo = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string SurName
        {
            get { return _surName; }
            set { _surName = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Address1
        {
            get { return _address1; }
            set { _address1 = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Address2
        {
            get { return _address2; }
            set { _address2 = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Mobile
        {
            get { return _mobile; }
            set { _mobile = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Telephone
        {
            get { return _telephone; }
            set { _telephone = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string BirthdayYYYY
        {
            get { return _birthdayYYYY; }
            set { _birthdayYYYY = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string BirthdayMM
        {
            get { return _birthdayMM; }
            set { _birthdayMM = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string BirthdayDD
        {
            get { return _birthdayDD; }
            set { _birthdayDD = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Sex
        {
            get { return _sex; }
            set { _sex = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string JoinDate
        {
            get { return _joinDate; }
            set { _joinDate = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string EffectDate
        {
            get { return _effectDate; }
            set { _effectDate = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string ExpiryDate
        {
            get { return _expiryDate; }
            set { _expiryDate = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Grade
        {
            get { return _grade; }
            set { _grade = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Active
        {
            get { return _active; }
            set { _active = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Postal
        {
            get { return _postal; }
            set { _postal = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string VipEmail
        {
            get { return _vipEmail; }
            set { _vipEmail = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string VipId
        {
            get { return _vipId; }
            set { _vipId = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string Bonus
        {
            get { return _bonus; }
            set { _bonus = value; }
        }

        /// <summary>
        /// IdCardType is free text, and no set of allowed values is enforced here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string IdCardType
        {
            get { return _idCardType; }
            set { _idCardType = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string OpenId
        {
            get { return _openId; }
            set { _openId = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string IsFreeze
        {
            get { return _isFreeze; }
            set { _isFreeze = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string IsThisCircle
        {
            get { return _isThisCircle; }
            set { _isThisCircle = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string OpenCardMallId
        {
            get { return _openCardMallId; }
            set { _openCardMallId = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string CircleId
        {
            get { return _circleId; }
            set { _circleId = value; }
        }

        /// <summary>
        /// Discount is declared last, but the serializer sorts members alphabetically, so in the
        /// message Discount comes right after CircleId and before EffectDate.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }
    }
}
