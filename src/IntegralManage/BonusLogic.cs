/*
 * Builds the database commands that earn, spend, return and clear member points against pool rows,
 * and separately works out how many points a sale earns. BonusPool_Manage is the hub: it fills
 * missing card data on a ledger row, adds the insert for that row, then sends it to ReturnBonus
 * when it names a parent sale, to GetBonus when positive, or to UseBonus when negative. Earning
 * first pays off negative pool rows, spending draws positive pools that expire soonest, and each
 * spend leaves detail rows that a later return reads to give the points back. The hub and its
 * helpers only append TransParams to a list, while BonusClear and System_AdjustmentBonus run the
 * whole list in one TransRunQuery call. CalculateBonus reads rules, tenders and earlier ledger
 * rows to return an amount and writes nothing.
 */
using CRM3_0.Model;
using EB_CORE;
using EB_CORE.Transform;
using EBLibrary.Validation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.FactoryManage;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.RuleFlowManage;

namespace VIPCoreLibrary.IntegralManage
{
    public static class BonusLogic
    {
        /// <summary>
        /// 积分池管理服务
        /// 积分池管理服务,指的是积分池(SQL)积分明细账(SQL)的管理服务,负责起下面这些事情
        /// 提供积分池积分的 增加、使用 服务
        /// </summary>
        /// <param name="BonusLedger">积分流水账记录</param>
        /// <param name="Vip">会员数据 ,不传会自动补</param>
        /// <param name="Ds">数据访问接口实例,为空自动补</param>
        /// <param name="Start">积分池扣款： 销售开始时间</param>
        /// <param name="End">积分池扣款 销售结束时间</param>
        /// <returns>相应的积分账 </returns>
        public static List<TransParams> BonusPool_Manage(XF_BONUSLEDGER BonusLedger, Vip_BaseData Vip = null, DataAccess Ds = null, DateTime? Start = null, DateTime? End = null, DateTime? BonusRule_ExpiryDate = null, DateTime? Parent_BonueRuleExDateTime = null)
        {
            // The running total that the other overload reports through ref lives only in this
            // local, so callers of this overload get the command list alone.
            Decimal Bonus = 0;
            return BonusPool_Manage(BonusLedger, ref Bonus, Vip, Ds, Start, End, BonusRule_ExpiryDate, Parent_BonueRuleExDateTime);
        }




        /// <summary>
        /// 积分池管理服务
        /// 积分池管理服务,指的是积分池(SQL)积分明细账(SQL)的管理服务,负责起下面这些事情
        /// 提供积分池积分的 增加、使用 服务
        /// </summary>
        /// <param name="BonusLedger">积分流水账记录</param>
        /// <param name="Vip">会员数据 ,不传会自动补</param>
        /// <param name="Ds">数据访问接口实例,为空自动补</param>
        /// <param name="Start">积分池扣款： 销售开始时间</param>
        /// <param name="End">积分池扣款 销售结束时间</param>
        /// <returns>相应的积分账 </returns>
        public static List<TransParams> BonusPool_Manage(XF_BONUSLEDGER BonusLedger, ref decimal Bonus, Vip_BaseData Vip = null, DataAccess Ds = null, DateTime? Start = null, DateTime? End = null, DateTime? BonusRule_ExpiryDate = null, DateTime? Parent_BonueRuleExDateTime = null)
        {

            if (Ds == null) Ds = DBHelper.dataaccess;
            List<TransParams> Result = new List<TransParams>();
            // The null check has to run before the two field checks, because those read fields of
            // the ledger itself.
            Validation.CheckExp(BonusLedger == null, "积分流水记录不能为空", "3001");
            Validation.CheckExp(string.IsNullOrEmpty(BonusLedger.XF_ACTION), "该积分流水记录操作类型不能为空", "3003");
            Validation.CheckExp(string.IsNullOrEmpty(BonusLedger.XF_VIPCODE), "会员号不能为空", "2007");

            if (Vip == null)
            {
                // Vip is read below through Vip.XF_VIPCARD and handed on to ReturnBonus and
                // UseBonus, so a null Vip is always replaced by a lookup on the ledger's member
                // code, mall and circle.
                Vip = VIPLogic.GetVipBaseInfo(BonusLedger.XF_VIPCODE, BonusLedger.EB_MALLID, BonusLedger.EB_CIRCLEID, true);
            }
            // If either the grade or the card number is empty, both are overwritten from the
            // member's card, so a ledger that fills only one of them gets the card's pair.
            if (string.IsNullOrEmpty(BonusLedger.XF_GRADE) || string.IsNullOrEmpty(BonusLedger.XF_VIPCARDNO))
            {
                BonusLedger.XF_GRADE = Vip.XF_VIPCARD.XF_GRADE;
                BonusLedger.XF_VIPCARDNO = Vip.XF_VIPCARD.XF_VIPCARDNO;
            }
            // The circle always comes from the card and overrides any value the caller set, and
            // every pool query in GetBonus and UseBonus filters on it.
            BonusLedger.EB_CIRCLEID = Vip.XF_VIPCARD.EB_CIRCLEID;
            // The ledger insert commands go into the list before any pool commands that the paths
            // below add.
            Result.AddRange(TransFactory.XF_BONUSLEDGER_Create(BonusLedger));
           
            // A rule row is written only when a rule code is set; with no rule expiry passed, its
            // expiry is DateTime.MinValue.
            if (!string.IsNullOrEmpty(BonusLedger.EB_RULECODE))
            {
                //解释规则炒积分包
                Result.AddRange(TransFactory.XF_BONUSLEDGER_BONUSRULE_Create(new XF_BONUSLEDGER_BONUSRULE
                {
                    EB_CIRCLEID = BonusLedger.EB_CIRCLEID,
                    XF_AMOUNT = BonusLedger.XF_AMOUNT,
                    XF_BONUSLEDGERID = BonusLedger.XF_BONUSLEDGERID,
                    XF_DOCNO = BonusLedger.XF_DOCNO,
                    XF_GRADE = BonusLedger.XF_GRADE,
                    XF_VIPCODE = BonusLedger.XF_VIPCODE,
                    XF_REMARK = BonusLedger.XF_REMARK,
                    XF_TILLID = BonusLedger.XF_TILLID,
                    XF_TRANSACTIONID = BonusLedger.XF_TRANSACTIONID,
                    XF_TXDATE = BonusLedger.XF_TXDATE,
                    XF_TXDATETIME = BonusLedger.XF_TXDATETIME,
                    XF_PARENT_DOCNO = BonusLedger.XF_PARENT_DOCNO,
                    XF_PARENT_STOREID = BonusLedger.XF_PARENT_STOREID,
                    XF_PARENT_TILLID = BonusLedger.XF_PARENT_TILLID,
                    XF_PARENT_TXDATE = BonusLedger.XF_PARENT_TXDATE,
                    XF_VIPCARDNO = BonusLedger.XF_VIPCARDNO,
                    EB_EXPIRYDATE = BonusRule_ExpiryDate.HasValue ? BonusRule_ExpiryDate.Value : DateTime.MinValue,
                    EB_CREATE_DATETIME = BonusLedger.EB_CREATE_DATETIME,
                    EB_CREATEBY = BonusLedger.EB_CREATEBY,
                    EB_MALLID = BonusLedger.EB_MALLID,
                    EB_STOREID = BonusLedger.EB_STOREID,
                    EB_RULEBONUS = BonusLedger.EB_RULEBONUS,
                    EB_RULECODE = BonusLedger.EB_RULECODE,
                    XF_PARENT_TRANSACTIONID = BonusLedger.XF_PARENT_TRANSACTIONID
                }));
            }

            #region 退货里面的积分包括发券原样退回
            // The return path is taken only when parent document, store, till and a non-minimum
            // parent date are all present; a ledger missing any one of them is handled as an
            // ordinary earn or spend.
            if (!string.IsNullOrEmpty(BonusLedger.XF_PARENT_DOCNO) && !string.IsNullOrEmpty(BonusLedger.XF_PARENT_STOREID) && !string.IsNullOrEmpty(BonusLedger.XF_PARENT_TILLID) && BonusLedger.XF_PARENT_TXDATE != DateTime.MinValue)
            {
                // ReturnBonus adds to the caller's Bonus through ref, except when no original row
                // is found, where it sets Bonus to the ledger amount.
                ReturnBonus(ref Result, BonusLedger, Vip, ref Bonus);
            }
            #endregion
            #region 销售的积分包括使用积分扣款
            else //如果处于普通积分操作或销售状态
            {
                // Bonus is taken before GetBonus runs, because GetBonus lowers Ledger.XF_BONUS in
                // place while it pays off negative pools, and the caller still gets the full
                // amount.
                Bonus = BonusLedger.XF_BONUS;
                if (BonusLedger.XF_BONUS != 0)
                {

                    // A zero amount gets past this point with only the ledger row and any rule row
                    // in the list.
                    if (BonusLedger.XF_BONUS > 0)
                    {
                        GetBonus(ref Result, BonusLedger, BonusRule_ExpiryDate);
                    }
                    else
                    {
                        UseBonus(ref Result, BonusLedger, Vip, Start, End, Parent_BonueRuleExDateTime);
                    }
                }
            }
            #endregion
            return Result;
        }

