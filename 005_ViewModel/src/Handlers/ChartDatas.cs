/*
 * Builds the series that charts plot, as date/value pairs, plus stock groups for two stock charts.
 * getLineDatas asks the database for daily weight totals for one station and date range.
 * getSearchLineDatas works only in memory, rolling loaded search rows up into yearly, monthly or
 * daily averages or totals. The two stock methods each look up codes for a set of stock ids, keep
 * stocks with at least ten daily rows after their first listed day, and add that first-day record
 * to the caller's groups. The methods share no state; each works from its arguments and the
 * database.
 */
using Infrastructure;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ViewModel.Handlers
{
    public class ChartDatas
    {
        /// <summary>
        /// 部门台帐图表数据
        /// </summary>
        public static ObservableCollection<KeyValuePair<DateTime, decimal>> getLineDatas(string dbName, string tableName, DateTime startDateTime, DateTime stopDateTime, string gongQiZhanMingCheng)
        {
            // Starts empty and is returned as is when the query yields no rows.
            ObservableCollection<KeyValuePair<DateTime, decimal>> datas = new ObservableCollection<KeyValuePair<DateTime, decimal>>();

            // These four lists become the select, where, group by and order parts handed to
            // _GetBaseQueryString through conditionDictionary.
            List<string> whereStrings = new List<string>();
            List<string> selectColumns = new List<string>();
            List<string> groupByString = new List<string>();
            List<string> orderString = new List<string>();

            // The alias v is the key the loop below reads the daily total from.
            selectColumns.Add("SUM(JingZhong) AS v");
            // Limits rows to the logged-in user's agency, so _InitLoginDatabaseObjects.Duser must
            // be set before this is called.
            whereStrings.Add(tableName + ".agency_id=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
            // Doubling single quotes keeps the name inside its SQL literal; a name a'b is sent as
            // 'a''b'.
            whereStrings.Add(tableName + ".GongQiZhanMingCheng='" + gongQiZhanMingCheng.Replace("'", "''") + "'");
            // The start bound is moved to midnight and the stop bound below to 23:59:59, so both
            // end dates count as whole days.
            whereStrings.Add(tableName + ".ShiJian >= STR_TO_DATE('" + startDateTime.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')");
            whereStrings.Add(tableName + ".ShiJian <= STR_TO_DATE('" + stopDateTime.ToString("yyyy-MM-dd 23:59:59") + "', '%Y-%m-%d %H:%i:%s')");

            // The y, m and d aliases both drive the grouping and let each row's date be rebuilt
            // without its time.
            selectColumns.Add("YEAR(ShiJian) AS y");
            selectColumns.Add("MONTH(ShiJian) AS m");
            selectColumns.Add("DAY(ShiJian) AS d");

            groupByString.Add("y");
            groupByString.Add("m");
            groupByString.Add("d");

            orderString.Add("ShiJian ASC");

            Dictionary<String, List<string>> conditionDictionary = new Dictionary<string, List<string>>();
            conditionDictionary.Add("select", selectColumns);
            conditionDictionary.Add("where", whereStrings);
            conditionDictionary.Add("group by", groupByString);
            conditionDictionary.Add("order", orderString);

            // Joins the clause lists with the table name and the "id" column into one SELECT
            // statement.
            String sql = DatabaseObject._GetBaseQueryString(conditionDictionary, tableName, "id");
            List<Dictionary<string, string>> valueList = DatabaseObject.GetSqlData(dbName, tableName, sql);

            if (valueList.Count > 0)
            {
                foreach (Dictionary<string, string> valueDictionary in valueList)
                {
                    decimal temp;
                    // A row whose v text does not parse as a decimal is skipped, not plotted as
                    // zero.
                    if (Decimal.TryParse(valueDictionary["v"], out temp))
                    {
                        // The day is rebuilt as "y/m/d" text from the three grouped parts, for
                        // example Y, M and D give "Y/M/D", then parsed back into a DateTime.
                        datas.Add(new KeyValuePair<DateTime, decimal>(DateTime.Parse(valueDictionary["y"] + "/" + valueDictionary["m"] + "/" + valueDictionary["d"]), temp));
                    }
                }
            }

            return datas;
        }

        /// <summary>
        /// 自定义查询统计分析图表数据
        /// </summary>
        public static ObservableCollection<KeyValuePair<DateTime, Double>> getSearchLineDatas(DatabaseObject_TableColumnInfo dateTimeColumnInfo, DatabaseObject_TableColumnInfo dataColumnInfo,string zhouQi, List<FormProcessor_SearchItem> searchItems)
        {
            // Out targets for the TryParse checks in the filter below; their values are not read.
            double dataTest;
            DateTime dataTimeTest;
            ObservableCollection<KeyValuePair<DateTime, Double>> facDatas = new ObservableCollection<KeyValuePair<DateTime, Double>>();
            //过滤得到不含空值的单元格
            List<FormProcessor_SearchItem> values = searchItems.Where(w =>
            !StringHelper.IsNullOrWhiteSpace(w.Profile[dataColumnInfo.ColumnComment]) && Double.TryParse(w.Profile[dataColumnInfo.ColumnComment], out dataTest) && !StringHelper.IsNullOrWhiteSpace(w.Profile[dateTimeColumnInfo.ColumnComment]) && DateTime.TryParse(w.Profile[dateTimeColumnInfo.ColumnComment], out dataTimeTest)
            ).ToList();
            // values holds only items whose profile text, looked up by each column's ColumnComment
            // rather than its name, is non-blank and parses as a double for the data column and as
            // a date for the time column. With none, an empty collection is returned.
            if (values.Count > 0)
            {
                // Parsing again is sure to succeed because the filter already checked both fields.
                // Entries dated DateHelper.MinValue are then dropped.
                List<KeyValuePair<DateTime, double>> dataTable =
               values.Select(s => new KeyValuePair<DateTime, double>(DateTime.Parse(s.Profile[dateTimeColumnInfo.ColumnComment]), double.Parse(s.Profile[dataColumnInfo.ColumnComment]))).ToList()
               .Where(w => w.Key != DateHelper.MinValue).ToList();

                // If every entry had the MinValue date, this is skipped and an empty facDatas is
                // returned.
                if (dataTable.Count > 0)
                {
                    dataTable = dataTable.OrderBy(o => o.Key).ToList();
                    // Every named case below replaces this sequence, and the default case returns
                    // early.
                    IEnumerable<KeyValuePair<DateTime, double>> cleanData = dataTable
                    .Select(s => new KeyValuePair<DateTime, double>(DateHelper.MinValue, 0));
                    // zhouQi must equal one of the six labels exactly. It picks the bucket size
                    // (year, month or day) and whether the bucket value is an average or a total.
                    switch (zhouQi)
                    {
                        // One point per year, keyed to the first day of that year; values 2, 4 and
                        // 9 in one year give 5.
                        case "年平均":
                            {
                                cleanData = dataTable
                                .GroupBy(g => new { yr = g.Key.Year }) //分年
                                .OrderBy(o => o.Key.yr)
                                .Select(s => new KeyValuePair<DateTime, double>(DateTime.Parse(s.Key.yr.ToString()+"/01/01")
                                ,s.ToList().Select(select=>select.Value).Average()));
                            };break;
                        // One point per year and month, keyed to the first day of the month, with
                        // the average of its values.
                        case "月平均":
                            {
                                cleanData = dataTable
                                .GroupBy(g => new { yr = g.Key.Year, mon = g.Key.Month }) //分年 月
                                .OrderBy(o => o.Key.yr)
                                .ThenBy(o => o.Key.mon)
                                .Select(s => new KeyValuePair<DateTime, double>(DateTime.Parse(s.Key.yr.ToString()+"/"+s.Key.mon.ToString()+ "/01")
                                , s.ToList().Select(select => select.Value).Average()));
                            }; break;
                        // Grouping on year, month and day drops the time of day, so all readings
                        // from one calendar day are averaged together.
                        case "日平均":
                            {
                                cleanData = dataTable
                                .GroupBy(g => new { yr = g.Key.Year, mon = g.Key.Month, day = g.Key.Day }) //分年 月 日 
                                .OrderBy(o => o.Key.yr)
                                .ThenBy(o => o.Key.mon)
                                .ThenBy(o => o.Key.day)
                                .Select(s => new KeyValuePair<DateTime, double>(DateTime.Parse(s.Key.yr.ToString() + "/" + s.Key.mon.ToString() + "/" + s.Key.day.ToString())
                                , s.ToList().Select(select => select.Value).Average()));
                            }; break;
                        // Like the yearly average but summed; values 2, 4 and 9 in one year give
                        // 15.
                        case "年累计":
                            {
                                cleanData = dataTable
                                .GroupBy(g => new { yr = g.Key.Year }) //分年
                                .OrderBy(o => o.Key.yr)
                                .Select(s => new KeyValuePair<DateTime, double>(DateTime.Parse(s.Key.yr.ToString() + "/01/01")
                                , s.ToList().Select(select => select.Value).Sum()));

                            }; break;
                        // Monthly totals, keyed to the first day of each month.
                        case "月累计":
                            {
                                cleanData = dataTable
                                .GroupBy(g => new { yr = g.Key.Year, mon = g.Key.Month }) //分年 月
                                .OrderBy(o => o.Key.yr)
                                .ThenBy(o => o.Key.mon)
                                .Select(s => new KeyValuePair<DateTime, double>(DateTime.Parse(s.Key.yr.ToString() + "/" + s.Key.mon.ToString() + "/01")
                                , s.ToList().Select(select => select.Value).Sum()));
                            }; break;
                        // Daily totals, with times of day merged into one point per date.
                        case "日累计":
                            {
                                cleanData = dataTable
                                .GroupBy(g => new { yr = g.Key.Year, mon = g.Key.Month, day = g.Key.Day }) //分年 月 日 
                                .OrderBy(o => o.Key.yr)
                                .ThenBy(o => o.Key.mon)
                                .ThenBy(o => o.Key.day)
                                .Select(s => new KeyValuePair<DateTime, double>(DateTime.Parse(s.Key.yr.ToString() + "/" + s.Key.mon.ToString() + "/" + s.Key.day.ToString())
                                , s.ToList().Select(select => select.Value).Sum()));
                            }; break;
                        // Any other label returns an empty collection, even when usable data
                        // exists.
                        default:
                            {
                                return new ObservableCollection<KeyValuePair<DateTime, double>>();
                            };
                    }

                    // cleanData is a deferred LINQ query; the grouping and aggregation run during
                    // this loop, and the points are copied into the observable result.
                    foreach (KeyValuePair<DateTime, double> kv in cleanData)
                    {
                        facDatas.Add(new KeyValuePair<DateTime, double>(kv.Key, kv.Value));
                    }
                }
                return facDatas;
            }

            return new ObservableCollection<KeyValuePair<DateTime, double>>();
        }

        /// <summary>
        /// 分析出换手率图表所用数据
        /// </summary>
        /// <param name="stockDaysKv">符合条件的stock_id/换手率数组kv</param>
        /// <param name="shortTypeGroup">换手率分组</param>
        public static Dictionary<ShortType,List<DatabaseObject_StockCjdxDay>> GetCjdxAnalyzeData(Dictionary<long, List<DatabaseObject_StockCjdxDay>> stockDaysKv, Dictionary<ShortType,List<DatabaseObject_StockCjdxDay>> shortTypeGroup)
        {
            // Holds the single IN condition that limits the code lookup to the stocks passed in.
            List<string> whereStr = new List<string>();
            if (stockDaysKv.Count > 0)
            {
                whereStr.Add("stock_cjdx.stock_id IN (" + string.Join(",", stockDaysKv.Keys.ToList()) + ")");
            }
            else {
                // With no stocks the IN list still gets one value, so the statement keeps a
                // non-empty list.
                whereStr.Add("stock_cjdx.stock_id IN (0)");
            }
            String sql = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>>()
            {
                {"select",new List<string>(){ "stock_id","code" } },
                        {"where",whereStr},
            }, "stock_cjdx", "stock_id");
            // Reads stock_id and code pairs from the desktop database named in Settings.
            List<Dictionary<string, string>> valueList = DatabaseObject.GetSqlData(Settings.DesktopDbName, "stock_cjdx", sql);
            // Maps stock id to code so the kept records can carry their code.
            Dictionary<long, String> stockKvCode = new Dictionary<long, string>();
            if (valueList.Count > 0)
            {
                for(int i = 0; i < valueList.Count; i++) {
                    stockKvCode.Add(Int64.Parse(valueList[i]["stock_id"]), valueList[i]["code"]);
                }
            }

            foreach (KeyValuePair<long, List<DatabaseObject_StockCjdxDay>> kv in stockDaysKv)
            {
                // Only the first record in each stock's list is looked at. The count below covers
                // the stock's stock_cjdx_day rows dated strictly after that record's riqi, using a
                // PostgreSQL-style ::date cast; stocks with fewer than ten such rows are left out.
                DatabaseObject_StockCjdxDay theFirstDays = kv.Value.FirstOrDefault();
                //排除刚上市的
                if (DatabaseObject_StockCjdxDay.GetPostsCount(new Dictionary<string, List<string>>() {
                        { "where", new List<string>(){
                            "stock_cjdx_day.stock_id = "+theFirstDays.Stock_id.ToString(),
                            "stock_cjdx_day.riqi  > '"+ theFirstDays.RiQi.ToString("yyyy-MM-dd")+"'::date"
                        } }
                }, false) >= 10)
                {
                    // Code is set only when the lookup found the stock; otherwise the record keeps
                    // the Code it had.
                    if (stockKvCode.Keys.Contains(theFirstDays.Stock_id))
                    {
                        theFirstDays.Code = stockKvCode[theFirstDays.Stock_id];
                    }
                    // The three flags are tested separately, so a record with more than one flag
                    // equal to 1 is added to each matching group. shortTypeGroup must already hold
                    // a list under each key used.
                    if (theFirstDays.CjdxLow == 1)
                    {
                        shortTypeGroup[ShortType.LowThanTen].Add(theFirstDays);
                    }
                    if (theFirstDays.CjdxMid == 1)
                    {
                        shortTypeGroup[ShortType.TenToTen].Add(theFirstDays);
                    }
                    if (theFirstDays.CjdxHigh == 1)
                    {
                        shortTypeGroup[ShortType.MoreThanTen].Add(theFirstDays);
                    }
                }
            }
            // Returns the same dictionary the caller passed in, with the new records appended to
            // its lists.
            return shortTypeGroup;
        }

        /// <summary>
        /// 分析出rps图表所用数据
        /// </summary>
        /// <param name="stockDaysKv">符合条件的stock_id/RPS数组kv</param>
        /// <param name="shortTypeGroup">RPS分组</param>
        public static Dictionary<ShortType, List<DatabaseObject_StockSmaDay>> GetSmaAnalyzeData(Dictionary<long, List<DatabaseObject_StockSmaDay>> stockDaysKv, Dictionary<ShortType, List<DatabaseObject_StockSmaDay>> shortTypeGroup)
        {
            // Uses the same steps as GetCjdxAnalyzeData, but against the stock_sma and
            // stock_sma_day tables.
            List<string> whereStr = new List<string>();
            if (stockDaysKv.Count > 0)
            {
                whereStr.Add("stock_sma.stock_id IN (" + string.Join(",", stockDaysKv.Keys.ToList()) + ")");
            }
            else
            {
                whereStr.Add("stock_sma.stock_id IN (0)");
            }
            String sql = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>>()
            {
                {"select",new List<string>(){ "stock_id","code" } },
                        {"where",whereStr},
            }, "stock_sma", "stock_id");
            // Codes come from stock_sma, keyed by stock id as above.
            List<Dictionary<string, string>> valueList = DatabaseObject.GetSqlData(Settings.DesktopDbName, "stock_sma", sql);
            Dictionary<long, String> stockKvCode = new Dictionary<long, string>();
            if (valueList.Count > 0)
            {
                for (int i = 0; i < valueList.Count; i++)
                {
                    stockKvCode.Add(Int64.Parse(valueList[i]["stock_id"]), valueList[i]["code"]);
                }
            }

            foreach (KeyValuePair<long, List<DatabaseObject_StockSmaDay>> kv in stockDaysKv)
            {
                // The ten-row rule is applied the same way, counting stock_sma_day rows after the
                // first record's riqi.
                DatabaseObject_StockSmaDay theFirstDays = kv.Value.FirstOrDefault();
                //排除刚上市的
                if (DatabaseObject_StockSmaDay.GetPostsCount(new Dictionary<string, List<string>>() {
                        { "where", new List<string>(){
                            "stock_sma_day.stock_id = "+theFirstDays.Stock_id.ToString(),
                            "stock_sma_day.riqi  > '"+ theFirstDays.RiQi.ToString("yyyy-MM-dd")+"'::date"
                        } }
                }, false) >= 10)
                {
                    if (stockKvCode.Keys.Contains(theFirstDays.Stock_id))
                    {
                        theFirstDays.Code = stockKvCode[theFirstDays.Stock_id];
                    }
                    // Only SmaLow is tested, so only the LowThanTen list can grow here, and the
                    // caller needs only that key present.
                    if (theFirstDays.SmaLow == 1)
                    {
                        shortTypeGroup[ShortType.LowThanTen].Add(theFirstDays);
                    }
                }
            }
            return shortTypeGroup;
        }
    }
}
