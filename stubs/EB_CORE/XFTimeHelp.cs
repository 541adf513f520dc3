// Stand-in for EB_CORE's XFTimeHelp (maker's framework library, not available): the current time.
using System;

namespace EB_CORE
{
    /// <summary>
    /// 时间
    /// </summary>
    public static class XFTimeHelp
    {
        /// <summary>
        /// 当前时间
        /// </summary>
        public static DateTime NowTime
        {
            get { return DateTime.Now; }
        }
    }
}
