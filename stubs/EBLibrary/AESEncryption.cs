// Stand-in for EBLibrary's AESEncryption (maker's framework library, not available): AES encryption with the key from appSettings "AESKey".
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace EBLibrary
{
    /// <summary>
    /// AES 加解密（AES-256-CBC，PKCS7）。密钥取 appSettings "AESKey"：密钥为其 SHA-256，
    /// 向量为其 MD5，所以同一文本的密文不变。密文为 Base64。
    /// </summary>
    public static class AESEncryption
    {
        /// <summary>
        /// 加密
        /// </summary>
        public static string AESEncrypt(string text)
        {
            using (Aes aes = Create())
            using (ICryptoTransform enc = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        public static string AESDecrypt(string text)
        {
            using (Aes aes = Create())
            using (ICryptoTransform dec = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes Create()
        {
            string key = DataAccess.CallerConfig.AppSettings.Settings["AESKey"]?.Value;
            EX.Error(string.IsNullOrEmpty(key), "没有配置 AESKey");
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (SHA256 sha = SHA256.Create()) aes.Key = sha.ComputeHash(keyBytes);
            using (MD5 md5 = MD5.Create()) aes.IV = md5.ComputeHash(keyBytes);
            return aes;
        }
    }
}
