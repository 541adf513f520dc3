/*
 * Evaluates promotion rules against sale detail rows. The main sale JSON is flattened to its
 * non-array values by GetMainDic, and GetDetailTable copies those onto every detail row so rule
 * expressions can refer to header and line fields alike. GetAllPromo loads the rules with the
 * highest EB_SEQ first, and PromoProxy applies one rule: it filters rows by the condition, puts
 * each row's values into the algorithm, has the database compute the result and hands all results
 * to a callback.
 */
using EB_CORE;
using CRM3_0.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using EB_CORE.Transform;
using VIPCoreLibrary.ComboModel;
namespace VIPCoreLibrary.SalesManage
{
    public static class PromoHelper
    {
        /// <summary>
        /// json转List转为string     betweenStr值，需要添加在首尾的字符
        /// </summary>
        public static string ListToString(this JArray li, string Field)
        {
            // The separator goes before the first value and after each value, so items A and B
            // give |A|B| and an empty array gives |, letting a whole item be found by searching
            // for |A|.
            char betweenStr = '|';
            var sb = new System.Text.StringBuilder();
            sb.Append(betweenStr);
            foreach (var jT in li)
            {
                sb.Append(jT[Field].ToString() + betweenStr);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 对明细表进行促销处理
        /// </summary>
        /// <param name="detail_dt">促销明细表</param>
        /// <param name="Ds">需要的条件数据，例如vip卡信息</param>
        /// <param name="PD">一条促销规则</param>
        /// <param name="KeyField">促销表的json的主键字段</param>
        public static void PromoProxy(DataTable detail_dt, DataAccess Ds, PromoDetail PD, string KeyField, Action<List<PromoResult>> ac)
        {
            // A null table skips the callback entirely, while a table with no matching rows still
            // calls it with an empty list.
            if (detail_dt != null)
            {
                List<PromoResult> li = new List<PromoResult>();
                // The condition uses DataTable.Select filter syntax over the row's columns,
                // including main-table fields copied in by GetDetailTable.
                var drarr = detail_dt.Select(PD.EB_CONDITION_EXP);    //从明细中找出符合条件的行
                for (int j = 0; j < drarr.Length; j++)
                {
                    //替换算法中的参数，如果算法中有、明细表中有的字段，则替换，有就是明细表中的way
                    var r_a_e = ReplaceParam(PD.EB_ALGORITHM_EXP, drarr[j]);

                    // Math.Round with no mode rounds half to even, so a result of 2.345 becomes
                    // 2.34 and 2.355 becomes 2.36.
                    li.Add(new PromoResult
                    {
                        ID = drarr[j][KeyField].ToString(),
                        EB_ALGORITHM_EXP = PD.EB_ALGORITHM_EXP,
                        EB_REALPARAM_ALGORITHM_EXP = r_a_e,
                        Result = Math.Round(Convert.ToDecimal(Ds.GetStringValue(" select " + r_a_e + " as result from dual", null, CommandType.Text)), 2)
                    });
                }
                ac(li);
            }
        }
        
        /// <summary>
        /// 获取所有的促销方案
        /// </summary>
        public static List<PromoDetail> GetAllPromo(DataAccess Ds)
        {
            // Rules come back highest EB_SEQ first; OrderByDescending keeps the table order for
            // equal values.
            return Ds.GetTable("select * from EB_PROMO_DETAIL", null, null, CommandType.Text).ToList<PromoDetail>().OrderByDescending(o => o.EB_SEQ).ToList();
        }
        /// <summary>
        /// 获取促销参数
        /// </summary>
        /// <returns></returns>
        public static List<Dictionary<string, object>> GetPromoParam(DataAccess Ds)
        {
            return Ds.GetDynamicList("select * from EB_PROMO_PARAM", null, false);
        }
        /// <summary>
        /// 从主表中获取key-value键值对，
        /// </summary>
        public static List<KeyValuePair<string, object>> GetMainDic(this JToken JT)
        {
            List<KeyValuePair<string, object>> dic = new List<KeyValuePair<string, object>>();
            // Each child is cast to JProperty, so JT must be an object; only array values are
            // dropped, and nested objects are kept as one entry.
            foreach (JProperty jT in JT)
            {
                if (jT.Value.Type != JTokenType.Array)//不是array，表示这个条目不是对象，以及其中的数组
                {
                    dic.Add(new KeyValuePair<string, object>(jT.Name, jT.Value));
                }
            }
            return dic;
        }

        /// <summary>
        /// 将传来的主表json转换成表格表
        /// </summary>
        /// <param name="kvp"></param>
        /// <returns></returns>
        public static DataTable GetMainTable(List<KeyValuePair<string, object>> kvp)
        {
            var jar = new List<Dictionary<string, object>>();
            var dic = new Dictionary<string, object>();
            kvp.ForEach(o =>
            {
                // Dictionary.Add throws on a repeated key, so duplicate names in kvp fail instead
                // of overwriting.
                dic.Add(o.Key, o.Value);
            });
            jar.Add(dic);
            return Transform.JsonToObject<DataTable>(Transform.ObjectToJsonString(jar));
        }

        /// <summary>
        /// 将传来的明细表json转换成表格表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DataTable GetDetailTable(this DataTable dt, List<KeyValuePair<string, object>> kvp)
        {
            List<Dictionary<string, object>> jArra = Transform.JsonToObject<List<Dictionary<string, object>>>(Transform.ObjectToJsonString(dt));
            jArra.ForEach(o =>
            {
                kvp.ForEach(r =>
                {
                    // If a main key already names a detail column, Add throws, so header and line
                    // field names must differ.
                    o.Add(r.Key, r.Value);
                });
            });
            return Transform.JsonToObject<DataTable>(Transform.ObjectToJsonString(jArra));
        }
        /// <summary>
        /// 将算法字符串中的字段替换为实际数据
        /// </summary>
        /// <param name="str"></param>
        /// <param name="dr"></param>
        /// <returns></returns>
        static string ReplaceParam(string str, DataRow dr)
        {
            // Each whole name that is a column is replaced in one pass, so a column name within a
            // longer name (DocNo in Parent_DocNo) or within a value already put in stays as it is.
            return Regex.Replace(str, @"\b[A-Za-z_]\w*\b", m => dr.Table.Columns.Cast<DataColumn>().Any(c => c.ColumnName == m.Value) ? ToSqlLiteral(dr[m.Value]) : m.Value);
        }

        /// <summary>
        /// 将明细值转换为SQL字面量：数值按数值写入，其他按字符串写入
        /// </summary>
        private static string ToSqlLiteral(object value)
        {
            // A missing value becomes SQL NULL, which turns most arithmetic in the evaluated
            // expression into NULL as well.
            if (value == null || value == DBNull.Value)
            {
                return "NULL";
            }
            decimal number;
            // Text that reads as a number is written as a number: 007 becomes (7) and 1E3 becomes
            // (1000).
            if (decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out number))
            {
                // Parentheses keep a negative value intact after an operator: Price-Disc with Disc
                // = -3 gives a minus followed by (-3), not a double minus.
                return "(" + number.ToString(CultureInfo.InvariantCulture) + ")";
            }
            // Single quotes are doubled, so it's becomes 'it''s' and stays one string literal.
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
    }
    public class PromoConfig
    {
        public string EB_INNER_RELATIONSHIP { get; set; }
        public string EB_TYPE_RELATIONSHIP { get; set; }
    }
    public class PromoDetail
    {
        public string EB_PROMO_ID { get; set; }
        public string EB_PROMO_DESCI { get; set; }
        /// <summary>
        /// PromoProxy passes the condition to DataTable.Select and fills row values into the
        /// algorithm before running it as SQL.
        /// </summary>
        public string EB_CONDITION_EXP { get; set; }
        public string EB_ALGORITHM_EXP { get; set; }
        public DateTime EB_START_DATE { get; set; }
        public DateTime EB_END_DATE { get; set; }
        public string EB_PROMO_TYPE { get; set; }
        public int EB_SEQ { get; set; }
        public Func<Vip_SalesData, bool> EB_CONDITION_FUN { get; set; }
        public Func<Vip_SalesData, object> EB_ALGORITHM_FUN { get; set; }
    }
}