        /// <summary>
        /// Gives back the points of an earlier transaction: it finds the original ledger rows
        /// through the parent transaction id, reverses their point packages, then credits pools
        /// with the amounts the original sale used, less the amount carried on the return ledger.
        /// </summary>
        static void ReturnBonus(ref List<TransParams> _Transparams, XF_BONUSLEDGER Ledger, Vip_BaseData vip, ref decimal FinalBonus)
        {

            // Only rows with action 'N' whose transaction id equals the return's parent
            // transaction id count as originals.
            string Sql = "XF_ACTION='N' and XF_TRANSACTIONID=?";

            List<XF_BONUSLEDGER> X = XF_BONUSLEDGER.GetList(Sql, NH.getParam(Ledger.XF_PARENT_TRANSACTIONID));
            if (X != null && X.Count > 0)
            {
                foreach (XF_BONUSLEDGER x in X)
                {


                    //扣除原赠送的积分包
                    _Transparams.AddRange(BonusWorthLogic.ReturnBonusWorth_TransactionId_ReturnTransParams(x, Ledger));



                    #region 将积分退回原处
                    // Pools are credited only for originals that carry a transaction id; others
                    // get just the package reversal above.
                    if (!string.IsNullOrEmpty(x.XF_TRANSACTIONID))
                    {
                        string Sql_ = "XF_DOCNO=? and XF_TXDATETIME=? and EB_STOREID=? and XF_TILLID=? and XF_VIPCODE=?";
                        // These are the detail rows that UseBonus wrote for the original sale,
                        // found by its document, time, store, till and member code.
                        List<XF_BONUSPOOL_DETAIL> bls = XF_BONUSPOOL_DETAIL.GetList(Sql_, NH.getParam(x.XF_DOCNO, x.XF_TXDATETIME, x.EB_STOREID, x.XF_TILLID, x.XF_VIPCODE));

                        // The remainder starts at the return ledger's own amount, which is netted
                        // against the used points. Example: remainder -30 and details -20 then
                        // -50: the first flips to 20, -30+20=-10 is not above zero, so the
                        // remainder becomes -10 and nothing is credited; the second flips to 50,
                        // -10+50=40, so 40 goes back and FinalBonus grows by 40.
                        decimal _RemindBonus = Ledger.XF_BONUS;
                        //退回原积分池
                        if (bls.Count > 0)
                        {
                            foreach (XF_BONUSPOOL_DETAIL l in bls)
                            {
                                // Detail rows store a spend as a negative amount; the sign flip
                                // turns it into the amount to give back.
                                l.XF_BONUS = -l.XF_BONUS;
                                // While the remainder absorbs the whole detail, that detail
                                // credits nothing.
                                if (_RemindBonus + l.XF_BONUS <= 0)
                                {
                                    //超坑
                                    _RemindBonus += l.XF_BONUS;
                                    continue;
                                }
                                else
                                {
                                    // The first detail that carries the total above zero credits
                                    // only the excess. Once the remainder is zero, each later
                                    // detail passes the test and is credited in full.
                                    l.XF_BONUS = l.XF_BONUS + _RemindBonus;
                                    _RemindBonus = 0;
                                    //退成功结束退回
                                    FinalBonus += Math.Abs(l.XF_BONUS);
                                    // A detail with no pool id is the shortfall row that UseBonus
                                    // wrote when the member went negative. No pool row exists to
                                    // credit, so a new pool row gives the amount back, which
                                    // cancels the negative pool row of that debt.
                                    if (string.IsNullOrEmpty(l.XF_BONUSPOOL_ID))
                                    {
                                        XF_BONUSPOOL B = new XF_BONUSPOOL
                                        {
                                            EB_EFFECTDATE = DateTime.MinValue,
                                            EB_EXPIRYDATE = l.EB_EXPIRYDATE,
                                            EB_LASTMODIFY_DATETIME = DateTime.Now,
                                            XF_BONUS = l.XF_BONUS,
                                            EB_MALLID = l.EB_ORIGINMALLID,
                                            XF_VIPCODE = Ledger.XF_VIPCODE,
                                            EB_CIRCLEID = l.EB_CIRCLEID,
                                            XF_REASONCODE = l.XF_REASONCODE,
                                            XF_BONUS_ORI = l.XF_BONUS,
                                            EB_CREATE_DATETIME = DateTime.Now,
                                            EB_ID = Helper.GetSingleUniqueKey(false)
                                        };

                                        // The new row has EB_EFFECTDATE DateTime.MinValue, so it
                                        // is effective at once, and it keeps the detail's expiry.
                                        _Transparams.AddRange(TransFactory.XF_BONUSPOOL_Create(B));
                                    }
                                    else
                                    {
                                        //退回原积分池记录
                                        _Transparams.Add(new TransParams("update XF_BONUSPOOL set XF_BONUS=XF_BONUS+?,EB_LASTMODIFY_DATETIME=? where EB_ID=?", new List<dsParams>
                                        {
                                            new dsParams("XF_BONUS", Math.Abs(l.XF_BONUS)),
                                            new dsParams("EB_LASTMODIFY_DATETIME", DateTime.Now),
                                            new dsParams("EB_ID", l.XF_BONUSPOOL_ID)
                                        }, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));
                                    }
                                }
                            }

                        }
                        else
                        {
                            // With no detail rows, one new pool row holds the original's absolute
                            // amount plus the return ledger's amount. Example: original -70 and
                            // return ledger -30 give a row and FinalBonus growth of 40, with
                            // XF_BONUS_ORI 70.
                            XF_BONUSPOOL B = new XF_BONUSPOOL
                            {
                                EB_EFFECTDATE = Ledger.EB_EFFECTDATE,
                                EB_EXPIRYDATE = Ledger.EB_EXPIRYDATE,
                                EB_LASTMODIFY_DATETIME = DateTime.Now,
                                XF_BONUS = Math.Abs(x.XF_BONUS) + Ledger.XF_BONUS,
                                EB_MALLID = Ledger.EB_MALLID,
                                XF_VIPCODE = Ledger.XF_VIPCODE,
                                EB_CIRCLEID = Ledger.EB_CIRCLEID,
                                XF_REASONCODE = Ledger.XF_REASONCODE,
                                XF_BONUS_ORI = Math.Abs(x.XF_BONUS),
                                EB_CREATE_DATETIME = DateTime.Now,
                                EB_ID = Helper.GetSingleUniqueKey(false)
                            };
                            FinalBonus += Math.Abs(x.XF_BONUS) + Ledger.XF_BONUS;
                            _Transparams.AddRange(TransFactory.XF_BONUSPOOL_Create(B));
                        }


                    }
                    #endregion
                }


            }
            else
            {
                //找不到原积分账记录信息
                FinalBonus = Ledger.XF_BONUS;
                // With no original found, the return is handled as a plain spend of
                // Ledger.XF_BONUS over the member's current pools, using the query that is not
                // bounded by dates. A zero or positive amount leaves nothing for UseBonus to
                // deduct, so no pool change is added.
                UseBonus(ref _Transparams, Ledger, vip, null, null);

            }

        }

