using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using EB_CORE;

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
    }
}
