/*
 * Carries one grade entry keyed by a catalog code: the grade, its amount and bonus values and a
 * catalog description. Each is a get/set property marked as a data member.
 */
using System.Runtime.Serialization;

namespace VIPCoreLibrary.MemberManage
{
    public class XF_VIPGRADECATALOG_Info
    {
        /// <summary>
        /// The string fields stay null until assigned, and the decimal fields stay 0.
        /// </summary>
        private string catalogCode;
        private string grade;
        private decimal amount;
        private decimal bonus;
        private string catalogDescription;

        [DataMember]
        public string XF_CATALOGCODE
        {
            get { return catalogCode; }
            set { catalogCode = value; }
        }

        [DataMember]
        public string XF_GRADE
        {
            get { return grade; }
            set { grade = value; }
        }

        /// <summary>
        /// Amount and bonus are decimal, so they hold exact base-10 values with no binary rounding.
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
        public string EB_CATALOGDESCI
        {
            get { return catalogDescription; }
            set { catalogDescription = value; }
        }
    }
}
