/*
 * Converts half-width ASCII text to full-width form one character at a time; all other characters
 * pass through unchanged.
 */
namespace Infrastructure
{
    /// <summary>
    /// 全角半角转换帮助类
    /// </summary>
    public static class DbcHelper
    {
        /// <summary>
        /// 半角转全角：空格转为全角空格（12288），其余 33～126 的字符加 65248
        /// </summary>
        public static string ToSBC(string input)
        {
            // Null input throws NullReferenceException here, and an empty string returns empty.
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 32)
                {
                    c[i] = (char)12288;
                }
                else if (c[i] > 32 && c[i] < 127)
                {
                    // Example: 'A' (65) becomes 65313, the full-width 'Ａ'; characters above 126
                    // are left as they are.
                    c[i] = (char)(c[i] + 65248);
                }
            }
            return new string(c);
        }
    }
}
