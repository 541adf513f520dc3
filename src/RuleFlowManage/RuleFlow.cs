/*
 * Decides whether one cached rule applies to a transaction, and pairs the rule's master row with
 * each of its value rows. initbonussetting must run after ruleCollection is set, as FillRule does;
 * until then ruleSet stays null. CheckMainRule tests, in order: the delete and review flags, the
 * rule period, and then, only when the transaction has a member, the circle and the member
 * conditions. After that it hands ruleData to the caller's func, which picks the matching rule
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VIPCoreLibrary.RuleFlowManage
{
    /// <summary>
    /// 规则流对象：一条规则主档和它的值集，由 RuleLogic.FillRule 生成并放入 RuleCache
    /// </summary>
    public class RuleFlow : IRule
    {
        /// <summary>
        /// 规则主档（Public.ClearRuleData 按它的 XF_RULEID 找缓存）
        /// </summary>
        public RuleData ruleData { get; set; }

        /// <summary>
        /// 规则值集
        /// </summary>
        public List<RuleCollection> ruleCollection { get; set; }

        /// <summary>
        /// 规则集：主档与每一行值集的组合，由 initbonussetting 生成
        /// </summary>
        public List<RuleSetObject> ruleSet { get; private set; }

        /// <summary>
        /// 检查主档条件：未删除、未反审核、交易时间在规则期内、会员圈子和会员条件（No/And/Or）。
        /// 通过后由 func 给出与交易匹配的规则集，没有规则集则不命中。func 为空只检查主档。
        /// </summary>
        public bool CheckMainRule(ParamData PD, Func<RuleData, List<RuleSetObject>> func)
        {
            // Only the exact values "1" (deleted) and "0" (not reviewed) reject a rule; null or
            // any other value passes.
            if (ruleData.EB_ISDELETE == "1" || ruleData.XF_ISREVIEW == "0")
            {
                return false;
            }
            // Both bounds are inclusive and compare full date-times, so a XF_TODATE at 00:00
            // excludes later times on that same day.
            if (PD.RangeDate < ruleData.XF_FROMDATE || PD.RangeDate > ruleData.XF_TODATE)
            {
                return false;
            }
            // A transaction without a member skips both the circle test and the member conditions.
            if (PD.Vip != null)
            {
                // An empty circle on the rule accepts members of any circle.
                if (!string.IsNullOrEmpty(ruleData.EB_CIRCLEID) && ruleData.EB_CIRCLEID != PD.Vip.XF_VIPCARD.EB_CIRCLEID)
                {
                    return false;
                }
                if (!RuleLogic.CheckCondition(PD.Vip, PD.RangeDate, ruleData.EB_LOGIC, ruleData.XF_GRADE, ruleData.XF_FROMVIPCARDNO, ruleData.XF_TOVIPCARDNO, ruleData.XF_SEX,
                    ruleData.EB_BIRTHFLAG, ruleData.EB_BIRTHWEEKFLAG, ruleData.EB_BIRTHMMFLAG, ruleData.EB_WEEK, ruleData.EB_DAYNUM, ruleData.XF_SHIPPINGTIME))
                {
                    return false;
                }
            }
            if (func == null)
            {
                return true;
            }
            // func gets ruleData rather than ruleSet; a null or empty result counts as no hit.
            List<RuleSetObject> sets = func(ruleData);
            return sets != null && sets.Count > 0;
        }

        /// <summary>
        /// 初始化规则对象：把值集组合成规则集
        /// </summary>
        public void initbonussetting()
        {
            // Each RuleSetObject holds the same ruleData reference, taken at this call. A rule
            // with no value rows gets an empty ruleSet.
            ruleSet = (ruleCollection ?? new List<RuleCollection>()).Select(a => new RuleSetObject { ruleData = ruleData, ruleCollection = a }).ToList();
        }
    }
}
