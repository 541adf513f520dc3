/*
 * Builds database write steps for bonus ledger, bonus pool, ticket and gift-use records. Each
 * extension method checks that its argument is not null and fills keys, timestamps or defaults on
 * the object passed in. It then returns a list with one insert or update step from
 * GetAddTransParam or GetUpdateTransParam. Nothing is executed here, so callers can concatenate
 * the returned lists before handing them to the data layer. Only the bonus ledger method applies
 * real rules: it defaults store and till for some action codes, derives the expiry from a system
 * parameter and rejects a record that still lacks its key fields.
 */
using CRM3_0.Model;
using EB_CORE;
using EBLibrary.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VIPCoreLibrary.FactoryManage
{
    /// <summary>
    /// 数据库事务对象的工厂
    /// </summary>
    public static class TransFactory
    {
        /// <summary>
        /// Changes BonusLedger in place, so after the call the caller sees the generated ID,
        /// document number, reason code and dates on its own object.
        /// </summary>
        public static List<TransParams> XF_BONUSLEDGER_Create(this XF_BONUSLEDGER BonusLedger)
        {
            Validation.CheckExp(BonusLedger == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusLedger"), "1009");
            List<TransParams> trans = new List<TransParams>();

            ///系统生成的流水编号
            string sysBonusLedgerid = Helper.GetSingleUniqueKey(true);

            //单据编号
            string docno = "B" + BonusLedger.XF_ACTION;//如果是单据类型，不需要该值
            // Any action code outside these eleven gets a fixed store and till, zeroed pay fields,
            // and a document number built from prefix "B" plus the action, but only when none was
            // supplied. For the eleven listed codes the caller must supply store, till and
            // document number, or the check before the insert rejects the record.
            if (BonusLedger.XF_ACTION != "E" && BonusLedger.XF_ACTION != "G" && BonusLedger.XF_ACTION != "R" && BonusLedger.XF_ACTION != "T" && BonusLedger.XF_ACTION != "S" && BonusLedger.XF_ACTION != "C" && BonusLedger.XF_ACTION != "L" && BonusLedger.XF_ACTION != "M" && BonusLedger.XF_ACTION != "J" && BonusLedger.XF_ACTION != "F" && BonusLedger.XF_ACTION != "N")
            {
                BonusLedger.EB_STOREID = "00";
                BonusLedger.XF_TILLID = "0";
                BonusLedger.EB_PAYBONUS = 0;
                BonusLedger.EB_PAYAMOUNT = 0;
                BonusLedger.XF_DOCNO = string.IsNullOrEmpty(BonusLedger.XF_DOCNO) ? Public.GetDocno("", docno, 18, true, false) : BonusLedger.XF_DOCNO;
            }
            BonusLedger.EB_CREATE_DATETIME = DateTime.Now;
            // Copies the creation time instead of reading the clock again, so both stamps are
            // identical.
            BonusLedger.EB_LASTMODIFY_DATETIME = BonusLedger.EB_CREATE_DATETIME;

            //查找积分失效设置年数
            var obj = Public.Query_SysparamBySql(new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", value = "Bonus_Expirydate", Type = MType.String, Operator = MOperator.Equal, Logic = MLogic.AND } }).FirstOrDefault();
            // "*" means records never expire, and it stays "*" when no Bonus_Expirydate parameter
            // row exists.
            string year = "*";
            int DaysOfValidityForBonus = 0;
            if (obj != null)
            {
                year = obj.STR_VALUE;
                // A value that is neither an integer nor exactly "*" leaves the count at 0, so
                // records expire at the end of the transaction's own year.
                int.TryParse(year, out DaysOfValidityForBonus);
            }

            //设置积分原因
            if (string.IsNullOrEmpty(BonusLedger.XF_REASONCODE)) BonusLedger.XF_REASONCODE = BonusLedger.XF_ACTION;

            //设置交易日期和积分过期时间
            if (BonusLedger.XF_TXDATE == DateTime.MinValue) BonusLedger.XF_TXDATE = BonusLedger.XF_TXDATETIME.Date;
            // A caller-supplied expiry is kept. Otherwise the absolute value of the setting is
            // added in years to XF_TXDATETIME, and the expiry is 23:59:59 on 31 December of that
            // year: with a setting of 2 or -2, a transaction in year Y expires at the end of Y+2.
            if (BonusLedger.EB_EXPIRYDATE == DateTime.MinValue) BonusLedger.EB_EXPIRYDATE = year == "*" ? DateTime.MaxValue : Convert.ToDateTime((BonusLedger.XF_TXDATETIME.AddYears(Math.Abs(DaysOfValidityForBonus))).Year + "-12-31 23:59:59");

            //设置原因编码
            if (string.IsNullOrEmpty(BonusLedger.XF_REASONCODE)) BonusLedger.XF_REASONCODE = BonusLedger.XF_ACTION;

            //设置流水号参数值
            BonusLedger.XF_BONUSLEDGERID = string.IsNullOrEmpty(BonusLedger.XF_BONUSLEDGERID) ? sysBonusLedgerid : BonusLedger.XF_BONUSLEDGERID;
            // Caller-supplied ledger ID and source are kept; only empty ones get the generated key
            // or "A1".
            BonusLedger.XF_SOURCE_ID = string.IsNullOrEmpty(BonusLedger.XF_SOURCE_ID) ? "A1" : BonusLedger.XF_SOURCE_ID;
            if (BonusLedger.EB_EFFECTDATE == DateTime.MinValue) BonusLedger.EB_EFFECTDATE = DateTime.MinValue;

            // Runs after every default above, so it only catches what defaulting cannot fill: an
            // empty document number, till or store on the eleven listed action codes, or an unset
            // XF_TXDATETIME.
            Validation.CheckExp(!(!string.IsNullOrEmpty(BonusLedger.XF_DOCNO) && !string.IsNullOrEmpty(BonusLedger.XF_TILLID) && !string.IsNullOrEmpty(BonusLedger.EB_STOREID)) || BonusLedger.XF_TXDATETIME == DateTime.MinValue, "该积分流水记录操作的店铺号或收银机号或流水号或交易日期不能为空", "3004");

            //创建数据事务
            trans.Add(BonusLedger.GetAddTransParam());

            // Always a single step; the list type matches the other factory methods so results can
            // be joined.
            return trans;
        }

        public static List<TransParams> XF_BONUSPOOL_Create(this XF_BONUSPOOL BonusPool)
        {
            Validation.CheckExp(BonusPool == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusPool"), "1009");
            List<TransParams> trans = new List<TransParams>();
            // Always overwrites EB_ID, even one the caller set, unlike the ticket ledger method,
            // which keeps a supplied ID.
            BonusPool.EB_ID = Helper.GetSingleUniqueKey(false);
            trans.Add(BonusPool.GetAddTransParam());
            return trans;
        }

        public static List<TransParams> XF_BONUSPOOL_DETAIL_Create(this XF_BONUSPOOL_DETAIL BonusPool_Detail)
        {
            Validation.CheckExp(BonusPool_Detail == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusPool_Detail"), "1009");
            List<TransParams> trans = new List<TransParams>();
            BonusPool_Detail.EB_ID = Helper.GetSingleUniqueKey(false);
            trans.Add(BonusPool_Detail.GetAddTransParam());
            return trans;
        }

        public static List<TransParams> XF_TICKETLEDGER_Create(this XF_TICKETLEDGER TicketLedger)
        {
            Validation.CheckExp(TicketLedger == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketLedger"), "1009");
            List<TransParams> trans = new List<TransParams>();
            // Keeps a caller-supplied ledger ID and generates one only when it is empty.
            TicketLedger.EB_LEDGERID = string.IsNullOrEmpty(TicketLedger.EB_LEDGERID) ? Helper.GetSingleUniqueKey(false) : TicketLedger.EB_LEDGERID;
            TicketLedger.EB_CREATE_DATETIME = DateTime.Now;
            TicketLedger.EB_LASTMODIFY_DATETIME = DateTime.Now;
            trans.Add(TicketLedger.GetAddTransParam());
            return trans;
        }

        public static List<TransParams> XF_TICKETSERIAL_Create(this XF_TICKETSERIAL TicketSerial)
        {
            Validation.CheckExp(TicketSerial == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketSerial"), "1009");
            List<TransParams> trans = new List<TransParams>();
            // Only timestamps are set here; key fields go into the insert exactly as the caller
            // left them.
            TicketSerial.EB_CREATE_DATETIME = DateTime.Now;
            TicketSerial.EB_LASTMODIFY_DATETIME = DateTime.Now;
            trans.Add(TicketSerial.GetAddTransParam());
            return trans;
        }

        public static List<TransParams> XF_TICKETSERIAL_Update(this XF_TICKETSERIAL TicketSerial, TicketSerialActiveEnum Active)
        {
            Validation.CheckExp(TicketSerial == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketSerial"), "1009");
            List<TransParams> trans = new List<TransParams>();
            // Stores the enum member's numeric value as text, so a member whose value is 1 is
            // written as "1".
            TicketSerial.XF_ACTIVE = ((int)Active).ToString();
            trans.Add(TicketSerial.GetUpdateTransParam());
            return trans;
        }

        public static List<TransParams> EB_ITEM_GIFTUSEH_Create(this EB_ITEM_GIFTUSEH Item_GiftUseh)
        {
            Validation.CheckExp(Item_GiftUseh == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Item_GiftUseh"), "1009");
            List<TransParams> trans = new List<TransParams>();
            // Only timestamps are set; keys are taken as the caller left them.
            Item_GiftUseh.EB_CREATE_DATETIME = DateTime.Now;
            Item_GiftUseh.EB_LASTMODIFY_DATETIME = DateTime.Now;
            trans.Add(Item_GiftUseh.GetAddTransParam());
            return trans;
        }

        public static List<TransParams> EB_ITEM_GIFTUSEITEM_Create(this EB_ITEM_GIFTUSEITEM Item_GiftUseItem)
        {
            Validation.CheckExp(Item_GiftUseItem == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Item_GiftUseItem"), "1009");
            List<TransParams> trans = new List<TransParams>();
            // Always replaces EB_ID with a newly generated key.
            Item_GiftUseItem.EB_ID = Helper.GetSingleUniqueKey(false);
            trans.Add(Item_GiftUseItem.GetAddTransParam());
            return trans;
        }
        
        public static List<TransParams> XF_BONUSLEDGER_BONUSRULE_Create(this XF_BONUSLEDGER_BONUSRULE BonusLedger_BonusRule)
        {
            Validation.CheckExp(BonusLedger_BonusRule == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusLedger_BonusRule"), "1009");
            List<TransParams> trans = new List<TransParams>();
            // Only the creation time is stamped; unlike the other creators, no last-modified time
            // is set.
            BonusLedger_BonusRule.EB_CREATE_DATETIME = DateTime.Now;
            trans.Add(BonusLedger_BonusRule.GetAddTransParam());
            return trans;
        }
    }
}