        #region 积分增加
        /// <summary>
        /// Adds earned points: negative pool rows of the member in this circle are paid off first,
        /// and only what remains becomes a new positive pool row. Ledger.XF_BONUS is reduced in
        /// place as debts are cleared.
        /// </summary>
        static void GetBonus(ref List<TransParams> _Transparams, XF_BONUSLEDGER Ledger, DateTime? BonusRule_ExpiryDate = null)
        {


            if (Ledger.XF_BONUS > 0)
            {
                //积分池表
                List<XF_BONUSPOOL> L = XF_BONUSPOOL.GetList("XF_VIPCODE=? and XF_BONUS<0 and EB_CIRCLEID=?", NH.getParam(Ledger.XF_VIPCODE, Ledger.EB_CIRCLEID));
                // Debts are cleared oldest first, ordered by creation time and then by expiry.
                List<XF_BONUSPOOL> bs = L.OrderBy(a => a.EB_CREATE_DATETIME).ThenBy(a => a.EB_EXPIRYDATE).ToList();
                //先抵扣负积分
                if (bs != null && bs.Count > 0)
                {
                    decimal _nB = 0;

                    foreach (var b in bs)
                    {
                        // A debt smaller than the points left is cleared in full. Example: debts
                        // -20 and -50 with +30 earned: the first goes to zero and leaves 10, the
                        // second takes the 10 and stays at -40, and no new row is made.
                        if (Ledger.XF_BONUS > Math.Abs(b.XF_BONUS))
                        {
                            _nB = b.XF_BONUS;
                            b.XF_BONUS = 0;

                            // The update adds the debt's size to the stored value rather than
                            // setting it, so the row ends at zero relative to what is stored when
                            // the command runs.
                            _Transparams.Add(new TransParams("update XF_BONUSPOOL set XF_BONUS=XF_BONUS+?,EB_LASTMODIFY_DATETIME=? where EB_ID=?", NH.getParam(-_nB, DateTime.Now, b.EB_ID)));
                            Ledger.XF_BONUS += Decimal.Round(_nB, 2);
                        }
                        else if (Ledger.XF_BONUS <= Math.Abs(b.XF_BONUS))
                        {
                            // The last debt touched takes all remaining points and may stay
                            // negative; the loop stops because nothing is left.
                            b.XF_BONUS += Decimal.Round(Ledger.XF_BONUS, 2);
                            _Transparams.Add(new TransParams("update XF_BONUSPOOL set XF_BONUS=XF_BONUS+?,EB_LASTMODIFY_DATETIME=? where EB_ID=?", NH.getParam(Decimal.Round(Ledger.XF_BONUS, 2), DateTime.Now, b.EB_ID)));
                            Ledger.XF_BONUS = 0;

                            break;
                        }
                    }

                    // Example: +100 against debts -20 and -50 leaves 30 for a new row. In this
                    // branch the rule share is not split into its own row, and the whole remainder
                    // keeps the ledger's expiry.
                    if (Ledger.XF_BONUS > 0)
                    {
                        XF_BONUSPOOL B = new XF_BONUSPOOL
                        {
                            EB_EFFECTDATE = Ledger.EB_EFFECTDATE,
                            EB_EXPIRYDATE = Ledger.EB_EXPIRYDATE,
                            EB_LASTMODIFY_DATETIME = DateTime.Now,
                            XF_BONUS = Decimal.Round(Ledger.XF_BONUS, 2),
                            EB_MALLID = Ledger.EB_MALLID,
                            XF_VIPCODE = Ledger.XF_VIPCODE,
                            EB_CIRCLEID = Ledger.EB_CIRCLEID,
                            XF_REASONCODE = Ledger.XF_REASONCODE,
                            XF_BONUS_ORI = Decimal.Round(Ledger.XF_BONUS, 2)
                        };
                        _Transparams.AddRange(TransFactory.XF_BONUSPOOL_Create(B));
                    }
                }
                else
                {
                    // With no debts, the ledger amount less the rule share goes to a row with the
                    // ledger's expiry. Example: 15 earned with a rule share of 5 gives a row of
                    // 10.
                    XF_BONUSPOOL B = new XF_BONUSPOOL
                    {
                        EB_EFFECTDATE = Ledger.EB_EFFECTDATE,
                        EB_EXPIRYDATE = Ledger.EB_EXPIRYDATE,
                        EB_LASTMODIFY_DATETIME = DateTime.Now,
                        XF_BONUS = Decimal.Round(Ledger.XF_BONUS - Ledger.EB_RULEBONUS, 2),
                        EB_MALLID = Ledger.EB_MALLID,
                        XF_VIPCODE = Ledger.XF_VIPCODE,
                        EB_CIRCLEID = Ledger.EB_CIRCLEID,
                        XF_REASONCODE = Ledger.XF_REASONCODE,
                        XF_BONUS_ORI = Decimal.Round(Ledger.XF_BONUS - Ledger.EB_RULEBONUS, 2)
                    };

                    _Transparams.AddRange(TransFactory.XF_BONUSPOOL_Create(B));

                    // The rule share gets its own row with the rule's expiry only when that expiry
                    // was passed and the share is above zero.
                    if (BonusRule_ExpiryDate.HasValue && Ledger.EB_RULEBONUS > 0)
                    {
                        XF_BONUSPOOL B_ = new XF_BONUSPOOL
                        {
                            EB_EFFECTDATE = Ledger.EB_EFFECTDATE,
                            EB_EXPIRYDATE = BonusRule_ExpiryDate.Value,
                            EB_LASTMODIFY_DATETIME = DateTime.Now,
                            XF_BONUS = Decimal.Round(Ledger.EB_RULEBONUS, 2),
                            EB_MALLID = Ledger.EB_MALLID,
                            XF_VIPCODE = Ledger.XF_VIPCODE,
                            EB_CIRCLEID = Ledger.EB_CIRCLEID,
                            XF_REASONCODE = Ledger.XF_REASONCODE,
                            XF_BONUS_ORI = Decimal.Round(Ledger.EB_RULEBONUS, 2)
                        };
                        _Transparams.AddRange(TransFactory.XF_BONUSPOOL_Create(B_));
                    }


                }
            }
        }

