// Stand-in for EBLibrary's common (maker's framework library, not available): cache, locks, call-context items, object copying, DB log.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Web;
using System.Web.Caching;
using Newtonsoft.Json;

namespace EBLibrary
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class common
    {
        private static readonly ConcurrentDictionary<string, object> lockers = new ConcurrentDictionary<string, object>();
        private static readonly object cacheLocker = new object();

        /// <summary>
        /// 取缓存（HttpRuntime.Cache）；没有时调用 load 取值，存入 minutes 分钟后过期
        /// </summary>
        public static T GetCache<T>(Func<T> load, string key, int minutes)
        {
            object cached = HttpRuntime.Cache[key];
            if (cached != null) return (T)cached;
            lock (cacheLocker)
            {
                cached = HttpRuntime.Cache[key];
                if (cached != null) return (T)cached;
                T value = load();
                if (value != null)
                {
                    HttpRuntime.Cache.Insert(key, value, null, DateTime.Now.AddMinutes(minutes), Cache.NoSlidingExpiration);
                }
                return value;
            }
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public static void ClearCache(string key)
        {
            HttpRuntime.Cache.Remove(key);
        }

        /// <summary>
        /// 取同一个键的锁对象，供 lock 使用
        /// </summary>
        public static object GetLocker(string key)
        {
            return lockers.GetOrAdd(key, k => new object());
        }

        /// <summary>
        /// 当前调用上下文（CallContext）中是否有该项，例如宿主放入的 "WebUser"
        /// </summary>
        public static bool CheckTHitem(string key)
        {
            return CallContext.LogicalGetData(key) != null;
        }

        /// <summary>
        /// 取当前调用上下文（CallContext）中的项
        /// </summary>
        public static T GetTHitem<T>(string key)
        {
            return (T)CallContext.LogicalGetData(key);
        }

        /// <summary>
        /// 按同名属性复制出一个新对象（类型不同时转换，转换不了的属性跳过）
        /// </summary>
        public static T ObjValueClone<T, S>(S source) where T : new()
        {
            if (source == null) return default(T);
            T target = new T();
            foreach (PropertyInfo sp in typeof(S).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!sp.CanRead || sp.GetIndexParameters().Length > 0) continue;
                PropertyInfo tp = typeof(T).GetProperty(sp.Name, BindingFlags.Public | BindingFlags.Instance);
                if (tp == null || !tp.CanWrite) continue;
                object value = sp.GetValue(source, null);
                object converted;
                if (TryConvert(value, tp.PropertyType, out converted)) tp.SetValue(target, converted, null);
            }
            return target;
        }

        /// <summary>
        /// 逐个复制列表，每个复制后调用 action(新对象, 原对象)
        /// </summary>
        public static List<T> ObjValueClone<T, S>(this List<S> source, Action<T, S> action = null) where T : new()
        {
            if (source == null) return null;
            List<T> list = new List<T>();
            foreach (S s in source)
            {
                T t = ObjValueClone<T, S>(s);
                if (action != null) action(t, s);
                list.Add(t);
            }
            return list;
        }

        /// <summary>
        /// 深复制成 T：经 JSON 转换，同名属性（含下级对象、列表）复制到新对象
        /// </summary>
        public static T ObjDeepClone<T>(this object source)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }

        /// <summary>
        /// 比较两个同类对象，返回值不同的属性（值为 JSON 文本，字符串带引号；没有值时为 null）
        /// </summary>
        public static List<DifferenceData> GetDifference<T>(T oldObj, T newObj)
        {
            List<DifferenceData> list = new List<DifferenceData>();
            foreach (PropertyInfo p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
                string oldValue = oldObj == null || p.GetValue(oldObj, null) == null ? null : JsonConvert.SerializeObject(p.GetValue(oldObj, null));
                string newValue = newObj == null || p.GetValue(newObj, null) == null ? null : JsonConvert.SerializeObject(p.GetValue(newObj, null));
                if (oldValue != newValue)
                {
                    list.Add(new DifferenceData { DF_Field = p.Name, OldValue = oldValue, NewValue = newValue });
                }
            }
            return list;
        }

        /// <summary>
        /// 给异常加上错误代码，返回 EX（供 throw）
        /// </summary>
        public static Exception SetErrCode(Exception ex, string code)
        {
            return new EX(ex.Message, code, ex);
        }

        /// <summary>
        /// 写一条日志到 EB_EXCEPTION 表。写日志失败不影响调用方，只写到 Trace。
        /// </summary>
        /// <param name="User">操作人</param>
        /// <param name="Entrance">日志对象（会员号、说明等）</param>
        /// <param name="Content">内容</param>
        /// <param name="ApiName">接口/方法名</param>
        /// <param name="Group">分组（商圈等）</param>
        /// <param name="Code">代码</param>
        /// <param name="Func">方法</param>
        /// <param name="FuncClass">类</param>
        public static void WriteDBLog(string User, string Entrance, string Content, string ApiName, string Group = null, string Code = null, string Func = null, string FuncClass = null)
        {
            try
            {
                DBHelper.dataaccess.RunQuery("insert into EB_EXCEPTION (EB_ID, EB_USER, EB_ENTRANCE, EB_CONTENT, EB_API_NAME, EB_GROUP, EB_CODE, EB_FUNC, EB_FUNCCLASS) values (?,?,?,?,?,?,?,?,?)",
                    new List<dsParams>
                    {
                        new dsParams("EB_ID", EB_CORE.Helper.GetSingleUniqueKey()),
                        new dsParams("EB_USER", User),
                        new dsParams("EB_ENTRANCE", Entrance),
                        new dsParams("EB_CONTENT", Content),
                        new dsParams("EB_API_NAME", ApiName),
                        new dsParams("EB_GROUP", Group),
                        new dsParams("EB_CODE", Code),
                        new dsParams("EB_FUNC", Func),
                        new dsParams("EB_FUNCCLASS", FuncClass)
                    });
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("WriteDBLog: " + ex.Message + " | " + Content);
            }
        }

        /// <summary>
        /// 把值转换成目标类型；null、相同类型直接用，简单类型用 Convert
        /// </summary>
        internal static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value == DBNull.Value)
            {
                result = type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            try
            {
                if (target == typeof(string))
                {
                    result = DataAccess.ToText(value);
                }
                else if (target.IsEnum)
                {
                    result = value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
                }
                else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    if (value is string && string.IsNullOrWhiteSpace((string)value))
                        result = type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                    else
                        result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 一个不同的属性
    /// </summary>
    public class DifferenceData
    {
        /// <summary>
        /// 属性名
        /// </summary>
        public string DF_Field { get; set; }

        /// <summary>
        /// 原值（JSON 文本）
        /// </summary>
        public string OldValue { get; set; }

        /// <summary>
        /// 新值（JSON 文本）
        /// </summary>
        public string NewValue { get; set; }
    }
}
