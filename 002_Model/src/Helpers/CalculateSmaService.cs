/*
 * Computes screening flags and a chip (cost) distribution for one stock from its daily records,
 * then writes the stock and its recent days back through the database objects. The constructor
 * copies the days, clears the flags on the newest day, and builds days_100. days_100 is a per-day
 * dictionary of percent change and price and volume fields, and the Macd, Sma, Roc, Boll and Cci
 * checks need it to hold exactly 100 entries. ProcessVolume seeds chipDatas and trims
 * readStockDays to a turnover window, and CalculateCyq and CalculateDma depend on both, so it must
 * run before them. Each Calculate method stores its result on readStock.LastDay, which SaveData
 * then persists, while CalculateMass is static and works only on the list passed to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Infrastructure;
using Model.DatabaseObjects;

namespace Model.Helpers
{
    /// <summary>
    /// Uses days_100, chipDatas, cycle, currency, smaUp, smaDown and the indicator helpers
    /// inherited from CalculateService, since none of them is declared here.
    /// </summary>
    public class CalculateSmaService : CalculateService
    {
        /// <summary>
        /// Stock whose LastDay receives the computed flags; SaveData copies its descriptive fields
        /// onto an existing stored record, or saves it as a new one.
        /// </summary>
        public DatabaseObject_StockSma readStock;
        // 从数据库读取出来的记录，用于计算后，退出函数时回写到数据库。
        public List<DatabaseObject_StockSmaDay> readStockDays = new List<DatabaseObject_StockSmaDay>();

        /// <summary>
        /// The day list must be oldest-first and non-empty, because its last element becomes
        /// LastDay and is written to at once. The copy means later reversal and trimming do not
        /// touch the caller's list.
        /// </summary>
        public CalculateSmaService(DatabaseObject_StockSma stock,
            List<DatabaseObject_StockSmaDay> stockDays)
        {
            this.readStock = stock;
            this.readStockDays = new List<DatabaseObject_StockSmaDay>();
            this.readStockDays.AddRange(stockDays);
            this.readStock.LastDay = this.readStockDays.LastOrDefault();
            this.readStock.LastDay.Dma = false;
            this.readStock.LastDay.Cjdx = false;
            this.readStock.LastDay.Roc = false;
            this.readStock.LastDay.Boll = false;
            this.readStock.LastDay.Macd = false;
            this.readStock.LastDay.Sma = false;
            this.readStock.LastDay.Cci = false;
            this.readStock.LastDay.Cyq = 0;

            this.currency = this.readStock.Currency;
            // The close just before the 100-day window seeds the first percent change. With
            // exactly 100 days this value stays 0, so the first entry hits the zero check below
            // and days_100 stays empty; more than 100 days are needed.
            decimal preClosePrice = 0;
            if (this.readStockDays.Count > 100)
            {
                preClosePrice = this.readStockDays[this.readStockDays.Count() - 101].StockClose;
            }
            var lastDays = this.readStockDays.Skip(Math.Max(0, this.readStockDays.Count() - 100)).ToList();
            if (lastDays.Count == 100)
            {
                foreach (var e in lastDays)
                {
                    e.StockBeforeClose = preClosePrice;
                    // A zero close, volume or previous close stops the loop, which also keeps the
                    // division below from hitting zero. days_100 is then shorter than 100, so
                    // every 100-entry check reports false.
                    if (e.StockClose == decimal.Zero ||
                        e.StockVolume == 0 ||
                        e.StockBeforeClose == decimal.Zero)
                    {
                        break;
                    }
                    if (this.readStock.Currency == 0)
                    {
                        break;
                    }
                    var dic = new Dictionary<string, decimal>();
                    // Percent change from the previous close; for example, a previous close of
                    // 10.00 and a close of 10.50 give 5.
                    dic.Add("QuotesChange", ((e.StockClose - e.StockBeforeClose) / e.StockBeforeClose) * 100);
                    dic.Add("StockClose", e.StockClose);
                    dic.Add("StockHigh", e.StockHigh);
                    dic.Add("StockLow", e.StockLow);
                    dic.Add("StockVolume", e.StockVolume);
                    this.days_100.Add(dic);
                    // Carries this day's close forward as the next day's base.
                    preClosePrice = e.StockClose;
                }

                if (this.days_100.Count > 0)
                {
                    // Flags a large rise when the last two changes add up to 5 or more, or the
                    // last one alone is 5 or more. A warning text that is already set is left as
                    // it is.
                    if (this.days_100.ToList().Skip(Math.Max(0, this.days_100.Count() - 2))
                            .Select(s => s["QuotesChange"]).Sum() >= 5
                        || this.days_100.LastOrDefault()["QuotesChange"] >= 5)
                    {
                        if (this.readStock.RiskWarning.IsNullOrWhiteSpace())
                        {
                            this.readStock.RiskWarning = "涨幅过大";
                        }
                    }

                    // Three or more moves below -9.5 percent within the last 50 entries empty
                    // days_100, so the 100-entry indicators all return false for this stock. The
                    // next block does the same for moves above 9.5 percent.
                    if (this.days_100.ToList().Skip(Math.Max(0, this.days_100.Count() - 50))
                            .Where(w => w["QuotesChange"] < -9.5M).ToList().Count >= 3)
                    {
                        this.days_100 = new List<Dictionary<string, decimal>> { };
                    }

                    if (this.days_100.ToList().Skip(Math.Max(0, this.days_100.Count() - 50))
                            .Where(w => w["QuotesChange"] > 9.5M).ToList().Count >= 3)
                    {
                        this.days_100 = new List<Dictionary<string, decimal>> { };
                    }
                }
            }
        }
        #region 计算筹码分布
        /// <summary>
        /// Reversing puts the newest day first, so volumes are summed backwards from the latest
        /// day. The finally block reverses again so later methods see oldest-first order, even
        /// after the list is replaced by the trimmed copy.
        /// </summary>
        public void ProcessVolume(int cycle)
        {
            this.cycle = cycle;
            readStockDays.Reverse(); // 将数组反序排列
            try
            {
                long volumePrecentSum = 0;
                // 流通股数乘以周期
                double totalVolume = this.readStock.Currency * 100000000 * this.cycle;
                // 第一次换手率的所有天
                int k = 0;
                // Walks from the newest day until the summed volume passes the target; k ends as
                // the number of days consumed.
                while (k < this.readStockDays.Count && volumePrecentSum <= totalVolume)
                {
                    volumePrecentSum += this.readStockDays[k].StockVolume;
                    k++;
                }

                // If all days together never reach the target, chipDatas stays empty and
                // CalculateCyq and CalculateDma do nothing.
                if (volumePrecentSum >= totalVolume)
                {
                    // Keeps only the k newest days; CalculateCyq, CalculateDma and SaveData later
                    // see this trimmed list.
                    this.readStockDays = this.readStockDays.Take(k).ToList();
                    var minPrice = this.readStockDays.Select(s => s.StockLow).Min();
                    var maxPrice = this.readStockDays.Select(s => s.StockHigh).Max();
                    // Currency scaled by 100000000 is spread evenly over one bucket per cent of
                    // the window's price range, both ends included: a low of 10.00 and a high of
                    // 10.50 give 51 buckets. Each cent from min to max becomes a key, so later
                    // lookups by any price in that range find a bucket.
                    var stockPercent = (this.readStock.Currency * 100000000) / ((Convert.ToDouble(maxPrice - minPrice) * 100) + 1);
                    for (decimal percentPrice = minPrice; percentPrice <= maxPrice; percentPrice = percentPrice + 0.01M)
                    {
                        this.chipDatas.Add(percentPrice, stockPercent);
                    }
                }
            }
            finally
            {
                readStockDays.Reverse(); // 将数组反序排列
            }
        }

        /// <summary>
        /// Replays each day of the trimmed window, oldest first, over the seeded distribution. It
        /// then trims thin edges, finds the peak bucket and measures how much of the distribution
        /// lies below the last close. Without ProcessVolume the guard below leaves Cyq at 0.
        /// </summary>
        public void CalculateCyq()
        {
            this.readStock.LastDay.Cyq = 0;
            if (this.readStockDays.Count > 0 && this.chipDatas.Count > 0)
            {
                var minPrice = 0.0M;
                var maxPrice = 0.0M;
                foreach (var dayItem in this.readStockDays)
                {
                    // 2.选择当日交易价格在筹码分布价格区间中的分布进行平均分配
                    var asPercentData = chipDatas.Where(w => w.Value > 0).ToDictionary(k => k.Key, v => v.Value);
                    var prices = asPercentData.Keys.ToList();
                    // Only buckets still holding chips share the day's volume; a volume of 1000
                    // over 4 such buckets asks 250 of each.
                    var vcbs = Convert.ToDouble(dayItem.StockVolume) / prices.Count;
                    var t = 0.0;
                    foreach (var chipPrice in prices)
                    {
                        // A bucket too small to give its full share keeps its chips, and the whole
                        // share is added to t. A bucket left at 1 or less is zeroed, so it drops
                        // out of the next day's positive set.
                        if (this.chipDatas[chipPrice] >= vcbs)
                        {
                            this.chipDatas[chipPrice] = this.chipDatas[chipPrice] - vcbs;
                            if (this.chipDatas[chipPrice] <= 1)
                            {
                                this.chipDatas[chipPrice] = 0;
                            }
                        }
                        else
                        {
                            t += vcbs;
                        }
                    }
                    // 如果出现 t 大于 0 的情况，没有成交量区间，将多余的成交量平均分配给有成交量的数据区间。
                    if (t > 0)
                    {
                        // asPercentData holds the buckets that were positive at the start of this
                        // day, not the values just reduced.
                        this.CalcVolumeRecursive(asPercentData, t);
                    }
                    // 3.添加当日交易价格区间的成交量
                    minPrice = dayItem.StockLow;
                    maxPrice = dayItem.StockHigh;
                    // The day's own volume is spread over its low-to-high range, one part per
                    // cent, with the same inclusive count as in ProcessVolume. Each of these
                    // prices already exists as a key, because the window's range covers each of
                    // its days.
                    var daysPercent = dayItem.StockVolume / ((Convert.ToDouble(maxPrice - minPrice) * 100) + 1);

                    for (decimal percentPrice = minPrice; percentPrice <= maxPrice; percentPrice = percentPrice + 0.01M)
                    {
                        this.chipDatas[percentPrice] = this.chipDatas[percentPrice] + daysPercent;
                    }
                }

                // 5.去掉60%筹码以外的价格(清除头部)
                var lessPricePercent = 0.0M;
                // The head pass walks upward from the lowest price and drops buckets under 0.01
                // percent of the current total, which is summed again after each removal. The
                // first bucket above that threshold is also dropped and remembered. The loop stops
                // at the next significant bucket directly after it, so the kept range starts at
                // the second of two adjacent significant prices.
                var minChip = this.chipDatas.Keys.Min();
                var maxChip = this.chipDatas.Keys.Max();
                for (var asPrice = minChip; asPrice < maxChip; asPrice = asPrice + 0.01M)
                {
                    var je = this.chipDatas[asPrice] / this.chipDatas.Values.Sum();
                    if (je < 0.0001)
                    {
                        this.chipDatas.Remove(asPrice);
                    }
                    else
                    {
                        if ((lessPricePercent + 0.01M) == asPrice)
                        {
                            break;
                        }
                        lessPricePercent = asPrice;
                        this.chipDatas.Remove(asPrice);
                    }
                }

                // 6.筹码均值分布
                // 去掉60%筹码分布(清除尾部)
                lessPricePercent = 0.0M;
                // The tail pass mirrors the head pass, walking downward from the highest remaining
                // price and stopping at the second of two adjacent significant prices.
                for (decimal asPrice = this.chipDatas.Keys.Max(), minAsPrice = this.chipDatas.Keys.Min(); asPrice > minAsPrice; asPrice = asPrice - 0.01M)
                {
                    var je = this.chipDatas[asPrice] / this.chipDatas.Values.Sum();
                    if (je < 0.0001)
                    {
                        this.chipDatas.Remove(asPrice);
                    }
                    else
                    {
                        if ((lessPricePercent - 0.01M) == asPrice)
                        {
                            break;
                        }
                        lessPricePercent = asPrice;
                        this.chipDatas.Remove(asPrice);
                    }
                }

                // 取筹码量最大的价格
                var tlonductPrice = this.chipDatas.Where(w => w.Value == this.chipDatas.Values.Max()).FirstOrDefault();
                // The first bucket holding the largest chip amount gives the peak price.
                this.readStock.LastDay.MaxVolumePrice = tlonductPrice.Key;
                var czbPrice = this.chipDatas.Keys.Min();
                // Bands run from the lowest remaining price to a quarter and then a fifth of the
                // span, bounds excluded. With a lowest price of 10.00 and a highest of 12.00, t 4
                // covers keys 10.01 to 10.49 and t 5 covers 10.01 to 10.39. The proportion is the
                // band's chips as a whole percent of the total, and the fifth band overwrites the
                // quarter's results when it still contains the price.
                for (int t = 4; t <= 5; t++)
                {
                    maxPrice = czbPrice + (((this.chipDatas.Keys.Max()) - (czbPrice)) / t); // 获取上界筹码值
                    var cztx = this.chipDatas.Where(w => w.Key > czbPrice && w.Key < maxPrice).
                        ToDictionary(k => k.Key, v => v.Value);
                    var zbsum = cztx.Values.Sum();

                    if (cztx.Keys.Contains(this.readStockDays.LastOrDefault().StockClose))
                    {
                        this.readStock.LastDay.ClosePriceRange = "1/" + t;
                        this.readStock.LastDay.ClosePriceProportion = Convert.ToInt32((zbsum / this.chipDatas.Values.Sum()) * 100);
                    }

                    if (cztx.Keys.Contains(this.readStock.LastDay.MaxVolumePrice))
                    {
                        this.readStock.LastDay.MaxVolumePriceRange = "1/" + t;
                        this.readStock.LastDay.MaxVolumePriceProportion = Convert.ToInt32((zbsum / this.chipDatas.Values.Sum()) * 100);
                    }

                    // After the quarter band, both the close and the peak price must show at least
                    // 60 percent; otherwise the range fields are cleared and Cyq stays 0.
                    if (t == 4)
                    {
                        if (this.readStock.LastDay.ClosePriceProportion < 60 ||
                            this.readStock.LastDay.MaxVolumePriceProportion < 60)
                        {
                            this.readStock.LastDay.ClosePriceRange = "";
                            this.readStock.LastDay.ClosePriceProportion = 0;
                            this.readStock.LastDay.MaxVolumePriceRange = "";
                            this.readStock.LastDay.MaxVolumePriceProportion = 0;
                            return;
                        }
                    }
                }

                // 7.获利比例
                if (!this.readStock.LastDay.MaxVolumePriceRange.IsNullOrWhiteSpace() &&
                    !this.readStock.LastDay.ClosePriceRange.IsNullOrWhiteSpace())
                {
                    // Cyq is the percent of chips priced strictly between the lowest remaining
                    // price and the last close. The last day of the restored oldest-first window
                    // is the newest day.
                    var curDateTonduct = this.chipDatas.Where(w => w.Key > czbPrice &&
                             w.Key < this.readStockDays.LastOrDefault().StockClose).
                             ToDictionary(k => k.Key, v => v.Value);
                    if (curDateTonduct.Count > 0)
                    {
                        var zprtMax = curDateTonduct.Select(s => s.Value).ToList().Sum();  // 当日获利比例
                        this.readStock.LastDay.Cyq = (zprtMax / this.chipDatas.Values.Sum()) * 100;
                    }
                }
            }
        }
        #endregion

        public void SaveData()
        {
            // Only the newest 200 days are written, and after ProcessVolume this list is the
            // trimmed window.
            var readDayStocks = this.readStockDays.Skip(Math.Max(0, this.readStockDays.Count() - 200)).ToList();

            DatabaseObject_StockSma stock = new DatabaseObject_StockSma();
            string strCode = this.readStock.Code;
            // When a record with this code exists, its stored days with a positive Cyq have their
            // scan results cleared first, so only the days written below carry fresh values.
            if (stock.loadByCode(strCode) == true)
            {
                //更新股票中的扫描结果，先清除
                foreach (var item in stock.Days.Where(w => w.Cyq > 0).ToList())
                {
                    item.Cyq = 0;
                    item.SmaLow = 0;
                    item.ShortChange10 = 0;
                    item.ShortChange15 = 0;
                    item.ShortChange20 = 0;
                    item.MaxVolumePriceRange = "";
                    item.MaxVolumePriceProportion = 0;
                    item.ClosePriceRange = "";
                    item.ClosePriceProportion = 0;
                    item.MaxVolumePrice = 0;
                    item.Save(true);
                }

                stock.Name = this.readStock.Name;
                stock.Industry = this.readStock.Industry;
                stock.CleanProfit = this.readStock.CleanProfit;
                stock.CleanProfitCompare = this.readStock.CleanProfitCompare;
                stock.InvestmentIncome = this.readStock.InvestmentIncome;
                stock.IncomeCompare = this.readStock.IncomeCompare;
                stock.Earnings = this.readStock.Earnings;
                stock.Currency = this.readStock.Currency;
                stock.ShangShiRiQi = this.readStock.ShangShiRiQi;
                stock.FinanceRiqi = this.readStock.FinanceRiqi;
                stock.RiskWarning = this.readStock.RiskWarning;
                stock.QuanYiBi = this.readStock.QuanYiBi;
                stock.JingYiLv = this.readStock.JingYiLv;
                stock.MaoLiLv = this.readStock.MaoLiLv;
                stock.YingYeLiRunLv = this.readStock.YingYeLiRunLv;
                stock.JingLiRunLv = this.readStock.JingLiRunLv;
                stock.TiaoZhengJingZi = this.readStock.TiaoZhengJingZi;
                stock.Earnings = this.readStock.Earnings;
                stock.IsBasic = 0;
                stock.IsTechnology = 0;
                if (stock.Save(true) == true)
                {
                    // Each saved day's previous close comes from the day before it in this list;
                    // the first day has none before it and gets its own close.
                    decimal beforeClosePrice = readDayStocks.FirstOrDefault().StockClose;
                    foreach (var e in readDayStocks)
                    {
                        // Only days on or after the stored last day are written, which saves the
                        // stored last day again and adds newer ones. beforeClosePrice still
                        // advances on skipped days, so the chain of previous closes stays intact.
                        if (DateTime.Compare(e.RiQi.Date, stock.LastDay.RiQi.Date) >= 0)
                        {
                            e.Stock_id = stock.GetId;
                            e.StockBeforeClose = beforeClosePrice;
                            e.Save(true);
                        }

                        beforeClosePrice = e.StockClose;
                    }
                }
            }
            else
            {
                // The new stock is saved first, so GetId gives the id that is set on each of its
                // days.
                if (this.readStock.Save(true) == true)
                {
                    decimal beforeClosePrice = readDayStocks.FirstOrDefault().StockClose;
                    foreach (var e in readDayStocks)
                    {
                        e.Stock_id = this.readStock.GetId;
                        e.StockBeforeClose = beforeClosePrice;
                        e.Save(true);
                        beforeClosePrice = e.StockClose;
                    }
                }
            }
        }
        #region 均线概念计算
        /// <summary>
        /// Compares Macd over all 100 entries with Macd over the 99 entries before the newest day,
        /// using 12, 26 and 9. The flag is set when the full window's Value exceeds the shorter
        /// window's Value and is at least the full window's Key.
        /// </summary>
        public bool CalculateMacd()
        {
            this.readStock.LastDay.Macd = false;
            if (this.days_100.Count == 100)
            {
                var days = new List<Dictionary<string, decimal>>();
                days.AddRange(this.days_100);
                var yesterdayMacd = Macd(days, 12, 26, 9);
                decimal yesterDif = yesterdayMacd.Key;
                decimal yesterDea = yesterdayMacd.Value;
                days.RemoveAt(days.Count - 1);
                var theDayMacd = Macd(days, 12, 26, 9);
                decimal theDea = theDayMacd.Value;
                this.readStock.LastDay.Macd = ((yesterDea > theDea) && yesterDea >= yesterDif);
            }
            return this.readStock.LastDay.Macd;
        }

        /// <summary>
        /// Tests Sma on the full window, then drops the newest entry and retries down to 33
        /// entries, so at most 68 windows are checked. The first window at or below smaDown sets
        /// the flag and SmaLow to 1. A window reaching smaUp first ends the search with false.
        /// </summary>
        public bool CalculateSma()
        {
            this.readStock.LastDay.Sma = false;
            if (this.days_100.Count == 100)
            {
                var days = new List<Dictionary<string, decimal>>();
                days.AddRange(this.days_100);
                while (days.Count >= 33)
                {
                    var smaValue = Sma(days);
                    if (smaValue <= (decimal)smaDown ||
                        smaValue >= (decimal)smaUp)
                    {
                        if (smaValue > (decimal)smaDown)
                        {
                            break;
                        }
                        this.readStock.LastDay.Sma = true;
                        this.readStock.LastDay.SmaLow = 1;
                        break;
                    }
                    days.RemoveAt(days.Count - 1);
                }
            }
            return this.readStock.LastDay.Sma;
        }


        /// <summary>
        /// Needs ProcessVolume first, since it uses the trimmed window and divides its day count by
        /// cycle with integer division; 60 days and cycle 3 give 20. The flag is set when DMA's
        /// result is above the newest close.
        /// </summary>
        public bool CalculateDma()
        {
            this.readStock.LastDay.Dma = false;
            List<KeyValuePair<decimal, long>> closeVolumes = new List<KeyValuePair<decimal, long>>();
            if (this.readStockDays.Count > 0 && this.chipDatas.Count > 0)
            {
                foreach (var id in this.readStockDays)
                {
                    KeyValuePair<decimal, long> item = new KeyValuePair<decimal, long>(id.StockClose, id.StockVolume);
                    closeVolumes.Add(item);
                }
                var yesterdayDmaTime = DMA(closeVolumes, this.readStock.Currency * 100000000, this.readStockDays.Count / this.cycle);
                this.readStock.LastDay.Dma = yesterdayDmaTime > closeVolumes.LastOrDefault().Key;
            }
            return this.readStock.LastDay.Dma;
        }
        /// <summary>
        /// Roc is called with 5, 6 and 7, and each result must hold exactly 3 values. first, second
        /// and third are all 0, so the flag is set when any of the nine values is negative.
        /// </summary>
        public bool CalculateRoc()
        {
            this.readStock.LastDay.Roc = false;
            var first = 0.0M;
            var second = 0.0M;
            var third = 0.0M;
            if (this.days_100.Count == 100)
            {
                List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                days.AddRange(this.days_100);
                List<decimal> rocTwoCycle = Roc(days, 5);
                List<decimal> rocFiveCycle = Roc(days, 6);
                List<decimal> rocTenCycle = Roc(days, 7);
                if (rocTwoCycle.Count == 3 && rocFiveCycle.Count == 3 && rocTenCycle.Count == 3)
                {
                    var rocDownBool = false;
                    if (rocTwoCycle[0] < first || rocTwoCycle[1] < second || rocTwoCycle[2] < third)
                    {
                        rocDownBool = true;
                    }
                    var rocFiveBool = false;
                    if (rocFiveCycle[0] < first || rocFiveCycle[1] < second || rocFiveCycle[2] < third)
                    {
                        rocFiveBool = true;
                    }
                    var rocTenBool = false;
                    if (rocTenCycle[0] < first || rocTenCycle[1] < second || rocTenCycle[2] < third)
                    {
                        rocTenBool = true;
                    }
                    this.readStock.LastDay.Roc = (rocDownBool || rocFiveBool ||rocTenBool);
                }
            }
            return this.readStock.LastDay.Roc;
        }
        #endregion
        /// <summary>
        /// Compares Boll over the 100 entries, with 20 as its period argument, against the newest
        /// close taken from LastDay; the flag is set when Boll's value is above that close.
        /// </summary>
        public bool CalculateBoll()
        {
            this.readStock.LastDay.Boll = false;
            int collDiffent = 20;
            decimal todayClosePrice = this.readStock.LastDay.StockClose;
            if (this.days_100.Count == 100)
            {
                List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                days.AddRange(this.days_100);
                decimal collOutput = Boll(days, collDiffent);
                this.readStock.LastDay.Boll = collOutput > todayClosePrice;
            }
            return this.readStock.LastDay.Boll;
        }

        /// <summary>
        /// The full-window Cci must be at or above -10. Then up to three older windows are tried,
        /// each dropping the newest entry, until one falls to -10 or below. For example, -5 on the
        /// full window and then -12 one day back give true. A full-window value below -10 gives
        /// false at once.
        /// </summary>
        public bool CalculateCci()
        {
            this.readStock.LastDay.Cci = false;
            int cciMagnification = -10;
            if (this.days_100.Count == 100)
            {
                List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                days.AddRange(this.days_100);
                bool cciSecondTime = false;
                decimal theDayCci = this.Cci(days, 14);
                if (theDayCci >= cciMagnification)
                {
                    cciSecondTime = true;
                    days.RemoveAt(days.Count - 1);
                    theDayCci = this.Cci(days, 14);
                }
                if (theDayCci >= cciMagnification)
                {
                    days.RemoveAt(days.Count - 1);
                    theDayCci = this.Cci(days, 14);
                }
                if (theDayCci >= cciMagnification)
                {
                    days.RemoveAt(days.Count - 1);
                    theDayCci = this.Cci(days, 14);
                }
                this.readStock.LastDay.Cci = theDayCci <= cciMagnification && cciSecondTime;
            }
            return this.readStock.LastDay.Cci;
        }
        #region 道
        /// <summary>
        /// Reverses a copy so the newest day comes first, then collects rolling averages of n1
        /// high-low ranges. Once ll holds n1 ranges, each day adds one average and the
        /// earliest-added range is removed, so n1 9 and 20 days give 12 averages. A zero average
        /// becomes 0.01 so the division below stays defined.
        /// </summary>
        public static bool CalculateMass(List<DatabaseObject_StockSmaDay> stockDays, int n1, int n2)
        {
            var readStockDays = new List<DatabaseObject_StockSmaDay>();
            readStockDays.AddRange(stockDays);
            readStockDays.Reverse(); // 将数组反序排列
            var pxex = new List<decimal>();
            var ll = new List<decimal>();
            foreach (var e in readStockDays)
            {
                var high_low = e.StockHigh - e.StockLow;
                ll.Add(high_low);
                if (ll.Count % n1 == 0)
                {
                    pxex.Add(ll.Average() == decimal.Zero ? 0.01M : ll.Average());
                    ll.RemoveAt(0);
                }
            }
            var mass = new List<decimal>();
            for (int t = 0; t < pxex.Count; t++)
            {
                // Each ratio divides the current first average by the mean of the first n1
                // averages, then that first average is removed; the result is true when the first
                // n2 ratios sum to more than 8.
                mass.Add(pxex.FirstOrDefault() / (pxex.Take(n1).ToList().Average()));
                pxex.RemoveAt(0);
            }
            return (mass.Take(n2).Sum() > 8);
        }
        #endregion
    }    
}
