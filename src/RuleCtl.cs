/*
 * Static entry points that pass the member and sales data straight to GradeLogic or BonusRuleLogic
 * and return the result unchanged, adding no state or checks.
 */
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary
{
    /// <summary>
    /// 规则配置入口，转给 GradeLogic 和 BonusRuleLogic
    /// </summary>
    public class RuleCtl
    {
        /// <summary>
        /// 等级积分配置
        /// </summary>
        public static Vip_GradeConfig GetGradeBonusConfig(Vip_BaseData Vip, Vip_SalesData SalesData)
        {
            return GradeLogic.GetGradeBonusConfig(Vip, SalesData);
        }

        /// <summary>
        /// 促销积分规则配置
        /// </summary>
        public static Vip_BonusRuleConfig GetBonusRuleConfig(Vip_BaseData Vip, Vip_SalesData SalesData)
        {
            // This calls the BonusRuleLogic method named GetGradeBonusConfig, which returns the
            // Vip_BonusRuleConfig that this entry point exposes.
            return BonusRuleLogic.GetGradeBonusConfig(Vip, SalesData);
        }

        /// <summary>
        /// 升级配置
        /// </summary>
        public static Vip_UpgradeConfig GetUpgradeConfig(Vip_BaseData Vip, Vip_SalesData SalesData)
        {
            return GradeLogic.GetUpgradeConfig(Vip, SalesData);
        }
    }
}