        #endregion

        #region 积分使用

        /// <summary>
        /// Deducts points: it loads the member's usable pools soonest expiring first, checks the
        /// balance against the LessBonus system setting, then takes the amount pool by pool,
        /// writing a detail row and a relative update for each. When negative balances are allowed
        /// and the pools fall short, the shortfall is written as a negative pool row and a detail
        /// row with no pool id.
        /// </summary>
        static void UseBonus(ref List<TransParams> _Transparams, XF_BONUSLEDGER Ledger, Vip_BaseData Vip, DateTime? Start, DateTime? End, DateTime? Parent_BonueRuleExDateTime = null)
        {
            DataAccess Ds = DBHelper.dataaccess;
            decimal _NeedTransBonus = 0;
            decimal _NeedTransBonusNeg = 0;
            List<XF_BONUSPOOL> bs = new List<XF_BONUSPOOL>();

            //扣款
            #region 从销售开始时间到结束时间产生的积分坑
            if (Start.HasValue && End.HasValue && Ledger.XF_ACTION == "R")
            {
                //中途修改资料生成的 
                if (Vip.XF_VIPMERGE_LIST.Count > 0)
                {
                    // One placeholder is added per merged member code, and the parameters must
                    // follow the SQL order: start, end, main code, merged codes, the two current
                    // times, then the circle.
                    string _VipCodeMarks = "?";
                    // The range runs from the start date at midnight up to, but not including,
                    // midnight after the end date, so the whole end day is covered.
                    List<dsParams> _Params = new List<dsParams> { new dsParams("", Start.Value.Date), new dsParams("", End.Value.Date.AddDays(1)), new dsParams("", Vip.XF_VIP.XF_VIPCODE) };
                    foreach (XF_VIPMERGELIST _li in Vip.XF_VIPMERGE_LIST)
                    {
                        _VipCodeMarks += ",?";
                        _Params.Add(new dsParams("", _li.XF_BEMERGEVIPCODE));
                    }
                    // These two current times are the expiry and effect limits that come after the
                    // IN list in the SQL.
                    _Params.Add(new dsParams("", DateTime.Now));
                    _Params.Add(new dsParams("", DateTime.Now));
                    _Params.Add(new dsParams("EB_CIRCLEID", Ledger.EB_CIRCLEID));
                    // This query keeps only positive, effective and unexpired rows, so the balance
                    // computed from it is never negative.
                    bs = Ds.GetTable(string.Format(@"select * from XF_bonuspool where EB_CREATE_DATETIME >=?  and EB_CREATE_DATETIME <? and xf_vipcode in ({0}) and  eb_expirydate>=? and EB_EFFECTDATE<=? and xf_bonus>0 and EB_CIRCLEID=?", _VipCodeMarks), _Params).ToList<XF_BONUSPOOL>().OrderBy(a => a.EB_EXPIRYDATE).ThenBy(a => a.EB_CREATE_DATETIME).ToList();
                }
                //中途没有修改资料生成的默认用法
                else
                {
                    bs = Ds.GetTable("select * from XF_bonuspool where EB_CREATE_DATETIME >=?  and EB_CREATE_DATETIME <? and xf_vipcode=? and  eb_expirydate>=? and EB_EFFECTDATE<=? and xf_bonus>0 and EB_CIRCLEID=?", new List<dsParams> { new dsParams("", Start.Value.Date), new dsParams("", End.Value.Date.AddDays(1)), new dsParams("", Ledger.XF_VIPCODE), new dsParams("", DateTime.Now), new dsParams("", DateTime.Now), new dsParams("EB_CIRCLEID", Ledger.EB_CIRCLEID) }).ToList<XF_BONUSPOOL>().OrderBy(a => a.EB_EXPIRYDATE).ThenBy(a => a.EB_CREATE_DATETIME).ToList();
                }
            }
            #endregion
            //非退货的积分扣款
            else
            {
                //中途修改资料生成的 
                if (Vip.XF_VIPMERGE_LIST.Count > 0)
                {
                    string _VipCodeMarks = "?";
                    // The expiry cut-off is the parent rule's expiry when one is given, otherwise
                    // the current time, so only pools expiring after it are used.
                    List<dsParams> _Params = new List<dsParams> { new dsParams("eb_expirydate", Parent_BonueRuleExDateTime.HasValue ? Parent_BonueRuleExDateTime : DateTime.Now), new dsParams("", DateTime.Now), new dsParams("", Vip.XF_VIP.XF_VIPCODE) };
                    foreach (XF_VIPMERGELIST _li in Vip.XF_VIPMERGE_LIST)
                    {
                        _VipCodeMarks += ",?";
                        _Params.Add(new dsParams("", _li.XF_BEMERGEVIPCODE));
                    }
                    _Params.Add(new dsParams("EB_CIRCLEID", Ledger.EB_CIRCLEID));
                    // These queries have no xf_bonus>0 filter, so negative rows count in the
                    // balance and can trigger the already-negative check.
                    bs = Ds.GetTable(string.Format(@"select * from XF_BONUSPOOL where eb_expirydate > ?  and EB_EFFECTDATE<=?  and xf_vipcode in ({0}) and xf_bonus>0 and EB_CIRCLEID=?", _VipCodeMarks), _Params).ToList<XF_BONUSPOOL>().OrderBy(a=>a.EB_EXPIRYDATE).ThenBy(a => a.EB_CREATE_DATETIME).ToList();
                }
                //中途没有修改资料生成的默认用法
                else
                {
                    bs = Ds.GetTable("select * from XF_BONUSPOOL where eb_expirydate > ? and EB_EFFECTDATE<=? and xf_vipcode = ? and EB_CIRCLEID=?", new List<dsParams> { new dsParams("eb_expirydate", Parent_BonueRuleExDateTime.HasValue ? Parent_BonueRuleExDateTime : DateTime.Now), new dsParams("", DateTime.Now), new dsParams("xf_vipcode", Ledger.XF_VIPCODE), new dsParams("EB_CIRCLEID", Ledger.EB_CIRCLEID) }).ToList<XF_BONUSPOOL>().OrderBy(a => a.EB_EXPIRYDATE).ThenBy(a => a.EB_CREATE_DATETIME).ToList();
                }
            }

            // This balance includes only the rows the query above returned.
            //会员剩余积分
            decimal _Bonus = bs.Sum(a => a.XF_BONUS);

            //判断是否会员是否允许负积分及其他规则 
            var _LessBonusParam = Public.Query_SysparamBySql(new List<MemoryCondition> {new MemoryCondition{Field="STR_KEY",Operator=MOperator.StrEqual,value="LessBonus"} }, null).FirstOrDefault();
            // A missing LessBonus setting counts as "0", which forbids negative balances.
            string _en = "0";
            if (_LessBonusParam != null)
            {
                _en = _LessBonusParam.STR_VALUE;
            }
            if (Ledger.XF_BONUS < 0)
            {
                // Only "0" and "1" are accepted as setting values.
                Validation.CheckExp(_en != "0" && _en != "1", "系统参数异常");
                //不允许负积分
                if (_en == "0")
                {
                    Validation.CheckExp(_Bonus < 0, "该会员已经是负积分，不能再扣减积分", "3014");
                    Validation.CheckExp(_Bonus + Ledger.XF_BONUS < 0, "积分不足", "3007");
                    // In this mode the checks above ensure the pools cover the whole amount, so no
                    // shortfall row is made.
                    _NeedTransBonus = Ledger.XF_BONUS;
                }
                //允许负积分
                else if (_en == "1")
                {
                    //退货场景
                    Validation.CheckExp(_Bonus < 0 && Ledger.XF_ACTION!="T", "该会员已经是负积分，不能再扣减积分", "3014");
                    // Example: balance 50 and ledger -80 give a need of -80 and a shortfall of
                    // -30, so a negative ledger row of -30 is written.
                    _NeedTransBonus = Ledger.XF_BONUS;
                    _NeedTransBonusNeg = Ledger.XF_BONUS + _Bonus;
                    if (_NeedTransBonusNeg < 0)
                    {
                        XF_BONUSPOOL_NEGATIVELEDGER R = new XF_BONUSPOOL_NEGATIVELEDGER
                       {
                           XF_TXDATE = Ledger.XF_TXDATE,
                           XF_TXDATETIME = Ledger.XF_TXDATETIME,
                           XF_VIPCODE = Ledger.XF_VIPCODE,
                           XF_DOCNO = Ledger.XF_DOCNO,
                           EB_MALLID = Ledger.EB_MALLID,
                           XF_TILLID = Ledger.XF_TILLID,
                           EB_STOREID = Ledger.EB_STOREID,
                           EB_CRATEBY = Ledger.EB_CREATEBY,
                           EB_CREATE_DATETIME = Ledger.EB_CREATE_DATETIME,
                           EB_LASTMODIFYBY = Ledger.EB_LASTMODIFYBY,
                           EB_LASTMODIFY_DATETIME = Ledger.EB_LASTMODIFY_DATETIME,
                           XF_BONUS = _NeedTransBonusNeg,
                           XF_GRADE = Vip.XF_VIPCARD.XF_GRADE,
                           XF_VIPCARDNO = Vip.XF_VIPCARD.XF_VIPCARDNO,
                           XF_ACTION = Ledger.XF_ACTION,
                           XF_REASONCODE = Ledger.XF_REASONCODE,
                           EB_CIRCLEID = Ledger.EB_CIRCLEID
                       };

                        _Transparams.Add(R.GetAddTransParam());
                    }
                }
            }
            // The need is kept as a positive amount from here on; for a zero or positive ledger it
            // is zero and the loop below changes nothing.
            _NeedTransBonus = Math.Abs(_NeedTransBonus);
            bool _Covered = false;
            // Zero or negative rows from the open-ended queries are skipped, so only positive
            // pools are drawn.
            foreach (XF_BONUSPOOL b in bs.Where(a => a.XF_BONUS > 0))
            {
                // A pool smaller than the need is emptied. Continuing the example with pools 20
                // and 30: both are emptied, details -20 and -30 are written, and 30 is still
                // needed after the loop.
                if (_NeedTransBonus > b.XF_BONUS)
                {


                    XF_BONUSPOOL_DETAIL BL = new XF_BONUSPOOL_DETAIL
                    {
                        EB_EXPIRYDATE = b.EB_EXPIRYDATE,
                        XF_BONUS = -b.XF_BONUS,
                        EB_MALLID = Ledger.EB_MALLID,
                        XF_TXDATETIME = Ledger.XF_TXDATETIME,
                        XF_VIPCODE = Ledger.XF_VIPCODE,
                        XF_DOCNO = Ledger.XF_DOCNO,
                        EB_STOREID = Ledger.EB_STOREID,
                        XF_TILLID = Ledger.XF_TILLID,
                        XF_REASONCODE = b.XF_REASONCODE,
                        EB_ORIGINMALLID = b.EB_MALLID,
                        EB_CIRCLEID = Ledger.EB_CIRCLEID,
                        XF_BONUSPOOL_ID = b.EB_ID,
                        XF_BONUSLEDGERID = Ledger.XF_BONUSLEDGERID
                    };
                    _Transparams.AddRange(TransFactory.XF_BONUSPOOL_DETAIL_Create(BL));//积分使用记录
                    _NeedTransBonus -= b.XF_BONUS;  //使用积分=使用积分-可用积分
                    b.XF_BONUS = 0;//值为0的原因是为了下次找不到了
                    // Taken off the row as stored, so a second deduction from it in one transaction counts too.
                    _Transparams.Add(new TransParams("update XF_BONUSPOOL set XF_BONUS=XF_BONUS+?,EB_LASTMODIFY_DATETIME=? where EB_ID=?", NH.getParam(BL.XF_BONUS, DateTime.Now, b.EB_ID)));
                }
                else if ((_NeedTransBonus <= b.XF_BONUS))
                {
                    // A need of zero writes nothing and the loop simply runs on.
                    if (_NeedTransBonus > 0)
                    {
                        XF_BONUSPOOL_DETAIL BL = new XF_BONUSPOOL_DETAIL
                        {
                            EB_EXPIRYDATE = b.EB_EXPIRYDATE,
                            XF_BONUS = -_NeedTransBonus,
                            EB_MALLID = Ledger.EB_MALLID,
                            XF_TXDATETIME = Ledger.XF_TXDATETIME,
                            XF_VIPCODE = Ledger.XF_VIPCODE,
                            XF_DOCNO = Ledger.XF_DOCNO,
                            EB_STOREID = Ledger.EB_STOREID,
                            XF_TILLID = Ledger.XF_TILLID,
                            EB_ORIGINMALLID = b.EB_MALLID,
                            EB_CIRCLEID = Ledger.EB_CIRCLEID,
                            XF_REASONCODE = b.XF_REASONCODE,
                            XF_BONUSPOOL_ID = b.EB_ID,
                            XF_BONUSLEDGERID = Ledger.XF_BONUSLEDGERID
                        };
                        _Transparams.AddRange(TransFactory.XF_BONUSPOOL_DETAIL_Create(BL));

                        // The in-memory pool is lowered too, although the stored row changes only
                        // through the relative update that follows.
                        b.XF_BONUS -= _NeedTransBonus;
                        _Transparams.Add(new TransParams("update XF_BONUSPOOL set XF_BONUS=XF_BONUS+?,EB_LASTMODIFY_DATETIME=? where EB_ID=?", NH.getParam(BL.XF_BONUS, DateTime.Now, b.EB_ID)));
                        _NeedTransBonus = 0;
                        // _Covered is set only when the pools covered the whole amount.
                        _Covered = true;
                        break;
                    }

                }
            }

            // Example: the 30 still needed becomes a detail row of -30 and a new pool row of -30,
            // which GetBonus later pays off and ReturnBonus can give back through the detail row
            // with no pool id.
            if (_NeedTransBonusNeg < 0 && !_Covered)
            {
                // The detail's DateTime.MaxValue expiry is carried over to the pool row that
                // ReturnBonus makes when it gives this amount back.
                XF_BONUSPOOL_DETAIL BL = new XF_BONUSPOOL_DETAIL
                    {
                        EB_EXPIRYDATE = DateTime.MaxValue,
                        XF_BONUS = _NeedTransBonusNeg,
                        EB_MALLID = Ledger.EB_MALLID,
                        XF_TXDATETIME = Ledger.XF_TXDATETIME,
                        XF_VIPCODE = Ledger.XF_VIPCODE,
                        XF_DOCNO = Ledger.XF_DOCNO,
                        EB_STOREID = Ledger.EB_STOREID,
                        XF_TILLID = Ledger.XF_TILLID,
                        EB_ORIGINMALLID = Ledger.EB_MALLID,
                        EB_CIRCLEID = Ledger.EB_CIRCLEID,
                        XF_REASONCODE = Ledger.XF_REASONCODE,
                        XF_BONUSLEDGERID = Ledger.XF_BONUSLEDGERID
                    };
                _Transparams.AddRange(TransFactory.XF_BONUSPOOL_DETAIL_Create(BL));
                XF_BONUSPOOL B = new XF_BONUSPOOL
                {
                    EB_EFFECTDATE = Ledger.EB_EFFECTDATE,
                    EB_EXPIRYDATE = Ledger.EB_EXPIRYDATE,
                    EB_LASTMODIFY_DATETIME =  DateTime.Now,
                    XF_BONUS = Decimal.Round(_NeedTransBonusNeg, 2),
                    EB_MALLID = Ledger.EB_MALLID,
                    XF_VIPCODE = Ledger.XF_VIPCODE,
                    EB_CIRCLEID = Ledger.EB_CIRCLEID,
                    XF_REASONCODE = Ledger.XF_REASONCODE,
                    XF_BONUS_ORI = Decimal.Round(_NeedTransBonusNeg, 2)
                };

                _Transparams.AddRange(TransFactory.XF_BONUSPOOL_Create(B));
            }
        }


