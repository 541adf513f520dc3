/*
 * Picks, for each business scene, the matching rules from the shared rule cache and hands the
 * winner to that scene's calculator. The scenes are sales bonus ("BR"), gift redemption ("IT"),
 * spend-and-get gifts ("SG"), ticket issue ("TS") and ticket use ("TU"). Each public method takes
 * a snapshot of the scene's rules through GetRules, highest XF_SEQ first, and gives each rule to
 * CheckMainRule with a callback that fills a local list of rule sets using a scene-specific
 * selector. After a true result the code reads the first entry of that list, so each selector's
 * filtering and ordering decide which set wins. Per-member count dictionaries on ParamData limit
 * how often a rule or ticket can apply.
 */
using CRM3_0.Model;
using EB_CORE;
using EBLibrary.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.GiftManage;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.RuleFlowManage;

namespace VIPCoreLibrary.FactoryManage
{
    /// <summary>
    /// 规则场景工厂：从规则缓存中找出与交易匹配的规则，交给各场景计算
    /// </summary>
    public static class SceneFactory
    {
        #region 积分
        /// <summary>
        /// 销售积分：按促销积分规则（BR）计算积分；传入事务列表时加入积分流水和积分池的语句
        /// </summary>
        /// <param name="PD">交易参数</param>
        /// <param name="SourceId">数据来源</param>
        /// <param name="_Transparams">事务列表，为空只计算不记账</param>
        /// <param name="Parent_TransactionId">退货时原销售的交易号</param>
        /// <param name="Parent_TxDate">退货时原销售命中积分规则的交易日期，没有命中为空</param>
        public static BonusData GetBonusRuleTrans(ParamData PD, string SourceId, List<TransParams> _Transparams, string Parent_TransactionId, DateTime? Parent_TxDate)
        {
            Vip_SalesData SalesData = PD.SalesData;
            // Here a sale counts as a return if either the parent document number or the parent
            // store id is set.
            bool IsReturn = !(string.IsNullOrEmpty(SalesData.Parent_DocNo) && string.IsNullOrEmpty(SalesData.Parent_StoreId));

            // 销售才找促销积分规则，退货按原销售积分计算
            RuleSetObject hit = null;
            // Returns skip rule matching, so hit stays null and CalculateBonus gets null rule data
            // and a null collection. Any rule bonus on a return comes only from the original
            // ledger, looked up below.
            if (!IsReturn)
            {
                foreach (RuleFlow rule in GetRules("BR"))
                {
                    List<RuleSetObject> sets = null;
                    // Rules are tried highest XF_SEQ first, and the loop stops at the first true
                    // result. The code then takes sets.First(), so it depends on the callback
                    // having filled sets with at least one entry.
                    if (rule.CheckMainRule(PD, rd => sets = GetBonusRuleSet(rule, PD)))
                    {
                        hit = sets.First();
                        break;
                    }
                }
            }
            BonusData Bonus = BonusLogic.CalculateBonus(hit == null ? null : hit.ruleData, hit == null ? null : hit.ruleCollection, PD);

            // 原销售命中过积分规则：退货同时冲回规则积分
            if (IsReturn && Parent_TxDate.HasValue)
            {
                // Looks up the original sale's ledger entry by transaction id with action 'S'. If
                // found, the return takes that rule code and the negated rule bonus, so an
                // original rule bonus of 50 becomes -50. If none is found, the values from
                // CalculateBonus stay.
                XF_BONUSLEDGER Parent = XF_BONUSLEDGER.Get("XF_TRANSACTIONID=? and XF_ACTION='S'", NH.getParam(Parent_TransactionId));
                if (Parent != null)
                {
                    Bonus.XF_RULEID = Parent.EB_RULECODE;
                    Bonus.XF_RULEBONUS = -Parent.EB_RULEBONUS;
                }
            }

            // With a null list the bonus is only computed; with a list, a ledger row and
            // bonus-pool statements are appended. PD.Vip is dereferenced here, so bookkeeping
            // needs a member.
            if (_Transparams != null)
            {
                XF_BONUSLEDGER Ledger = new XF_BONUSLEDGER
                {
                    XF_ACTION = IsReturn ? "T" : "S",
                    XF_VIPCODE = PD.Vip.XF_VIP.XF_VIPCODE,
                    XF_TXDATE = SalesData.TxDateTime.Date,
                    XF_TXDATETIME = SalesData.TxDateTime,
                    XF_DOCNO = SalesData.DocNo,
                    XF_TILLID = SalesData.TillId,
                    EB_STOREID = SalesData.StoreId,
                    EB_MALLID = SalesData.MallId,
                    XF_AMOUNT = SalesData.TotalAmount,
                    XF_BONUS = Bonus.XF_BONUS,
                    EB_RULECODE = Bonus.XF_RULEID,
                    EB_RULEBONUS = Bonus.XF_RULEBONUS,
                    XF_TRANSACTIONID = SalesData.TransactionId,
                    XF_SOURCE_ID = SourceId,
                    EB_CREATEBY = SalesData.User,
                    EB_LASTMODIFYBY = SalesData.User
                };
                if (IsReturn)
                {
                    Ledger.XF_PARENT_DOCNO = SalesData.Parent_DocNo;
                    Ledger.XF_PARENT_STOREID = SalesData.Parent_StoreId;
                    Ledger.XF_PARENT_TILLID = SalesData.Parent_TillId;
                    Ledger.XF_PARENT_TXDATE = SalesData.Parent_TxDateTime.Date;
                    Ledger.XF_PARENT_TRANSACTIONID = Parent_TransactionId;
                }
                // An expiry date is passed only when a bonus rule hit. Returns never hit a rule,
                // so their pool entries get a null expiry.
                _Transparams.AddRange(BonusLogic.BonusPool_Manage(Ledger, PD.Vip, null, null, null, hit == null ? (DateTime?)null : Bonus.EB_EXPIRYDATE));
            }
            return Bonus;
        }

