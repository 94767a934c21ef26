/*
 * Converts between local DateTime values and whole-second Unix stamps, and estimates the server's
 * current time as the local clock plus the shared static StampDifference offset. The countdown and
 * comparison helpers all read CurrentTimeStamp, so they rely on StampDifference having been set
 * first. With its default of 0 they compare against the local clock.
 */
using System;
namespace WcfClient
{
    public class UnixTimeConverter
    {
        /// <summary>
        /// Offset in seconds that CurrentTimeStamp adds to the local stamp; shared by all callers
        /// and 0 until StampDifference is set.
        /// </summary>
        private static int stampDifference = 0;

        /// <summary>
        ///     时间戳转DateTime
        /// </summary>
        /// <param name="unixTimeStamp"></param>
        /// <returns></returns>
        public static DateTime UnixTimeStampToDateTime(Double unixTimeStamp)
        {
            // ToLocalTime treats this Unspecified-kind epoch as UTC, so the result is local time,
            // the same epoch ConvertDateTimeInt subtracts.
            var utcTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            var lastTime = utcTime.AddSeconds(unixTimeStamp);
            return lastTime;
        }
        public static int GetNetTime()
        {
            int utcTime = 0;
            DateTime time = NetTcpDatabaseObjectsClient.GetTime();
            // A result equal to DateHelper.MinValue is treated as no time received, and 0 is
            // returned.
            if (time != Infrastructure.DateHelper.MinValue)
            {
                utcTime = ConvertDateTimeInt(time);
            }

            return utcTime;
        }

        /// <summary>
        /// DateTime时间格式转换为Unix时间戳格式 单位：秒
        /// </summary>
        /// <param name="time"> DateTime时间格式</param>
        /// <returns>Unix时间戳格式</returns>
        public static int ConvertDateTimeInt(System.DateTime time)
        {
            double intResult = 0;
            intResult = (time - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
            // The cast truncates toward zero, dropping fractional seconds.
            return (int)intResult;
        }

        /// <summary>
        /// 时间差
        /// </summary>
        public static int StampDifference
        {
            get { return stampDifference; }
            set
            {
                stampDifference = value;

            }
        }

        /// <summary>
        ///  服务器与服务端之间的时间
        /// </summary>
        public static DateTime CurrentTimeStamp
        {
            get
            {

                var netTime = DateTime.Now;
                // Example: with StampDifference set to 30, the result is local now plus 30
                // seconds, truncated to a whole second.
                int time = ConvertDateTimeInt(netTime) + StampDifference;
                return UnixTimeStampToDateTime(time);
            }
        }
        public static Boolean CountdayTimer(string Time,string stopNumber)
        {
            int time = ConvertDateTimeInt(CurrentTimeStamp);
            // Time is parsed even when stopNumber is "L", so a non-numeric Time throws
            // FormatException in either case.
            var ss = int.Parse(Time);
            if (stopNumber == "L")
            {
                return true;
            }
            // Example: Time "1000" and stopNumber "2" give a deadline of 1000 + 172800 = 173800;
            // the result is true while the current stamp is below that.
            if ( ss + (3600 * 24 * int.Parse(stopNumber))- time > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static Boolean CountTimer(DateTime Time)
        {
            int time = ConvertDateTimeInt(CurrentTimeStamp);
            var ss = ConvertDateTimeInt(Time); 
            // True only once the current time is at least one whole second past Time, after both
            // are truncated.
            if (time - ss  > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
           
        }

        /// <summary>
        /// 在某一个时间加月份计算新时间
        /// </summary>
        /// <param name="fulldate"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public static DateTime AddMonthDates(Double fulldate, int number)
        {
            var time = UnixTimeStampToDateTime(fulldate);
            // AddMonths clamps to the last valid day, so January 31 plus one month gives the end
            // of February.
            var result = time.AddMonths(number);
            return result;

        }



        /// <summary>
        /// 当前时间  与服务器时间比较
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static int CurrentDaySubtract(DateTime time)
        {

            // Positive when time lies in the future.
            return DaySubtract(time, CurrentTimeStamp);

        }

        public static int DaySubtract(DateTime time1, DateTime time2)
        {

            // TimeSpan.Days truncates toward zero: 1 day 23 hours gives 1, and minus 36 hours
            // gives -1.
            return time1.Subtract(time2).Days;

        }

        /// <summary>
        ///     传入日期，返回星期数
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string GetWeek(DateTime dt)
        {
            DateTime sdf = new DateTime(dt.Year, dt.Month, dt.Day);

            // DayOfWeek.ToString yields the culture-independent enum name, so the English case
            // labels match on any system.
            switch (sdf.DayOfWeek.ToString())
            {

                case "Monday":
                    return "星期一";
                case "Tuesday":
                    return "星期二";
                case "Wednesday":
                    return "星期三";
                case "Thursday":
                    return "星期四";
                case "Friday":
                    return "星期五";
                case "Saturday":
                    return "星期六";
                case "Sunday":
                    return "星期日";
            }
            return "";
        }
    }
}
