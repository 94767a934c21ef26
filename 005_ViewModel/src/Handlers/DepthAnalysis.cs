/*
 * Screens stocks with technical indicators and marks which ones the view should offer for
 * selection. KstAnalysis first queries day rows in a date range to get candidate ids. It then
 * reloads each stock's day history and keeps a stock when its peak cumulative gain is small and a
 * KST pair, or a KST moving average pair, shifts in a set direction between the last two days.
 * CjdxTechnologyAnalyze and SmaTechnologyAnalyze each work in two passes over the caller's list
 * and write every result onto those objects. The first pass sets each stock's flags from its own
 * days, and the second applies index flags and chart groups and may set DisplayCheckButton to
 * Visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infrastructure;
using Model;
using Model.DatabaseObjects;
using Model.Helpers;

namespace ViewModel.Handlers
{
    /// <summary>
    /// 深度分析
    /// </summary>
    public class DepthAnalysis
    {
        /// <summary>
        /// K线技术分析
        /// </summary>
        /// <param name="minDate"></param>
        /// <param name="maxDate"></param>
        /// <returns></returns>
        public static List<DatabaseObject_StockCjdx> KstAnalysis(DateTime minDate, DateTime maxDate)
        {
            // Stays empty when no day rows match, so the method then returns an empty list without
            // querying stock_cjdx.
            var stockAnalyses = new List<DatabaseObject_StockCjdx>();
            // Picks day rows with cjdx_low or cjdx_mid set, positive cyq and riqi inside
            // minDate..maxDate inclusive, cast with the PostgreSQL ::date syntax. Only the
            // dictionary keys are kept, and they are used as stock ids in the IN clause below.
            var stockIds = DatabaseObject_StockCjdxDay.GetPostForSql(
                new List<string>()
                {
                    "(stock_cjdx_day.cjdx_low = 1 OR stock_cjdx_day.cjdx_mid = 1)",
                    "stock_cjdx_day.cyq > 0",
                    "stock_cjdx_day.riqi >= '" + minDate.ToString("yyyy-MM-dd") + "'::date",
                    "stock_cjdx_day.riqi <= '" + maxDate.ToString("yyyy-MM-dd") + "'::date"
                },
                1).Keys.ToList();
            var filterValues = new List<string>();
            if (stockIds.Count > 0)
            {
                // Ids are joined with commas, so ids 12 and 40 give "stock_cjdx.stock_id IN
                // (12,40)". Rows must also have an empty risk_warning and is_technology equal to
                // 1.
                filterValues.Add("stock_cjdx.stock_id IN (" + String.Join(",", stockIds) + ")");
                filterValues.Add("stock_cjdx.risk_warning=''");
                filterValues.Add("stock_cjdx.is_technology=1");
                stockAnalyses = DatabaseObject_StockCjdx.GetPostForSql(filterValues, new List<string>(), 0).Values.ToList();
                foreach (var stockAnalysis in stockAnalyses)
                {
                    // Reset so that a stock is kept only if one of the two KST checks below sets
                    // the flag again.
                    stockAnalysis.IsSelected = false;
                    // A second object is loaded by id to get its Days, while the row from the
                    // query is the one flagged and returned.
                    var stockAnalysis2 = new DatabaseObject_StockCjdx();
                    stockAnalysis2.load(stockAnalysis.GetId, null);
                    if (stockAnalysis2.Days.Count > 0)
                    {
                        // Days after maxDate are dropped, so the last element is the latest day on
                        // or before maxDate, which the KST checks treat as the current day.
                        var days = stockAnalysis2.Days.Where(s => DateTime.Compare(s.RiQi, maxDate) <= 0).ToList();
                        var cyqDay = days.Where(s => s.Cyq > 0).FirstOrDefault();
                        // The sum starts on the day after the first positive-cyq day. For example,
                        // if that day is at index 3 of 10 days, the loop covers indexes 4 to 9.
                        // When it is the last day, the loop does not run and ShortChange20 keeps
                        // its loaded value.
                        var firstIndex = days.IndexOf(cyqDay) + 1;
                        var lastIndex = days.Count - 1;
                        var list = new List<double>();
                        double sum = 0;
                        for (int i = firstIndex; i <= lastIndex; i++)
                        {
                            // Adds each day's percent change to a running total. For example,
                            // closes going from 10 to 10.5 and then to 10.29 add 5 and then -2,
                            // giving totals of 5 and 3. ShortChange20 then becomes 5, the highest
                            // cumulative gain reached.
                            sum = sum + Convert.ToDouble((days[i].StockClose - days[i].StockBeforeClose) / days[i].StockBeforeClose * 100);
                            list.Add(sum);
                            cyqDay.ShortChange20 = list.Max();
                        }
                        // The index result for maxDate is requested with all four counts at zero.
                        // Its IsSma flag, or its Cjdx, Kdj and Hsl flags together, gate both KST
                        // checks.
                        var indexAnalyze = DatabaseObject_StockCjdx.GetIndexAnalyzeDateForCjdx(maxDate.Date, 0, 0, 0, 0);
                        // Only stocks whose peak cumulative gain since the cyq day stays under 4
                        // percent go on to the KST checks.
                        if (cyqDay.ShortChange20 < 4)
                        {
                            if (indexAnalyze.IsSma || (indexAnalyze.IsCjdx && indexAnalyze.IsKdj && indexAnalyze.IsHsl))
                            {
                                // The list is copied because RemoveAt below shortens it, and days
                                // is still needed unchanged for the moving-average check.
                                var days2 = new List<DatabaseObject_StockCjdxDay>();
                                days2.AddRange(days);
                                var dKst = new CalculateCjdxService(stockAnalysis2, days2).CalculateKst();
                                // Removing the last day makes the second result describe the
                                // previous day. The condition then needs Key to rise and Value to
                                // fall from that day to the current one.
                                days2.RemoveAt(days2.Count - 1);
                                var dKst2 = new CalculateCjdxService(stockAnalysis2, days2).CalculateKst();
                                if (dKst.Key > dKst2.Key && dKst.Value < dKst2.Value)
                                {
                                    stockAnalysis.IsSelected = true;
                                    stockAnalysis.LastDay = cyqDay;
                                }
                                // The same current-versus-previous comparison is made on the KST
                                // moving average. Either check alone selects the stock and stores
                                // the cyq day as LastDay.
                                var days3 = new List<DatabaseObject_StockCjdxDay>();
                                days3.AddRange(days);
                                var dKstMa = new CalculateCjdxService(stockAnalysis2, days3).CalculateKstMa();
                                days3.RemoveAt(days3.Count - 1);
                                var dKst2Ma = new CalculateCjdxService(stockAnalysis2, days3).CalculateKstMa();
                                if (dKstMa.Key > dKst2Ma.Key && dKstMa.Value < dKst2Ma.Value)
                                {
                                    stockAnalysis.IsSelected = true;
                                    stockAnalysis.LastDay = cyqDay;
                                }
                            }
                        }
                    }
                }
                if (stockAnalyses.Count > 0)
                {
                    // Drops every stock that neither KST check selected.
                    stockAnalyses = stockAnalyses.Where(w => w.IsSelected).ToList();
                }
            }
            return stockAnalyses;
        }
        /// <summary>
        /// cjdx技术分析
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="stocks"></param>
        public static void CjdxTechnologyAnalyze(DateTime startDateTime, List<DatabaseObject_StockCjdx> stocks)
        {
            // An empty list returns before any database query is made.
            if (stocks.Count == 0)
                return;
            foreach (var stock in stocks)
            {
                var newStock = new DatabaseObject_StockCjdx();
                // The stock is reloaded by id only to get its Days, and every result is written to
                // the caller's object, not to newStock.
                newStock.load(stock.GetId, null);
                //关键数据
                var calculateCjdxService = new CalculateCjdxService(newStock, newStock.Days.Where(w => DateTime.Compare(w.RiQi.Date, startDateTime.Date) <= 0).ToList());
                stock.IsCjdx = calculateCjdxService.CalculateCjdx();
                stock.IsHsl = calculateCjdxService.CalculateHsl(true);
                stock.IsKdj = calculateCjdxService.CalculateKdj(true);
                // IsSma depends on the IsHsl and IsKdj values just computed, so those two must be
                // set first.
                stock.IsSma = calculateCjdxService.CalculateCompareSmaForRegion(true, stock.IsHsl, stock.IsKdj);
                stock.CjdxType = calculateCjdxService.CalculateCjdxType();
                stock.Cjdx = calculateCjdxService.CalculateAverageCjdx();
            }
            //图表数据
            var groups = new Dictionary<ShortType, List<DatabaseObject_StockCjdxDay>>();
            // Chart rows need positive cyq and a date strictly before startDateTime, while the
            // stock window above includes that date.
            var days = DatabaseObject_StockCjdxDay.GetPostForSql(
                new List<string>()
                {
                    "stock_cjdx_day.cyq > 0",
                    "stock_cjdx_day.riqi < '" + startDateTime.ToString("yyyy-MM-dd") + "'::date"
                },
                1);
            // Seeded with one empty list per type before being handed to
            // ChartDatas.GetCjdxAnalyzeData, whose returned dictionary replaces it.
            groups = new Dictionary<ShortType, List<DatabaseObject_StockCjdxDay>>();
            groups.Add(ShortType.Type1, new List<DatabaseObject_StockCjdxDay>());
            groups.Add(ShortType.Type2, new List<DatabaseObject_StockCjdxDay>());
            groups.Add(ShortType.Type3, new List<DatabaseObject_StockCjdxDay>());
            groups = ChartDatas.GetCjdxAnalyzeData(days, groups);
            //指数
            var index = DatabaseObject_StockCjdx.GetIndexAnalyzeDateForCjdx(
                startDateTime,
                stocks.Where(w => w.IsCjdx).ToList().Count,
                stocks.Where(w => w.IsHsl).ToList().Count,
                stocks.Where(w => w.IsKdj).ToList().Count,
                stocks.Where(w => w.IsSma).ToList().Count);
            // The index result was built from the counts of stocks flagged IsCjdx, IsHsl, IsKdj
            // and IsSma, so the first loop must finish before it is requested.
            foreach (var group in groups)
            {
                var filterStocks = new List<DatabaseObject_StockCjdx>();
                // Each group processes only the stocks whose CjdxType equals its key, and keys
                // other than the three types are skipped.
                switch (group.Key)
                {
                    case ShortType.Type1:
                        filterStocks = stocks.Where(w => w.CjdxType == group.Key).ToList();
                        break;
                    case ShortType.Type2:
                        filterStocks = stocks.Where(w => w.CjdxType == group.Key).ToList();
                        break;
                    case ShortType.Type3:
                        filterStocks = stocks.Where(w => w.CjdxType == group.Key).ToList();
                        break;
                    default:
                        continue;
                }
                foreach (var stock in filterStocks)
                {
                    //指数
                    stock.IsIndexSma = index.IsSma;
                    // Index flags and Icjdx are copied onto every stock in the group, including
                    // stocks later rejected.
                    stock.IsIndexCjdx = index.IsCjdx;
                    stock.IsIndexKdj = index.IsKdj;
                    stock.IsIndexHsl = index.IsHsl;
                    stock.Icjdx = index.Cjdx;
                    // SetTechnology gets the matching chart group with 20 and 4 for every type,
                    // and the last argument is 50, 55 or 60 for Type1, Type2 or Type3. The cyq
                    // flags tested further down are read after this call.
                    switch (stock.CjdxType)
                    {
                        case ShortType.Type1:
                            DatabaseObject_StockCjdx.SetTechnology(stock, group, 20, 4, 50);
                            break;
                        case ShortType.Type2:
                            DatabaseObject_StockCjdx.SetTechnology(stock, group, 20, 4, 55);
                            break;
                        case ShortType.Type3:
                            DatabaseObject_StockCjdx.SetTechnology(stock, group, 20, 4, 60);
                            break;
                        default:
                            continue;
                    }
                    // DisplayCheckButton is only ever set to Visible here, never cleared. A stock
                    // fails unless the index's Sma, Cjdx and Kdj flags hold and the index Cjdx is
                    // nonzero.
                    if (stock.IsIndexSma && stock.IsIndexCjdx && stock.IsIndexKdj && index.Cjdx != 0)
                    {
                        // A stock whose Cjdx is above the index's needs the index Hsl flag.
                        if (stock.Cjdx > index.Cjdx && !stock.IsIndexHsl)
                            continue;
                        // When the index type equals the stock's type, the index Hsl flag is
                        // required. For example, an index of Type2 with a Type2 stock and no index
                        // Hsl is skipped, but a Type1 stock passes.
                        switch (index.CjdxType)
                        {
                            case ShortType.Type1:
                                if (stock.CjdxType == ShortType.Type1 && !stock.IsIndexHsl)
                                    continue;
                                break;
                            case ShortType.Type2:
                                if (stock.CjdxType == ShortType.Type2 && !stock.IsIndexHsl)
                                    continue;
                                break;
                            case ShortType.Type3:
                                if (stock.CjdxType == ShortType.Type3 && !stock.IsIndexHsl)
                                    continue;
                                break;
                            default:
                                continue;
                        }
                        // The stock's own Sma, Cjdx and Kdj flags and a nonzero Cjdx are then
                        // required.
                        if (stock.IsSma && stock.IsCjdx && stock.IsKdj && stock.Cjdx != 0)
                        {
                            if (stock.Cjdx > index.Cjdx && !stock.IsHsl)
                                continue;
                            // Rules tighten with the stock's type. Type1 needs its own Hsl only
                            // when the index is Type1, and Type2 is rejected under a Type1 index
                            // and needs Hsl under a Type2 index. Type3 is rejected under Type1 or
                            // Type2, needs Hsl under Type3, and may not exceed the index Cjdx.
                            switch (stock.CjdxType)
                            {
                                case ShortType.Type1:
                                    if (index.CjdxType == ShortType.Type1 && !stock.IsHsl)
                                        continue;
                                    break;
                                case ShortType.Type2:
                                    if (index.CjdxType == ShortType.Type1)
                                        continue;
                                    if (index.CjdxType == ShortType.Type2 && !stock.IsHsl)
                                        continue;
                                    break;
                                case ShortType.Type3:
                                    if (index.CjdxType == ShortType.Type1 || index.CjdxType == ShortType.Type2 || (index.CjdxType == ShortType.Type3 && !stock.IsHsl) || stock.Cjdx > index.Cjdx)
                                        continue;
                                    break;
                                default:
                                    continue;
                            }
                            // Because && binds tighter than ||, at least two of IsMaxCyq, IsCyq
                            // and IsCloseCyq must be true.
                            if (stock.IsMaxCyq && stock.IsCyq || stock.IsMaxCyq && stock.IsCloseCyq || stock.IsCyq && stock.IsCloseCyq)
                            {
                                stock.DisplayCheckButton = System.Windows.Visibility.Visible;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// sma技术分析
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="stocks"></param>
        public static void SmaTechnologyAnalyze(DateTime startDateTime, List<DatabaseObject_StockSma> stocks)
        {
            if (stocks.Count == 0)
                return;
            foreach (var stock in stocks)
            {
                var newStock = new DatabaseObject_StockSma();
                newStock.load(stock.GetId, null);
                //关键数据
                var calculateSmaService = new CalculateSmaService(newStock, newStock.Days.Where(w => DateTime.Compare(w.RiQi.Date, startDateTime.Date) <= 0).ToList());
                stock.IsCjdx = calculateSmaService.CalculateCjdx();
                // IsCjdx is passed into the Hsl and Kdj calculations, so CalculateCjdx has to run
                // before them.
                stock.IsHsl = calculateSmaService.CalculateHsl(stock.IsCjdx);
                stock.IsKdj = calculateSmaService.CalculateKdj(stock.IsCjdx);
                stock.IsSma = calculateSmaService.CalculateCompareSmaForRegion(stock.IsCjdx, stock.IsHsl, stock.IsKdj);
                stock.CjdxType = calculateSmaService.CalculateCjdxType();
                stock.Cjdx = calculateSmaService.CalculateAverageCjdx();
                if (!stock.IsSma)
                {
                    // This is a fallback when the region comparison fails. IsSma can still become
                    // true for Type1 or Type2 stocks that have all three flags and pass
                    // CalculateCordonKdj, CalculateCompareSma and CalculateCordonSma.
                    // Short-circuiting means each later calculation runs only if everything before
                    // it is true.
                    stock.IsSma = (stock.CjdxType == ShortType.Type1 || stock.CjdxType == ShortType.Type2) && (stock.IsCjdx && stock.IsHsl && stock.IsKdj && calculateSmaService.CalculateCordonKdj() && calculateSmaService.CalculateCompareSma()) && calculateSmaService.CalculateCordonSma();
                }
            }
            //图表数据
            var groups = new Dictionary<ShortType, List<DatabaseObject_StockSmaDay>>();
            // Chart rows are taken strictly before startDateTime and must have positive cyq.
            var days = DatabaseObject_StockSmaDay.GetPostForSql(
                new List<string>()
                {
                    "stock_sma_day.cyq > 0",
                    "stock_sma_day.riqi < '" + startDateTime.ToString("yyyy-MM-dd") + "'::date"
                },
                1);
            groups = new Dictionary<ShortType, List<DatabaseObject_StockSmaDay>>();
            groups.Add(ShortType.Type1, new List<DatabaseObject_StockSmaDay>());
            groups.Add(ShortType.Type2, new List<DatabaseObject_StockSmaDay>());
            groups.Add(ShortType.Type3, new List<DatabaseObject_StockSmaDay>());
            groups = ChartDatas.GetSmaAnalyzeData(days, groups);
            //指数
            var index = DatabaseObject_StockSma.GetIndexAnalyzeDateForSma(
                startDateTime,
                stocks.Where(w => w.IsCjdx).ToList().Count,
                stocks.Where(w => w.IsHsl).ToList().Count,
                stocks.Where(w => w.IsKdj).ToList().Count,
                stocks.Where(w => w.IsSma).ToList().Count);
            foreach (var group in groups)
            {
                var filterStocks = new List<DatabaseObject_StockSma>();
                // Only the Type1 group gets stocks, those with SmaLow equal to 1, so the other
                // groups loop over empty lists.
                if (group.Key == ShortType.Type1)
                {
                    filterStocks = stocks.Where(w => w.SmaLow == 1).ToList();
                }
                foreach (var stock in filterStocks)
                {
                    //指数
                    stock.IsIndexSma = index.IsSma;
                    stock.IsIndexCjdx = index.IsCjdx;
                    stock.IsIndexKdj = index.IsKdj;
                    stock.IsIndexHsl = index.IsHsl;
                    stock.Icjdx = index.Cjdx;
                    // Every stock here uses 50 as the last SetTechnology argument, and the cyq
                    // flags tested below are read after this call.
                    DatabaseObject_StockSma.SetTechnology(stock, group, 20, 4, 50);
                    if (stock.Cjdx == 0)
                        continue;
                    // Type3 stocks need their own Hsl flag and a Cjdx no higher than the index's.
                    if (stock.CjdxType == ShortType.Type3 && !stock.IsHsl)
                        continue;
                    if (stock.CjdxType == ShortType.Type3 && stock.Cjdx > index.Cjdx)
                        continue;
                    // Three tiers follow, and any of them can set Visible while none clears it.
                    // The first needs one cyq flag plus the index Sma flag and all four of the
                    // stock's own flags.
                    if (stock.IsMaxCyq || stock.IsCyq || stock.IsCloseCyq)
                    {
                        if (stock.IsIndexSma && stock.IsSma && stock.IsKdj && stock.IsCjdx && stock.IsHsl)
                            stock.DisplayCheckButton = System.Windows.Visibility.Visible;
                    }
                    // Two of the three cyq flags are enough when both Sma flags hold and each
                    // remaining pair has the stock's or the index's flag. For example, MaxCyq and
                    // Cyq true, IsCjdx false but IsIndexCjdx true, and both Hsl and Kdj true fail
                    // the first tier but pass this one.
                    if (stock.IsMaxCyq && stock.IsCyq || stock.IsMaxCyq && stock.IsCloseCyq || stock.IsCyq && stock.IsCloseCyq)
                    {
                        if ((stock.IsIndexSma && stock.IsSma) && (stock.IsCjdx || stock.IsIndexCjdx) && (stock.IsHsl || stock.IsIndexHsl) && (stock.IsKdj || stock.IsIndexKdj))
                            stock.DisplayCheckButton = System.Windows.Visibility.Visible;
                    }
                    // With all three cyq flags, either Sma flag is enough, together with the same
                    // stock-or-index pairs.
                    if (stock.IsMaxCyq && stock.IsCyq && stock.IsCloseCyq)
                    {
                        if ((stock.IsIndexSma || stock.IsSma) && (stock.IsCjdx || stock.IsIndexCjdx) && (stock.IsHsl || stock.IsIndexHsl) && (stock.IsKdj || stock.IsIndexKdj))
                            stock.DisplayCheckButton = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
    }
}
