// Stand-in for EB_CORE's DBHelper (maker's framework library, not available): the shared DataAccess.
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json.Linq;

/// <summary>
/// 共享的数据访问对象
/// </summary>
public static class DBHelper
{
    private static DataAccess _dataaccess;
    private static readonly object locker = new object();

    /// <summary>
    /// 共享的 DataAccess，第一次使用时按 .config 创建
    /// </summary>
    public static DataAccess dataaccess
    {
        get
        {
            if (_dataaccess == null)
            {
                lock (locker)
                {
                    if (_dataaccess == null) _dataaccess = new DataAccess();
                }
            }
            return _dataaccess;
        }
    }

    /// <summary>
    /// 查询第一行，列名为键；没有行时返回 null
    /// </summary>
    public static JObject GetJObject(string sql, List<dsParams> ps = null)
    {
        DataTable dt = dataaccess.GetTable(sql, ps);
        if (dt.Rows.Count == 0) return null;
        JObject jo = new JObject();
        foreach (DataColumn col in dt.Columns)
        {
            object value = dt.Rows[0][col];
            jo[col.ColumnName] = value == System.DBNull.Value ? JValue.CreateNull() : JToken.FromObject(value);
        }
        return jo;
    }
}
