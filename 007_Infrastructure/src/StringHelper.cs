/*
 * String helpers: an extension wrapper for whitespace checks and a filter that keeps only number
 * characters.
 */
using System.Linq;

namespace Infrastructure
{
    /// <summary>
    /// 字符串帮助类
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 是否为 null、空或只含空白
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// 只保留数字、小数点和负号
        /// </summary>
        public static string StringConverToNumbers(string value)
        {
            // Filters characters without checking the result is a number: "-1.2a-3" becomes
            // "-1.2-3"; null gives an empty string.
            return value == null ? "" : new string(value.Where(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
        }
    }
}
