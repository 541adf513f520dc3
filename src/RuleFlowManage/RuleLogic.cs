/*
 * Keeps every rule in one process-wide list and evaluates the member conditions that rules share.
 * The first read of RuleCache loads the list through InitRuleCache. InitRuleCache reads all master
 * rows (joined to their tickets) and all value rows, groups the value rows by XF_RULEID, and
 * builds one RuleFlow per master row through FillRule. The new list is assigned in a single step
 * at the end, so readers see either the old list or the complete new one. CheckCondition is the
 * member test that RuleFlow.CheckMainRule calls.
 */
using EB_CORE;
using EB_CORE.Transform;
using EBLibrary.Validation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VIPCoreLibrary.ComboModel;

namespace VIPCoreLibrary.RuleFlowManage
{
    /// <summary>
    /// 规则缓存
    /// </summary>
    public static class RuleLogic
    {
        /// <summary>
        /// Null means not loaded yet; only the final line of InitRuleCache assigns it.
        /// </summary>
        private static List<IRule> _RuleCache;
        /// <summary>
        /// Lets only one thread run the first load in the getter; InitRuleCache itself takes no
        /// lock.
        /// </summary>
        private static readonly object _locker = new object();

        /// <summary>
        /// 所有规则（xf_rulemain）的缓存，第一次使用时从数据库读取，Public.ClearRuleData 重新加载
        /// </summary>
        public static List<IRule> RuleCache
        {
            get
            {
                if (_RuleCache == null)
                {
                    lock (_locker)
                    {
                        // The second check catches a load that another thread finished while this
                        // thread waited for the lock.
                        if (_RuleCache == null)
                        {
                            using (DataAccess ds = new DataAccess())
                            {
                                // A null logpath means rules that fail to build here are dropped
                                // without any log entry.
                                InitRuleCache(ds, null);
                            }
                        }
                    }
                }
                return _RuleCache;
            }
        }

        /// <summary>
        /// 由 xf_rulemain 一行（含 XF_TICKETID）和它的 xf_rulecollection 行生成规则对象
        /// </summary>
        public static IRule FillRule(Dictionary<string, object> row, List<RuleCollection> rulecollection)
        {
            // Round-tripping the row through JSON maps its column keys onto RuleData properties by
            // name. Ignoring nulls leaves DateTime and decimal properties at their defaults for
            // null columns instead of failing.
            RuleFlow rule = new RuleFlow
            {
                ruleData = JsonConvert.DeserializeObject<RuleData>(JsonConvert.SerializeObject(row), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }),
                ruleCollection = rulecollection ?? new List<RuleCollection>()
            };
            // Must follow the ruleCollection assignment, because it builds ruleSet from that list.
            rule.initbonussetting();
            return rule;
        }

