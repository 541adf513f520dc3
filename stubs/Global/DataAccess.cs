// Stand-in for EB_CORE's DataAccess (maker's framework library, not available): database access over MariaDB through MySqlConnector.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using EBLibrary;
using MySqlConnector;

/// <summary>
/// 数据库访问。连接串取调用方 .config 的 connectionStrings "DBConnection"，数据库类型取
/// appSettings "DbType"（MYSQL）。SQL 的参数写 ?，按 List&lt;dsParams&gt; 的顺序绑定。
/// Every call opens its own pooled connection and closes it again, so one instance (such as
/// DBHelper.dataaccess) can be shared.
/// </summary>
public class DataAccess : IDisposable
{
    private readonly string connectionString;

    /// <param name="transcationOn">调用方只传 false：每次调用各自提交（事务只在 TransRunQuery 中）</param>
    public DataAccess(bool transcationOn = false)
    {
        ConnectionStringSettings setting = CallerConfig.ConnectionStrings.ConnectionStrings["DBConnection"];
        // The given SQL's MySQL branches use user variables (@rownum:=...), which MySqlConnector
        // only passes through with AllowUserVariables.
        connectionString = setting == null ? null : new MySqlConnectionStringBuilder(setting.ConnectionString) { AllowUserVariables = true }.ConnectionString;
        DBType = CallerConfig.AppSettings.Settings["DbType"]?.Value;
    }

    /// <summary>
    /// The caller's own .config file, read directly: under Mono, once a web request is current,
    /// ConfigurationManager asks the web configuration instead, which has none of these settings.
    /// </summary>
    internal static readonly Configuration CallerConfig = ConfigurationManager.OpenMappedExeConfiguration(
        new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);

    /// <summary>
    /// 数据库类型（MYSQL）
    /// </summary>
    public string DBType { get; private set; }

    /// <summary>
    /// 查询，返回 DataTable
    /// </summary>
    /// <param name="sql">SQL，参数写 ?</param>
    /// <param name="ps">参数，按顺序绑定</param>
    /// <param name="TableName">DataTable 的名称</param>
    /// <param name="commandType">命令类型</param>
    public DataTable GetTable(string sql, List<dsParams> ps = null, string TableName = null, CommandType commandType = CommandType.Text)
    {
        DataTable dt = TableName == null ? new DataTable() : new DataTable(TableName);
        using (MySqlConnection conn = Open())
        using (MySqlCommand cmd = NewCommand(conn, null, sql, ps, commandType))
        using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
        {
            adapter.Fill(dt);
        }
        return dt;
    }

    /// <summary>
    /// 查询，返回 DataTable
    /// </summary>
    public DataTable GetTable(string sql, List<dsParams> ps, CommandType commandType)
    {
        return GetTable(sql, ps, null, commandType);
    }

    /// <summary>
    /// 查询第一行第一列，没有行或为空时返回 null
    /// </summary>
    public string GetStringValue(string sql, List<dsParams> ps = null, CommandType commandType = CommandType.Text)
    {
        using (MySqlConnection conn = Open())
        using (MySqlCommand cmd = NewCommand(conn, null, sql, ps, commandType))
        {
            return ToText(cmd.ExecuteScalar());
        }
    }

    /// <summary>
    /// 执行一条语句，有行被影响时返回 true
    /// </summary>
    public bool RunQuery(string sql, List<dsParams> ps = null, CommandType commandType = CommandType.Text)
    {
        using (MySqlConnection conn = Open())
        using (MySqlCommand cmd = NewCommand(conn, null, sql, ps, commandType))
        {
            return cmd.ExecuteNonQuery() > 0;
        }
    }

    /// <summary>
    /// 查询，每行一个字典（列名不分大小写，空值为 null）
    /// </summary>
    /// <param name="upperKeys">true: 键名转大写</param>
    public List<Dictionary<string, object>> GetDynamicList(string sql, List<dsParams> ps = null, bool upperKeys = false)
    {
        List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
        using (MySqlConnection conn = Open())
        using (MySqlCommand cmd = NewCommand(conn, null, sql, ps, CommandType.Text))
        using (MySqlDataReader reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string name = upperKeys ? reader.GetName(i).ToUpperInvariant() : reader.GetName(i);
                    row[name] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                }
                list.Add(row);
            }
        }
        return list;
    }

    /// <summary>
    /// 在一个事务中依次执行全部语句。任何一条失败（或 CheckRows 的语句影响 0 行）时全部回滚，
    /// 并抛出带该语句 Message 的 EX（没有 Message 时用数据库的错误信息）。
    /// </summary>
    public bool TransRunQuery(List<TransParams> list, CommandType commandType = CommandType.Text)
    {
        using (MySqlConnection conn = Open())
        using (MySqlTransaction tran = conn.BeginTransaction())
        {
            foreach (TransParams tp in list)
            {
                int rows;
                try
                {
                    using (MySqlCommand cmd = NewCommand(conn, tran, tp.Sql, tp.Params, tp.CommandType))
                    {
                        rows = cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    throw new EX(string.IsNullOrEmpty(tp.Message) ? ex.Message : tp.Message, null, ex);
                }
                if (tp.CheckRows && rows == 0)
                {
                    tran.Rollback();
                    throw new EX(string.IsNullOrEmpty(tp.Message) ? "数据已在其它操作员处编辑，请刷新数据后重试" : tp.Message);
                }
            }
            tran.Commit();
        }
        return true;
    }

    /// <summary>
    /// 早于 1753-01-01 的日期换成 1753-01-01（SQL Server datetime 的下限），其它原样返回
    /// </summary>
    public DateTime IsDateless1753(DateTime date)
    {
        DateTime min = new DateTime(1753, 1, 1);
        return date < min ? min : date;
    }

    public void Dispose()
    {
    }

    private MySqlConnection Open()
    {
        MySqlConnection conn = new MySqlConnection(connectionString);
        conn.Open();
        return conn;
    }

    /// <summary>
    /// Parameters are added without names, so MySqlConnector binds them to the ? markers in order.
    /// </summary>
    private static MySqlCommand NewCommand(MySqlConnection conn, MySqlTransaction tran, string sql, List<dsParams> ps, CommandType commandType)
    {
        MySqlCommand cmd = new MySqlCommand(sql, conn, tran);
        cmd.CommandType = commandType;
        if (ps != null)
        {
            foreach (dsParams p in ps)
            {
                cmd.Parameters.Add(new MySqlParameter { Value = p.Value ?? DBNull.Value });
            }
        }
        return cmd;
    }

    /// <summary>
    /// 值转文本：数字用不变区域格式，日期用 yyyy-MM-dd HH:mm:ss
    /// </summary>
    internal static string ToText(object value)
    {
        if (value == null || value == DBNull.Value) return null;
        if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
