/*
 * Exposes two static entry points that compute a member's upgrade grade by forwarding every
 * argument unchanged to GradeLogic and returning its string result; Reason is passed by ref.
 */
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary
{
    public class AlgorithmCtl
    {
        public static string GetUpGrade_Old(Vip_BaseData Vip, Vip_SalesData SalesData, decimal FinalBonus, Vip_UpgradeConfig UpgradeConfig, ref string Reason)
        {
            return GradeLogic.GetUpGrade_Old(Vip, SalesData, FinalBonus, UpgradeConfig, ref Reason);
        }

        /// <summary>
        /// Unlike GetUpGrade_Old, this takes no Vip_UpgradeConfig argument.
        /// </summary>
        public static string GetUpGrade(Vip_BaseData Vip, Vip_SalesData SalesData, decimal FinalBonus, ref string Reason)
        {
            return GradeLogic.GetUpGrade(Vip, SalesData, FinalBonus, ref Reason);
        }
    }
}
