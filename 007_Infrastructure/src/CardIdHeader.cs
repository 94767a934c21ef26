/*
 * Checks an 18-character ID number in one pass. The first 17 characters must be digits, which feed
 * a weighted sum. The birth date in characters 7 to 14 must parse, and the last character must
 * equal the check code chosen by the sum mod 11.
 */
using System;
using System.Globalization;

namespace Infrastructure
{
    /// <summary>
    /// 身份证号码验证（GB 11643）
    /// </summary>
    public static class CardIdHeader
    {
        /// <summary>
        /// 前 17 位的加权因子
        /// </summary>
        private static readonly int[] Weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };

        /// <summary>
        /// 加权和除以 11 的余数对应的校验码
        /// </summary>
        private const string CheckCodes = "10X98765432";

        /// <summary>
        /// 验证 18 位身份证号码：17 位数字加 1 位校验码（数字或 X），出生日期有效，校验码正确
        /// </summary>
        public static bool CheckCidInfo18(string id)
        {
            // Null, or any other length (for example a 15-digit number), fails at once.
            if (id == null || id.Length != 18)
            {
                return false;
            }
            int sum = 0;
            for (int i = 0; i < 17; i++)
            {
                if (id[i] < '0' || id[i] > '9')
                {
                    return false;
                }
                sum += (id[i] - '0') * Weights[i];
            }
            DateTime birthday;
            // Substring(6, 8) is the yyyyMMdd part; an invalid month or day makes the parse fail.
            if (!DateTime.TryParseExact(id.Substring(6, 8), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday))
            {
                return false;
            }
            // Example: a sum of 189 gives 189 % 11 = 2, and CheckCodes[2] is 'X'; ToUpperInvariant
            // lets a lowercase x match too.
            return char.ToUpperInvariant(id[17]) == CheckCodes[sum % 11];
        }
    }
}