        /// <summary>
        /// 积分规则集：店铺优先，其次业态，再次品类
        /// </summary>
        private static List<RuleSetObject> GetBonusRuleSet(RuleFlow rule, ParamData PD)
        {
            // The fallback order is store, then catalog, then category: a later level is tried
            // only when the earlier one yields nothing, so a store match hides any catalog sets.
            // The result is empty when no level matches or PD has none of the three.
            List<RuleSetObject> sets = new List<RuleSetObject>();
            if (PD.Store != null)
            {
                sets = rule.ruleSet.Where(a => a.ruleCollection.XF_COLLECTTYPE == "Store" && a.ruleCollection.XF_NCODE == PD.Store.EB_STOREID).ToList();
            }
            if (sets.Count == 0 && PD.Catalog != null)
            {
                sets = rule.ruleSet.Where(a => a.ruleCollection.XF_COLLECTTYPE == "Catalog" && a.ruleCollection.XF_NCODE == PD.Catalog.EB_CATALOGID).ToList();
            }
            if (sets.Count == 0 && PD.Category != null)
            {
                sets = rule.ruleSet.Where(a => a.ruleCollection.XF_COLLECTTYPE == "Category" && a.ruleCollection.XF_NCODE == PD.Category.EB_CATEGORYID).ToList();
            }
            return sets;
        }
        #endregion

        #region 礼品兑换
        /// <summary>
        /// 礼品兑换规则（IT）：项目和物品都在规则内时，按规则计算兑换积分和金额；没有命中返回空
        /// </summary>
        public static GiftData GetGiftRuleTrans(ParamData PD)
        {
            // Returns at the first rule that passes, which is the one with the highest XF_SEQ, and
            // sets the result's XF_RULEID from that rule. A null result means no redemption rule
            // applies.
            foreach (RuleFlow rule in GetRules("IT"))
            {
                List<RuleSetObject> sets = null;
                if (rule.CheckMainRule(PD, rd => sets = GetGiftRuleSet(rule, PD)))
                {
                    GiftData Data = GiftRuleLogic.CalculateGift(rule.ruleData, sets.First().ruleCollection, PD);
                    Data.XF_RULEID = rule.ruleData.XF_RULEID;
                    return Data;
                }
            }
            return null;
        }

