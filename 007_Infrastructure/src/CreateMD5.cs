/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the digest as hexadecimal text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Infrastructure
{
    /// <summary>
    /// MD5 摘要
    /// </summary>
    public static class CreateMD5
    {
        /// <summary>
        /// 字符串（UTF-8）的 MD5 值，32 位小写十六进制
        /// </summary>
        public static string getMd5Hash(string input)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                // A null input throws ArgumentNullException from GetBytes before hashing.
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sBuilder = new StringBuilder();
                for (int i = 0; i < data.Length; i++)
                {
                    // Each of the 16 digest bytes becomes two lowercase hex digits, so the result
                    // is always 32 characters; byte 10 becomes "0a", not "a".
                    sBuilder.Append(data[i].ToString("x2"));
                }
                return sBuilder.ToString();
            }
        }
    }
}
