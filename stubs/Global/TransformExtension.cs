// Stand-in for EB_CORE.Transform's DataTable.ToList extension (maker's framework library, not available), visible also to files without "using EB_CORE.Transform".
using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// DataTable.ToList&lt;T&gt;() for every file: some callers use it without importing
/// EB_CORE.Transform. Same mapping as EB_CORE.Transform.Transform.ToList.
/// </summary>
public static class TransformExtension
{
    /// <summary>
    /// DataTable 转对象列表（见 EB_CORE.Transform.Transform.ToList）
    /// </summary>
    public static List<T> ToList<T>(this DataTable dt) where T : new()
    {
        return EB_CORE.Transform.Transform.ToList<T>(dt, null);
    }

    /// <summary>
    /// DataTable 转对象列表，每行交给 func（见 EB_CORE.Transform.Transform.ToList）
    /// </summary>
    public static List<T> ToList<T>(this DataTable dt, Func<T, T> func) where T : new()
    {
        return EB_CORE.Transform.Transform.ToList<T>(dt, func);
    }
}
