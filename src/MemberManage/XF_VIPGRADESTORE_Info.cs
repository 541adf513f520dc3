/*
 * Carries one grade entry keyed by a store id: the grade, amount, bonus, store name and a permit
 * flag. It is a data contract whose six members are each serialized.
 */
using System.Runtime.Serialization;

namespace VIPCoreLibrary.MemberManage
{
    /// <summary>
    /// IsReference makes the serializer write a shared instance once and refer to it by id
    /// afterwards, so repeated or cyclic references keep their identity.
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_VIPGRADESTORE_Info
    {
        private string storeId;
        private string grade;
        private decimal amount;
        private decimal bonus;
        private string storeName;
        /// <summary>
        /// The permit flag is a plain string that is stored exactly as given and null until set.
        /// </summary>
        private string hasPermit;

        [DataMember]
        public string EB_STOREID
        {
            get { return storeId; }
            set { storeId = value; }
        }

        [DataMember]
        public string XF_GRADE
        {
            get { return grade; }
            set { grade = value; }
        }

        [DataMember]
        public decimal XF_AMOUNT
        {
            get { return amount; }
            set { amount = value; }
        }

        [DataMember]
        public decimal XF_BONUS
        {
            get { return bonus; }
            set { bonus = value; }
        }

        [DataMember]
        public string XF_STORENAME
        {
            get { return storeName; }
            set { storeName = value; }
        }

        [DataMember]
        public string XF_HASPERMIT
        {
            get { return hasPermit; }
            set { hasPermit = value; }
        }
    }
}
