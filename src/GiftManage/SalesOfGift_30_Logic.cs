/*
 * Decides whether a member's sales receipts qualify for one spend-and-gift rule and how many gifts
 * they earn, returning that count and filling several ref outputs. It loads the rule through
 * GetSalesOfGift and checks the rule itself: multi-receipt permission, review state and validity
 * window. It then checks each receipt, takes each amount from the bonus ledger and totals them.
 * That total picks the gift levels and the gift count, trims surplus receipts, and feeds the
 * member eligibility and per-member redemption limit checks. Each Validation call pairs a failure
 * condition with a message and code, and the catch block passes any failure on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CRM3_0.Model;
using System.Data;
using EBLibrary;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.MemberManage;
using System.Reflection;
using EB_CORE;
using EBLibrary.Validation;
using EB_CORE.Transform;

namespace VIPCoreLibrary.GiftManage
{
    public static partial class SalesOfGift_30_Logic
    {
        /// <summary>
        /// On success salesdata_list holds only the receipts that count toward the gift,
        /// levelid_list holds the matched levels and salessumamount holds the kept receipts' total.
        /// A wantcount of 0 asks the method to work out the count itself. isget_wantcount defaults
        /// to true, and while it is true the per-member limit checks are skipped entirely.
        /// </summary>
        public static decimal CheckVipGetSalesOfGift(string salesofgiftid, string vipcode, string mallid, string user, DateTime exdatetime, ref List<VIP_SalesOfGift_SalesData> salesdata_list,
            ref List<XF_SALESOFGIFTLEVEL_Info> levelid_list, ref decimal salessumamount, decimal wantcount = 0, bool isget_wantcount = true)
        {
            #region 初始化
            var dataaccess = DBHelper.dataaccess;
            // qty mirrors the gift count for gift type "0" and is used only for the stock check on
            // the matched level; it is never returned.
            decimal qty = 0;
            // The member record is read here and used only later by CheckVIPSalesOfGift.
            var vip = VIPLogic.GetVipBaseInfo(vipcode, mallid);
            // Receipts outside the rule's sales window or store list are gathered here and removed
            // after the loop, because a List cannot be changed while foreach is walking it.
            var excludedsalesdata = new List<VIP_SalesOfGift_SalesData>();
            Validation.CheckExp(String.IsNullOrEmpty(salesofgiftid), String.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "salesofgiftid"), "1009", null);
            Validation.CheckExp(String.IsNullOrEmpty(vipcode), String.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "vipcode"), "1009", null);
            Validation.CheckExp(String.IsNullOrEmpty(mallid), String.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "mallid"), "1009", null);
            Validation.CheckExp(String.IsNullOrEmpty(user), String.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "user"), "1009", null);
            // The receipt list must hold at least one entry; the later Min over amounts needs a
            // non-empty list.
            Validation.ListNullorEmpty(salesdata_list, String.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "salesdata_list"), "1009", null);

            #endregion

            try
            {
                #region 检查满赠信息规则是否能使用

                // The loaded rule carries the header (XF_SALESOFGIFT), its store list and its
                // level list, and all later checks read from it.
                var m = Validation.ObjCheckNull(GetSalesOfGift(salesofgiftid, user), "传入参数有误", "1003", null);

                //检查该该赠单是否允许多张小票一同参与
                Validation.CheckExp(salesdata_list.Count > 1 && m.XF_SALESOFGIFT.XF_ISMULTIPLESHEETS != "1", "该满赠活动不允许多张小票参与", "14036", null);

                //检查满赠规则是否已经审核
                ExtensionMethod.Error(m.XF_SALESOFGIFT.XF_ISREVIEW == "0", "该满赠规则未审核通过", "14004", null);

                // Rule validity is tested against the current clock, while each receipt's sale
                // time is tested separately against the rule's sales window inside the loop.
                Validation.CheckExp(m.XF_SALESOFGIFT.EB_EFFECTDATE > DateTime.Now || m.XF_SALESOFGIFT.EB_EXPIRATIONDATE < DateTime.Now, "该满赠规则不在有效期内", "14005", null);

                #endregion

                #region 检查销售单是否符合参与 且计算小票小计总和

                var totalamount = 0.0m;
                // Receipts are keyed by document, store, till and calendar date. If grouping
                // yields fewer keys than entries, one receipt was passed twice. For example, two
                // entries with the same document, store and till on the same day, even at
                // different times, form one group and the request is rejected.
                Validation.CheckExp(salesdata_list.GroupBy(a => new { a.DocNo, a.StoreId, a.TillId, a.TxDateTime.Date }).Count() != salesdata_list.Count(), "不能用同一单销售多次参与满赠活动", "14027", null);
                foreach (var salesdata in salesdata_list)
                {
                    // After this per-receipt check, the query below treats the receipt as already
                    // used when a gift ledger row exists for it with no parent and no child row
                    // pointing back to it.
                    salesdata.CheckClassEmpty();

                    //检查是否参与了满赠
                    Validation.CheckExp(!String.IsNullOrEmpty(dataaccess.GetStringValue(@"select 1 from  XF_SALESOFGIFTLEDGER_SALESDATA ss1 where XF_DOCNO=? and EB_STOREID=?  and XF_TILLID=?  and XF_TXDATE=?
                    and ss1.XF_PARENT_ID is null
                    and (select count(1) as num from XF_SALESOFGIFTLEDGER_SALESDATA ss2 where ss2.XF_TXDATE=ss1.XF_TXDATE and ss2.EB_STOREID=ss1.EB_STOREID and ss2.XF_TILLID=ss1.XF_TILLID and ss2.XF_DOCNO=ss1.XF_DOCNO and ss2.XF_PARENT_ID=ss1.eb_id) = 0", new List<dsParams>() { new dsParams("XF_DOCNO", salesdata.DocNo), new dsParams("EB_STOREID", salesdata.StoreId), new dsParams("XF_TILLID", salesdata.TillId), new dsParams("XF_TXDATE", salesdata.TxDateTime.Date) }, CommandType.Text)), String.Format("该单销售：{0} 已经进行过满赠了", salesdata.DocNo),
                        "14006", null);

                    //检查小票是否存在退单
                    Validation.CheckExp(new XF_TRANSSALESTOTAL() { XF_PARENT_DOCNO = salesdata.DocNo, XF_PARENT_STOREID = salesdata.StoreId, XF_PARENT_TILLID = salesdata.TillId, XF_PARENT_TXDATE = salesdata.TxDateTime.Date }.Exist(), String.Format("该单销售：{0} 已退单，不能参与满赠活动", salesdata.DocNo), "14007", null);

                    //检查满赠时间是否已经不再时间范围内
                    if (m.XF_SALESOFGIFT.EB_SALES_EFFECTDATE > salesdata.TxDateTime || m.XF_SALESOFGIFT.EB_SALES_EXPIRATIONDATE < salesdata.TxDateTime)
                    {
                        // A receipt sold outside the rule's sales window is not an error; it is
                        // set aside, adds nothing to the total and is dropped from the list after
                        // the loop.
                        excludedsalesdata.Add(salesdata);
                        continue;
                    }

                    //检查门店是否属于该满赠活动的参与门店
                    if (m.XF_SALESOFGIFTSTORE_List.Where(a => a.EB_STOREID == salesdata.StoreId).Count() < 1)
                    {
                        // The same quiet exclusion applies when the receipt's store is not among
                        // the rule's participating stores.
                        excludedsalesdata.Add(salesdata);
                        continue;
                    }

                    // The bonus ledger row for the receipt's date, store, till and document
                    // supplies the amount that counts.
                    var bonusledger = Validation.ObjCheckNull(XF_BONUSLEDGER.Get("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?", NH.getParam(salesdata.TxDateTime.Date, salesdata.StoreId, salesdata.TillId, salesdata.DocNo)), "传入参数有误");

                    if (bonusledger != null)
                    {
                        // The receipt must have been recorded against the same member code that is
                        // claiming the gift.
                        Validation.CheckExp(vipcode != bonusledger.XF_VIPCODE, String.Format("该销售单:{0} 不属于该会员:{1} 的", salesdata.DocNo, vipcode), "4009", null);
                    }

                    // The caller's amount is overwritten with the ledger amount, so the trimming
                    // and sum below use ledger values.
                    salesdata.Amount = bonusledger.XF_AMOUNT;

                    // A zero or negative ledger amount marks a return or refund and is rejected.
                    Validation.CheckExp(salesdata.Amount <= 0, String.Format("退单：{0} 不能参与满赠活动", salesdata.DocNo), "14008", null);

                    totalamount += bonusledger.XF_AMOUNT;
                }

                // Only after this removal does salesdata_list match the receipts summed into
                // totalamount.
                foreach (var item in excludedsalesdata)
                {
                    salesdata_list.Remove(item);
                }
                #endregion

                #region 检查参加满赠活动的金额是否满足

                // Whatever list the caller passed in is replaced, so the output holds only levels
                // matched in this call.
                levelid_list = new List<XF_SALESOFGIFTLEVEL_Info>();

                // At least one level threshold must be at or below the total, or no gift is
                // possible.
                Validation.CheckExp(m.XF_SALESOFGIFTLEVEL_List.Count(a => a.XF_AMOUNT <= totalamount) < 1, "参加满赠活动的金额不满足该满赠活动的金额标准", "14037", null);

                // Levels are walked from the highest threshold down, so the first match is the
                // highest level the spend reaches.
                foreach (var level in m.XF_SALESOFGIFTLEVEL_List.OrderByDescending(a => a.XF_AMOUNT))
                {
                    if (totalamount >= level.XF_AMOUNT)
                    {
                        // Gift type "0" takes only the highest matched level, works out a count
                        // and stops. Every other type fixes the count at 1 and adds each reached
                        // level that still has stock. For example, with levels 100, 200 and 500
                        // and a total of 250, it adds 200 and then 100.
                        if (m.XF_SALESOFGIFT.XF_GIFTTYPE == "0")
                        {
                            // The matched level must have at least one unit of stock before any
                            // count is worked out.
                            Validation.CheckExp(level.EB_QOH < 1, String.Format("金额为：{0}的赠礼类型{1}( 超出库存 )，剩余库存不足", level.XF_AMOUNT, level.XF_SALESOFGIFT_GIFTTYPEDESCI), "14033", null);
                            //计算并检查该满赠规则是否能兑换次数
                            if (wantcount == 0)
                            {
                                // The count is how many times the spend covers the matched level,
                                // with fractions dropped. For example, 250 against a level of 100
                                // gives 2.5, which truncates to 2. qty, checked against the
                                // level's stock, is the count either way.
                                qty = wantcount = Math.Truncate(totalamount / level.XF_AMOUNT * 10 / 10);
                            }
                            else
                            {
                                // A count supplied by the caller is used as given, without
                                // comparing it to what the spend would allow.
                                qty = wantcount;
                            }
                            // Stock must cover the whole count, not just one gift.
                            Validation.CheckExp(level.EB_QOH < qty, String.Format("该满赠活动的金额为：{0}的赠礼剩余库存为 {1} 个，不能再兑换 {2} 个了", level.XF_AMOUNT, level.EB_QOH, (int)qty), "14034", null);

                            levelid_list.Add(level);
                            break;
                        }
                        else
                        {
                            wantcount = 1;

                            if (level.EB_QOH >= wantcount)
                                levelid_list.Add(level);
                        }
                    }
                }
                // Reached only when no reached level of a non-"0" type had stock, since type "0"
                // fails earlier instead.
                Validation.CheckExp(levelid_list.Count < 1, "该满赠活动的库存不足", "14039", null);

                #endregion

                #region 检查金额是否符合满赠要求

                var newsalesdatalist = new List<VIP_SalesOfGift_SalesData>();
                // Trims the receipts when the leftover past the highest matched level could have
                // paid for a whole receipt. For example, with a total of 250 and a top level of
                // 100 the remainder is 50. If the smallest receipt is 40, receipts are taken
                // largest first while the running sum is below the level times the count, 200.
                // So receipts of 120, 90 and 40 keep the 120 and the 90.
                var maxamount = levelid_list.Max(a => a.XF_AMOUNT);
                var remainder = totalamount % maxamount;

                // Trimming is skipped when the remainder is smaller than every receipt, since no
                // whole receipt could then be surplus.
                if (remainder >= salesdata_list.Min(a => a.Amount))
                {
                    var sum = 0.0m;
                    foreach (var item in salesdata_list.OrderByDescending(a => a.Amount))
                    {
                        // The sum is tested before the current receipt is added, so the receipt
                        // that first reaches the limit is still kept. For non-"0" gift types the
                        // count is 1, so the limit is just the highest level's amount.
                        if (sum < maxamount * wantcount)
                        {
                            newsalesdatalist.Add(item);
                        }
                        sum += item.Amount;
                    }
                    // Replacing the ref list hands the trimmed receipts back to the caller.
                    salesdata_list = newsalesdatalist;
                }


                // This can be lower than totalamount when trimming dropped receipts.
                salessumamount = salesdata_list.Sum(a => a.Amount);
                #endregion

                #region 检查会员等级是否符合基本资格

                // Member eligibility is judged at exdatetime, the exchange time passed in, not the
                // current clock.
                var checkeligibility = CheckVIPSalesOfGift(vip, m.XF_SALESOFGIFT, exdatetime);

                Validation.CheckExp(!checkeligibility, "该会员不满足该满赠活动的会员属性标准", "14038", null);

                #endregion

                #region 检查会员满赠是否符合单会员使用限额

                // Per-member limits apply only when the rule's XF_VIPOWN flag is "1" and the
                // caller turned off isget_wantcount.
                if (m.XF_SALESOFGIFT.XF_VIPOWN == "1" && !isget_wantcount)
                {
                    // The member's gift ledger rows with action '1' are loaded, keeping only rows
                    // that no other row names as its parent.
                    var SalesOfGiftLedgerlist = dataaccess.GetTable(@"select s.EB_ID,s.XF_SALESOFGIFTID,s.XF_VIPCODE,s.XF_EXCHANGE_DATETIME,s.XF_SALESOFGIFTTYPEID,s.EB_COUNT from XF_SALESOFGIFTLEDGER s where s.XF_VIPCODE=?  and s.XF_ACTION='1' and (select count(1) as num from XF_SALESOFGIFTLEDGER s1 where s.eb_id=s1.xf_parent_id) = 0", new List<dsParams>() { new dsParams("XF_VIPCODE", vipcode) }, null, CommandType.Text).ToList<XF_SALESOFGIFTLEDGER>();
                    // The rule's type carries its own total, yearly, monthly and daily caps,
                    // checked alongside the rule's caps.
                    var salesofgifttype = XF_SALESOFGIFTTYPE.GetByPK(m.XF_SALESOFGIFT.XF_SALESOFGIFTTYPEID, (System.Enum)null);

                    // This per-day count data feeds only the "can still redeem today" figure in
                    // the error messages, shown as 0 when negative.
                    var lifetime = GetVip_SalesOfGift_CountData(vipcode, salesofgiftid);
                    if (SalesOfGiftLedgerlist != null && SalesOfGiftLedgerlist.Count() > 0)
                    {
                        // Prior redemptions are summed two ways: across every rule of this type,
                        // and for this rule alone.
                        var SalesOfGiftTypecount = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTTYPEID == m.XF_SALESOFGIFT.XF_SALESOFGIFTTYPEID).Sum(b => b.EB_COUNT);
                        var SalesOfGiftcount = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTID == salesofgiftid).Sum(b => b.EB_COUNT);

                        // Each narrower period is checked only when the wider period already has
                        // redemptions. When a period has none, only the requested count against
                        // the rule's daily cap is checked. For example, a type total of 3 with
                        // nothing this year skips the year, month and day sums.
                        if (SalesOfGiftTypecount > 0)
                        {
                            Validation.CheckExp((SalesOfGiftTypecount + wantcount) > salesofgifttype.XF_COUNT_MAX, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠类别的每人可兑换的总数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14017", null);
                            Validation.CheckExp((SalesOfGiftcount + wantcount) > m.XF_SALESOFGIFT.XF_COUNT_MAX, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人可兑换的总数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14018", null);
                            // Year sums compare the exchange date's year with exdatetime's year.
                            var SalesOfGiftTypecount_year = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTTYPEID == m.XF_SALESOFGIFT.XF_SALESOFGIFTTYPEID && b.XF_EXCHANGE_DATETIME.Year == exdatetime.Year).Sum(b => b.EB_COUNT);
                            var SalesOfGiftcount_year = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTID == salesofgiftid && b.XF_EXCHANGE_DATETIME.Year == exdatetime.Year).Sum(b => b.EB_COUNT);

                            if (SalesOfGiftTypecount_year > 0)
                            {
                                Validation.CheckExp((SalesOfGiftTypecount_year + wantcount) > salesofgifttype.XF_COUNT_YEAR, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠类别的每人每年可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14019", null);
                                Validation.CheckExp((SalesOfGiftcount_year + wantcount) > m.XF_SALESOFGIFT.XF_COUNT_YEAR, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每年可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14020", null);
                                // Month sums need both year and month to match, so the same month
                                // of another year is not counted.
                                var SalesOfGiftTypecount_month = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTTYPEID == m.XF_SALESOFGIFT.XF_SALESOFGIFTTYPEID && b.XF_EXCHANGE_DATETIME.Year == exdatetime.Year && b.XF_EXCHANGE_DATETIME.Month == exdatetime.Month).Sum(b => b.EB_COUNT);
                                var SalesOfGiftcount_month = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTID == salesofgiftid && b.XF_EXCHANGE_DATETIME.Year == exdatetime.Year && b.XF_EXCHANGE_DATETIME.Month == exdatetime.Month).Sum(b => b.EB_COUNT);

                                if (SalesOfGiftTypecount_month > 0)
                                {
                                    Validation.CheckExp((SalesOfGiftTypecount_month + wantcount) > salesofgifttype.XF_COUNT_MONTH, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠类别的每人每月可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14021", null);
                                    Validation.CheckExp((SalesOfGiftcount_month + wantcount) > m.XF_SALESOFGIFT.XF_COUNT_MONTH, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每月可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                                    // Day sums compare calendar dates, ignoring time of day.
                                    var SalesOfGiftTypecount_day = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTTYPEID == m.XF_SALESOFGIFT.XF_SALESOFGIFTTYPEID && b.XF_EXCHANGE_DATETIME.Date == exdatetime.Date).Sum(b => b.EB_COUNT);
                                    var SalesOfGiftcount_day = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTID == salesofgiftid && b.XF_EXCHANGE_DATETIME.Date == exdatetime.Date).Sum(b => b.EB_COUNT);

                                    if (SalesOfGiftTypecount_day > 0)
                                    {
                                        Validation.CheckExp((SalesOfGiftTypecount_day + wantcount) > salesofgifttype.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠类别的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14021", null);
                                        Validation.CheckExp((SalesOfGiftcount_day + wantcount) > m.XF_SALESOFGIFT.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                                    }
                                }
                                else
                                    Validation.CheckExp(wantcount > m.XF_SALESOFGIFT.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                            }
                            else
                                Validation.CheckExp(wantcount > m.XF_SALESOFGIFT.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                        }//该类型的满赠活动未兑换过
                        else if (SalesOfGiftcount > 0)
                        {
                            // Reached when no prior rows carry this rule's type but some carry
                            // this rule's id; only the rule's own caps are checked here.
                            Validation.CheckExp((SalesOfGiftcount + wantcount) > m.XF_SALESOFGIFT.XF_COUNT_MAX, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人可兑换的总数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14018", null);
                            var SalesOfGiftcount_year = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTID == salesofgiftid && b.XF_EXCHANGE_DATETIME.Year == exdatetime.Year).Sum(b => b.EB_COUNT);

                            if (SalesOfGiftcount_year > 0)
                            {
                                Validation.CheckExp((SalesOfGiftcount_year + wantcount) > m.XF_SALESOFGIFT.XF_COUNT_YEAR, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每年可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14018", null);
                                var SalesOfGiftcount_month = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTID == salesofgiftid && b.XF_EXCHANGE_DATETIME.Year == exdatetime.Year && b.XF_EXCHANGE_DATETIME.Month == exdatetime.Month).Sum(b => b.EB_COUNT);

                                if (SalesOfGiftcount_month > 0)
                                {
                                    Validation.CheckExp((SalesOfGiftcount_month + wantcount) > m.XF_SALESOFGIFT.XF_COUNT_MONTH, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每月可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                                    var SalesOfGiftcount_day = SalesOfGiftLedgerlist.Where(b => b.XF_SALESOFGIFTID == salesofgiftid && b.XF_EXCHANGE_DATETIME.Date == exdatetime.Date).Sum(b => b.EB_COUNT);
                                    if (SalesOfGiftcount_day > 0)
                                        Validation.CheckExp((SalesOfGiftcount_day + wantcount) > m.XF_SALESOFGIFT.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                                }
                                else
                                    Validation.CheckExp(wantcount > m.XF_SALESOFGIFT.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                            }
                            else
                                Validation.CheckExp(wantcount > m.XF_SALESOFGIFT.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                        }
                        else//该满赠活动没兑换过
                        {
                            // The member has redemptions, but none for this type or this rule, so
                            // only the two daily caps limit the first request.
                            Validation.CheckExp(wantcount > salesofgifttype.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠类别的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14021", null);
                            Validation.CheckExp(wantcount > m.XF_SALESOFGIFT.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                        }
                    }
                    else//没兑换过任何满赠活动
                    {
                        // The member has no qualifying ledger rows at all; the same two daily caps
                        // apply.
                        Validation.CheckExp(wantcount > salesofgifttype.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠类别的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14021", null);
                        Validation.CheckExp(wantcount > m.XF_SALESOFGIFT.XF_COUNT_DAY, String.Format("该会员的所选择的满赠活动兑换数量已超过该满赠活动的每人每日可兑换的数量，今天还可以兑换{0}份", lifetime.Vip_Day_Over_Count < 0 ? 0 : lifetime.Vip_Day_Over_Count), "14022", null);
                    }

                }
                #endregion

                // The returned count is the computed or caller-supplied count for type "0", and 1
                // for every other type.
                return wantcount;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
