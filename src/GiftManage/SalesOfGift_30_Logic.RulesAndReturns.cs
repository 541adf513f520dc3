/*
 * Supports spend-and-get gift activities in four steps: loading an activity with its stores and
 * tiers, testing a member against its conditions, listing the member's sales tickets that can
 * still join, and reversing an activity when an original sale is returned. A ledger row or
 * ledger-ticket row is marked reversed by a child row whose XF_PARENT_ID points at it, and the
 * queries here treat an original without such a child as still in effect. CheckReturnSalesOfGift
 * finds the ledger entry that ReutnSalesOfGift then reverses, and the statements ReutnSalesOfGift
 * builds are not executed here.
 */
using CRM3_0.Model;
using EB_CORE;
using EB_CORE.Transform;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.RuleFlowManage;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// 满赠：规则数据、会员资格、可参与的小票、退货冲回
    /// </summary>
    public static partial class SalesOfGift_30_Logic
    {
        /// <summary>
        /// 获取满赠规则数据：主档、参与门店、金额档次。规则不存在返回空
        /// </summary>
        public static SalesOfGiftCompleteData GetSalesOfGift(string salesofgiftid, string user)
        {
            DataAccess dataaccess = DBHelper.dataaccess;
            // Loads the activity header with XF_HASPERMIT fixed to '1'. An unknown id returns null
            // before the store and tier queries run.
            XF_SALESOFGIFT_HASPERMIT salesofgift = dataaccess.GetTable("select s.*, '1' XF_HASPERMIT from XF_SALESOFGIFT s where s.XF_SALESOFGIFTID=?", NH.getParam(salesofgiftid)).ToList<XF_SALESOFGIFT_HASPERMIT>().FirstOrDefault();
            if (salesofgift == null)
            {
                return null;
            }
            // Stores are left-joined to EB_STORE, so a store id with no store record still
            // appears, with no name. Tiers likewise keep their gift-type description only when one
            // exists.
            return new SalesOfGiftCompleteData
            {
                XF_SALESOFGIFT = salesofgift,
                XF_SALESOFGIFTSTORE_List = dataaccess.GetTable(@"select ss.XF_SALESOFGIFTID, ss.EB_STOREID, s.EB_NAME XF_STORENAME, '1' XF_HASPERMIT from XF_SALESOFGIFTSTORE ss
                    left join EB_STORE s on s.EB_STOREID = ss.EB_STOREID where ss.XF_SALESOFGIFTID=?", NH.getParam(salesofgiftid)).ToList<XF_SALESOFGIFTSTORE_Info>(),
                XF_SALESOFGIFTLEVEL_List = dataaccess.GetTable(@"select l.*, t.XF_SALESOFGIFT_GIFTTYPE_DESCI XF_SALESOFGIFT_GIFTTYPEDESCI from XF_SALESOFGIFTLEVEL l
                    left join XF_SALESOFGIFT_GIFTTYPE t on t.XF_SALESOFGIFT_GIFTTYPEID = l.XF_SALESOFGIFT_GIFTTYPEID where l.XF_SALESOFGIFTID=?", NH.getParam(salesofgiftid)).ToList<XF_SALESOFGIFTLEVEL_Info>()
            };
        }

        /// <summary>
        /// 会员是否满足满赠活动的会员条件（No/And/Or：等级、卡号段、性别、生日、生日月、星期、日期、时段）
        /// </summary>
        public static bool CheckVIPSalesOfGift(Vip_BaseData vip, XF_SALESOFGIFT_HASPERMIT salesofgift, DateTime exdatetime)
        {
            // Passes the activity's condition fields and the given time to
            // RuleLogic.CheckCondition, so date, week and time-of-day conditions are judged
            // against exdatetime.
            return RuleLogic.CheckCondition(vip, exdatetime, salesofgift.EB_LOGIC, salesofgift.XF_GRADE, salesofgift.XF_FROMVIPCARDNO, salesofgift.XF_TOVIPCARDNO, salesofgift.XF_SEX,
                salesofgift.EB_BIRTHFLAG, null, salesofgift.EB_BIRTHMMFLAG, salesofgift.EB_WEEK, salesofgift.EB_DAYNUM, salesofgift.XF_SHIPPINGTIME);
        }

        /// <summary>
        /// 会员在项目内、时间段内未退货的销售小票；isunused 为 true 时去掉已经参与过满赠的小票
        /// </summary>
        public static DataTable VIPGetSalesData_BySalesOfGift(string vipcode, string user, bool isunused, string mallid, string startdate, string enddate)
        {
            // Keeps only positive net amounts within the inclusive time range. It drops any sale
            // that another row of the same table names as its parent by date, store, till and
            // document.
            string sql = @"select t.XF_TXDATETIME, t.EB_STOREID, s.EB_NAME EB_STORENAME, t.XF_TILLID, t.XF_DOCNO, t.XF_NETAMOUNT XF_AMOUNT, t.XF_INVOICEID from XF_TRANSSALESTOTAL t
                left join EB_STORE s on s.EB_STOREID = t.EB_STOREID
                where t.XF_VIPCODE=? and t.EB_MALLID=? and t.XF_TXDATETIME>=? and t.XF_TXDATETIME<=? and t.XF_NETAMOUNT>0
                and not exists (select 1 from XF_TRANSSALESTOTAL r where r.XF_PARENT_TXDATE=t.XF_TXDATE and r.XF_PARENT_STOREID=t.EB_STOREID and r.XF_PARENT_TILLID=t.XF_TILLID and r.XF_PARENT_DOCNO=t.XF_DOCNO)";
            if (isunused)
            {
                // A ticket is hidden only while it has an original ledger-ticket row (no parent)
                // with no child rows. Once ReutnSalesOfGift adds a child, this filter no longer
                // hides it.
                sql += @" and not exists (select 1 from XF_SALESOFGIFTLEDGER_SALESDATA ss1 where ss1.XF_TXDATE=t.XF_TXDATE and ss1.EB_STOREID=t.EB_STOREID and ss1.XF_TILLID=t.XF_TILLID and ss1.XF_DOCNO=t.XF_DOCNO
                and ss1.XF_PARENT_ID is null and (select count(1) from XF_SALESOFGIFTLEDGER_SALESDATA ss2 where ss2.XF_PARENT_ID=ss1.EB_ID) = 0)";
            }
            sql += " order by t.XF_TXDATETIME";
            // startdate and enddate go through Convert.ToDateTime, so a string that does not parse
            // throws FormatException.
            return DBHelper.dataaccess.GetTable(sql, NH.getParam(vipcode, mallid, Convert.ToDateTime(startdate), Convert.ToDateTime(enddate)));
        }

        /// <summary>
        /// 退货检查：原销售小票是否参与过满赠且未冲回。
        /// IsHaveSalesOfGift_Status：Have 有，Nothing 没有
        /// </summary>
        public static CheckHaveSalesOfGiftResult CheckReturnSalesOfGift(VIP_SalesOfGift_SalesData salesdata)
        {
            // Defaults to "Nothing", so callers get a result even when no row matches.
            CheckHaveSalesOfGiftResult result = new CheckHaveSalesOfGiftResult { IsHaveSalesOfGift_Status = "Nothing" };
            // Matches the original ticket row on the return's date part, store, till and document.
            // It also requires a ledger with action '1' that has no child ledger yet, so a sale
            // already reversed reports "Nothing".
            DataTable dt = DBHelper.dataaccess.GetTable(@"select l.EB_ID, l.XF_SALESOFGIFTID, g.XF_DESCI from XF_SALESOFGIFTLEDGER_SALESDATA ss
                inner join XF_SALESOFGIFTLEDGER l on l.EB_ID = ss.XF_SALESOFGIFTLEDGERID
                left join XF_SALESOFGIFT g on g.XF_SALESOFGIFTID = l.XF_SALESOFGIFTID
                where ss.XF_TXDATE=? and ss.EB_STOREID=? and ss.XF_TILLID=? and ss.XF_DOCNO=? and ss.XF_PARENT_ID is null and l.XF_ACTION='1'
                and (select count(1) from XF_SALESOFGIFTLEDGER l2 where l2.XF_PARENT_ID = l.EB_ID) = 0", NH.getParam(salesdata.TxDateTime.Date, salesdata.StoreId, salesdata.TillId, salesdata.DocNo));
            // Only the first matching row is reported, even when several exist.
            if (dt.Rows.Count > 0)
            {
                result.IsHaveSalesOfGift_Status = "Have";
                result.SalesOfGiftLedgerID = Convert.ToString(dt.Rows[0]["EB_ID"]);
                result.SalesOfGiftID = Convert.ToString(dt.Rows[0]["XF_SALESOFGIFTID"]);
                result.SalesOfGiftName = Convert.ToString(dt.Rows[0]["XF_DESCI"]);
            }
            return result;
        }

        /// <summary>
        /// 退货冲回满赠：写一条冲回流水（XF_ACTION='-1'，次数取负，XF_PARENT_ID 指向原流水），
        /// 原流水的每张小票写一条子记录（XF_PARENT_ID 指向原小票记录）。语句不执行。
        /// </summary>
        /// <param name="salesdata">退货销售</param>
        /// <param name="result">CheckReturnSalesOfGift 的结果</param>
        /// <param name="addbonus">因冲回产生的积分费用（此处不产生）</param>
        /// <param name="vip">会员</param>
        public static List<TransParams> ReutnSalesOfGift(Vip_SalesData salesdata, CheckHaveSalesOfGiftResult result, ref decimal addbonus, Vip_BaseData vip)
        {
            List<TransParams> trans = new List<TransParams>();
            // The new ledger key is made first so that each ticket child row can point at it.
            string ledgerid = Helper.GetSingleUniqueKey(false);
            // Copies the original ledger row with its count negated (2 becomes -2), action '-1'
            // and parent id set to the original, timed at the return's transaction time.
            trans.Add(new TransParams(@"insert into XF_SALESOFGIFTLEDGER (EB_ID, XF_SALESOFGIFTID, XF_SALESOFGIFTTYPEID, XF_VIPCODE, XF_EXCHANGE_DATETIME, EB_COUNT, XF_ACTION, XF_PARENT_ID)
                select ?, XF_SALESOFGIFTID, XF_SALESOFGIFTTYPEID, XF_VIPCODE, ?, -EB_COUNT, '-1', EB_ID from XF_SALESOFGIFTLEDGER where EB_ID=?", NH.getParam(ledgerid, salesdata.TxDateTime, result.SalesOfGiftLedgerID)));

            // This read runs at once, while the inserts wait for the caller's commit, so it sees
            // only rows already stored.
            DataTable dt = DBHelper.dataaccess.GetTable("select EB_ID from XF_SALESOFGIFTLEDGER_SALESDATA where XF_SALESOFGIFTLEDGERID=? and XF_PARENT_ID is null", NH.getParam(result.SalesOfGiftLedgerID));
            foreach (DataRow row in dt.Rows)
            {
                // Each original ticket row gets a child under the new ledger with its own new key.
                // These child rows are what VIPGetSalesData_BySalesOfGift and
                // CheckReturnSalesOfGift look for.
                trans.Add(new TransParams(@"insert into XF_SALESOFGIFTLEDGER_SALESDATA (EB_ID, XF_SALESOFGIFTLEDGERID, XF_TXDATE, EB_STOREID, XF_TILLID, XF_DOCNO, XF_PARENT_ID)
                    select ?, ?, XF_TXDATE, EB_STOREID, XF_TILLID, XF_DOCNO, EB_ID from XF_SALESOFGIFTLEDGER_SALESDATA where EB_ID=?", NH.getParam(Helper.GetSingleUniqueKey(false), ledgerid, Convert.ToString(row["EB_ID"]))));
            }
            return trans;
        }
    }
}