        private static List<RuleSetObject> GetGiftRuleSet(RuleFlow rule, ParamData PD)
        {
            // PD must carry both a mall and an item, and the mall must appear among the rule's
            // Mall entries; otherwise the list is empty. The returned sets are the rule's entries
            // for this item number.
            if (PD.Mall == null || PD.Item == null || !rule.ruleSet.Any(a => a.ruleCollection.XF_COLLECTTYPE == "Mall" && a.ruleCollection.XF_NCODE == PD.Mall.EB_MALLID))
            {
                return new List<RuleSetObject>();
            }
            return rule.ruleSet.Where(a => a.ruleCollection.XF_COLLECTTYPE == "Item" && a.ruleCollection.XF_NCODE == PD.Item.XF_ITEMNO).ToList();
        }
        #endregion

        #region 满赠
        /// <summary>
        /// 满赠（SG）：每个命中的满赠活动按金额区间发放赠品，语句加入事务列表
        /// </summary>
        public static GetSalesGiftData GetSalesGiftRuleTrans(ParamData PD, string SourceId, List<TransParams> _Transparams)
        {
            // result starts empty and is replaced by each matching rule's result, so the value
            // returned is that of the last matching rule in descending XF_SEQ order. Statements
            // from every match go into _Transparams.
            GetSalesGiftData result = new GetSalesGiftData();
            foreach (RuleFlow rule in GetRules("SG"))
            {
                RuleData rd = rule.ruleData;
                // 销售时间要在活动的销售期内
                if ((rd.EB_SALES_EFFECTDATE.HasValue && PD.SalesData.TxDateTime < rd.EB_SALES_EFFECTDATE.Value) || (rd.EB_SALES_EXPIRATIONDATE.HasValue && PD.SalesData.TxDateTime > rd.EB_SALES_EXPIRATIONDATE.Value))
                {
                    continue;
                }
                // 每人每天、每月、每年、总共可获得的次数
                if (IsOver(PD.Count_Day, rd.XF_RULEID, 0, rd.XF_COUNT_DAY) || IsOver(PD.Count_Month, rd.XF_RULEID, 0, rd.XF_COUNT_MONTH) || IsOver(PD.Count_Year, rd.XF_RULEID, 0, rd.XF_COUNT_YEAR) || IsOver(PD.Count_Max, rd.XF_RULEID, 0, rd.XF_COUNT_MAX))
                {
                    // Counts here are keyed by rule id and checked with Qty 0, so a rule is
                    // skipped once a member's count has reached its limit.
                    continue;
                }
                List<RuleSetObject> sets = null;
                if (rule.CheckMainRule(PD, r => sets = GetSalesGiftRuleSet(rule, PD)))
                {
                    result = SalesGiftLogic.GetSalesGift(rd, sets.First().ruleCollection, PD, _Transparams, SourceId);
                }
            }
            return result;
        }

        /// <summary>
        /// 满赠规则集：项目、店铺在活动内（没有设定则不限），金额落在区间内的最高一档
        /// </summary>
        private static List<RuleSetObject> GetSalesGiftRuleSet(RuleFlow rule, ParamData PD)
        {
            List<RuleSetObject> none = new List<RuleSetObject>();
            // A Mall or Store restriction applies only if the rule lists at least one entry of
            // that type. With none listed, every mall or store qualifies.
            if (rule.ruleSet.Any(a => a.ruleCollection.XF_COLLECTTYPE == "Mall") && (PD.Mall == null || !rule.ruleSet.Any(a => a.ruleCollection.XF_COLLECTTYPE == "Mall" && a.ruleCollection.XF_NCODE == PD.Mall.EB_MALLID)))
            {
                return none;
            }
            if (rule.ruleSet.Any(a => a.ruleCollection.XF_COLLECTTYPE == "Store") && (PD.Store == null || !rule.ruleSet.Any(a => a.ruleCollection.XF_COLLECTTYPE == "Store" && a.ruleCollection.XF_NCODE == PD.Store.EB_STOREID)))
            {
                return none;
            }
            // Keeps Range entries with EB_SENDTYPE "2" that contain RangeAmount, highest lower
            // bound first. For example, ranges 100–(open) and 300–(open) with an amount of 350
            // both qualify, and the 300 tier comes first, so it is the one used.
            return rule.ruleSet.Where(a => a.ruleCollection.XF_COLLECTTYPE == "Range" && a.ruleCollection.EB_SENDTYPE == "2" && InRange(a.ruleCollection, PD.RangeAmount))
                .OrderByDescending(a => ToDecimal(a.ruleCollection.XF_FRMVALUE)).ToList();
        }
        #endregion

