/*
 * Carries the values for a change to a member record as a data contract of string properties,
 * mostly in old/new pairs: mobile, card number and mall id. It also carries who made the change,
 * when, and remarks. The class only stores what the caller sets. It does not check that a pair
 * differs or that any field is filled, so an unset property stays null.
 */
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// IsReference = true makes DataContractSerializer write each instance once and refer to
    /// repeats by id. The XML then carries Id/Ref attributes that the receiving side must
    /// understand.
    /// </summary>
    [DataContract(IsReference = true)]
   public class VipDataModifyRequest
    {
        private string _vipcode;

        /// <summary>
        /// With no Name given, the wire name is the property name exactly as written, lowercase
        /// included, so renaming a property changes the contract.
        /// </summary>
        [DataMember]
        public string vipcode
        {
            get { return _vipcode; }
            set { _vipcode = value; }
        }
        private string _oldmobile;

        [DataMember]
        public string oldmobile
        {
            get { return _oldmobile; }
            set { _oldmobile = value; }
        }
        private string _newmobile;

        [DataMember]
        public string newmobile
        {
            get { return _newmobile; }
            set { _newmobile = value; }
        }
        private string _cardno;

        [DataMember]
        public string cardno
        {
            get { return _cardno; }
            set { _cardno = value; }
        }
        private string _newcardno;

        [DataMember]
        public string newcardno
        {
            get { return _newcardno; }
            set { _newcardno = value; }
        }
        /// <summary>
        /// Kept as a string, so no date format is enforced here; sender and receiver must agree on
        /// one.
        /// </summary>
        private string _lastModifyDatetime;

        [DataMember]
        public string LastModify_Datetime
        {
            get { return _lastModifyDatetime; }
            set { _lastModifyDatetime = value; }
        }
        private string _user;

        [DataMember]
        public string user
        {
            get { return _user; }
            set { _user = value; }
        }
        private string _mallid;

        [DataMember]
        public string mallid
        {
            get { return _mallid; }
            set { _mallid = value; }
        }
        private string _newmallid;

        [DataMember]
        public string newmallid
        {
            get { return _newmallid; }
            set { _newmallid = value; }
        }
        private string _remarks;

        [DataMember]
        public string remarks
        {
            get { return _remarks; }
            set { _remarks = value; }
        }
    }
}
