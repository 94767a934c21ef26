/*
 * Derives trading signals from a window of daily bars in days_100, each bar a dictionary read by
 * the keys StockClose, StockHigh, StockLow and StockVolume, with the newest bar last. Separately,
 * it subtracts traded volume from per-price chip amounts in chipDatas. Every public Calculate
 * method acts only when exactly 100 bars are loaded and never changes days_100 itself: it works on
 * a copy and drops bars from the copy's end to reach earlier end days. With any other count it
 * returns false, 0, (0,0) or ShortType.No. The helpers rest on four primitives: EMA expects the
 * newest item last, while SMA smooths from the front and MA and Avedev take the first n items, so
 * callers hand those newest first. Several methods catch any exception, show its message in a WPF
 * MessageBox, and return their default.
 */
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace Model.Helpers
{
    /// <summary>
    /// 计算类
    /// </summary>
    public abstract class CalculateService
    {
        /// <summary>
        /// These public static thresholds are shared by every instance, so a change made anywhere
        /// affects all later calls. smaUp and smaDown bound the band that
        /// CalculateCompareSmaForRegion scans against, smaCordonUp and smaCordonDown the band for
        /// CalculateCordonSma, and kdjCordon is the level CalculateCordonKdj compares the averaged
        /// K, D and J against.
        /// </summary>
        public static int smaUp = 80;
        public static int smaDown = 10;
        public static int smaCordonUp = 60;
        public static int smaCordonDown = 40;
        public static int kdjCordon = 50;

        protected int cycle;

        /// <summary>
        /// Divisor in the volume-window sums of CalculateHsl. It is converted to decimal there, so
        /// a value of zero makes that division throw, and nothing on that path catches it.
        /// </summary>
        protected double currency;

        //所有评判维度都是基于这天数的前提
        //连续100天数
        protected List<Dictionary<string, decimal>> days_100 =
                            new List<Dictionary<string, decimal>>();

        /// <summary>
        /// Amount per price level, keyed by price. CalcVolumeRecursive subtracts from it in place,
        /// and ChipDatas exposes this same instance. Levels that fall to 1 or below are set to 0
        /// rather than removed.
        /// </summary>
        protected Dictionary<decimal, double> chipDatas = new Dictionary<decimal, double>();

        public static double MinCyq = 1;
        public static double MaxCyq = 100;

        /// <summary>
        /// Spreads volume evenly over the levels of the argument whose value is at least 1, but
        /// subtracts from the field, so each such key must exist in the field. Example, with the
        /// field passed as the argument, {10:50, 11:2, 12:30} and volume 9: three levels give
        /// shares of 3. Level 11 cannot pay, leaving 3 unpaid, so 10 becomes 47 and 12 becomes 27.
        /// The recursive call over the same three keys then takes 1 each, giving 46, 0 (2 - 1 is at
        /// most 1) and 26.
        /// </summary>
        protected void CalcVolumeRecursive(Dictionary<decimal, double> chipDatas, double volume)
        {
            // The filter reads the argument's values, not the field's, and the recursion receives
            // this snapshot. Later rounds therefore use the same keys, even after their field
            // values have reached 0.
            var filterChipDatas = chipDatas.Where(w => w.Value >= 1).
                                 ToDictionary(k => k.Key, v => v.Value);
            if (filterChipDatas.Count > 0)
            {
                var distinctKeys = filterChipDatas.Keys.ToList();
                // When volume is at most the level count, each share is at most 1 and every level
                // pays it directly. The clamp keeps a level that was already 0 from going
                // negative.
                if (volume <= distinctKeys.Count)
                {
                    var particalValue = volume / distinctKeys.Count;
                    foreach (var oppositeDay in distinctKeys)
                    {
                        this.chipDatas[oppositeDay] -= particalValue;
                        if (this.chipDatas[oppositeDay] <= 1)
                            this.chipDatas[oppositeDay] = 0;
                    }
                    return;
                }
                else
                {
                    // Each level owes the same share. A level holding less than that share pays
                    // nothing, and its whole share is added to remainValue rather than taken in
                    // part.
                    double valueRemove = volume / distinctKeys.Count;
                    double remainValue = 0;
                    bool anyPaid = false;
                    foreach (var oppositeDay in distinctKeys)
                    {
                        if (this.chipDatas[oppositeDay] >= valueRemove)
                        {
                            this.chipDatas[oppositeDay] -= valueRemove;
                            anyPaid = true;
                            if (this.chipDatas[oppositeDay] <= 1)
                                this.chipDatas[oppositeDay] = 0;
                        }
                        else
                        {
                            remainValue += valueRemove;
                        }
                    }
                    // The unpaid part is spread again over the same set of level keys, only while
                    // some level paid its share; when none can, the same call would repeat forever.
                    if (remainValue > 0 && anyPaid)
                    {
                        CalcVolumeRecursive(filterChipDatas, remainValue);
                    }
                }
            }
        }

        #region 这几种中，非百日均线与kdj联立的效果必须注意
        /// <summary>
        /// Computes 92 KST readings, one per end day from the newest back. It returns their
        /// 7-reading averages rounded to int: the key from closing prices, the value from volumes.
        /// Each reading is a 1:2:3:4 weighted sum of 3-, 4-, 6- and 8-item averages of
        /// rate-of-change series with lags of 3, 4, 6 and 10 days. Returns (0,0) unless exactly 100
        /// days are loaded, and also when a zero price or volume used as a divisor throws, since
        /// that exception is caught here.
        /// </summary>
        public KeyValuePair<int, int> CalculateKstMa()
        {
            #region 配置
            int n1 = 3;
            int n2 = 4;
            int n3 = 6;
            int n4 = 10;

            int m1 = 3;
            int m2 = 4;
            int m3 = 6;
            int m4 = 8;
            int m = 7;
            #endregion

            KeyValuePair<int, int> kv = new KeyValuePair<int, int>(0, 0);

            try
            {
                if (this.days_100.Count == 100)
                {
                    // Works on a copy so the loop can drop days without touching days_100.
                    List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                    days.AddRange(this.days_100);
                    #region 可变数据判断区
                    //当日kst，n1，n2，n3，n4，源数据根数需要保持一致
                    List<decimal> roc1 = new List<decimal>();
                    List<decimal> maRoc1 = new List<decimal>();

                    // Each pass handles the window ending at the current newest day, then drops
                    // that day; the count runs from 100 down to 9. Windows of 17 days or fewer
                    // give fewer than 8 lag-10 items, and MA returns 0 for short series, so the
                    // oldest readings carry zero terms. Only the 7 newest readings, all built from
                    // full series, reach the final average.
                    while (m4 < days.Count)
                    {
                        List<decimal> roc1_1 = new List<decimal>();
                        List<decimal> roc1_2 = new List<decimal>();
                        List<decimal> roc1_3 = new List<decimal>();
                        List<decimal> roc1_4 = new List<decimal>();

                        List<decimal> roc2_1 = new List<decimal>();
                        List<decimal> roc2_2 = new List<decimal>();
                        List<decimal> roc2_3 = new List<decimal>();
                        List<decimal> roc2_4 = new List<decimal>();

                        List<Dictionary<string, decimal>> rocDays = new List<Dictionary<string, decimal>>();
                        rocDays.AddRange(days);
                        #region 可变数据判断区
                        // With c days this runs c - 10 times, appending the rate of change of the
                        // newest day against 3, 4, 6 and 10 days earlier. Every series is
                        // therefore newest first, and MA averages its newest items. Example: a
                        // close of 10 followed three days later by 11 gives 100 * (11 - 10) / 10 =
                        // 10.
                        while (n4 < rocDays.Count)
                        {
                            roc1_1.Add(new decimal(100) * (rocDays.ElementAt(rocDays.Count - 1)["StockClose"] - rocDays.ElementAt(rocDays.Count - 1 - n1)["StockClose"]) / rocDays.ElementAt(rocDays.Count - 1 - n1)["StockClose"]);
                            roc2_1.Add(new decimal(100) * (rocDays.ElementAt(rocDays.Count - 1)["StockVolume"] - rocDays.ElementAt(rocDays.Count - 1 - n1)["StockVolume"]) / rocDays.ElementAt(rocDays.Count - 1 - n1)["StockVolume"]);

                            roc1_2.Add(new decimal(100) * (rocDays.ElementAt(rocDays.Count - 1)["StockClose"] - rocDays.ElementAt(rocDays.Count - 1 - n2)["StockClose"]) / rocDays.ElementAt(rocDays.Count - 1 - n2)["StockClose"]);
                            roc2_2.Add(new decimal(100) * (rocDays.ElementAt(rocDays.Count - 1)["StockVolume"] - rocDays.ElementAt(rocDays.Count - 1 - n2)["StockVolume"]) / rocDays.ElementAt(rocDays.Count - 1 - n2)["StockVolume"]);

                            roc1_3.Add(new decimal(100) * (rocDays.ElementAt(rocDays.Count - 1)["StockClose"] - rocDays.ElementAt(rocDays.Count - 1 - n3)["StockClose"]) / rocDays.ElementAt(rocDays.Count - 1 - n3)["StockClose"]);
                            roc2_3.Add(new decimal(100) * (rocDays.ElementAt(rocDays.Count - 1)["StockVolume"] - rocDays.ElementAt(rocDays.Count - 1 - n3)["StockVolume"]) / rocDays.ElementAt(rocDays.Count - 1 - n3)["StockVolume"]);

                            roc1_4.Add(new decimal(100) * (rocDays.ElementAt(rocDays.Count - 1)["StockClose"] - rocDays.ElementAt(rocDays.Count - 1 - n4)["StockClose"]) / rocDays.ElementAt(rocDays.Count - 1 - n4)["StockClose"]);
                            roc2_4.Add(new decimal(100) * (rocDays.ElementAt(rocDays.Count - 1)["StockVolume"] - rocDays.ElementAt(rocDays.Count - 1 - n4)["StockVolume"]) / rocDays.ElementAt(rocDays.Count - 1 - n4)["StockVolume"]);

                            // Dropping the newest day moves the end day of the next item back by
                            // one, keeping all eight series aligned by end day.
                            rocDays.RemoveAt(rocDays.Count - 1);
                        }
                        //kst指标
                        decimal kst = MA(roc1_1, m1) + 2 * MA(roc1_2, m2) + 3 * MA(roc1_3, m3) + 4 * MA(roc1_4, m4);
                        roc1.Add(kst);
                        //kst均线。
                        decimal maRoc = MA(roc2_1, m1) + 2 * MA(roc2_2, m2) + 3 * MA(roc2_3, m3) + 4 * MA(roc2_4, m4);
                        maRoc1.Add(maRoc);
                        #endregion

                        days.RemoveAt(days.Count - 1);
                    }
                    #endregion

                    // Convert.ToInt32 rounds the decimal to the nearest integer, with halves going
                    // to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
                    kv = new KeyValuePair<int, int>(Convert.ToInt32(MA(roc1, m)), Convert.ToInt32(MA(maRoc1, m)));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateKstMa   " + ex.Message);
            }
            return kv;
        }

        /// <summary>
        /// Produces a single KST reading for the newest day. It uses the same lag-3, 4, 6 and 10
        /// rate-of-change series as CalculateKstMa, built once over all 100 days (90 items each,
        /// newest first), weighted 1 to 4 over their newest 3, 4, 6 and 8 items. With any other day
        /// count the series stay empty, MA returns 0 for each term, and the result is (0,0).
        /// </summary>
        public KeyValuePair<int, int> CalculateKst()
        {
            #region 配置
            List<decimal> roc1_1 = new List<decimal>();
            List<decimal> roc1_2 = new List<decimal>();
            List<decimal> roc1_3 = new List<decimal>();
            List<decimal> roc1_4 = new List<decimal>();

            List<decimal> roc2_1 = new List<decimal>();
            List<decimal> roc2_2 = new List<decimal>();
            List<decimal> roc2_3 = new List<decimal>();
            List<decimal> roc2_4 = new List<decimal>();

            int n1 = 3;
            int n2 = 4;
            int n3 = 6;
            int n4 = 10;

            int m1 = 3;
            int m2 = 4;
            int m3 = 6;
            int m = 8;
            #endregion

            KeyValuePair<int, int> kv = new KeyValuePair<int, int>(0, 0);

            try
            {
                #region 可变数据判断区
                //当日kst，n1，n2，n3，n4，源数据根数需要保持一致
                //当日kst
                if (this.days_100.Count == 100)
                {
                    List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                    days.AddRange(this.days_100);
                    // Stops once only 10 days remain, where the lag-10 lookup would need an index
                    // below zero.
                    while (n4 < days.Count)
                    {
                        roc1_1.Add(new decimal(100) * (days.ElementAt(days.Count - 1)["StockClose"] - days.ElementAt(days.Count - 1 - n1)["StockClose"]) / days.ElementAt(days.Count - 1 - n1)["StockClose"]);
                        roc2_1.Add(new decimal(100) * (days.ElementAt(days.Count - 1)["StockVolume"] - days.ElementAt(days.Count - 1 - n1)["StockVolume"]) / days.ElementAt(days.Count - 1 - n1)["StockVolume"]);

                        roc1_2.Add(new decimal(100) * (days.ElementAt(days.Count - 1)["StockClose"] - days.ElementAt(days.Count - 1 - n2)["StockClose"]) / days.ElementAt(days.Count - 1 - n2)["StockClose"]);
                        roc2_2.Add(new decimal(100) * (days.ElementAt(days.Count - 1)["StockVolume"] - days.ElementAt(days.Count - 1 - n2)["StockVolume"]) / days.ElementAt(days.Count - 1 - n2)["StockVolume"]);

                        roc1_3.Add(new decimal(100) * (days.ElementAt(days.Count - 1)["StockClose"] - days.ElementAt(days.Count - 1 - n3)["StockClose"]) / days.ElementAt(days.Count - 1 - n3)["StockClose"]);
                        roc2_3.Add(new decimal(100) * (days.ElementAt(days.Count - 1)["StockVolume"] - days.ElementAt(days.Count - 1 - n3)["StockVolume"]) / days.ElementAt(days.Count - 1 - n3)["StockVolume"]);

                        roc1_4.Add(new decimal(100) * (days.ElementAt(days.Count - 1)["StockClose"] - days.ElementAt(days.Count - 1 - n4)["StockClose"]) / days.ElementAt(days.Count - 1 - n4)["StockClose"]);
                        roc2_4.Add(new decimal(100) * (days.ElementAt(days.Count - 1)["StockVolume"] - days.ElementAt(days.Count - 1 - n4)["StockVolume"]) / days.ElementAt(days.Count - 1 - n4)["StockVolume"]);
                        days.RemoveAt(days.Count - 1);
                    }
                }
                //kst指标
                decimal kst = MA(roc1_1, m1) + 2 * MA(roc1_2, m2) + 3 * MA(roc1_3, m3) + 4 * MA(roc1_4, m);
                //kst均线。
                decimal maRoc = MA(roc2_1, m1) + 2 * MA(roc2_2, m2) + 3 * MA(roc2_3, m3) + 4 * MA(roc2_4, m);
                #endregion
                //第一次金叉为进场点
                kv = new KeyValuePair<int, int>(Convert.ToInt32(kst), Convert.ToInt32(maRoc));
            }
            catch (Exception ex)
            {
                MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateKst   " + ex.Message);
            }
            return kv;
        }
        #endregion

        /// <summary>
        /// Compares the newest and previous values of two volume windows from the helper below.
        /// kvs[0] holds the 27-day pair and kvs[1] the 3-day pair, so day1 &gt; day2 tests the
        /// 27-day window and week1 &gt; week2 the 3-day window. With isCjdx, either window rising
        /// is enough; otherwise both must rise. Returns false unless exactly 100 days are loaded.
        /// </summary>
        public bool CalculateHsl(bool isCjdx)
        {
            if (this.days_100.Count == 100)
            {
                // Scaling volumes by 100 changes only the magnitudes of the sums, not the outcome
                // of any comparison.
                var kvs = this.CalculateHsl(this.days_100.Select(s => new decimal(100) * s["StockVolume"]).ToList());
                var daykv = kvs[0];
                var day1 = daykv.Key;
                var day2 = daykv.Value;
                var weekAv = kvs[1];
                var week1 = weekAv.Key;
                var week2 = weekAv.Value;
                if (isCjdx)
                {
                    return day1 > day2 || week1 > week2;
                }
                else
                {
                    return day1 > day2 && week1 > week2;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns two pairs, each holding the window ending at the last item and the window ending
        /// one item earlier. The first pair holds 27-item sums, the second 3-item sums times 9, all
        /// times 10000 over currency. The windows overlap, so for a positive currency and at least
        /// 28 items, the first pair rises exactly when the last item exceeds the one 27 places
        /// earlier. The second rises when it exceeds the one 3 places earlier. An empty list makes
        /// RemoveAt throw.
        /// </summary>
        protected List<KeyValuePair<decimal, decimal>> CalculateHsl(List<decimal> days)
        {
            #region 配置
            int avDay = 3;
            int avWeek = 27;
            #endregion
            List<KeyValuePair<decimal, decimal>> kvs = new List<KeyValuePair<decimal, decimal>>();
            #region 可变数据判断区
            List<decimal> dayVolumes3 = new List<decimal>();
            dayVolumes3.AddRange(days);
            //平均周次数据最新周日均成交
            decimal week1 = new decimal(10000) * dayVolumes3.Skip(Math.Max(0, dayVolumes3.Count() - avWeek)).Sum() / Convert.ToDecimal(this.currency);
            dayVolumes3.RemoveAt(dayVolumes3.Count - 1);
            //平均周次数据前一天周日均成交
            decimal week2 = new decimal(10000)
                                       * dayVolumes3.Skip(Math.Max(0, dayVolumes3.Count() - avWeek)).Sum() / Convert.ToDecimal(this.currency);

            kvs.Add(new KeyValuePair<decimal, decimal>(week1, week2));

            dayVolumes3 = new List<decimal>();
            dayVolumes3.AddRange(days);
            //平均日次数据最新日均成交
            decimal day1 = new decimal(10000) * dayVolumes3.Skip(Math.Max(0, dayVolumes3.Count() - avDay)).Sum() / Convert.ToDecimal(this.currency) * (decimal)(avWeek / avDay);
            dayVolumes3.RemoveAt(dayVolumes3.Count - 1);
            //平均日次数据前一天日均成交，系数不是确定值、
            decimal day2 = new decimal(10000)
                                    * dayVolumes3.Skip(Math.Max(0, dayVolumes3.Count() - avDay)).Sum() / Convert.ToDecimal(this.currency) * (decimal)(avWeek / avDay);

            kvs.Add(new KeyValuePair<decimal, decimal>(day1, day2));
            #endregion
            return kvs;
        }

        #region 成交动向，没有用Dictionary，好像没必要。
        /// <summary>
        /// Returns true when the newest percent change of a triple-smoothed price exceeds the
        /// average of the last three changes. That is the same as exceeding the mean of the two
        /// changes before it. Returns false unless exactly 100 days are loaded, or when a zero
        /// divisor throws inside the try.
        /// </summary>
        public bool CalculateCjdx()
        {
            bool dir = false;

            if (this.days_100.Count == 100)
            {
                try
                {
                    List<Dictionary<string, decimal>> days1 = new List<Dictionary<string, decimal>>();
                    days1.AddRange(this.days_100);
                    #region 可变数据判断区
                    List<decimal> avgPrices = new List<decimal>();
                    foreach (var day in days1)
                    {
                        // Weighted price (2 * close + high + low) / 4. Example: close 10, high 12
                        // and low 8 give 10.
                        avgPrices.Add((2 * day["StockClose"] + day["StockHigh"]
                                            + day["StockLow"]) / 4);
                    }

                    List<decimal> avgPrices2 = new List<decimal>();
                    // The bound is re-read while RemoveAt shrinks the list, so for 100 prices the
                    // loop stops when i reaches 100 - i, after 50 passes. Each pass takes the
                    // 4-period EMA of the list ending at the current last price. avgPrices2 thus
                    // holds values for the newest 50 end days, newest first.
                    for (int i = 0; i < avgPrices.Count; i++)
                    {
                        decimal result = EMA(avgPrices, 4);
                        avgPrices2.Add(result);
                        avgPrices.RemoveAt(avgPrices.Count - 1);
                    }

                    // Reversed to oldest first, the order EMA expects. The next two passes halve
                    // the count again, 50 to 25 and 25 to 13. Every list stays at least 4 long, so
                    // EMA's recursion always reaches its seed.
                    avgPrices2.Reverse();

                    List<decimal> avgPrices3 = new List<decimal>();
                    for (int i = 0; i < avgPrices2.Count; i++)
                    {
                        decimal result = EMA(avgPrices2, 4);
                        avgPrices3.Add(result);
                        avgPrices2.RemoveAt(avgPrices2.Count - 1);
                    }

                    avgPrices3.Reverse();

                    List<decimal> avgPrices4 = new List<decimal>();
                    for (int i = 0; i < avgPrices3.Count; i++)
                    {
                        decimal result = EMA(avgPrices3, 4);
                        avgPrices4.Add(result);
                        avgPrices3.RemoveAt(avgPrices3.Count - 1);
                    }

                    avgPrices4.Reverse();

                    // u2 to u5 are the last four percent changes of the 13 smoothed values, with
                    // u5 the newest. Example: values 10, 10.1, 10.1, 10.2, 10.4 give u2 = 1, u3 =
                    // 0, u4 ≈ 0.99 and u5 ≈ 1.96.
                    decimal u2 = (avgPrices4[avgPrices4.Count - 4] - avgPrices4[avgPrices4.Count - 5]) / avgPrices4[avgPrices4.Count - 5] * 100;
                    decimal u3 = (avgPrices4[avgPrices4.Count - 3] - avgPrices4[avgPrices4.Count - 4]) / avgPrices4[avgPrices4.Count - 4] * 100;
                    decimal u4 = (avgPrices4[avgPrices4.Count - 2] - avgPrices4[avgPrices4.Count - 3]) / avgPrices4[avgPrices4.Count - 3] * 100;
                    decimal u5 = (avgPrices4[avgPrices4.Count - 1] - avgPrices4[avgPrices4.Count - 2]) / avgPrices4[avgPrices4.Count - 2] * 100;
                    decimal ma1u = (u2 + u3 + u4) / 3;
                    decimal lastRiseRate = u4;
                    decimal ma2u = (u3 + u4 + u5) / 3;
                    decimal currentRiseRate = u5;
                    decimal speed = (lastRiseRate + ma1u + currentRiseRate + ma2u) / 4;

                    // With the example above, ma2u ≈ 0.98, which is below u5, so the direction is
                    // true.
                    if (currentRiseRate > ma2u) dir = true;
                    #endregion
                }
                catch (Exception ex)
                {
                    MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateCjdx   " + ex.Message);
                }
            }
            return dir;
        }

        /// <summary>
        /// Runs the same triple smoothing as CalculateCjdx and returns speed, the mean of u4, u5
        /// and the two three-change averages. For u2 to u5 = 1, 2, 3, 4 that is (3 + 2 + 4 + 3) / 4
        /// = 3. Returns 0 when fewer or more than 100 days are loaded, or when the calculation
        /// throws.
        /// </summary>
        public decimal CalculateAverageCjdx()
        {
            #region 配置
            #endregion

            if (this.days_100.Count == 100)
            {
                try
                {
                    List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                    days.AddRange(this.days_100);
                    #region 可变数据判断区
                    List<decimal> avgPrices = new List<decimal>();

                    foreach (var day in days)
                    {
                        avgPrices.Add((2 * day["StockClose"] + day["StockHigh"]
                                            + day["StockLow"]) / 4);
                    }

                    List<decimal> avgPrices2 = new List<decimal>();
                    for (int i = 0; i < avgPrices.Count; i++)
                    {
                        decimal result = EMA(avgPrices, 4);
                        avgPrices2.Add(result);
                        avgPrices.RemoveAt(avgPrices.Count - 1);
                    }

                    avgPrices2.Reverse();

                    List<decimal> avgPrices3 = new List<decimal>();
                    for (int i = 0; i < avgPrices2.Count; i++)
                    {
                        decimal result = EMA(avgPrices2, 4);
                        avgPrices3.Add(result);
                        avgPrices2.RemoveAt(avgPrices2.Count - 1);
                    }

                    avgPrices3.Reverse();

                    List<decimal> avgPrices4 = new List<decimal>();
                    for (int i = 0; i < avgPrices3.Count; i++)
                    {
                        decimal result = EMA(avgPrices3, 4);
                        avgPrices4.Add(result);
                        avgPrices3.RemoveAt(avgPrices3.Count - 1);
                    }
                    avgPrices4.Reverse();

                    decimal u2 = (avgPrices4[avgPrices4.Count - 4] - avgPrices4[avgPrices4.Count - 5]) / avgPrices4[avgPrices4.Count - 5] * 100;
                    decimal u3 = (avgPrices4[avgPrices4.Count - 3] - avgPrices4[avgPrices4.Count - 4]) / avgPrices4[avgPrices4.Count - 4] * 100;
                    decimal u4 = (avgPrices4[avgPrices4.Count - 2] - avgPrices4[avgPrices4.Count - 3]) / avgPrices4[avgPrices4.Count - 3] * 100;
                    decimal u5 = (avgPrices4[avgPrices4.Count - 1] - avgPrices4[avgPrices4.Count - 2]) / avgPrices4[avgPrices4.Count - 2] * 100;
                    decimal ma1u = (u2 + u3 + u4) / 3;
                    decimal lastRiseRate = u4;
                    decimal ma2u = (u3 + u4 + u5) / 3;
                    decimal currentRiseRate = u5;
                    decimal speed = (lastRiseRate + ma1u + currentRiseRate + ma2u) / 4;
                    return speed;
                    #endregion
                }
                catch (Exception ex)
                {
                    MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateAverageCjdx   " + ex.Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// Classifies the same speed value: at most -1 is Big, at most -0.5 is Small, and anything
        /// higher is No. Fewer or more than 100 days, or a caught exception, also give No. Example:
        /// -0.7 gives Small and -1.2 gives Big.
        /// </summary>
        public ShortType CalculateCjdxType()
        {
            #region 配置
            #endregion
            if (this.days_100.Count == 100)
            {
                try
                {
                    List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                    days.AddRange(this.days_100);
                    #region 可变数据判断区
                    List<decimal> avgPrices = new List<decimal>();

                    foreach (var day in days)
                    {
                        avgPrices.Add((2 * day["StockClose"] + day["StockHigh"]
                                            + day["StockLow"]) / 4);
                    }

                    List<decimal> avgPrices2 = new List<decimal>();
                    for (int i = 0; i < avgPrices.Count; i++)
                    {
                        decimal result = EMA(avgPrices, 4);
                        avgPrices2.Add(result);
                        avgPrices.RemoveAt(avgPrices.Count - 1);
                    }

                    avgPrices2.Reverse();

                    List<decimal> avgPrices3 = new List<decimal>();
                    for (int i = 0; i < avgPrices2.Count; i++)
                    {
                        decimal result = EMA(avgPrices2, 4);
                        avgPrices3.Add(result);
                        avgPrices2.RemoveAt(avgPrices2.Count - 1);
                    }

                    avgPrices3.Reverse();

                    List<decimal> avgPrices4 = new List<decimal>();
                    for (int i = 0; i < avgPrices3.Count; i++)
                    {
                        decimal result = EMA(avgPrices3, 4);
                        avgPrices4.Add(result);
                        avgPrices3.RemoveAt(avgPrices3.Count - 1);
                    }

                    avgPrices4.Reverse();

                    decimal u2 = (avgPrices4[avgPrices4.Count - 4] - avgPrices4[avgPrices4.Count - 5]) / avgPrices4[avgPrices4.Count - 5] * 100;
                    decimal u3 = (avgPrices4[avgPrices4.Count - 3] - avgPrices4[avgPrices4.Count - 4]) / avgPrices4[avgPrices4.Count - 4] * 100;
                    decimal u4 = (avgPrices4[avgPrices4.Count - 2] - avgPrices4[avgPrices4.Count - 3]) / avgPrices4[avgPrices4.Count - 3] * 100;
                    decimal u5 = (avgPrices4[avgPrices4.Count - 1] - avgPrices4[avgPrices4.Count - 2]) / avgPrices4[avgPrices4.Count - 2] * 100;
                    decimal ma1u = (u2 + u3 + u4) / 3;
                    decimal lastRiseRate = u4;
                    decimal ma2u = (u3 + u4 + u5) / 3;
                    decimal currentRiseRate = u5;
                    decimal speed = (lastRiseRate + ma1u + currentRiseRate + ma2u) / 4;

                    // The -1 test must come first, since every speed at or below -1 would also
                    // pass the -0.5 test.
                    if (speed <= -1) return ShortType.Big;
                    if (speed <= (decimal)-0.5) return ShortType.Small;
                    #endregion
                }
                catch (Exception ex)
                {
                    MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateCjdxType   " + ex.Message);
                }
            }
            return ShortType.No;
        }
        #endregion

        #region kdj
        /// <summary>
        /// Computes K, D and J twice, once for all 100 days and once for the 99 ending the day
        /// before, then passes both triples to the comparing overload. A six-day window whose high
        /// equals its low makes Kdj divide by zero, and neither method catches it. Returns false
        /// unless exactly 100 days are loaded.
        /// </summary>
        public bool CalculateKdj(bool isCjdx)
        {
            bool dir = false;
            if (this.days_100.Count == 100)
            {
                var days = new List<Dictionary<string, decimal>>();
                days.AddRange(this.days_100);

                var kdj1 = Kdj(days);
                decimal k1 = kdj1[0];
                decimal d1 = kdj1[1];
                decimal j1 = kdj1[2];

                // Dropping the newest day gives the triple for the window ending one day earlier.
                days.RemoveAt(days.Count - 1);
                var kdj2 = Kdj(days);
                decimal k2 = kdj2[0];
                decimal d2 = kdj2[1];
                decimal j2 = kdj2[2];
                dir = Kdj(isCjdx, k1, d1, j1, k2, d2, j2);
            }
            return dir;
        }

        /// <summary>
        /// Builds one K per end day. For that end day and each earlier one with more than six days
        /// of history, the inner loop records the close's position in its six-day low-high range as
        /// 0 to 100, newest first. SMA(…, 3, 1) then smooths that series into K. D applies the same
        /// smoothing to the K values, and J = 3K - 2D; for K 80 and D 70, J is 100.
        /// </summary>
        protected List<decimal> Kdj(List<Dictionary<string, decimal>> days)
        {
            int n = 6;
            int m1 = 3;
            int m2 = 3;

            List<decimal> wrs = new List<decimal>();
            List<Dictionary<string, decimal>> days1 = new List<Dictionary<string, decimal>>();
            days1.AddRange(days);

            decimal k = 0;
            decimal d = 0;
            decimal j = 0;
            List<decimal> kValues = new List<decimal>();

            #region 可变数据判断区
            // With 100 days the outer loop runs 94 times, giving one K per day, newest first, in
            // kValues.
            while (n < days1.Count)
            {
                List<Dictionary<string, decimal>> days2 = new List<Dictionary<string, decimal>>();
                days2.AddRange(days1);
                List<decimal> wrs1 = new List<decimal>();
                #region 可变数据判断区
                while (n < days2.Count)
                {
                    // Skip keeps the last six days, or all of them when fewer remain; the newest
                    // of these is the day whose close is measured.
                    decimal low = days2.Skip(Math.Max(0, days2.Count() - n)).Select(s => s["StockLow"]).Min();
                    decimal high = days2.Skip(Math.Max(0, days2.Count() - n)).Select(s => s["StockHigh"]).Max();

                    // Example: close 9 with a six-day low of 8 and high of 12 gives (9 - 8) / 4 *
                    // 100 = 25.
                    decimal wr = (days2.LastOrDefault()["StockClose"] - low) / (high - low) * new decimal(100);
                    wrs1.Add(wr);
                    days2.RemoveAt(days2.Count - 1);
                }
                // SMA reads the series from its newest item, so its seed is the average of the
                // three oldest values.
                decimal ema = SMA(wrs1, m1, 1);
                kValues.Add(ema);
                #endregion
                days1.RemoveAt(days1.Count - 1);
            }

            // kValues is newest first, so its first element is the latest K. When days has 6 or fewer
            // entries, kValues is empty, and SMA on it throws from Average.
            k = kValues.FirstOrDefault();
            // D starts from the average of the three oldest K values and gives each newer K a
            // weight of one third.
            d = SMA(kValues, m2, 1);
            j = new decimal(3) * k - new decimal(2) * d;
            #endregion

            return new List<decimal>() { k, d, j };
        }

        /// <summary>
        /// Averages each K, D, J triple and compares the current triple (k1, d1, j1) with the
        /// previous one. With isCjdx, the average and J must both rise; otherwise J must also sit
        /// above the current average. Example: current 60, 55, 70 against previous 50, 50, 50 gives
        /// averages of about 61.7 and 50, so the result is true in both modes.
        /// </summary>
        protected bool Kdj(bool isCjdx,
                                decimal k1, decimal d1, decimal j1,
                                 decimal k2, decimal d2, decimal j2)
        {
            var kdj1 = (k1 + d1 + j1) / 3;
            var kdj2 = (k2 + d2 + j2) / 3;

            if (isCjdx)
            {
                return kdj1 > kdj2 && j1 > j2;
            }
            else
            {
                return kdj1 > kdj2 && j1 > j2 && j1 > kdj1;
            }
        }

        /// <summary>
        /// True when the average of the newest K, D and J is below kdjCordon, 50 by default.
        /// Returns false when fewer or more than 100 days are loaded. Kdj's division by zero on a
        /// flat six-day range is not caught here.
        /// </summary>
        public bool CalculateCordonKdj()
        {
            #region 配置

            #endregion
            if (this.days_100.Count == 100)
            {
                var days = new List<Dictionary<string, decimal>>();
                days.AddRange(this.days_100);

                var kdj1 = Kdj(days);
                decimal k1 = kdj1[0];
                decimal d1 = kdj1[1];
                decimal j1 = kdj1[2];

                var kdj = (k1 + d1 + j1) / 3;

                if (kdj < (decimal)kdjCordon)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion 

        #region roc
        /// <summary>
        /// Returns the n-day percent change in close for each of the last three days, oldest first.
        /// It needs at least n + 3 days; with fewer, ElementAt throws, the message box appears and
        /// the returned list is empty. Example with n = 2: closes 10, 10, 10, 11, 12 give 0, 10 and
        /// 20.
        /// </summary>
        protected List<decimal> Roc(List<Dictionary<string, decimal>> rocDays, int n)
        {
            var dayRocs = new List<decimal>();
            try
            {
                #region 可变数据判断区
                decimal roc1 = new decimal(100) * (rocDays.ElementAt(rocDays.Count - 3)["StockClose"] - rocDays.ElementAt(rocDays.Count - 3 - n)["StockClose"]) / rocDays.ElementAt(rocDays.Count - 3 - n)["StockClose"];
                decimal roc2 = new decimal(100) * (rocDays.ElementAt(rocDays.Count - 2)["StockClose"] - rocDays.ElementAt(rocDays.Count - 2 - n)["StockClose"]) / rocDays.ElementAt(rocDays.Count - 2 - n)["StockClose"];
                decimal roc3 = new decimal(100) * (rocDays.ElementAt(rocDays.Count - 1)["StockClose"] - rocDays.ElementAt(rocDays.Count - 1 - n)["StockClose"]) / rocDays.ElementAt(rocDays.Count - 1 - n)["StockClose"];
                dayRocs = new List<decimal>() { roc1, roc2, roc3 };
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateRoc   " + ex.Message);
            }
            return dayRocs;
        }
        #endregion

        #region macd
        /// <summary>
        /// Returns the EMA of the difference series over singalLine as the key and the newest
        /// difference as the value. One difference is built per end day while that window is longer
        /// than either period. A window longer than only the shorter period uses the plain average
        /// of its closes as the longer term. Example: 100 days with periods 12 and 26 give windows
        /// of 100 down to 13 days, so 88 differences. With no more differences than singalLine, the
        /// result stays (0,0).
        /// </summary>
        protected KeyValuePair<decimal, decimal> Macd(List<Dictionary<string, decimal>> days,
                                                                        int shortTermMacd, int longTermMacd, int singalLine)
        {
            KeyValuePair<decimal, decimal> dem = new KeyValuePair<decimal, decimal>();
            try
            {
                List<Dictionary<string, decimal>> days3_4 = new List<Dictionary<string, decimal>>();
                days3_4.AddRange(days);

                List<Dictionary<string, decimal>> days5 = new List<Dictionary<string, decimal>>();
                days5.AddRange(days3_4);

                #region 可变数据判断区
                List<decimal> array4 = new List<decimal>();
                foreach (var day in days3_4)
                {
                    // days5 loses its newest day on every pass, so each pass sees the window
                    // ending one day earlier. The removal sits outside the if, so the window
                    // shrinks on every pass.
                    if (days5.Count > shortTermMacd || days5.Count > longTermMacd)
                    {
                        decimal shortEMA = days5.Select(s => s["StockClose"]).ToList().Average();
                        decimal longEMA = shortEMA;
                        if (days5.Count > shortTermMacd)
                        {
                            List<decimal> priceForCalc1 = new List<decimal>();
                            foreach (var item in days5)
                            {
                                priceForCalc1.Add(item["StockClose"]);
                            }
                            shortEMA = EMA(priceForCalc1, shortTermMacd);
                        }
                        if (days5.Count > longTermMacd)
                        {
                            List<decimal> priceForCalc2 = new List<decimal>();
                            foreach (var item in days5)
                            {
                                priceForCalc2.Add(item["StockClose"]);
                            }
                            longEMA = EMA(priceForCalc2, longTermMacd);
                        }
                        decimal ema = shortEMA - longEMA;
                        array4.Add(ema);
                    }
                    days5.RemoveAt(days5.Count - 1);
                }

                if (array4.Count > singalLine)
                {
                    // Reversed to oldest first, so LastOrDefault is the newest difference and EMA
                    // reads the series in its expected order.
                    array4.Reverse();
                    decimal diff = array4.LastOrDefault();
                    decimal emaDif = EMA(array4, singalLine);
                    dem = new KeyValuePair<decimal, decimal>(emaDif, diff);
                }
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateMacd   " + ex.Message);
            }
            return dem;
        }
        #endregion

        #region sma
        /// <summary>
        /// Computes a J-like line for the newest day. Each of the days.Count - 26 end days with 27
        /// days of history gets its close's position in the 27-day low-high range as 0 to 100 (k,
        /// newest first). d holds SMA(…, 5, 1) over k and its shorter tails, and the result is 3 *
        /// SMA(k, 5, 1) - 2 * SMA(d, 3, 1). Fewer than 31 days leave k or d empty, so SMA throws,
        /// the message box appears and 0 is returned.
        /// </summary>
        protected decimal Sma(List<Dictionary<string, decimal>> days)
        {
            decimal day = 0;
            try
            {
                List<Dictionary<string, decimal>> days2 = new List<Dictionary<string, decimal>>();
                days2.AddRange(days);
                // Reversed so index 0 is the newest day. Take(27) then picks the 27 newest days of
                // the current window, and RemoveAt(0) steps the window back one day.
                days2.Reverse();

                List<decimal> k = new List<decimal>();
                #region 可变数据判断区
                foreach (var curDay in days)
                {
                    if (days2.Count >= 27)
                    {
                        decimal low = days2.Take(27).Select(s => s["StockLow"]).Min();
                        decimal high = days2.Take(27).Select(s => s["StockHigh"]).Max();

                        // A flat range divides by 0.01 instead of zero. Example: close 11, low 10
                        // and high 14 give 25.
                        decimal val = (days2.FirstOrDefault()["StockClose"] - low) / (high - low == 0 ? new decimal(0.01f) : high - low) * new decimal(100);
                        k.Add(val);
                        days2.RemoveAt(0);
                    }
                }

                decimal k3 = new decimal(3) * SMA(k, 5, 1);

                List<decimal> d = new List<decimal>();
                List<decimal> d2 = new List<decimal>();
                d2.AddRange(k);
                #region 可变数据判断区
                // Each pass smooths d2 from its newest item and then drops that item, so d is
                // newest first and 4 items shorter than k.
                foreach (var valK in k)
                {
                    if (d2.Count >= 5)
                    {
                        d.Add(SMA(d2, 5, 1));
                        d2.RemoveAt(0);
                    }
                }
                #endregion

                decimal d1 = new decimal(2) * SMA(d, 3, 1);

                day = new decimal(3) * SMA(k, 5, 1) - new decimal(2) * SMA(d, 3, 1);
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateSma   " + ex.Message);
            }
            return day;
        }

        /// <summary>
        /// True when the Sma line for all 100 days is above the line for the 99 days ending the day
        /// before. Returns false when fewer or more than 100 days are loaded, or when the two are
        /// equal.
        /// </summary>
        public bool CalculateCompareSma()
        {
            if (this.days_100.Count == 100)
            {
                var days = new List<Dictionary<string, decimal>>();
                days.AddRange(this.days_100);

                decimal day1 = Sma(days);
                days.RemoveAt(days.Count - 1);
                decimal day2 = Sma(days);

                if (day1 > day2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks back from the newest day to the first whose Sma value is at or beyond a band edge
        /// (at most smaCordonDown or at least smaCordonUp, 40 and 60 by default). It returns true
        /// only if that edge was the lower one. Example, newest first: 55, 48, 38 gives true at the
        /// third day, while 55, 62 gives false. If no window down to 33 days leaves the band, the
        /// result is false.
        /// </summary>
        public bool CalculateCordonSma()
        {
            if (this.days_100.Count == 100)
            {
                var days = new List<Dictionary<string, decimal>>();
                days.AddRange(this.days_100);

                #region 可变数据判断区
                // i mirrors days.Count, which loses one day per pass, so the smallest window tried
                // has 33 days, more than the 31 that Sma needs.
                for (int i = days.Count; i >= 33; i--)
                {
                    decimal day1 = Sma(days);
                    if (day1 <= (decimal)smaCordonDown || day1 >= (decimal)smaCordonUp)
                    {
                        if (day1 <= (decimal)smaCordonDown)
                        {
                            return true;
                        }
                        break;
                    }
                    days.RemoveAt(days.Count - 1);
                }
                #endregion
            }
            return false;
        }

        /// <summary>
        /// If the newest Sma value is outside the band (at most smaDown or at least smaUp, 10 and
        /// 80 by default), the outcome is decided at once. At or above smaDown, it needs a rising
        /// Sma and all three flags; at or below, a rising Sma plus freshly computed
        /// CalculateHsl(true) and CalculateKdj(true). Otherwise it walks back like
        /// CalculateCordonSma and returns true only if the latest day outside the band was at or
        /// below smaDown.
        /// </summary>
        public bool CalculateCompareSmaForRegion(bool isCjdx, bool isHsl, bool isKdj)
        {
            if (this.days_100.Count == 100)
            {
                var compareSma = CalculateCompareSma();

                var days = new List<Dictionary<string, decimal>>(); ;
                days.AddRange(this.days_100);
                #region 可变数据判断区
                for (int i = days.Count; i >= 33; i--)
                {
                    decimal day1 = Sma(days);

                    if (i == this.days_100.Count && (day1 <= (decimal)smaDown || day1 >= (decimal)smaUp))
                    {
                        // Since day1 is already outside the band, day1 >= smaDown holds at or
                        // above smaUp or exactly at smaDown, where this test is tried first.
                        // Example: day1 85 with a rising Sma and all flags true returns true. With
                        // isKdj false, the next test needs day1 <= 10, so false is returned.
                        if ((day1 >= (decimal)smaDown && compareSma && isCjdx && isHsl && isKdj))
                        {
                            return true;
                        }
                        else if (day1 <= (decimal)smaDown && compareSma && CalculateHsl(true)
                                    && CalculateKdj(true))
                        {
                            return true;
                        }
                        return false;
                    }
                    else if (day1 <= (decimal)smaDown || day1 >= (decimal)smaUp)
                    {
                        if (day1 <= (decimal)smaDown)
                        {
                            return true;
                        }
                        break;
                    }

                    days.RemoveAt(days.Count - 1);
                }
                #endregion
            }
            return false;
        }
        #endregion

        #region boll
        /// <summary>
        /// Average of the n newest closes. Returns 0 unless days has more than n entries, so
        /// exactly n days still give 0.
        /// </summary>
        protected decimal Boll(List<Dictionary<string, decimal>> days, int n)
        {
            decimal mb = 0;

            try
            {
                if (days.Count > n)
                {
                    List<decimal> priceForCalc = new List<decimal>();

                    foreach (var day in days)
                    {
                        priceForCalc.Add(day["StockClose"]);
                    }
                    // MA averages from the front of its list, so reversing puts the newest closes
                    // there.
                    priceForCalc.Reverse();
                    mb = MA(priceForCalc, n);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateBoll   " + ex.Message);
            }
            return mb;
        }
        #endregion

        #region cci
        /// <summary>
        /// Scores the newest typical price, (high + low + close) / 3, against the n newest: (price
        /// - MA) / (0.015 * mean absolute deviation) / 10. Example: price 11, average 10 and
        /// deviation 0.5 give 1 / 0.0075 / 10 ≈ 13.33. With fewer than n days, MA and Avedev both
        /// return 0 and the early return gives 0, as does a flat window. An empty list throws at
        /// days2[0], which is caught, so 0 is returned.
        /// </summary>
        protected decimal Cci(List<Dictionary<string, decimal>> days, int n)
        {
            decimal result = 0;
            try
            {
                List<decimal> priceForCalc = new List<decimal>();
                List<Dictionary<string, decimal>> days2 = new List<Dictionary<string, decimal>>();
                days2.AddRange(days);
                days2.Reverse();
                //price为当前价格
                decimal price = (days2[0]["StockHigh"] + days2[0]["StockLow"] + days2[0]["StockClose"]) / 3;

                priceForCalc = days2.Select(s => (s["StockHigh"] + s["StockLow"] + s["StockClose"]) / new decimal(3)).ToList();
                #region 进行ma和avedev运算
                decimal ma = MA(priceForCalc, n);
                decimal avgDev = Avedev(priceForCalc, n);
                if (avgDev == 0) return 0;
                #endregion
                result = (price - ma) / (new decimal(0.015f) * avgDev) / 10;
            }
            catch (Exception ex)
            {
                MessageBox.Show(DateTime.Now.ToString() + ":" + "" + "CalculateCci   " + ex.Message);
            }
            return result;
        }
        #endregion


        #region
        /// <summary>
        /// Recursive volume-weighted average. Each item's weight is its long value divided by
        /// capital, and the recursion strips items from the end until n remain, where the key of
        /// the last of those n is the seed. Example with n = 1, capital 1000 and items (10, 100),
        /// (12, 300): 0.3 * 12 + 0.7 * 10 = 10.6. With fewer than n items, RemoveAt throws once the
        /// list is empty, and a zero capital makes the division throw; neither is caught here.
        /// </summary>
        protected decimal DMA(List<KeyValuePair<decimal, long>> dayDatas, double capital, int n)
        {
            #region 配置

            #endregion
            //公式：Y=X*A+Y'*(1-A);A:上一交易日的自由流通比例且为一备用固定参数； X:第二十日成交股数
            if (dayDatas.Count == n)
            {
                return dayDatas.LastOrDefault().Key;
            }
            else
            {
                List<KeyValuePair<decimal, long>> dayDatas2 = new List<KeyValuePair<decimal, long>>();
                dayDatas2.AddRange(dayDatas);
                dayDatas2.RemoveAt(dayDatas.Count - 1);

                decimal capitalRatio = dayDatas.LastOrDefault().Value / Convert.ToDecimal(capital);

                return capitalRatio * dayDatas.LastOrDefault().Key + (1 - capitalRatio) * DMA(dayDatas2, capital, n);

            }
        }
        /// <summary>
        /// Exponential average with the newest item at the end: Y = (2 * last + (N - 1) * Y') / (N
        /// + 1). Y' is the same average over the list without its last item, seeded with the plain
        /// average of the first N items. Example: N = 4 and items 1, 2, 3, 4, 9 give (18 + 2.5 * 3)
        /// / 5 = 5.1. A list shorter than N never reaches the seed and throws at RemoveAt once
        /// empty. Recursion depth is Count - N.
        /// </summary>
        protected decimal EMA(List<decimal> dayDatas, int N)
        {
            if (dayDatas.Count == N)
            {
                return dayDatas.Average();
            }
            else
            {
                List<decimal> dayDatas2 = new List<decimal>();
                dayDatas2.AddRange(dayDatas);
                dayDatas2.RemoveAt(dayDatas.Count - 1);
                return ((dayDatas.LastOrDefault() * 2) + (EMA(dayDatas2, N) * (N - 1))) / Convert.ToDecimal((double)(N + 1));
            }
        }

        /// <summary>
        /// Smoothing with the newest item at the front: Y = (M * first + (N - M) * Y') / N. Y' is
        /// the same over the list without its first item, seeded with the plain average once N or
        /// fewer items remain. Example: N = 3, M = 1 and items 90, 60, 30, 0 give (90 + 30 * 2) / 3
        /// = 50. An empty list throws from Average.
        /// </summary>
        protected decimal SMA(List<decimal> dayDatas, int N, int M)
        {
            if (dayDatas.Count <= N)
            {
                return dayDatas.Average();
            }
            else
            {
                List<decimal> dayDatas2 = new List<decimal>();
                dayDatas2.AddRange(dayDatas);
                dayDatas2.RemoveAt(0);
                return ((dayDatas.FirstOrDefault() * M) + (SMA(dayDatas2, N, M) * (N - M))) / N;
            }
        }

        /// <summary>
        /// Average of the first n items, which callers here order newest first; returns 0 when the
        /// list holds fewer than n items.
        /// </summary>
        protected decimal MA(List<decimal> dayDatas, int n)
        {
            decimal mb = 0;

            List<decimal> priceCal = new List<decimal>();
            if (dayDatas.Count < n) return mb;
            priceCal.AddRange(dayDatas.Take(n));
            mb = priceCal.Average();
            return mb;
        }

        /// <summary>
        /// Mean absolute deviation of the first n items around their own average, or 0 when there
        /// are fewer than n items. Example: 1, 2, 3 have deviations 1, 0, 1, giving 2/3.
        /// </summary>
        protected decimal Avedev(List<decimal> dayDatas, int n)
        {
            decimal avgDev = 0;

            List<decimal> priceForCalc1 = new List<decimal>();
            if (dayDatas.Count < n) return 0;
            priceForCalc1.AddRange(dayDatas.Take(n));

            #region 计算平均距离
            for (int i = 0; i < n; i++)
            {
                // The average is recomputed on every pass but is the same each time, since
                // priceForCalc1 does not change inside the loop.
                avgDev += Math.Abs(priceForCalc1[i] - priceForCalc1.Average());
            }
            avgDev /= n;
            #endregion
            return avgDev;
        }

        /// <summary>
        /// Exposes the same dictionary that CalcVolumeRecursive changes. Assigning a new one
        /// replaces the instance that later calls subtract from.
        /// </summary>
        public Dictionary<decimal, double> ChipDatas { get => chipDatas; set => chipDatas = value; }
        #endregion
    }
}
