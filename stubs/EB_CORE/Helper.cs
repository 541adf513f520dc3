// Stand-in for EB_CORE's Helper (maker's framework library, not available): unique keys.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace EB_CORE
{
    /// <summary>
    /// 唯一键
    /// </summary>
    public static class Helper
    {
        private const string DefaultChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// 一个新的唯一键（32 位十六进制 GUID）
        /// </summary>
        /// <param name="upper">true: 大写</param>
        public static string GetSingleUniqueKey(bool upper = false)
        {
            string key = Guid.NewGuid().ToString("N");
            return upper ? key.ToUpperInvariant() : key;
        }

        /// <summary>
        /// count 个互不相同的随机键，每个 length 位，字符取数字和大写字母
        /// </summary>
        public static List<string> GetUniqueKey(int length, int count)
        {
            return GetUniqueKey(DefaultChars, length, count);
        }

        /// <summary>
        /// count 个互不相同的随机键，每个 length 位，字符取自 chars
        /// </summary>
        public static List<string> GetUniqueKey(string chars, int length, int count)
        {
            HashSet<string> keys = new HashSet<string>();
            List<string> list = new List<string>();
            byte[] buffer = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                while (list.Count < count)
                {
                    char[] key = new char[length];
                    for (int i = 0; i < length; i++)
                    {
                        rng.GetBytes(buffer);
                        key[i] = chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)];
                    }
                    string s = new string(key);
                    if (keys.Add(s)) list.Add(s);
                }
            }
            return list;
        }
    }
}
