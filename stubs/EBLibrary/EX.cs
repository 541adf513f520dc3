// Stand-in for EBLibrary's EX (maker's framework library, not available): the exception the framework raises, with an error code.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace EBLibrary
{
    /// <summary>
    /// 带错误代码的异常。Validation 与 DataAccess 抛出它；调用方读取 Code、Message，以及写入
    /// EB_EXCEPTION 的定位信息（Func、FuncClass、Line、Path...）。
    /// </summary>
    [Serializable]
    public class EX : Exception
    {
        public EX(string message, string code = null, Exception inner = null)
            : base(message, inner)
        {
            Code = code;
            ExName = GetType().Name;
        }

        /// <summary>
        /// 错误代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 入口（最外层调用的方法）
        /// </summary>
        public string Entrance { get; set; }

        /// <summary>
        /// 异常类型名
        /// </summary>
        public string ExName { get; set; }

        /// <summary>
        /// 出错的方法
        /// </summary>
        public string Func { get; set; }

        /// <summary>
        /// 出错方法所在的类
        /// </summary>
        public string FuncClass { get; set; }

        /// <summary>
        /// 可能的原因
        /// </summary>
        public string Guess { get; set; }

        /// <summary>
        /// 别名
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// 调用路径（方法列表，由内到外）
        /// </summary>
        public List<string> Path { get; set; }

        /// <summary>
        /// 解决办法
        /// </summary>
        public string Solution { get; set; }

        /// <summary>
        /// 出错的行号（没有符号文件时为 0）
        /// </summary>
        public int Line { get; set; }

        /// <summary>
        /// 分组
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// 条件成立时抛出 EX
        /// </summary>
        public static void Error(bool condition, string message, string ErrCode = null, string solution = null)
        {
            if (condition) throw new EX(message, ErrCode) { Solution = solution };
        }

        /// <summary>
        /// 把任意异常包成 EX（系统异常 1001），并填入出错位置
        /// </summary>
        public static EX Error(Exception ex)
        {
            EX result = new EX(ex.Message, "1001", ex) { ExName = ex.GetType().Name };
            result.Locate(ex);
            return result;
        }

        /// <summary>
        /// 在异常链中找第一个 EX（并填入出错位置）；没有时返回原异常
        /// </summary>
        public static Exception GetException(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                EX found = e as EX;
                if (found != null)
                {
                    if (found.Func == null) found.Locate(found);
                    return found;
                }
            }
            return ex;
        }

        private void Locate(Exception source)
        {
            StackTrace trace = new StackTrace(source, true);
            List<StackFrame> frames = (trace.GetFrames() ?? new StackFrame[0]).Where(f => f.GetMethod() != null).ToList();
            Path = frames.Select(f => f.GetMethod().DeclaringType + "." + f.GetMethod().Name).ToList();
            // The first frame outside this framework is where the caller's code failed.
            StackFrame at = frames.FirstOrDefault(f => f.GetMethod().DeclaringType != null && f.GetMethod().DeclaringType.Assembly != typeof(EX).Assembly) ?? frames.FirstOrDefault();
            if (at != null)
            {
                MethodBase method = at.GetMethod();
                Func = method.Name;
                FuncClass = method.DeclaringType == null ? null : method.DeclaringType.FullName;
                Line = at.GetFileLineNumber();
            }
            StackFrame last = frames.LastOrDefault();
            if (last != null) Entrance = last.GetMethod().DeclaringType + "." + last.GetMethod().Name;
        }
    }
}
