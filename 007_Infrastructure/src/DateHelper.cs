using System;

namespace Infrastructure
{
    /// <summary>
    /// 日期帮助类
    /// </summary>
    public static class DateHelper
    {
        /// <summary>
        /// 表示“无日期”的最小日期
        /// </summary>
        public static readonly DateTime MinValue = new DateTime(1900, 1, 1);

        /// <summary>
        /// 最大日期
        /// </summary>
        public static readonly DateTime MaxValue = new DateTime(9999, 12, 31);
    }
}