        /// <summary>
        /// 重建整个规则缓存。某条规则生成失败时跳过它，并在 logpath 下记日志
        /// </summary>
        public static void InitRuleCache(DataAccess ds, string logpath)
        {
            List<IRule> cache = new List<IRule>();
            // The left join gives one row per rule–ticket pair. A rule with no ticket yields one
            // row with a null XF_TICKETID; a rule with two tickets yields two RuleFlow objects
            // that share the same value rows.
            var rows = ds.GetDynamicList("Select a.*,b.XF_TICKETID from xf_rulemain a left join XF_RULEMAIN_TICKET b on a.XF_RULEID = b.XF_RULEID", new List<dsParams>());
            // All value rows are read once and filtered in memory for each rule.
            List<RuleCollection> collections = ds.GetTable("Select * from xf_rulecollection", new List<dsParams>()).ToList<RuleCollection>();
            foreach (Dictionary<string, object> row in rows)
            {
                // Finds the XF_RULEID key whatever its letter case; if the key is missing, ruleid
                // is null.
                string ruleid = row.Where(a => string.Equals(a.Key, "XF_RULEID", StringComparison.OrdinalIgnoreCase)).Select(a => Convert.ToString(a.Value)).FirstOrDefault();
                // The try covers a single row, so a row that cannot be converted drops only that
                // rule and the rest still load.
                try
                {
                    cache.Add(FillRule(row, collections.Where(a => a.XF_RULEID == ruleid).ToList()));
                }
                catch (Exception ex)
                {
                    if (!string.IsNullOrEmpty(logpath))
                    {
                        // A failure to write the log is swallowed so that it cannot abort the
                        // reload.
                        try
                        {
                            Directory.CreateDirectory(logpath);
                            File.AppendAllText(logpath + "RuleCache.log", string.Format("{0} 规则 {1} 加载失败：{2}{3}", DateTime.Now, ruleid, ex.Message, Environment.NewLine));
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Publishes the finished list by swapping the reference; no lock is taken here.
            _RuleCache = cache;
        }

        /// <summary>
        /// 会员条件判断（规则主档与满赠共用）。
        /// No：不判断；And：填写的条件都要满足；Or：填写的条件满足一个即可，没有条件满足则不通过。
        /// 空的条件类型视为 No。
        /// </summary>
        public static bool CheckCondition(Vip_BaseData Vip, DateTime TxDateTime, string Logic, string Grade, string FromVipCardNo, string ToVipCardNo, string Sex,
            string BirthFlag, string BirthWeekFlag, string BirthMMFlag, string Week, string DayNum, string ShippingTime)
        {
            // An empty type, or any value containing "No", lets every member pass without checking
            // the other conditions.
            if (string.IsNullOrEmpty(Logic) || Logic.Contains("No"))
            {
                return true;
            }
            // Any other value that contains neither "And" nor "Or" throws EX with code 6005.
            Validation.CheckExp(!Logic.Contains("And") && !Logic.Contains("Or"), "促销积分规则的条件类型有误，只能是And或者Or", "6005");
            // Sex is checked before any condition is evaluated, so a rule with a bad sex value
            // throws even when other conditions would fail.
            Validation.CheckExp(!string.IsNullOrEmpty(Sex) && Sex != "M" && Sex != "F" && Sex != "U", "促销积分规则的会员条件的会员性别有误，只能是F或者M或者U", "6006");

            // 每个填写了的条件的结果
            List<bool> results = new List<bool>();
            if (!string.IsNullOrEmpty(Grade))
            {
                // A substring test: a grade list "01,02" passes a member whose grade is "01".
                results.Add(Grade.Contains(Vip.XF_VIPCARD.XF_GRADE));
            }
            // The range counts only when both ends are filled. It is inclusive and uses
            // culture-sensitive string order: from "1000" to "1999" passes card "1500".
            if (!string.IsNullOrEmpty(FromVipCardNo) && !string.IsNullOrEmpty(ToVipCardNo))
            {
                results.Add(string.Compare(FromVipCardNo, Vip.XF_VIPCARD.XF_VIPCARDNO) <= 0 && string.Compare(ToVipCardNo, Vip.XF_VIPCARD.XF_VIPCARDNO) >= 0);
            }
            if (!string.IsNullOrEmpty(Sex))
            {
                results.Add(Sex == Vip.XF_VIP.XF_SEX);
            }
            if (BirthFlag == "1")
            {
                // Compares month and day as text, for example "0315" for the 15th of March.
                results.Add(Vip.XF_VIP.EB_BIRTHMMDD == TxDateTime.ToString("MMdd"));
            }
            if (BirthWeekFlag == "1")//生日前后3天
            {
                // A window across the new year (birthday near 1 January) starts after it ends in the same year.
                DateTime BirthFrom = Convert.ToDateTime(DateTime.Now.Year + "-" + Vip.XF_VIP.EB_BIRTHDAY.AddDays(-3).ToString("MM-dd")), BirthTo = Convert.ToDateTime(DateTime.Now.Year + "-" + Vip.XF_VIP.EB_BIRTHDAY.AddDays(3).ToString("MM-dd"));
                // A birthday on 30 December gives a window from 27 December to 2 January. Because
                // the start is later than the end, a transaction on 1 January passes through the
                // second half of the test.
                results.Add(TxDateTime.Date >= BirthFrom && TxDateTime.Date <= BirthTo || BirthFrom > BirthTo && (TxDateTime.Date >= BirthFrom || TxDateTime.Date <= BirthTo));
            }
            if (BirthMMFlag == "1")
            {
                // Compares the stored birth month with the transaction month as decimals.
                results.Add(Vip.XF_VIP.XF_BIRTHDAYMM == Convert.ToDecimal(TxDateTime.Month));
            }
            if (!string.IsNullOrEmpty(Week))
            {
                // DayOfWeek numbers run from Sunday = 0 to Saturday = 6, and the test is a
                // substring check: "1,3,5" matches Monday, Wednesday and Friday.
                results.Add(Week.Contains(Convert.ToInt32(TxDateTime.DayOfWeek).ToString()));
            }
            if (!string.IsNullOrEmpty(DayNum))
            {
                // Days must match exactly, without leading zeros: "1,15" matches the 1st and the
                // 15th, and "01" never matches.
                results.Add(DayNum.Split(',').Contains(TxDateTime.Day.ToString()));
            }
            if (!string.IsNullOrEmpty(ShippingTime))
            {
                // 时段：HH:mm:ss~HH:mm:ss，逗号分隔
                bool match = false;
                foreach (string time in ShippingTime.Split(','))
                {
                    // Empty segments, such as one after a trailing comma, are skipped.
                    if (!string.IsNullOrEmpty(time))
                    {
                        // Reads fixed positions: 0, 3 and 6 for the start, and 1, 4 and 7 after
                        // "~" for the end. "09:00:00~12:30:00" gives 9:00:00 to 12:30:00, with
                        // both bounds inclusive. Text in any other shape throws.
                        TimeSpan start = new TimeSpan(Convert.ToInt32(time.Substring(0, 2)), Convert.ToInt32(time.Substring(3, 2)), Convert.ToInt32(time.Substring(6, 2)));
                        TimeSpan end = new TimeSpan(Convert.ToInt32(time.Substring(time.IndexOf("~") + 1, 2)), Convert.ToInt32(time.Substring(time.IndexOf("~") + 4, 2)), Convert.ToInt32(time.Substring(time.IndexOf("~") + 7, 2)));
                        if (start <= TxDateTime.TimeOfDay && end >= TxDateTime.TimeOfDay)
                        {
                            match = true;
                            // The first window that contains the time is enough.
                            break;
                        }
                    }
                }
                results.Add(match);
            }

            // With no filled conditions, "And" returns true (All over an empty list) and "Or"
            // returns false (Any over an empty list). Logic "And" with only Sex "F" passes a
            // female member.
            if (Logic == "And")
            {
                return results.All(a => a);
            }
            return results.Any(a => a);
        }
    }
}
