// Stand-in for EB_CORE's ORMCommon (maker's framework library, not available): list queries built from MemoryCondition lists, with paging and sorting.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using EBLibrary;
using MySqlConnector;

namespace EB_CORE
{
    /// <summary>
    /// 查询结果（ORMCommon 返回）
    /// </summary>
    public class MemoryResult
    {
        /// <summary>
        /// 数据
        /// </summary>
        public DataTable result { get; set; }

        /// <summary>
        /// 页数
        /// </summary>
        public int pagecount { get; set; }

        /// <summary>
        /// 总行数
        /// </summary>
        public int recordcount { get; set; }

        /// <summary>
        /// 错误信息（querySQL 出错时）
        /// </summary>
        public string ErrorMsg { get; set; }
    }

    /// <summary>
    /// 查询结果
    /// </summary>
    public class QueryResult
    {
        /// <summary>
        /// 数据
        /// </summary>
        public DataTable result { get; set; }

        /// <summary>
        /// 页数
        /// </summary>
        public int pagecount { get; set; }

        /// <summary>
        /// 总行数
        /// </summary>
        public int recordcount { get; set; }
    }

    /// <summary>
    /// 按条件查询。条件值都作为 ? 参数绑定；字段名只能是字母、数字、下划线和点。
    /// </summary>
    public static class ORMCommon
    {
        private static readonly Regex FieldName = new Regex(@"^[A-Za-z0-9_.]+$");

        /// <summary>
        /// 查询一张表
        /// </summary>
        /// <param name="tablename">表名</param>
        /// <param name="Condition">条件</param>
        /// <param name="size">不分页时最多返回的行数</param>
        /// <param name="pagesize">每页行数</param>
        /// <param name="pageno">页号（从 1 开始，0 也算第 1 页）</param>
        /// <param name="isPager">是否分页</param>
        /// <param name="sp">排序</param>
        /// <param name="flag">"false": 只取 EB_ISDELETE='0' 的行</param>
        /// <param name="showtotal">是否计算总行数和页数</param>
        public static MemoryResult query(string tablename, IList<MemoryCondition> Condition, int? size, int pagesize = 100, int pageno = 0, bool isPager = false, SortParam sp = null, string flag = null, bool showtotal = true)
        {
            CheckField(tablename);
            List<dsParams> ps = new List<dsParams>();
            string where = BuildWhere(Condition, ps);
            if (flag == "false")
            {
                where += (where.Length == 0 ? " where " : " and ") + "EB_ISDELETE='0'";
            }
            return Run("select * from " + tablename + where, ps, size, pagesize, pageno, isPager, sp, showtotal);
        }

        /// <summary>
        /// 查询一条 SQL 的结果：条件、排序、分页接在 SQL 本身之后（SQL 没有最外层的 where、group by、order by），总行数按加了条件的 SQL 计。出错时返回 ErrorMsg。
        /// </summary>
        public static MemoryResult querySQL(string sql, IList<MemoryCondition> Condition, int? size, int pagesize = 100, int pageno = 0, bool isPager = false, SortParam sp = null, string flag = null, bool showtotal = true)
        {
            try
            {
                List<dsParams> ps = new List<dsParams>();
                string where = BuildWhere(Condition, ps);
                if (flag == "false")
                {
                    where += (where.Length == 0 ? " where " : " and ") + "EB_ISDELETE='0'";
                }
                try
                {
                    return Run(sql + where, ps, size, pagesize, pageno, isPager, sp, showtotal);
                }
                catch (MySqlException ex) when (ex.ErrorCode == MySqlErrorCode.DuplicateFieldName)
                {
                    // Oracle takes a derived table whose select list repeats a name (ts.*, t.col);
                    // MariaDB does not. The columns are then named as the data adapter names them
                    // (col, col1) through a WITH list.
                    DataTable columns = DBHelper.dataaccess.GetTable(sql + " limit 0");
                    string names = string.Join(",", columns.Columns.Cast<DataColumn>().Select(c => "`" + c.ColumnName.Replace("`", "``") + "`"));
                    return Run("with querysql (" + names + ") as (" + sql + where + ") select * from querysql", ps, size, pagesize, pageno, isPager, sp, showtotal);
                }
            }
            catch (Exception ex)
            {
                return new MemoryResult { ErrorMsg = ex.Message };
            }
        }

        /// <summary>
        /// 条件做成 where 子句（值直接写成转义后的 SQL 字符串，供不带参数的查询使用）；
        /// add 得到不带 " where " 的条件部分。没有条件时返回空串。
        /// </summary>
        public static string getwhere(IList<MemoryCondition> Condition, ref string add)
        {
            List<string> parts = new List<string>();
            foreach (MemoryCondition c in Condition)
            {
                CheckField(c.Field);
                parts.Add(c.Field + " = " + Literal(c.value));
            }
            add = string.Join(" and ", parts);
            return parts.Count == 0 ? "" : " where " + add;
        }

        private static string BuildWhere(IList<MemoryCondition> Condition, List<dsParams> ps)
        {
            if (Condition == null || Condition.Count == 0) return "";
            List<string> parts = new List<string>();
            foreach (MemoryCondition c in Condition)
            {
                CheckField(c.Field);
                parts.Add(c.Field + " = ?");
                ps.Add(new dsParams(c.Field, c.value));
            }
            return " where " + string.Join(" and ", parts);
        }

        private static MemoryResult Run(string sql, List<dsParams> ps, int? size, int pagesize, int pageno, bool isPager, SortParam sp, bool showtotal)
        {
            DataAccess da = DBHelper.dataaccess;
            MemoryResult result = new MemoryResult();
            if (showtotal)
            {
                result.recordcount = Convert.ToInt32(da.GetStringValue("select count(*) from (" + sql + ") querycount", ps));
                result.pagecount = pagesize > 0 ? (result.recordcount + pagesize - 1) / pagesize : 0;
            }
            if (sp != null && !string.IsNullOrEmpty(sp.Field))
            {
                CheckField(sp.Field);
                sql += " order by " + sp.Field + (sp.Desc ? " desc" : " asc");
            }
            if (isPager)
            {
                sql = NH.getPageSql(sql, pageno, pagesize);
            }
            else if (size.HasValue)
            {
                sql += " limit " + size.Value;
            }
            result.result = da.GetTable(sql, ps);
            return result;
        }

        private static void CheckField(string field)
        {
            EX.Error(field == null || !FieldName.IsMatch(field), "查询字段名有误：" + field, "1003");
        }

        private static string Literal(string value)
        {
            if (value == null) return "null";
            return "'" + value.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }
    }
}
