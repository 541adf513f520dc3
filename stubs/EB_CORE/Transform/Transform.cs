// Stand-in for EB_CORE.Transform's Transform (maker's framework library, not available): JSON conversion and DataTable-to-object mapping.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using EBLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EB_CORE.Transform
{
    /// <summary>
    /// 转换：对象与 JSON，DataTable 与对象列表
    /// </summary>
    public static class Transform
    {
        /// <summary>
        /// 对象转 JSON 文本
        /// </summary>
        public static string ObjectToJsonString(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 对象转 JToken（对象为 JObject，列表、DataTable 为 JArray）
        /// </summary>
        public static JToken ObjectToJson(object obj)
        {
            return obj == null ? JValue.CreateNull() : JToken.FromObject(obj);
        }

        /// <summary>
        /// JSON 文本转对象
        /// </summary>
        public static T JsonToObject<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// DataTable 转对象列表：列按名称（不分大小写）填入同名属性，类型按属性转换，空值为默认值
        /// </summary>
        public static List<T> ToList<T>(this DataTable dt) where T : new()
        {
            return ToList<T>(dt, null);
        }

        /// <summary>
        /// DataTable 转对象列表，每行转好后交给 func，加入列表的是 func 的返回值
        /// </summary>
        public static List<T> ToList<T>(this DataTable dt, Func<T, T> func) where T : new()
        {
            List<T> list = new List<T>();
            if (dt == null) return list;
            // Each column is matched once to a writable property of the same name.
            List<KeyValuePair<DataColumn, PropertyInfo>> map = new List<KeyValuePair<DataColumn, PropertyInfo>>();
            foreach (DataColumn col in dt.Columns)
            {
                PropertyInfo p = typeof(T).GetProperty(col.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) map.Add(new KeyValuePair<DataColumn, PropertyInfo>(col, p));
            }
            foreach (DataRow row in dt.Rows)
            {
                T item = new T();
                foreach (KeyValuePair<DataColumn, PropertyInfo> m in map)
                {
                    object value;
                    EX.Error(!common.TryConvert(row[m.Key], m.Value.PropertyType, out value),
                        string.Format("列 {0} 的值不能转换为 {1}.{2}", m.Key.ColumnName, typeof(T).Name, m.Value.Name));
                    m.Value.SetValue(item, value, null);
                }
                list.Add(func == null ? item : func(item));
            }
            return list;
        }
    }
}
