// Stand-in for EB_CORE's ExtensionMethod (maker's framework library, not available): raising an EX on a condition.
using EBLibrary;

namespace EB_CORE
{
    /// <summary>
    /// 扩展方法
    /// </summary>
    public static class ExtensionMethod
    {
        /// <summary>
        /// 条件成立时抛出 EX（同 Validation.CheckExp）
        /// </summary>
        public static void Error(bool condition, string message, string ErrCode = null, string solution = null)
        {
            EX.Error(condition, message, ErrCode, solution);
        }
    }
}