        #endregion

        #region 积分清零
        /// <summary>
        /// 积分清零
        /// 行为：按传入时间段扣积分 
        /// </summary>
        /// <param name="Request"> 请求对象</param>
        /// <returns></returns>
        public static bool BonusClear(BonusClearRequest Request)
        {
            // Clears a member's points earned in a date range by posting one negative ledger row
            // and running all resulting commands at once.
            DataAccess Ds = DBHelper.dataaccess;
            List<TransParams> _Transparams = new List<TransParams>();
            Validation.CheckExp(string.IsNullOrEmpty(Request.vipcode), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "request.vipcode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Request.mallid), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "request.mallid"), "1009");
            // The member is looked up with an empty circle, and the card returned decides the
            // circle used below.
            Vip_BaseData Vip = VIPLogic.GetVipBaseInfo(Request.vipcode, Request.mallid, "", true);

            // The points to clear are what the member earned between start and end on the card's
            // circle, the only pools the deduction draws from. Nothing to clear throws 3009.
            decimal _Bonus = Public.GetRangeBonus(Request.vipcode, Request.start, Request.end, Vip.XF_VIPCARD.EB_CIRCLEID);
            Validation.CheckExp(_Bonus <= 0, "这个时间段内没有有效的积分", "3009");
            // The negative amount and action 'R' send the ledger down the spend path, and with no
            // parent fields set the return path is never taken.
            XF_BONUSLEDGER BonusLedger = new XF_BONUSLEDGER
            {
                XF_VIPCODE = Request.vipcode,
                XF_TXDATE = DateTime.Now.Date,
                XF_TXDATETIME = DateTime.Now,
                XF_DOCNO = Public.GetDocno("", "VR", 18, true, false),
                XF_ACTION = "R",
                XF_BONUS = -_Bonus,
                EB_CREATEBY = Request.user,
                EB_LASTMODIFYBY = Request.user,
                EB_MALLID = Request.mallid,
                XF_REMARK = Request.remark,
                XF_VIPCARDNO = Vip.XF_VIPCARD.XF_VIPCARDNO,
                XF_GRADE = Vip.XF_VIPCARD.XF_GRADE,
                XF_REASONCODE = "R",
                EB_EXPIRYDATE = DateTime.MaxValue,
                XF_TILLID = "0",
                EB_STOREID = "00"
            };

            // Passing start and end lets UseBonus, together with action 'R', pick the query
            // limited to pools created in that range.
            _Transparams = BonusPool_Manage(BonusLedger, Vip, null, Request.start, Request.end);


            // Ledger, detail and pool commands all run in one call, so a run stopped part way does
            // not leave pools changed without their ledger row.
            return Ds.TransRunQuery(_Transparams, CommandType.Text);
        }

        #endregion
        #region 积分计算

        /// <summary>
        /// 积分计算服务
        /// </summary>
        /// <param name="RD">规则数据</param>
        /// <param name="RL">规则值集</param>
        /// <param name="PD">参数数据</param>
        /// <returns></returns>
        public static BonusData CalculateBonus(RuleData RD, RuleCollection RL, ParamData PD)
        {
            // Works out the points for a sale from tenders, grade settings and an optional rule,
            // or for a return as the negative of the original sale's points, then gives them only
            // to an active, unfrozen, unexpired member.
            BonusData Bonus = new BonusData();
            decimal TransValue = 0;

            // A sale counts as a return only when it carries a parent document or a parent store.
            if (string.IsNullOrEmpty(PD.SalesData.Parent_DocNo) && string.IsNullOrEmpty(PD.SalesData.Parent_StoreId))//非退货
            {
                decimal SalesAmount = 0;
                List<XF_TENDER> trans = Public.GetTransCompleteData();
                foreach (var _t in PD.SalesData.TenderList.OrderBy(a => a.TenderId))
                {
                    //代金券是销售时是可以参与计算积分,只要计算积分开关开就可以
                    var _TenderSetting = trans.Where(a => a.XF_TENDERID == _t.TenderId).ToList().FirstOrDefault();
                    // A tender with no setting counts toward points, as does one whose EB_ISBONUS
                    // is "1".
                    if (_TenderSetting == null || _TenderSetting.EB_ISBONUS == "1")
                    {
                        SalesAmount += _t.TenderAmount;
                    }
                    //是否计算赠包不看的积分参数
                    if (_TenderSetting == null || _TenderSetting.XF_ISSALESGIFT_TICKET == "1")
                    {
                        // Tenders with no setting are also marked for sales-gift tickets.
                        _t.IsSalesGift_Ticket = true;
                    }
                }

                Vip_GradeConfig GradeBonusConfig = RuleCtl.GetGradeBonusConfig(PD.Vip, PD.SalesData);
                decimal GradeBonus = 0;

                Validation.ObjCheckNull(GradeBonusConfig, "没有等级积分信息", "5002");
                // Points are given for each whole step of GradeAmount. Example: sales 250, step
                // 100, 5 points per step: 250 % 100 = 50, so 200 / 100 * 5 = 10. C# keeps the sign
                // of the remainder, so -250 gives -10. A step of zero throws
                // DivideByZeroException.
                GradeBonus = Math.Round((SalesAmount - SalesAmount % GradeBonusConfig.GradeAmount) / GradeBonusConfig.GradeAmount * GradeBonusConfig.GradeBonus, 2);

                bool RuleBonusOnly = false;
                if (RL != null && RD != null) // 有积分规则
                {
                    Bonus.XF_RULEID = RL.XF_RULEID;
                    switch (RD.EB_TYPE)
                    {
                        case "B0"://百分比
                            // The rate multiplies the grade points and the extra part becomes the
                            // rule points. Example: rate 1.5 on 10 grade points gives 5, for a
                            // total of 15.
                            Bonus.XF_RULEBONUS = Math.Round(GradeBonus * (RL.EB_BONUSRATE - 1), 2);
                            break;
                        case "B1"://固定积分
                            // Example: sales 250 with 2 points for every 50: 250 % 50 = 0, so 250
                            // / 50 * 2 = 10.
                            Bonus.XF_RULEBONUS = Math.Round((SalesAmount - SalesAmount % RL.XF_AMOUNT) / RL.XF_AMOUNT * RL.XF_BONUS, 2);
                            // A fixed B1 rule replaces the grade points instead of adding to them.
                            // See the use of RuleBonusOnly below.
                            RuleBonusOnly = true;
                            break;
                        case "B2":
                            // A flat bonus, given only when the sale amount is not zero.
                            Bonus.XF_RULEBONUS = SalesAmount != 0 ? Math.Round(RL.EB_ADDBONUS, 2) : 0;
                            break;
                        default:
                            break;
                    }               
                    /* 规则积分结果取符号 */
                    Bonus.XF_RULEBONUS = SalesAmount >= 0 ? Bonus.XF_RULEBONUS : Bonus.XF_RULEBONUS < 0 ? Bonus.XF_RULEBONUS : -Bonus.XF_RULEBONUS;

                    //经过 计算后规则积分期限
                    Bonus.EB_EXPIRYDATE = RD.EB_EXPIRYDATE;
                }

                // By this point the rule points have been made negative whenever the sale amount
                // is negative. Example: a flat 3 on sales of -100 becomes -3. B1 returns the rule
                // points alone, and every other case adds them to the grade points.
                if (RuleBonusOnly)
                {
                    TransValue = Bonus.XF_RULEBONUS;  //只取规则积分
                }
                else
                {
                    TransValue = GradeBonus + Bonus.XF_RULEBONUS;  //计算规则积分之和
                }

            }
            else //退货,
            {
                //退积分就是负积分负积分就找正积分表的出来，取其相反数赋值返回值即可
                var _B = Validation.ObjCheckNull(XF_BONUSLEDGER.Get("XF_TXDATE=? and (EB_STOREID=? or EB_LOCATIONSTORE = ?) and XF_TILLID=? and XF_DOCNO=? and XF_ACTION='S'", NH.getParam(PD.SalesData.Parent_TxDateTime.Date, PD.SalesData.Parent_StoreId, PD.SalesData.Parent_StoreId, PD.SalesData.Parent_TillId, PD.SalesData.Parent_DocNo)), "找不到对应该单销售的积分记录", "3010");
                // A ledger row that already has these four parent fields means this sale was
                // returned before.
                Validation.CheckExp(new XF_BONUSLEDGER { XF_PARENT_TXDATE = PD.SalesData.Parent_TxDateTime.Date, XF_PARENT_STOREID = PD.SalesData.Parent_StoreId, XF_PARENT_TILLID = PD.SalesData.Parent_TillId, XF_PARENT_DOCNO = PD.SalesData.Parent_DocNo }.Exist(), "该单销售的已经退过货了", "3011");

                #region 数据校正
                // With no items sent, the items are read from the original sale and negated so
                // later steps see the return's lines.
                if (PD.SalesData.ItemList == null || PD.SalesData.ItemList.Count < 1)
                {
                    //用于刚开始免费会员的退货时找不到小票
                    //查询零售交易明细表,并传入参数
                    var _T = XF_TRANSSALESITEM.GetList("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?", NH.getParam(PD.SalesData.Parent_TxDateTime.Date, PD.SalesData.Parent_StoreId, PD.SalesData.Parent_TillId, PD.SalesData.Parent_DocNo), XF_TRANSSALESITEM.PropertiesEnum.XF_PLU | XF_TRANSSALESITEM.PropertiesEnum.XF_QTY | XF_TRANSSALESITEM.PropertiesEnum.XF_AMOUNT);
                    PD.SalesData.ItemList = new List<Item_SalesData>();
                    foreach (var _L in _T)
                    {
                        Item_SalesData Data = new Item_SalesData();
                        Data.ItemNo = _L.XF_PLU;
                        // Quantities are negated and cast to int, which drops any fractional part.
                        Data.ItemQty = (int)(-_L.XF_QTY);
                        Data.ItemTotalAmount = -_L.XF_AMOUNT;
                        PD.SalesData.ItemList.Add(Data);
                    }
                }
                #endregion

                // Example: a sale that earned 15 returns -15.
                TransValue = -_B.XF_BONUS; //给出积分是正积分
            }
            #region 会员状态有效才给积分
            // Rule id, rule points and expiry stay set even when the member fails this check and
            // gets zero.
            if (PD.Vip.XF_VIP.XF_ACTIVE == "1" && PD.Vip.XF_VIPCARD.EB_ISFREEZE == "0" && PD.Vip.XF_VIPCARD.XF_EXPIRYDATE >= DateTime.Now.Date) //会员开通状态才指派XF_BONUS
            {
                Bonus.XF_BONUS = TransValue;
            }
            else
            {
                Bonus.XF_BONUS = 0;
            }

            #endregion
            return Bonus;
        }

        #endregion


        #region 通过系统层进行积分(增减积分)管理 
        /// <summary>
        /// 通过系统层进行积分(增减积分)管理
        /// </summary>
        /// <param name="VipCode">会员电子卡</param>
        /// <param name="MallId">门店</param>
        /// <param name="Bonus">调整积分(正负数都可以)</param>
        /// <param name="User">管理该操作员账号</param>
        /// <param name="Remark">调整备注</param>
        /// <param name="Action">增减积分分类</param>
        /// <param name="ReasonCode">增减积分原因</param>
        /// <param name="ExpiryDate">积分有效期限</param>
        /// <param name="Ds">数据访问对象</param>
        /// <returns></returns>
        public static bool System_AdjustmentBonus(string VipCode, string MallId, Decimal Bonus, string User = "admin", string Remark = "", string Action = "", string ReasonCode = "", DateTime? ExpiryDate = null, DataAccess Ds = null)
        {
            // Manually adds or removes points for a member and runs all resulting commands at
            // once.
            var _Transparams = new List<TransParams>();
            if (Ds == null) Ds = DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(MallId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "MallId"), "1009");
            Validation.CheckExp(Bonus == 0, string.Format("【{0}】传入参数：{1} 不能等于零", MethodBase.GetCurrentMethod().Name, "Bonus"), "1011");
            // An empty action becomes "I", and the document number is prefixed with "B" plus the
            // action.
            Action = string.IsNullOrEmpty(Action) ? "I" : Action;
            XF_BONUSLEDGER BonusLedger = new XF_BONUSLEDGER
            {
                XF_ACTION = Action,
                XF_REASONCODE = ReasonCode,
                XF_DOCNO = Public.GetDocno("", "B" + Action, 18, true, false),
                EB_CREATEBY = User,
                EB_EXPIRYDATE = ExpiryDate.HasValue ? ExpiryDate.Value : DateTime.MaxValue,
                EB_LASTMODIFYBY = User,
                EB_MALLID = MallId,
                XF_AMOUNT = 0,
                XF_BONUS = Bonus,
                XF_TXDATETIME = DateTime.Now,
                XF_TXDATE = DateTime.Today,
                XF_REMARK = Remark,
                XF_VIPCODE = VipCode
            };
            // With no Vip passed, BonusPool_Manage looks the member up. With no parent fields, a
            // positive amount goes to GetBonus and a negative one to UseBonus, using the pool
            // query that is not bounded by dates.
            _Transparams.AddRange(BonusPool_Manage(BonusLedger,null,Ds));
            // Everything runs through the same data access object in one call.
            return Ds.TransRunQuery(_Transparams, CommandType.Text);
        }

        #endregion


    }
}
