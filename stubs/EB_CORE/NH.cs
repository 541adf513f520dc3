// Stand-in for EB_CORE's NH (maker's framework library, not available): parameter lists and paged SQL.
using System.Collections.Generic;
using System.Linq;

namespace EB_CORE
{
    /// <summary>
    /// SQL 辅助
    /// </summary>
    public static class NH
    {
        /// <summary>
        /// 把值按顺序做成参数列表（对应 SQL 中的 ?）
        /// </summary>
        public static List<dsParams> getParam(params object[] values)
        {
            return values.Select(v => new dsParams(null, v)).ToList();
        }

        /// <summary>
        /// 分页 SQL：第 pageno 页（从 1 开始，0 也算第 1 页），每页 pagesize 行
        /// </summary>
        public static string getPageSql(string sql, int pageno, int pagesize)
        {
            int offset = (pageno > 1 ? pageno - 1 : 0) * pagesize;
            return sql + " limit " + pagesize + " offset " + offset;
        }
    }
}
