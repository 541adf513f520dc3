/*
 * Holds a day, month and effect total, each an amount paired with a bonus, as six plain decimal
 * get/set properties. Nothing is computed or checked here, so negative or zero values are kept
 * exactly as assigned.
 */
namespace VIPCoreLibrary.MemberManage
{
    public class VIPAmt_Bonus
    {
        /// <summary>
        /// Each backing field starts at 0 until its property is set, so a total that was never
        /// assigned reads the same as a real zero.
        /// </summary>
        private decimal dayAmount;
        private decimal dayBonus;
        private decimal monthAmount;
        private decimal monthBonus;
        private decimal effectAmount;
        private decimal effectBonus;

        public decimal Day_Amount
        {
            get { return dayAmount; }
            set { dayAmount = value; }
        }

        public decimal Day_Bonus
        {
            get { return dayBonus; }
            set { dayBonus = value; }
        }

        public decimal Month_Amount
        {
            get { return monthAmount; }
            set { monthAmount = value; }
        }

        public decimal Month_Bonus
        {
            get { return monthBonus; }
            set { monthBonus = value; }
        }

        public decimal Effect_Amount
        {
            get { return effectAmount; }
            set { effectAmount = value; }
        }

        public decimal Effect_Bonus
        {
            get { return effectBonus; }
            set { effectBonus = value; }
        }
    }
}
