// Stand-in for EBLibrary's DataPermit (maker's framework library, not available): data-permission filtering of query results.
using System.Data;
using System.Linq;
using System.Reflection;

namespace EBLibrary
{
    /// <summary>
    /// 数据权限
    /// </summary>
    public static class DataPermit
    {
        /// <summary>
        /// 只留有权限的行：XF_HASPERMIT 列（有此列时）为 '1'，且 EB_CIRCLEID 或 EB_MALLID 列（有此列时）
        /// 等于 id 的行。
        /// </summary>
        public static DataTable FilterPermitDt(DataTable dt, string id)
        {
            DataTable result = dt.Clone();
            foreach (DataRow row in dt.Rows)
            {
                if (dt.Columns.Contains("XF_HASPERMIT") && System.Convert.ToString(row["XF_HASPERMIT"]) != "1") continue;
                bool hasScope = dt.Columns.Contains("EB_CIRCLEID") || dt.Columns.Contains("EB_MALLID");
                bool inScope = (dt.Columns.Contains("EB_CIRCLEID") && System.Convert.ToString(row["EB_CIRCLEID"]) == id)
                    || (dt.Columns.Contains("EB_MALLID") && System.Convert.ToString(row["EB_MALLID"]) == id);
                if (hasScope && !inScope) continue;
                result.ImportRow(row);
            }
            return result;
        }

        /// <summary>
        /// 对象的权限标记：XF_HASPERMIT 为 '1' 时返回 "1"，否则 "0"
        /// </summary>
        public static string WritePermit<T>(T obj)
        {
            PropertyInfo p = typeof(T).GetProperty("XF_HASPERMIT");
            return p != null && System.Convert.ToString(p.GetValue(obj, null)) == "1" ? "1" : "0";
        }
    }
}
