using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using EB_CORE;
using VIPCoreLibrary.RuleFlowManage;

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
    }
}