        #region 电子券
        /// <summary>
        /// 领券规则（TS）：检查会员条件、会员等级和每人领取 Qty 张后的张数，返回每张所扣的积分（每条发券流水记一张）
        /// </summary>
        public static decimal GetSendTicketRuleTrans(ParamData PD, XF_TICKET Ticket, decimal Qty)
        {
            // Only one issue rule is used per ticket: the first, by XF_SEQ, whose XF_TICKETID
            // matches. With none, 0 is returned and no member or count checks run.
            RuleFlow rule = GetRules("TS").Where(a => a.ruleData.XF_TICKETID == Ticket.XF_TICKETID).FirstOrDefault();
            if (rule == null)
            {
                return 0;
            }
            List<RuleSetObject> sets = null;
            // The selector keeps the VipGrade entry that matches the member's card grade. CheckExp
            // receives the failing condition together with message code 7038. PD.Vip and its card
            // must be non-null.
            Validation.CheckExp(!rule.CheckMainRule(PD, rd => sets = rule.ruleSet.Where(a => a.ruleCollection.XF_COLLECTTYPE == "VipGrade" && a.ruleCollection.XF_NCODE == PD.Vip.XF_VIPCARD.XF_GRADE).ToList()), "不能派发对应会员的电子券", "7038");

            RuleData data = rule.ruleData;
            // Counts here are keyed by ticket id and include the requested Qty. With a daily limit
            // of 5 and 4 already issued, Qty 1 passes (5 > 5 is false) but Qty 2 does not.
            Validation.CheckExp(IsOver(PD.Count_Day, Ticket.XF_TICKETID, Qty, data.XF_COUNT_DAY), "已超出每人每天电子券领取的张数", "7073");
            Validation.CheckExp(IsOver(PD.Count_Month, Ticket.XF_TICKETID, Qty, data.XF_COUNT_MONTH), "已超出每人每月电子券领取的张数", "7074");
            Validation.CheckExp(IsOver(PD.Count_Year, Ticket.XF_TICKETID, Qty, data.XF_COUNT_YEAR), "已超出每人每年电子券领取的张数", "7075");
            Validation.CheckExp(IsOver(PD.Count_Max, Ticket.XF_TICKETID, Qty, data.XF_COUNT_MAX), "已超出每人电子券领取的张数", "7076");

            // The bonus deducted per ticket is the XF_LESSBONUS of the first matching VipGrade
            // entry.
            return sets.First().ruleCollection.XF_LESSBONUS;
        }

        /// <summary>
        /// 核销规则（TU）：检查会员条件、可用店铺或业态、单笔金额区间。
        /// IsUse 为 true 时 Qty 返回该金额区间本次可核销的张数，否则返回券面值（现金券金额、折扣券折扣）。
        /// </summary>
        public static bool GetUseTicketRuleTrans(ParamData PD, XF_TICKET Ticket, ref decimal Qty, bool IsUse)
        {
            // Returns false when the ticket has no use rule or CheckMainRule fails, and Qty is
            // then left unchanged.
            RuleFlow rule = GetRules("TU").Where(a => a.ruleData.XF_TICKETID == Ticket.XF_TICKETID).FirstOrDefault();
            if (rule == null)
            {
                return false;
            }
            List<RuleSetObject> sets = null;
            if (!rule.CheckMainRule(PD, rd => sets = GetUseTicketRuleSet(rule, PD, Ticket)))
            {
                return false;
            }
            // GetUseTicketRuleSet returns either a single place entry or a single range entry, so
            // range is null when the rule defines no ranges.
            RuleCollection range = sets.Select(a => a.ruleCollection).Where(a => a.XF_COLLECTTYPE == "Range").FirstOrDefault();
            if (IsUse)
            {
                // With no range entry, the usable count is 0.
                Qty = range == null ? 0 : range.XF_COUNT;
            }
            else
            {
                // XF_TYPE "1" is a discount ticket and yields XF_DISCOUNT; any other type yields
                // XF_AMOUNT.
                Qty = Ticket.XF_TYPE == "1" ? Ticket.XF_DISCOUNT : Ticket.XF_AMOUNT;
            }
            return true;
        }

