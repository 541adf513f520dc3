// Stand-in for EBLibrary.Business's Business (maker's framework library, not available): apportioning amounts over lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EBLibrary.Business
{
    /// <summary>
    /// 一份分摊：来源对象和分到的金额
    /// </summary>
    public class ApportionData<S>
    {
        /// <summary>
        /// 来源对象
        /// </summary>
        public S obj { get; set; }

        /// <summary>
        /// 分到的金额
        /// </summary>
        public decimal Value { get; set; }
    }

    /// <summary>
    /// 分摊
    /// </summary>
    public static class Business
    {
        private static readonly ConditionalWeakTable<object, List<object>> shares = new ConditionalWeakTable<object, List<object>>();

        /// <summary>
        /// 把每个来源对象的金额（sourceField）按各目标行的金额（targetField）比例分摊到目标行，
        /// 保留两位小数，尾差记在最后一行，各行之和等于来源金额。结果用 GetApportion 取。
        /// 目标金额合计为 0 时按行数平均分摊。
        /// </summary>
        public static void Apportion<T, S>(List<T> targets, string targetField, List<S> sources, string sourceField)
        {
            List<decimal> weights = targets.Select(t => ReadDecimal(t, targetField)).ToList();
            decimal total = weights.Sum();
            foreach (T t in targets)
            {
                shares.Remove(t);
                shares.Add(t, new List<object>());
            }
            foreach (S s in sources)
            {
                decimal amount = ReadDecimal(s, sourceField);
                decimal given = 0;
                for (int i = 0; i < targets.Count; i++)
                {
                    decimal part;
                    if (i == targets.Count - 1)
                        part = amount - given;
                    else
                        part = Math.Round(total == 0 ? amount / targets.Count : amount * weights[i] / total, 2, MidpointRounding.AwayFromZero);
                    given += part;
                    shares.GetOrCreateValue(targets[i]).Add(new ApportionData<S> { obj = s, Value = part });
                }
            }
        }

        /// <summary>
        /// 取 Apportion 分到该目标行的各份
        /// </summary>
        public static List<ApportionData<S>> GetApportion<T, S>(T target)
        {
            List<object> list;
            if (!shares.TryGetValue(target, out list)) return new List<ApportionData<S>>();
            return list.OfType<ApportionData<S>>().ToList();
        }

        private static decimal ReadDecimal(object obj, string field)
        {
            object value = obj.GetType().GetProperty(field).GetValue(obj, null);
            return value == null ? 0 : Convert.ToDecimal(value);
        }
    }
}
