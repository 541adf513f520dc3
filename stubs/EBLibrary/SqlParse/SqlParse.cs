// Stand-in for EBLibrary.SqlParse's SqlParse (maker's framework library, not available): SQL fragments in the MariaDB form.
using System;
using System.Globalization;

namespace EBLibrary.SqlParse
{
    /// <summary>
    /// 生成数据库相关的 SQL 片段（MariaDB）
    /// </summary>
    public static class SqlParse
    {
        /// <summary>
        /// 空值函数名：IFNULL（调用方接着写 "(表达式,默认值)"）
        /// </summary>
        public static string IsNull()
        {
            return "IFNULL";
        }

        /// <summary>
        /// 表达式为空时取 0：IFNULL(expr,0)
        /// </summary>
        public static string IsNull(string expr)
        {
            return "IFNULL(" + expr + ",0)";
        }

        /// <summary>
        /// 日期转文本：DATE_FORMAT(expr, ...)，格式写法同 Oracle（YYYY、MM、DD、HH24、MI、SS，不分大小写）
        /// </summary>
        public static string DateToChar(string expr, string format)
        {
            string f = format.ToUpperInvariant()
                .Replace("YYYY", "%Y")
                .Replace("MM", "%m")
                .Replace("DD", "%d")
                .Replace("HH24", "%H")
                .Replace("MI", "%i")
                .Replace("SS", "%s");
            return "DATE_FORMAT(" + expr + ",'" + f + "')";
        }

        /// <summary>
        /// 日期文本（按当前区域解析）转成 SQL 的日期值
        /// </summary>
        public static string ToDateTime(string value)
        {
            DateTime d = DateTime.Parse(value, CultureInfo.CurrentCulture);
            return "STR_TO_DATE('" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "','%Y-%m-%d %H:%i:%s')";
        }

        /// <summary>
        /// 今天（不含时间）：CURDATE()
        /// </summary>
        public static string GetToday()
        {
            return "CURDATE()";
        }
    }
}
