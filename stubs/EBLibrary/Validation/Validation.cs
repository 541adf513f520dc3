// Stand-in for EBLibrary.Validation's Validation (maker's framework library, not available): checks that raise EX with a message and code.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EBLibrary.Validation
{
    /// <summary>
    /// 校验。条件不满足时抛出 EX（Message 为提示，Code 为错误代码）。
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// 条件成立时抛出 EX
        /// </summary>
        public static void CheckExp(bool condition, string message, string ErrCode = null, string solution = null)
        {
            EX.Error(condition, message, ErrCode, solution);
        }

        /// <summary>
        /// 对象为 null（或为没有元素的序列，如 list.Where(...) 的结果）时抛出 EX，否则返回该对象
        /// </summary>
        public static T ObjCheckNull<T>(this T obj, string message, string ErrCode = null, string solution = null)
        {
            EX.Error(obj == null || (!(obj is string) && obj is System.Collections.IEnumerable && !((System.Collections.IEnumerable)obj).Cast<object>().Any()), message, ErrCode, solution);
            return obj;
        }

        /// <summary>
        /// 列表为 null 或为空时抛出 EX，否则返回该列表
        /// </summary>
        public static List<T> ListNullorEmpty<T>(this List<T> list, string message, string ErrCode = null, string solution = null)
        {
            EX.Error(list == null || list.Count == 0, message, ErrCode, solution);
            return list;
        }

        /// <summary>
        /// 检查标记了 PropertyConfig(false) 的属性：null、空串、DateTime.MinValue 都算空，
        /// 抛出 EX（1009）。
        /// </summary>
        public static void CheckClassEmpty(this object obj)
        {
            EX.Error(obj == null, "传入参数不能为空", "1009");
            foreach (PropertyInfo p in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyConfig config = p.GetCustomAttributes(typeof(PropertyConfig), true).OfType<PropertyConfig>().FirstOrDefault();
                if (config == null || config.IsNullable || !p.CanRead) continue;
                object value = p.GetValue(obj, null);
                bool empty = value == null
                    || (value is string && string.IsNullOrEmpty((string)value))
                    || (value is System.DateTime && (System.DateTime)value == System.DateTime.MinValue);
                EX.Error(empty, string.Format("【{0}】传入参数：{1} 不能为空", obj.GetType().Name, p.Name), "1009");
            }
        }

        /// <summary>
        /// 对象不为 null 且全部条件成立时返回 true
        /// </summary>
        public static bool BoolCombo(object obj, bool[] conditions)
        {
            return obj != null && conditions.All(c => c);
        }
    }
}