        /// <summary>
        /// 核销规则集：店铺（停用的店铺不可用）、业态或通用券；设了金额区间时还要落在区间内
        /// </summary>
        private static List<RuleSetObject> GetUseTicketRuleSet(RuleFlow rule, ParamData PD, XF_TICKET Ticket)
        {
            List<RuleSetObject> none = new List<RuleSetObject>();
            RuleSetObject place = null;
            RuleSetObject store = PD.Store == null ? null : rule.ruleSet.Where(a => a.ruleCollection.XF_COLLECTTYPE == "Store" && a.ruleCollection.XF_NCODE == PD.Store.EB_STOREID).FirstOrDefault();
            if (store != null)
            {
                // A store entry that exists but is not active ("1") rejects the ticket outright,
                // without trying catalog or common use.
                if (store.ruleCollection.XF_ACTIVE != "1")
                {
                    return none;
                }
                place = store;
            }
            else
            {
                place = PD.Catalog == null ? null : rule.ruleSet.Where(a => a.ruleCollection.XF_COLLECTTYPE == "Catalog" && a.ruleCollection.XF_NCODE == PD.Catalog.EB_CATALOGID).FirstOrDefault();
                if (place == null && Ticket.EB_ISCOMMON == "1")
                {
                    // A common ticket (EB_ISCOMMON "1") with no store or catalog match gets a
                    // synthetic entry that carries only the rule id, so it counts as usable
                    // anywhere.
                    place = new RuleSetObject { ruleData = rule.ruleData, ruleCollection = new RuleCollection { XF_RULEID = rule.ruleData.XF_RULEID } };
                }
            }
            if (place == null)
            {
                return none;
            }
            List<RuleSetObject> ranges = rule.ruleSet.Where(a => a.ruleCollection.XF_COLLECTTYPE == "Range").ToList();
            // When the rule has ranges, place only gates entry. The result is then the single
            // in-range entry with the highest lower bound, or empty if RangeAmount falls in none
            // of them.
            if (ranges.Count == 0)
            {
                return new List<RuleSetObject> { place };
            }
            return ranges.Where(a => InRange(a.ruleCollection, PD.RangeAmount)).OrderByDescending(a => ToDecimal(a.ruleCollection.XF_FRMVALUE)).Take(1).ToList();
        }
        #endregion

        #region 公共
        /// <summary>
        /// 某场景的规则，按顺序大者优先
        /// </summary>
        private static List<RuleFlow> GetRules(string PerformType)
        {
            // The cache is shared, so it is filtered under its own lock and copied with ToList.
            // Callers then iterate the copy outside the lock.
            List<IRule> cache = RuleLogic.RuleCache;
            lock (cache)
            {
                return cache.OfType<RuleFlow>().Where(a => a.ruleData.EB_PERFORMTYPE == PerformType).OrderByDescending(a => a.ruleData.XF_SEQ).ToList();
            }
        }

        /// <summary>
        /// 已有次数加上本次 Qty 是否超过上限（Qty 为 0 时已达上限即超过）
        /// </summary>
        private static bool IsOver(Dictionary<string, decimal> Count, string Key, decimal Qty, decimal Limit)
        {
            // A null count dictionary means no limit is checked.
            if (Count == null)
            {
                return false;
            }
            decimal have = Count.ContainsKey(Key) ? Count[Key] : 0;
            // With Qty 0 the question is whether the limit is already reached: have 3 and Limit 3
            // gives true. With a Qty the total must stay within the limit: have 2, Qty 1 and Limit
            // 3 gives 3 > 3, which is false.
            return Qty == 0 ? have >= Limit : have + Qty > Limit;
        }

        /// <summary>
        /// 金额是否落在区间 [XF_FRMVALUE, XF_TOVALUE] 内，上限为空不限
        /// </summary>
        private static bool InRange(RuleCollection RL, decimal Amount)
        {
            // Both bounds are inclusive, and an empty upper bound leaves the range open. From
            // "100" to "" accepts 100 and 10000 but not 99.99.
            return ToDecimal(RL.XF_FRMVALUE) <= Amount && (string.IsNullOrEmpty(RL.XF_TOVALUE) || Amount <= ToDecimal(RL.XF_TOVALUE));
        }

        /// <summary>
        /// A string that is null or fails to parse counts as 0, so a missing lower bound accepts
        /// any non-negative amount.
        /// </summary>
        private static decimal ToDecimal(string Value)
        {
            decimal d = 0;
            decimal.TryParse(Value, out d);
            return d;
        }
        #endregion
    }
}
