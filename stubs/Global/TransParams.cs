// Stand-in for EB_CORE's TransParams (maker's framework library, not available): one statement of a transaction.
using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// 事务中的一条语句：SQL、按顺序绑定到 ? 的参数、失败时抛出的提示。
/// DataAccess.TransRunQuery runs a list of these in one transaction. When a statement fails, the
/// whole list is rolled back and an EX carrying this statement's Message (or, without one, the
/// database's message) is raised. When CheckRows is true, a statement that changes no row counts
/// as failed too (optimistic locking: "数据已在其它操作员处编辑，请刷新数据后重试").
/// </summary>
public class TransParams
{
    public TransParams(string sql, List<dsParams> ps, string message = null)
    {
        Sql = sql;
        Params = ps;
        Message = message;
    }

    /// <summary>
    /// The form the callers write: new TransParams(sql, ps, false, "提示", CommandType.Text).
    /// </summary>
    /// <param name="checkRows">true: 影响 0 行也算失败</param>
    public TransParams(string sql, List<dsParams> ps, bool checkRows, string message = null, CommandType commandType = CommandType.Text)
    {
        Sql = sql;
        Params = ps;
        CheckRows = checkRows;
        Message = message;
        CommandType = commandType;
    }

    /// <summary>
    /// SQL 语句，参数位置写 ?
    /// </summary>
    public string Sql { get; set; }

    /// <summary>
    /// 参数，按顺序绑定
    /// </summary>
    public List<dsParams> Params { get; set; }

    /// <summary>
    /// 失败时的提示
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// 影响 0 行时是否算失败
    /// </summary>
    public bool CheckRows { get; set; }

    /// <summary>
    /// 命令类型
    /// </summary>
    public CommandType CommandType { get; set; } = CommandType.Text;
}
