/*
 * Builds a chip (holding-cost) distribution and a set of buy-signal flags for one stock from its
 * daily quotes, then writes the stock and its days to the database. The constructor copies the
 * days, clears the newest day's flags and fills the inherited days_100 list with change, close,
 * high, low and volume entries; the Macd, Sma, Cjdx, Roc, Boll and Cci signals read that list.
 * ProcessVolume must run before CalculateCyq and CalculateDma. It cuts readStockDays down to the
 * newest days whose volume covers the share count times the cycle, and it seeds chipDatas, which
 * CalculateCyq then evolves day by day. Every signal is written onto readStock.LastDay, which is
 * the same object as the newest day, so SaveData stores the results with that day.
 */
using Infrastructure;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Model.Helpers
{
    /// <summary>
    /// 底部统计指标数据处理
    /// </summary>
    public class CalculateCjdxService : CalculateService
    {

        /// <summary>
        /// Must be non-null before the constructor runs; its Currency is used as the share count in
        /// units of 10^8 (亿), as the multiplications by 10000 * 10000 below show.
        /// </summary>
        public DatabaseObject_StockCjdx readStock = null;
        /// <summary>
        /// 股价 状态平台 筹码数据
        /// </summary>
        public List<DatabaseObject_StockCjdxDay> readStockDays = new List<DatabaseObject_StockCjdxDay>();

        public CalculateCjdxService(DatabaseObject_StockCjdx stock, List<DatabaseObject_StockCjdxDay> stockDays)
        {
            readStock = stock;
            // Copies the list so the reversal and truncation in ProcessVolume do not reorder the
            // caller's list; the day objects themselves are shared, since they are reference
            // types.
            readStockDays = new List<DatabaseObject_StockCjdxDay>();
            readStockDays.AddRange(stockDays);
            // The list is treated as oldest first and must hold at least one entry, since its last
            // entry becomes LastDay.
            readStock.LastDay = readStockDays.LastOrDefault();
            // Clears every signal so a flag whose method is not called, or whose check fails,
            // reads as false or 0.
            readStock.LastDay.Dma = false;
            readStock.LastDay.Cjdx = false;
            readStock.LastDay.Roc = false;
            readStock.LastDay.Boll = false;
            readStock.LastDay.Macd = false;
            readStock.LastDay.Sma = false;
            readStock.LastDay.Cci = false;
            readStock.LastDay.Cyq = 0;
            currency = readStock.Currency;//公司最新发行股本 单位亿
                                          //准备前100天的数据
            decimal beforeClose = 0m;
            // The close of the day just before the newest 100 serves as the prior close of the
            // first of them; with 100 days or fewer it stays 0.
            if (readStockDays.Count > 100)
            {
                beforeClose = readStockDays[readStockDays.Count() - 101].StockClose;
            }
            List<DatabaseObject_StockCjdxDay> days = readStockDays.Skip(Math.Max(0, readStockDays.Count() - 100)).ToList();
            // With exactly 100 input days beforeClose is still 0, so the first day hits the break
            // below and this loop adds nothing to days_100.
            if (days.Count == 100)
            {
                foreach (var day in days)
                {
                    // Writes the prior close onto the shared day object as it goes; days after a
                    // break keep whatever prior close they had.
                    day.StockBeforeClose = beforeClose;
                    // A zero close, volume or prior close stops the loop, so days_100 misses the
                    // later days and the Count == 100 checks in the signal methods fail; the check
                    // also keeps the division below from hitting zero.
                    if (day.StockClose == 0 || day.StockVolume == 0 || day.StockBeforeClose == 0)
                    {
                        break;
                    }
                    if (readStock.Currency == 0)
                    {
                        break;
                    }
                    Dictionary<string, decimal> dic = new Dictionary<string, decimal>();
                    // Percent change against the previous close, e.g. prior close 10.00 and close
                    // 10.50 give 5.
                    dic.Add("QuotesChange", (day.StockClose - day.StockBeforeClose) / day.StockBeforeClose * 100);
                    dic.Add("StockClose", day.StockClose);
                    dic.Add("StockHigh", day.StockHigh);
                    dic.Add("StockLow", day.StockLow);
                    dic.Add("StockVolume", day.StockVolume);
                    days_100.Add(dic);
                    // The day's close becomes the next day's prior close.
                    beforeClose = day.StockClose;
                }
                if (days_100.Count > 0)
                {
                    // Flags a large recent rise when the last two changes sum to at least 5 or the
                    // last one alone is at least 5, e.g. +3 then +2.5; an existing warning text is
                    // kept.
                    if (days_100.Skip(Math.Max(0, days_100.Count() - 2)).ToList().Sum(s => s["QuotesChange"]) >= 5 || days_100.LastOrDefault()["QuotesChange"] >= 5)
                    {
                        if (StringHelper.IsNullOrWhiteSpace(readStock.RiskWarning))
                        {
                            readStock.RiskWarning = "涨幅过大";
                        }
                    }
                    // Three or more moves beyond ±9.5% within the last 50 days empty days_100,
                    // which turns off every 100-day signal. Each direction is checked on its own.
                    if (days_100.Skip(Math.Max(0, days_100.Count() - 50)).ToList().Where(w => w["QuotesChange"] < -9.5M).ToList().Count >= 3)
                    {
                        days_100 = new List<Dictionary<string, decimal>>();
                    }
                    if (days_100.Skip(Math.Max(0, days_100.Count() - 50)).ToList().Where(w => w["QuotesChange"] > 9.5M).ToList().Count >= 3)
                    {
                        days_100 = new List<Dictionary<string, decimal>>();
                    }
                }
            }
        }

        public void ProcessVolume(int cycle)
        {
            this.cycle = cycle;
            // Reversed here and reversed back in finally, so readStockDays is oldest first again
            // whether the method returns early, completes or throws.
            readStockDays.Reverse();
            try
            {
                long totalVolume = 0;
                // The limit is cycle times the share count.
                double radio = readStock.Currency * 10000 * 10000 * this.cycle;
                int k = 0;
                // The test runs before each addition, so the day that pushes the total past the
                // limit is included and k counts the days taken; e.g. limit 1,000 and volumes 400,
                // 400, 300 give k = 3 and a total of 1,100.
                for (; k < readStockDays.Count && totalVolume <= radio; totalVolume += readStockDays[k].StockVolume, k++) { };
                // If all days together fall short of the limit, chipDatas is left untouched and
                // readStockDays keeps its full length.
                if (totalVolume < radio)
                {
                    return;
                }
                // Keeps only those k newest days; after the reversal in finally, readStockDays is
                // this shorter, oldest-first window, which CalculateCyq, CalculateDma and SaveData
                // then use.
                readStockDays = readStockDays.Take(k).ToList();
                decimal min = readStockDays.Select(s => s.StockLow).Min();
                decimal max = readStockDays.Select(s => s.StockHigh).Max();
                // Spreads the whole share count evenly over every cent from the lowest low to the
                // highest high; e.g. a range of 10.00 to 10.50 gives 51 levels, each holding
                // Currency × 10^8 / 51.
                double vPerP = readStock.Currency * 10000 * 10000 / (Convert.ToDouble(max - min) * 100 + 1);
                // Keys step by 0.01 from min, so later lookups only match prices on the same cent
                // grid.
                for (decimal p = min; p <= max; p += 0.01M)
                {
                    chipDatas.Add(p, vPerP);
                }
            }
            finally
            {
                readStockDays.Reverse();
            }
        }

        public void CalculateCyq()
        {
            readStock.LastDay.Cyq = 0;

            // Does nothing beyond resetting Cyq unless both readStockDays and chipDatas hold
            // entries, which a completed ProcessVolume provides.
            if (readStockDays.Count > 0 && chipDatas.Count > 0)
            {
                // Replays each day of the window, oldest first: its volume is first taken from the
                // existing levels and then added back over that day's own price range, so the
                // total stays near the share count.
                foreach (var stockDay in readStockDays)
                {
                    // Snapshot of the levels still holding chips; only these share the day's
                    // selling.
                    Dictionary<decimal, double> tmp1 = chipDatas.Where(w => w.Value > 0).ToDictionary(k => k.Key, v => v.Value);
                    List<decimal> priceChip = tmp1.Keys.ToList();
                    // Spreads the day's volume evenly, e.g. 5,100 shares over 51 levels takes 100
                    // from each.
                    double per = Convert.ToDouble(stockDay.StockVolume) / priceChip.Count;
                    double dag = 0; //递归数
                    foreach (var p in priceChip)
                    {
                        // A level that can cover its share gives it up, and a remainder of 1 or
                        // less is zeroed so the level drops out of the next snapshot; a level that
                        // cannot cover its share gives nothing and the shortfall is added to dag,
                        // which is handed with the snapshot to CalcVolumeRecursive.
                        if (chipDatas[p] >= per)
                        {
                            chipDatas[p] -= per;
                            if (chipDatas[p] <= 1)
                            { chipDatas[p] = 0; }
                        }
                        else
                        {
                            dag += per;
                        }
                    }
                    if (dag > 0)
                    {
                        CalcVolumeRecursive(tmp1, dag);
                    }
                    //添加当天筹码
                    decimal low = stockDay.StockLow;
                    decimal high = stockDay.StockHigh;
                    // Uses the same per-cent formula as the seeding; the keys exist because the
                    // grid spans the lowest low and the highest high of these same days, provided
                    // prices are whole cents.
                    double chipVolume = stockDay.StockVolume / (Convert.ToDouble(high - low) * 100 + 1);
                    for (decimal p = low; p <= high; p += 0.01M)
                    {
                        chipDatas[p] += chipVolume;
                    }
                }
                // Trims the low end. A level holding under 0.01% of the current total is removed.
                // A significant level is also removed, unless the level just below it was
                // significant and removed on the previous pass, in which case the loop stops and
                // keeps it. E.g. with 10.00 tiny and 10.01 and 10.02 large, 10.00 and 10.01 go and
                // 10.02 becomes the new minimum.
                decimal flag = 0;
                // Max is re-read on each pass, and removals from the bottom leave it unchanged;
                // the sum in the test shrinks as levels are removed.
                for (decimal p = chipDatas.Keys.Min(); p < chipDatas.Keys.Max(); p += 0.01M)
                {
                    if (chipDatas[p] / chipDatas.Values.Sum() < 0.0001)
                    {
                        chipDatas.Remove(p);
                    }
                    else
                    {
                        if (flag + 0.01M == p)
                        {
                            break;
                        }
                        flag = p;
                        chipDatas.Remove(p);
                    }
                }
                flag = 0;
                // Mirror pass from the top down with the same rules, trimming the upper tail.
                for (decimal p = chipDatas.Keys.Max(); p > chipDatas.Keys.Min(); p -= 0.01M)
                {
                    if (chipDatas[p] / chipDatas.Values.Sum() < 0.0001)
                    {
                        chipDatas.Remove(p);
                    }
                    else
                    {
                        if (flag - 0.01M == p)
                        {
                            break;
                        }
                        flag = p;
                        chipDatas.Remove(p);
                    }
                }
                // The level holding the most chips; on a tie, the first one enumerated.
                var max_cyq = chipDatas.Where(w => w.Value == chipDatas.Values.Max()).FirstOrDefault();
                readStock.LastDay.MaxVolumePrice = max_cyq.Key;
                //多少比例筹码
                decimal p1 = chipDatas.Keys.Min();
                //过去
                for (int h = 2; h <= 5; h++)
                {
                    // Tests ever-narrower bottom bands, both ends excluded: h = 2 to 5 gives the
                    // lower half, third, quarter and fifth of the remaining range, e.g. a range of
                    // 10 to 12 gives upper bounds 11, 10.67, 10.5 and 10.4. A price found in
                    // several bands ends with the narrowest, because later passes overwrite its
                    // range and its chip share in percent.
                    decimal p2 = chipDatas.Keys.Min() + (chipDatas.Keys.Max() - chipDatas.Keys.Min()) / h;
                    var c1 = chipDatas.Where(w => w.Key > p1 && w.Key < p2)
                        .ToDictionary(k => k.Key, v => v.Value);
                    double vvsum = c1.Values.Sum();
                    // Exact decimal match of the latest close against a level key.
                    if (c1.Keys.Contains(readStockDays.LastOrDefault().StockClose))
                    {
                        readStock.LastDay.ClosePriceRange = "1/" + h;
                        readStock.LastDay.ClosePriceProportion = Convert.ToInt32(vvsum / chipDatas.Values.Sum() * 100);
                    }
                    if (c1.Keys.Contains(readStock.LastDay.MaxVolumePrice))
                    {
                        readStock.LastDay.MaxVolumePriceRange = "1/" + h;
                        readStock.LastDay.MaxVolumePriceProportion = Convert.ToInt32(vvsum / chipDatas.Values.Sum() * 100);
                    }
                    // After the half band, the four range fields are cleared and the method
                    // returns with Cyq at 0 unless both proportions reach 50. A price outside the
                    // lower half leaves its fields as they were before this call, so this check
                    // then reads those values.
                    if (h == 2)
                    {
                        if (readStock.LastDay.ClosePriceProportion < 50 || readStock.LastDay.MaxVolumePriceProportion < 50)
                        {
                            readStock.LastDay.ClosePriceRange = "";
                            readStock.LastDay.ClosePriceProportion = 0;
                            readStock.LastDay.MaxVolumePriceRange = "";
                            readStock.LastDay.MaxVolumePriceProportion = 0;
                            return;
                        }
                    }
                }
                if (!StringHelper.IsNullOrWhiteSpace(readStock.LastDay.MaxVolumePriceRange) && !StringHelper.IsNullOrWhiteSpace(readStock.LastDay.ClosePriceRange))
                {
                    // Cyq becomes the percent of all chips priced strictly between the lowest
                    // level and the latest close, e.g. 3,000 of 10,000 gives 30.
                    var c1 = chipDatas.Where(w => w.Key > p1 && w.Key < readStockDays.LastOrDefault().StockClose)
                               .ToDictionary(k => k.Key, v => v.Value);
                    if (c1.Count > 0)
                    {
                        var gtlw = c1.Select(s => s.Value).ToList().Sum();
                        readStock.LastDay.Cyq = gtlw / chipDatas.Values.Sum() * 100;
                    }
                }
            }
        }

        public void SaveData()
        {
            // Stores at most the 200 newest entries of readStockDays, which after ProcessVolume is
            // only the volume window.
            List<DatabaseObject_StockCjdxDay> days = readStockDays.Skip(Math.Max(0, readStockDays.Count() - 200)).ToList();
            DatabaseObject_StockCjdx dbase = new DatabaseObject_StockCjdx();
            if (dbase.loadByCode(readStock.Code))//如果数据库里有股票数据
            {
                // For a stored stock, clears the chip and signal fields on every stored day with a
                // positive Cyq, so that only the days written below carry new values.
                foreach (var day in dbase.Days.Where(w => w.Cyq > 0).ToList())
                {
                    day.Cyq = 0;
                    day.CjdxHigh = 0;
                    day.CjdxLow = 0;
                    day.CjdxMid = 0;
                    day.ShortChange10 = 0;
                    day.ShortChange15 = 0;
                    day.ShortChange20 = 0;
                    day.MaxVolumePriceRange = "";
                    day.MaxVolumePriceProportion = 0;
                    day.ClosePriceRange = "";
                    day.ClosePriceProportion = 0;
                    day.MaxVolumePrice = 0;
                    day.Save(true);
                }
                dbase.Name = readStock.Name;
                dbase.Industry = readStock.Industry;
                dbase.CleanProfit = readStock.CleanProfit;
                dbase.CleanProfitCompare = readStock.CleanProfitCompare;
                dbase.InvestmentIncome = readStock.InvestmentIncome;
                dbase.IncomeCompare = readStock.IncomeCompare;
                dbase.Earnings = readStock.Earnings;
                dbase.Currency = readStock.Currency;
                dbase.ShangShiRiQi = readStock.ShangShiRiQi;
                dbase.FinanceRiqi = readStock.FinanceRiqi;
                dbase.RiskWarning = readStock.RiskWarning;
                dbase.QuanYiBi = readStock.QuanYiBi;
                dbase.JingYiLv = readStock.JingYiLv;
                dbase.MaoLiLv = readStock.MaoLiLv;
                dbase.YingYeLiRunLv = readStock.YingYeLiRunLv;
                dbase.JingLiRunLv = readStock.JingLiRunLv;
                dbase.TiaoZhengJingZi = readStock.TiaoZhengJingZi;
                dbase.Earnings = readStock.Earnings;
                // Resets both markers to 0 while the fundamentals are copied over.
                dbase.IsBasic = 0;
                dbase.IsTechnology = 0;
                if (dbase.Save(true))
                {
                    // tmp carries the previous close; the first selected day uses its own close as
                    // its prior close.
                    decimal tmp = days.FirstOrDefault().StockClose;
                    foreach (DatabaseObject_StockCjdxDay day in days)
                    {
                        // Only days on or after the stored LastDay date are written, so the stored
                        // newest day is rewritten and older rows stay as they are; tmp still
                        // advances on skipped days, which keeps the prior closes correct.
                        if (day.RiQi.Date.CompareTo(dbase.LastDay.RiQi.Date) >= 0)
                        {
                            day.Stock_id = dbase.GetId;
                            day.StockBeforeClose = tmp;
                            day.Save(true);
                        }
                        tmp = day.StockClose;
                    }
                }
            }
            else
            {
                // For a new stock, the in-memory object is saved and every selected day is
                // attached to its id.
                if (readStock.Save(true))
                {
                    decimal tmp = days.FirstOrDefault().StockClose;
                    foreach (DatabaseObject_StockCjdxDay day in days)
                    {
                        day.Stock_id = readStock.GetId;
                        day.StockBeforeClose = tmp;
                        day.Save(true);
                        tmp = day.StockClose;
                    }
                }
            }
        }

        /// <summary>
        /// 计算股票的MACD买卖点
        /// </summary>
        public bool CalculateMacd()
        {
            readStock.LastDay.Macd = false;
            //准备前100天的数据集合
            if (days_100.Count == 100)
            {
                List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                days.AddRange(days_100);
                // The Key of the returned pair is used as DIF and the Value as DEA; the second
                // call, on the 99 older entries, gives the previous day's DEA.
                var res = Macd(days, 12, 26, 9);
                decimal dif1 = res.Key;
                decimal dea1 = res.Value;
                days.RemoveAt(days.Count - 1);
                var res2 = Macd(days, 12, 26, 9);
                decimal dea2 = res2.Value;
                // Needs DEA rising and not below DIF, e.g. DEA 0.12 after 0.10 with DIF 0.11.
                readStock.LastDay.Macd = dea1 > dea2 && dea1 >= dif1;
            }
            return readStock.LastDay.Macd;
        }

        /// <summary>
        /// 计算均线死叉
        /// </summary>
        public bool CalculateSma()
        {
            readStock.LastDay.Sma = false;
            //前100天的数据集合
            if (days_100.Count == 100)
            {
                List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                days.AddRange(days_100);
                // Steps back one day at a time, from 100 entries down to 33 (at most 68 values),
                // while Sma stays strictly between smaDown and smaUp. The first value reaching
                // either bound decides the result, and only the lower bound sets the flag; if no
                // value reaches a bound, the flag stays false.
                for (int i = days.Count; i >= 33; i--)
                {
                    decimal sma = Sma(days);
                    if (sma <= (decimal)smaDown || sma >= (decimal)smaUp)
                    {
                        if (sma <= (decimal)smaDown)
                        {
                            readStock.LastDay.Sma = true;
                        }
                        break;
                    }
                    else {
                        days.RemoveAt(days.Count - 1);
                    }
                }
            }
            return readStock.LastDay.Sma;
        }

        /// <summary>
        /// 计算DMA
        /// </summary>
        public bool CalculateDma()
        {
            readStock.LastDay.Dma = false;
            List<KeyValuePair<decimal, long>> days = new List<KeyValuePair<decimal, long>>();
            // Works on the ProcessVolume window, not on the 100-day list.
            if (readStockDays.Count > 0 && chipDatas.Count > 0)
            {
                foreach (var readStockDay in readStockDays)
                {
                    KeyValuePair<decimal, long> d = new KeyValuePair<decimal, long>(readStockDay.StockClose, readStockDay.StockVolume);
                    days.Add(d);
                }
                // The third argument is the window length divided by cycle in integer division,
                // e.g. 125 days with cycle 2 gives 62; the flag needs the result above the latest
                // close.
                decimal d1 = DMA(days, readStock.Currency * 10000 * 10000, readStockDays.Count / cycle);
                readStock.LastDay.Dma = d1 > (decimal)days.LastOrDefault().Key;
            }
            return readStock.LastDay.Dma;
        }


        /// <summary>
        /// 计算超短信号
        /// </summary>
        public bool CalculateCjdx(ShortType shortType)
        {
            readStock.LastDay.Cjdx = false;
            if (days_100.Count == 100)
            {
                try
                {
                    List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                    days.AddRange(days_100);
                    List<decimal> price = new List<decimal>();
                    foreach (var day in days)
                    {
                        // Weighted price (2 × close + high + low) / 4, e.g. close 10, high 11 and
                        // low 9 give 10.
                        price.Add((2 * day["StockClose"] + day["StockHigh"] + day["StockLow"]) / 4);
                    }
                    List<decimal> list1 = new List<decimal>();
                    // The loop compares i with a Count that shrinks on every pass, so it runs for
                    // about half the entries: 100 prices give 50 values, then 25, then 13. Each
                    // EMA call sees the list after the previous pass dropped its newest entry, and
                    // Reverse restores oldest-first order.
                    for (int i = 0; i < price.Count; i++)
                    {
                        decimal d1 = EMA(price, 4);
                        list1.Add(d1);
                        price.RemoveAt(price.Count - 1);
                    }
                    list1.Reverse();
                    List<decimal> list2 = new List<decimal>();
                    for (int i = 0; i < list1.Count; i++)
                    {
                        decimal d1 = EMA(list1, 4);
                        list2.Add(d1);
                        list1.RemoveAt(list1.Count - 1);
                    }
                    list2.Reverse();
                    List<decimal> list3 = new List<decimal>();
                    for (int i = 0; i < list2.Count; i++)
                    {
                        decimal d1 = EMA(list2, 4);
                        list3.Add(d1);
                        list2.RemoveAt(list2.Count - 1);
                    }
                    list3.Reverse();
                    // Percent changes between the last five smoothed values, with cc2 the newest.
                    decimal cc5 = (list3[list3.Count - 4] - list3[list3.Count - 5]) / list3[list3.Count - 5] * 100;
                    decimal cc4 = (list3[list3.Count - 3] - list3[list3.Count - 4]) / list3[list3.Count - 4] * 100;
                    decimal cc3 = (list3[list3.Count - 2] - list3[list3.Count - 3]) / list3[list3.Count - 3] * 100;
                    decimal cc2 = (list3[list3.Count - 1] - list3[list3.Count - 2]) / list3[list3.Count - 2] * 100;
                    // ma5 and ma8 average the older and the newer three changes. The signal needs
                    // the second-newest change below ma5 and the newest above ma8, with avgsum
                    // choosing the band: Low at -1 or less, Mid above -1 up to -0.5, High above
                    // -0.5 up to 0.
                    decimal ma5 = (cc5 + cc4 + cc3) / 3;
                    decimal ma2 = cc3;
                    decimal ma8 = (cc4 + cc3 + cc2) / 3;
                    decimal ma9 = cc2;
                    decimal avgsum = (ma2 + ma5 + ma9 + ma8) / 4;
                    switch (shortType)
                    {
                        case ShortType.Low:
                            readStock.LastDay.Cjdx = ma2 < ma5 && ma9 > ma8 && avgsum <= -1M;
                            if (readStock.LastDay.Cjdx)
                            {
                                // The matching CjdxLow, CjdxMid or CjdxHigh is only ever set to 1
                                // here; this method never clears it.
                                readStock.LastDay.CjdxLow = 1;//金叉
                            }
                            break;
                        case ShortType.Mid:
                            readStock.LastDay.Cjdx = ma2 < ma5 && ma9 > ma8 && avgsum > -1M && avgsum <= -0.5M;
                            if (readStock.LastDay.Cjdx)
                            {
                                readStock.LastDay.CjdxMid = 1;//金叉
                            }
                            break;
                        case ShortType.High:
                            readStock.LastDay.Cjdx = ma2 < ma5 && ma9 > ma8 && avgsum > -0.5M && avgsum <= 0;
                            if (readStock.LastDay.Cjdx)
                            {
                                readStock.LastDay.CjdxHigh = 1;//金叉
                            }
                            break;
                        default:
                            return readStock.LastDay.Cjdx;
                    }
                }
                catch (Exception err)
                {
                    // Any exception is shown in a message box, and the method then returns the
                    // flag as it stands.
                    MessageBox.Show(DateTime.Now.ToString() + ":CalculateCjdx   " + readStock.Name + err.Message);
                }
            }
            return readStock.LastDay.Cjdx;
        }

        /// <summary>
        /// 计算变动率信号
        /// </summary>
        public bool CalculateRoc(ShortType shortType)
        {
            readStock.LastDay.Roc = false;
            decimal roc0; decimal roc1; decimal roc2;//超跌判断条件变量s
            // Each type has three thresholds, one per entry that Roc returns; High uses 0, so any
            // negative entry counts.
            switch (shortType)
            {
                case ShortType.Low://低
                    roc0 = -8M;
                    roc1 = -9M;
                    roc2 = -10M;
                    break;
                case ShortType.Mid://中
                    roc0 = -4M;
                    roc1 = -4.5M;
                    roc2 = -5M;
                    break;
                case ShortType.High://高
                    roc0 = 0;
                    roc1 = 0;
                    roc2 = 0;
                    break;
                default:
                    return readStock.LastDay.Roc;
            }
            if (days_100.Count == 100)
            {
                List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                days.AddRange(days_100);
                //5日 
                List<decimal> list1 = Roc(days, 5);
                //6日
                List<decimal> list2 = Roc(days, 6);
                //7日
                List<decimal> list3 = Roc(days, 7);
                // Fires when any entry of the 5-, 6- or 7-day list is below its threshold, e.g.
                // Mid with entries -3, -4.6 and -2 fires on -4.6 < -4.5; a list without exactly
                // three entries leaves the flag false.
                if (list1.Count == 3 && list2.Count == 3 && list3.Count == 3)
                {
                    bool l1 = list1[0] < roc0 || list1[1] < roc1 || list1[2] < roc2;
                    bool l2 = list2[0] < roc0 || list2[1] < roc1 || list2[2] < roc2;
                    bool l3 = list3[0] < roc0 || list3[1] < roc1 || list3[2] < roc2;

                    readStock.LastDay.Roc = l1 || l2 || l3;
                }
            }
            return readStock.LastDay.Roc;
        }

        /// <summary>
        /// 计算布林信号
        /// </summary>
        public bool CalculateBoll()
        {
            readStock.LastDay.Boll = false;
            int n = 20;
            decimal c = readStock.LastDay.StockClose;
            if (days_100.Count == 100)
            {
                List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                days.AddRange(days_100);
                decimal b = Boll(days, n);
                // The flag is set when the 20-day value returned by Boll is above the newest
                // close.
                readStock.LastDay.Boll = b > c;
            }
            return readStock.LastDay.Boll;
        }

        /// <summary>
        /// 计算CCI信号
        /// </summary>
        public bool CalculateCci()
        {
            readStock.LastDay.Cci = false;
            int cci = -10;
            if (days_100.Count == 100)
            {
                List<Dictionary<string, decimal>> days = new List<Dictionary<string, decimal>>();
                days.AddRange(days_100);
                bool flag = false;
                decimal c = Cci(days, 14);
                // The newest CCI must be at least -10; then up to three older windows are checked,
                // stopping at the first one below -10. The flag is set when the last value
                // computed is -10 or less, e.g. 5 then -20 gives true, while 5, 3, 1, 0 gives
                // false.
                if (c >= cci)
                {
                    flag = true;
                    days.RemoveAt(days.Count - 1);
                    c = Cci(days, 14);
                    if (c >= cci)
                    {
                        days.RemoveAt(days.Count - 1);
                        c = Cci(days, 14);
                        if (c >= cci)
                        {
                            days.RemoveAt(days.Count - 1);
                            c = Cci(days, 14);
                        }
                    }
                }
                readStock.LastDay.Cci = c <= cci && flag;
            }
            return readStock.LastDay.Cci;
        }

        /// <summary>
        /// Works on the given list rather than on instance state. After reversing the given order,
        /// it keeps a rolling n1-day average of high minus low, with 0 replaced by 0.01, giving one
        /// value per day from the n1-th day on; e.g. 30 days with n1 = 9 give 22 values.
        /// </summary>
        public static bool CalculateMass(List<DatabaseObject_StockCjdxDay> stockDays, int n1, int n2)
        {
            List<DatabaseObject_StockCjdxDay> days = new List<DatabaseObject_StockCjdxDay>();
            days.AddRange(stockDays);
            days.Reverse();
            List<decimal> atrList = new List<decimal>();
            List<decimal> tr = new List<decimal>();
            foreach (var day in days)
            {
                decimal d = day.StockHigh - day.StockLow;
                tr.Add(d);
                if (tr.Count % n1 == 0)
                {
                    atrList.Add(tr.Average() == 0 ? 0.01M : tr.Average());
                    tr.RemoveAt(0);
                }
            }
            List<decimal> siveList = new List<decimal>();
            // Count shrinks as i grows, so only about half of the averages get a ratio (22 give
            // 11). Each ratio divides the front average by the mean of the front n1, itself
            // included, and the flag is set when the first n2 ratios sum to more than 8.
            for (int i = 0; i < atrList.Count; i++)
            {
                siveList.Add(atrList.FirstOrDefault() / atrList.Take(n1).ToList().Average());
                atrList.RemoveAt(0);
            }
            decimal sum = siveList.Take(n2).Sum();
            bool flag = sum > 8;
            return flag;
        }
    }
}
