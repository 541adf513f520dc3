// Stand-in for EB_CORE's dsParams (maker's framework library, not available): one SQL parameter.
using System;
using System.Runtime.Serialization;

/// <summary>
/// 一个 SQL 参数。参数按列表顺序绑定到 SQL 中的 ? 占位符，名称只作说明，不参与绑定。
/// Name, ColName, ParamName and paramsname are one value under the names the callers use;
/// Value and paramsvalue likewise.
/// </summary>
[Serializable, DataContract]
public class dsParams
{
    public dsParams()
    {
    }

    public dsParams(string name, object value)
    {
        Name = name;
        Value = value;
    }

    /// <summary>
    /// 参数名（列名）
    /// </summary>
    [DataMember]
    public string Name { get; set; }

    /// <summary>
    /// 参数值
    /// </summary>
    [DataMember]
    public object Value { get; set; }

    /// <summary>
    /// 列名（同 Name）
    /// </summary>
    public string ColName { get { return Name; } set { Name = value; } }

    /// <summary>
    /// 参数名（同 Name）
    /// </summary>
    public string ParamName { get { return Name; } set { Name = value; } }

    /// <summary>
    /// 参数名（同 Name）
    /// </summary>
    public string paramsname { get { return Name; } set { Name = value; } }

    /// <summary>
    /// 参数值（同 Value）
    /// </summary>
    public object paramsvalue { get { return Value; } set { Value = value; } }
}
