/*
 * Converts member bonus points into payment for a sale, and reverses that conversion on a return.
 * BonusWorth_Query picks the member's applicable rule and lets a per-store row replace its four
 * figures. PayBonusWorth_DocNo_ReturnTransParams uses those figures to turn the flagged tender
 * total into a negative points ledger entry with action 'N', and returns the resulting statements
 * without running them; PayBonusWorth_DocNo runs them. CheckBonusWorth reads that entry back by
 * store and document number. ReturnBonusWorth_TransactionId_ReturnTransParams builds the negated
 * mirror of the entry for a return.
 */
using CRM3_0.Model;
using EB_CORE;
using EB_CORE.Transform;
using EBLibrary.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.FactoryManage;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary.IntegralManage
{
    /// <summary>
    /// 积分抵现（积分换消费额）。抵现流水记为 XF_ACTION='N' 的积分流水
    /// </summary>
    public static class BonusWorthLogic
    {
        /// <summary>
        /// 查询会员在该店铺可用的积分抵现规则：有效期内、已审核、未删除，会员等级在规则内，顺序大者优先；
        /// 店铺另有设定时用店铺的值
        /// </summary>
        /// <param name="StoreId">店铺</param>
        /// <param name="VipCode">会员</param>
        /// <param name="MallId">会员所在项目</param>
        public static Vip_BonusWorthResult BonusWorth_Query(string StoreId, string VipCode, string MallId)
        {
            Validation.CheckExp(string.IsNullOrEmpty(StoreId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "StoreId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Vip_BaseData Vip = VIPLogic.GetVipBaseInfo(VipCode, MallId);

            // Rules are matched on the circle of the member's card, not on StoreId, and
            // DateTime.Now is used for both date bounds. An empty XF_GRADE admits every grade;
            // otherwise the member's grade must occur in the rule's grade text, so a rule with
            // grade list 'A,B' admits grade 'A'. Among the matches the highest XF_SEQ wins. When
            // nothing matches, FirstOrDefault gives null to ObjCheckNull with code 3016.
            XF_BONUSWORTH Worth = Validation.ObjCheckNull(XF_BONUSWORTH.GetList("EB_EFFECT_DATETIME<=? and EB_EXPIRYDATE>=? and EB_CIRCLEID=? and XF_ISREVIEW='1' and EB_ISDELETE='0'", NH.getParam(DateTime.Now, DateTime.Now, Vip.XF_VIPCARD.EB_CIRCLEID))
                .Where(a => string.IsNullOrEmpty(a.XF_GRADE) || a.XF_GRADE.Contains(Vip.XF_VIPCARD.XF_GRADE)).OrderByDescending(a => a.XF_SEQ).FirstOrDefault(), "没有可用的积分抵现规则", "3016");

            Vip_BonusWorthResult Result = new Vip_BonusWorthResult
            {
                EB_BASEBONUS = Worth.EB_BASEBONUS,
                EB_BASEBONUS_TO_AMOUNT = Worth.EB_BASEBONUS_TO_AMOUNT,
                EB_BONUS_INCREMENTAL = Worth.EB_BONUS_INCREMENTAL,
                EB_BASEBONUS_SINGLEMAX_AMOUNT = Worth.EB_BASEBONUS_SINGLEMAX_AMOUNT
            };
            // The store row is looked up by the chosen rule's id, so it applies only to that rule.
            // When a row is found, all four values are replaced, including any that are zero in
            // the row.
            XF_BONUSWORTHSTORE_Info Store = DBHelper.dataaccess.GetTable("select * from XF_BONUSWORTHSTORE where XF_BONUSWORTHID=? and EB_STOREID=?", NH.getParam(Worth.XF_BONUSWORTHID, StoreId)).ToList<XF_BONUSWORTHSTORE_Info>().FirstOrDefault();
            if (Store != null)
            {
                Result.EB_BASEBONUS = Store.EB_BASEBONUS;
                Result.EB_BASEBONUS_TO_AMOUNT = Store.EB_BASEBONUS_TO_AMOUNT;
                Result.EB_BONUS_INCREMENTAL = Store.EB_BONUS_INCREMENTAL;
                Result.EB_BASEBONUS_SINGLEMAX_AMOUNT = Store.EB_BASEBONUS_SINGLEMAX_AMOUNT;
            }
            return Result;
        }

        /// <summary>
        /// 积分抵现的事务语句：抵现付款方式（IsBonusWorth='1'）的金额按规则折成积分扣减（不执行）
        /// EB_BASEBONUS 积分抵 EB_BASEBONUS_TO_AMOUNT 元，单笔不超过 EB_BASEBONUS_SINGLEMAX_AMOUNT（大于零时）
        /// </summary>
        public static List<TransParams> PayBonusWorth_DocNo_ReturnTransParams(Vip_SalesData_BonusWorth SalesData, ref Vip_PayBonusWorthResult Result)
        {
            // SalesData is checked before TenderList is read from it below.
            Validation.CheckExp(SalesData == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesData"), "1009");
            Validation.CheckExp(SalesData.TenderList == null || SalesData.TenderList.Count < 1, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesData.TenderList"), "1009");

            // Only tenders flagged IsBonusWorth == "1" count; when none are flagged the sum is 0,
            // and so is the bonus.
            decimal Amount = SalesData.TenderList.Where(a => a.IsBonusWorth == "1").Sum(a => a.TenderAmount);
            Vip_BonusWorthResult Worth = BonusWorth_Query(SalesData.StoreId, SalesData.VipCode, SalesData.MallId);
            // A single-sale maximum of zero or less disables the cap. For example, with a cap of
            // 100, an Amount of 120 fails with 3017 and an Amount of 100 passes.
            Validation.CheckExp(Worth.EB_BASEBONUS_SINGLEMAX_AMOUNT > 0 && Amount > Worth.EB_BASEBONUS_SINGLEMAX_AMOUNT, "超出积分抵现单笔最大金额", "3017");
            // Points equal amount divided by the money per unit, times the points per unit,
            // rounded to two places. For example, 100 points to 10 yuan with Amount 50 gives 50 /
            // 10 * 100 = 500. With 1 point to 3 yuan and Amount 10 the result is 3.333..., which
            // rounds to 3.33.
            decimal Bonus = Math.Round(Amount / Worth.EB_BASEBONUS_TO_AMOUNT * Worth.EB_BASEBONUS, 2);

            // The ledger stores the spent points as a negative XF_BONUS beside the positive cash
            // XF_AMOUNT; XF_TXDATE keeps only the date part of TxDateTime.
            XF_BONUSLEDGER Ledger = new XF_BONUSLEDGER
            {
                XF_ACTION = "N",
                XF_VIPCODE = SalesData.VipCode,
                XF_TXDATE = SalesData.TxDateTime.Date,
                XF_TXDATETIME = SalesData.TxDateTime,
                XF_DOCNO = SalesData.DocNo,
                XF_TILLID = SalesData.TillId,
                EB_STOREID = SalesData.StoreId,
                EB_MALLID = SalesData.MallId,
                XF_AMOUNT = Amount,
                XF_BONUS = -Bonus,
                XF_TRANSACTIONID = SalesData.TransactionId,
                XF_SOURCE_ID = SalesData.SourceId,
                EB_CREATEBY = SalesData.User,
                EB_LASTMODIFYBY = SalesData.User
            };
            // Result is filled before any statement runs, so these values are set even if the
            // caller never executes the returned list.
            Result.PayAmount = Amount;
            Result.PayBonus = Bonus;
            return BonusLogic.BonusPool_Manage(Ledger);
        }

        /// <summary>
        /// 积分抵现支付
        /// </summary>
        public static Vip_PayBonusWorthResult PayBonusWorth_DocNo(Vip_SalesData_BonusWorth SalesData)
        {
            Vip_PayBonusWorthResult Result = new Vip_PayBonusWorthResult();
            Validation.CheckExp(SalesData == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesData"), "1009");
            // A missing TransactionId is generated here and written back into the caller's
            // SalesData, so the ledger entry built next carries it.
            SalesData.TransactionId = string.IsNullOrEmpty(SalesData.TransactionId) ? Helper.GetSingleUniqueKey(false) : SalesData.TransactionId;
            List<TransParams> trans = PayBonusWorth_DocNo_ReturnTransParams(SalesData, ref Result);
            // All statements from the ledger build are passed together to TransRunQuery as text
            // commands, and Result is returned only after that call.
            DBHelper.dataaccess.TransRunQuery(trans, CommandType.Text);
            return Result;
        }

        /// <summary>
        /// 按店铺和单号查询积分抵现记录
        /// </summary>
        public static Vip_PayBonusWorthResult CheckBonusWorth(string StoreId, string DocNo)
        {
            // Only ledger rows with action 'N' for this store and document match; a missing row
            // goes to ObjCheckNull with code 3018.
            XF_BONUSLEDGER Ledger = Validation.ObjCheckNull(XF_BONUSLEDGER.Get("EB_STOREID=? and XF_DOCNO=? and XF_ACTION='N'", NH.getParam(StoreId, DocNo)), "找不到该积分抵现记录", "3018");
            // The ledger holds spent points as a negative number, so the sign is flipped back: a
            // stored XF_BONUS of -500 reports a PayBonus of 500.
            return new Vip_PayBonusWorthResult
            {
                PayAmount = Ledger.XF_AMOUNT,
                PayBonus = -Ledger.XF_BONUS
            };
        }

        /// <summary>
        /// 退货时冲回原销售的积分抵现流水（原积分池由 BonusLogic.ReturnBonus 退回）
        /// </summary>
        /// <param name="BonusWorthLedger">原销售的抵现流水（XF_ACTION='N'）</param>
        /// <param name="Ledger">退货的积分流水</param>
        public static List<TransParams> ReturnBonusWorth_TransactionId_ReturnTransParams(XF_BONUSLEDGER BonusWorthLedger, XF_BONUSLEDGER Ledger)
        {
            // The reversal copies the action and reason code from the original, so it is also an
            // 'N' row, and it negates both amounts: an original XF_AMOUNT of 50 and XF_BONUS of
            // -500 become -50 and 500. Card, grade, circle, dates, document, store and transaction
            // come from the return ledger. The XF_PARENT_* fields point back to the original sale,
            // and the expiry date is kept from it.
            XF_BONUSLEDGER Return = new XF_BONUSLEDGER
            {
                XF_ACTION = BonusWorthLedger.XF_ACTION,
                XF_REASONCODE = BonusWorthLedger.XF_REASONCODE,
                XF_VIPCODE = BonusWorthLedger.XF_VIPCODE,
                XF_VIPCARDNO = Ledger.XF_VIPCARDNO,
                XF_GRADE = Ledger.XF_GRADE,
                EB_CIRCLEID = Ledger.EB_CIRCLEID,
                XF_TXDATE = Ledger.XF_TXDATE,
                XF_TXDATETIME = Ledger.XF_TXDATETIME,
                XF_DOCNO = Ledger.XF_DOCNO,
                XF_TILLID = Ledger.XF_TILLID,
                EB_STOREID = Ledger.EB_STOREID,
                EB_MALLID = Ledger.EB_MALLID,
                XF_AMOUNT = -BonusWorthLedger.XF_AMOUNT,
                XF_BONUS = -BonusWorthLedger.XF_BONUS,
                XF_TRANSACTIONID = Ledger.XF_TRANSACTIONID,
                XF_PARENT_DOCNO = BonusWorthLedger.XF_DOCNO,
                XF_PARENT_STOREID = BonusWorthLedger.EB_STOREID,
                XF_PARENT_TILLID = BonusWorthLedger.XF_TILLID,
                XF_PARENT_TXDATE = BonusWorthLedger.XF_TXDATE,
                XF_PARENT_TRANSACTIONID = BonusWorthLedger.XF_TRANSACTIONID,
                XF_SOURCE_ID = Ledger.XF_SOURCE_ID,
                EB_EXPIRYDATE = BonusWorthLedger.EB_EXPIRYDATE,
                EB_CREATEBY = Ledger.EB_CREATEBY,
                EB_LASTMODIFYBY = Ledger.EB_LASTMODIFYBY
            };
            // The statements are only built here; the caller must run them.
            return TransFactory.XF_BONUSLEDGER_Create(Return);
        }
    }
}
