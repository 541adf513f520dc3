/*
 * Carries one grade entry keyed by a category id: the grade, its amount and bonus values and a
 * category description. Each is a get/set property marked as a data member.
 */
using System.Runtime.Serialization;

namespace VIPCoreLibrary.MemberManage
{
    public class XF_VIPGRADECATEGORY_Info
    {
        /// <summary>
        /// The string fields stay null until assigned, and the decimal fields stay 0.
        /// </summary>
        private string categoryId;
        private string grade;
        private decimal amount;
        private decimal bonus;
        private string categoryDescription;

        [DataMember]
        public string EB_CATEGORYID
        {
            get { return categoryId; }
            set { categoryId = value; }
        }

        [DataMember]
        public string XF_GRADE
        {
            get { return grade; }
            set { grade = value; }
        }

        /// <summary>
        /// Amount and bonus use decimal, so they keep exact base-10 values, for example 0.1 stays
        /// exactly 0.1.
        /// </summary>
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
        public string EB_CATEGORYDESCI
        {
            get { return categoryDescription; }
            set { categoryDescription = value; }
        }
    }
}
