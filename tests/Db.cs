using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using CRM3_0.Model;
using EB_CORE;
using VIPCoreLibrary.TicketManage;
using VIPCoreLibrary.RuleFlowManage;
using Xunit;

namespace VIPCoreLibrary.Tests
{
    /// <summary>
    /// Rows for the tests: each test empties the tables it reads and inserts its own rows.
    /// </summary>
    public static class Db
    {
        public static void Exec(string sql, params object[] values)
        {
            DBHelper.dataaccess.RunQuery(sql, NH.getParam(values));
        }

        public static void Clear(params string[] tables)
        {
            foreach (string t in tables) Exec("delete from " + t);
        }

        public static DataTable Rows(string sql, params object[] values)
        {
            return DBHelper.dataaccess.GetTable(sql, NH.getParam(values));
        }

        /// <summary>
        /// The web host's part: runs the call inside a current request and returns what was written
        /// to the response. Under Mono the request is taken away again afterwards, since with one
        /// current the runtime cache asks for a web configuration that a test has not got.
        /// </summary>
        public static string InRequest(Action call)
        {
            StringWriter writer = new StringWriter();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(writer));
            try { call(); }
            finally { HttpContext.Current = null; }
            return writer.ToString();
        }

        public static string Value(string sql, params object[] values)
        {
            return DBHelper.dataaccess.GetStringValue(sql, NH.getParam(values));
        }

        /// <summary>The rule cache as it stands, read under its lock (reloads run on background threads).</summary>
        public static List<RuleFlow> Cached()
        {
            var cache = RuleLogic.RuleCache;
            lock (cache) return cache.OfType<RuleFlow>().ToList();
        }

        /// <summary>
        /// A full reload of the rule cache, as Public.ClearRuleData does on its background thread; repeated
        /// until no reload of an earlier call (from any test) has put other rules back.
        /// </summary>
        public static void ReloadRules()
        {
            for (int i = 0; i < 20; i++)
            {
                using (var ds = new DataAccess()) RuleLogic.InitRuleCache(ds, null);
                System.Threading.Thread.Sleep(100);
                var cached = Cached().Select(r => r.ruleData.XF_RULEID + r.ruleData.EB_TYPE).OrderBy(x => x);
                var stored = Rows("select xf_ruleid, eb_type from xf_rulemain").Rows.Cast<DataRow>().Select(r => r[0] + "" + r[1]).OrderBy(x => x);
                if (cached.SequenceEqual(stored)) return;
            }
        }

        /// <summary>
        /// Coupon `ticket` (not member-bound, worth 20, used in `store`) with its rules TS_/TU_ and a batch of 10 coupons
        /// valid 30 days from issue, as the back office sets them up.
        /// </summary>
        public static void Coupon(string ticket, string mall, string store, string batch)
        {
            DateTime now = DateTime.Now;
            Func<string, XF_RULEMAIN> rule = id => new XF_RULEMAIN { XF_RULEID = id + ticket, EB_LOGIC = "No", XF_COUNT_DAY = 10, XF_COUNT_MONTH = 10, XF_COUNT_YEAR = 10, XF_COUNT_MAX = 10,
                EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1", EB_CREATE_DATETIME = now, EB_LASTMODIFY_DATETIME = now };
            InRequest(() => Assert.True(TicketLogic.TicketModify(new XF_TICKET { XF_TICKETID = ticket, EB_MALLID = mall, XF_VIPOWN = "0", XF_TYPE = "0", XF_DESCI = "Coupon", XF_ISONSHELVES = "1",
                XF_AMOUNT = 20, EB_ISCOMMON = "0", EB_ISDELETE = "0", EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1", EB_CREATE_DATETIME = now, EB_LASTMODIFY_DATETIME = now }, rule("TS_"), rule("TU_"), OperationEnum.Add,
                new List<XF_TICKETSTORE_HASPERMIT> { new XF_TICKETSTORE_HASPERMIT { XF_RULEID = "TU_" + ticket, EB_STOREID = store, XF_ACTIVE = "1" } }, new List<XF_TICKETCATALOG_HASPERMIT>(),
                new List<XF_TICKETVIPGRADE_HASPERMIT>(), new List<XF_TICKETAMOUNT_HASPERMIT> { new XF_TICKETAMOUNT_HASPERMIT { XF_RULEID = "TU_" + ticket, XF_COUNT = 1 } })));
            Assert.True(TicketLogic.TicketBatchModify(new XF_TICKET_BATCH { XF_BATCHID = batch, XF_TICKETID = ticket, XF_BATCHNAME = "b", EB_EFFECTMODE = "1", EB_EFFECTPERIOD = 30, EB_QTY = 10,
                EB_LENGTH = 12, EB_FROMDATE = now.AddDays(-1), EB_TODATE = now.AddDays(30), EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" }, OperationEnum.Add));
        }
    }
}
