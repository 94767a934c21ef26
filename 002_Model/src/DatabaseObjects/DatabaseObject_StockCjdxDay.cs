/*
 * Holds one stock's daily row from the stock_cjdx_day table: prices, volume, amount, the three
 * cjdx flags, cyq, range and proportion fields, and short-change percentages. Each value is kept
 * as text in the base record's field map; typed properties parse it on read and write text back on
 * change, raising property-changed and setting IsEdit. QuotesChange, Code and seven bool flags
 * live only in private fields and are never written to the field map. Static methods build query
 * options, turn them into SQL through base-class helpers and run it. GetMaxDate finds the latest
 * stored day, which GetPostsCount and GetPostForSql use to limit a query to one day; GetPosts and
 * GetPostForSql build record objects, and GetStatisticsFractionNumData counts the flags for each
 * day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Drawing;
using Infrastructure;
using ChartControls;
using WcfClient;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_StockCjdxDay : DatabaseObject
    {
        /// <summary>
        /// The where clauses below write the table name as a literal "stock_cjdx_day." prefix
        /// instead of using this constant, so renaming the table means changing both.
        /// </summary>
        public const string TABLE_NAME = "stock_cjdx_day";
        private const string ID_FIELD = "id";
        /// <summary>
        /// Read once when the type is first used; every static query and each new instance receives
        /// this same value.
        /// </summary>
        private static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;

        /// <summary>
        /// These fields back the properties that are never stored in the field map, so they keep
        /// only in-memory values: 0, null and false until set.
        /// </summary>
        decimal quotesChange = (decimal)0.0;
        string code;
        bool cjdx = false, roc = false, macd = false, sma = false, boll = false, cci = false, dma = false;

        public DatabaseObject_StockCjdxDay() : base()
        {
            // Registers connection, table and key field with the base record before the columns
            // are declared; each add call pairs a column name with a type tag for the base class.
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            add("stock_id", "long");
            add("riqi", "datetime");
            add("stock_open", "decimal");
            add("stock_high", "decimal");
            add("stock_low", "decimal");
            add("stock_close", "decimal");
            add("stock_before_close", "decimal");
            add("stock_volume", "long");
            add("stock_amount", "decimal");
            add("cjdx_low", "int");
            add("cjdx_high", "int");
            add("cjdx_mid", "int");
            add("cyq", "double");
            add("max_volume_price_range", "chr");
            add("max_volume_price_proportion", "int");
            add("close_price_range", "chr");
            add("close_price_proportion", "int");
            add("short_change_10", "double");
            add("short_change_15", "double");
            add("short_change_20", "double");
            add("stock_amount", "decimal");
            add("max_volume_price", "decimal");
        }

        #region Main Property

        [Infrastructure.Attribute.CnColumnName("主表ID")]
        public long Stock_id
        {
            // Parses the stored text on every read, so reading throws if the field holds text that
            // is not a valid long.
            get { return long.Parse(this["stock_id"]); }
            set
            {
                // Compares text, not numbers, so setting the value the field already holds raises
                // no event and leaves IsEdit unchanged.
                if (this["stock_id"] != value.ToString())
                {
                    this["stock_id"] = ((long.TryParse(value.ToString(), out _checklong)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.Stock_id);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("日期")]
        public DateTime RiQi
        {
            get { return DateTime.Parse(this["riqi"]); }
            set
            {
                // The comparison uses the same "yyyy-MM-dd HH:mm:ss" format as the stored text, so
                // a value that differs only in milliseconds counts as equal and is not written.
                if (this["riqi"] != value.ToString("yyyy-MM-dd HH:mm:ss"))
                {
                    // Formats to whole seconds before storing, so milliseconds are dropped; the
                    // 1970 fallback is used only when TryParse cannot read the value's own default
                    // ToString text.
                    this["riqi"] = ((DateTime.TryParse(value.ToString(), out _checkdatetime)) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");
                    RaisePropertyChanged(() => this.RiQi);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("开盘")]
        public decimal StockOpen
        {
            // Like every decimal property here, the change test compares text: 10.5m gives "10.5"
            // and 10.50m gives "10.50", so swapping one for the other counts as a change even
            // though the numbers are equal.
            get { return decimal.Parse(this["stock_open"]); }
            set
            {
                if (this["stock_open"] != value.ToString())
                {
                    this["stock_open"] = ((decimal.TryParse(value.ToString(), out _checkdecimal)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.StockOpen);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("最高")]
        public decimal StockHigh
        {
            get { return decimal.Parse(this["stock_high"]); }
            set
            {
                if (this["stock_high"] != value.ToString())
                {
                    this["stock_high"] = ((decimal.TryParse(value.ToString(), out _checkdecimal)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.StockHigh);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("最低")]
        public decimal StockLow
        {
            get { return decimal.Parse(this["stock_low"]); }
            set
            {
                if (this["stock_low"] != value.ToString())
                {
                    this["stock_low"] = ((decimal.TryParse(value.ToString(), out _checkdecimal)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.StockLow);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("收盘")]
        public decimal StockClose
        {
            get { return decimal.Parse(this["stock_close"]); }
            set
            {
                if (this["stock_close"] != value.ToString())
                {
                    this["stock_close"] = ((decimal.TryParse(value.ToString(), out _checkdecimal)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.StockClose);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("昨收")]
        public decimal StockBeforeClose
        {
            get { return decimal.Parse(this["stock_before_close"]); }
            set
            {
                if (this["stock_before_close"] != value.ToString())
                {
                    this["stock_before_close"] = ((decimal.TryParse(value.ToString(), out _checkdecimal)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.StockBeforeClose);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("成交量")]
        public long StockVolume
        {
            // The getter parses with long.Parse, so text holding a fraction or a value beyond the
            // long range throws instead of being truncated.
            get { return long.Parse(this["stock_volume"]); }
            set
            {
                if (this["stock_volume"] != value.ToString())
                {
                    this["stock_volume"] = ((long.TryParse(value.ToString(), out _checklong)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.StockVolume);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("成交额")]
        public decimal StockAmount
        {
            get { return decimal.Parse(this["stock_amount"]); }
            set
            {
                if (this["stock_amount"] != value.ToString())
                {
                    this["stock_amount"] = ((decimal.TryParse(value.ToString(), out _checkdecimal)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.StockAmount);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("Cjdx低位")]
        public int CjdxLow
        {
            // The three cjdx properties are plain ints; GetStatisticsFractionNumData treats 1 as
            // set and 0 as unset when it counts them for each day.
            get { return int.Parse(this["cjdx_low"]); }
            set
            {
                if (this["cjdx_low"] != value.ToString())
                {
                    this["cjdx_low"] = ((int.TryParse(value.ToString(), out _checkint)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.CjdxLow);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("Cjdx高位")]
        public int CjdxHigh
        {
            get { return int.Parse(this["cjdx_high"]); }
            set
            {
                if (this["cjdx_high"] != value.ToString())
                {
                    this["cjdx_high"] = ((int.TryParse(value.ToString(), out _checkint)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.CjdxHigh);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("Cjdx中位")]
        public int CjdxMid
        {
            get { return int.Parse(this["cjdx_mid"]); }
            set
            {
                if (this["cjdx_mid"] != value.ToString())
                {
                    this["cjdx_mid"] = ((int.TryParse(value.ToString(), out _checkint)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.CjdxMid);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("CYQ%")]
        public double Cyq
        {
            // Double values also go through text: the change test compares ToString output, so two
            // doubles that print the same count as equal.
            get { return double.Parse(this["cyq"]); }
            set
            {
                if (this["cyq"] != value.ToString())
                {
                    this["cyq"] = ((double.TryParse(value.ToString(), out _checkdouble)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.Cyq);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("峰位")]
        public string MaxVolumePriceRange
        {
            // Range values are stored and returned as given, with no parsing and no "0" fallback,
            // so a null or empty value passes straight through.
            get { return this["max_volume_price_range"]; }
            set
            {
                if (this["max_volume_price_range"] != value)
                {
                    this["max_volume_price_range"] = value;
                    RaisePropertyChanged(() => this.MaxVolumePriceRange);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("峰量比")]
        public int MaxVolumePriceProportion
        {
            // Reads with int.Parse, so stored text holding a fraction throws rather than rounding.
            get { return int.Parse(this["max_volume_price_proportion"]); }
            set
            {
                if (this["max_volume_price_proportion"] != value.ToString())
                {
                    this["max_volume_price_proportion"] = ((int.TryParse(value.ToString(), out _checkint)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.MaxVolumePriceProportion);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("价位")]
        public string ClosePriceRange
        {
            get { return this["close_price_range"]; }
            set
            {
                if (this["close_price_range"] != value)
                {
                    this["close_price_range"] = value;
                    RaisePropertyChanged(() => this.ClosePriceRange);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("价量比")]
        public int ClosePriceProportion
        {
            get { return int.Parse(this["close_price_proportion"]); }
            set
            {
                if (this["close_price_proportion"] != value.ToString())
                {
                    this["close_price_proportion"] = ((int.TryParse(value.ToString(), out _checkint)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.ClosePriceProportion);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("峰价")]
        public decimal MaxVolumePrice
        {
            // Same text-based change test as the other decimal properties; GetPostForSql sets 0
            // when the column is blank.
            get { return decimal.Parse(this["max_volume_price"]); }
            set
            {
                if (this["max_volume_price"] != value.ToString())
                {
                    this["max_volume_price"] = ((decimal.TryParse(value.ToString(), out _checkdecimal)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.MaxVolumePrice);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("10日最高%")]
        public double ShortChange10
        {
            // The three short-change properties share the double pattern; GetPostForSql sets each
            // to 0 when its column is blank.
            get { return double.Parse(this["short_change_10"]); }
            set
            {
                if (this["short_change_10"] != value.ToString())
                {
                    this["short_change_10"] = ((double.TryParse(value.ToString(), out _checkdouble)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.ShortChange10);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("15日最高%")]
        public double ShortChange15
        {
            get { return double.Parse(this["short_change_15"]); }
            set
            {
                if (this["short_change_15"] != value.ToString())
                {
                    this["short_change_15"] = ((double.TryParse(value.ToString(), out _checkdouble)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.ShortChange15);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("20日最高%")]
        public double ShortChange20
        {
            get { return double.Parse(this["short_change_20"]); }
            set
            {
                if (this["short_change_20"] != value.ToString())
                {
                    this["short_change_20"] = ((double.TryParse(value.ToString(), out _checkdouble)) ? value.ToString() : "0");
                    RaisePropertyChanged(() => this.ShortChange20);
                    IsEdit = true;
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("涨幅%")]
        public decimal QuotesChange
        {
            // Backed only by the private field: a change raises property-changed but neither
            // writes to the field map nor sets IsEdit, so it never marks the record as edited.
            get
            {
                return quotesChange;
            }
            set
            {
                if (quotesChange != value)
                {
                    quotesChange = value;
                    RaisePropertyChanged(() => this.QuotesChange);
                }
            }
        }

        [Infrastructure.Attribute.CnColumnName("代码")]
        public string Code
        {
            // Also held only in memory, and null until assigned; GetPostForSql does not fill it.
            get
            {
                return code;
            }
            set
            {
                if (code != value)
                {
                    code = value;
                    RaisePropertyChanged(() => this.Code);
                }
            }
        }
        /// <summary>
        /// This and the six flags below are plain in-memory switches, false by default, that raise
        /// property-changed without setting IsEdit; no query method in this class sets them.
        /// </summary>
        public bool Cjdx
        {
            get
            {
                return cjdx;
            }
            set
            {
                if (cjdx != value)
                {
                    cjdx = value;
                    RaisePropertyChanged(() => this.Cjdx);
                }
            }
        }
        public bool Roc
        {
            get
            {
                return roc;
            }
            set
            {
                if (roc != value)
                {
                    roc = value;
                    RaisePropertyChanged(() => this.Roc);
                }
            }
        }
        public bool Macd
        {
            get
            {
                return macd;
            }
            set
            {
                if (macd != value)
                {
                    macd = value;
                    RaisePropertyChanged(() => this.Macd);
                }
            }
        }
        public bool Sma
        {
            get
            {
                return sma;
            }
            set
            {
                if (sma != value)
                {
                    sma = value;
                    RaisePropertyChanged(() => this.Sma);
                }
            }
        }
        public bool Boll
        {
            get
            {
                return boll;
            }
            set
            {
                if (boll != value)
                {
                    boll = value;
                    RaisePropertyChanged(() => this.Boll);
                }
            }
        }

        public bool Cci
        {
            get
            {
                return cci;
            }
            set
            {
                if (cci != value)
                {
                    cci = value;
                    RaisePropertyChanged(() => this.Cci);
                }
            }
        }

        public bool Dma
        {
            get
            {
                return dma;
            }
            set
            {
                if (dma != value)
                {
                    dma = value;
                    RaisePropertyChanged(() => this.Dma);
                }
            }
        }
        #endregion

        /// <summary>
        /// All six lifecycle hooks do no work and return true.
        /// </summary>
        protected override bool preInsert()
        {
            return true;
        }
        protected override bool preUpdate()
        {
            return true;
        }
        protected override bool postInsert()
        {
            return true;
        }
        protected override bool postUpdate()
        {
            return true;
        }
        protected override bool preDelete()
        {
            return true;
        }
        protected override bool postLoad()
        {
            return true;
        }

        /// <summary>
        /// 获得总数
        /// </summary>
        /// <param name="options">自定义参数</param>
        /// <returns></returns>
        public static long GetPostsCount(Dictionary<string, List<string>> options, bool isLoadLastDay)
        {
            // When isLoadLastDay is set, the count is limited to the latest stored day. The
            // caller's options dictionary is changed in place, so passing the same dictionary
            // again appends a second date condition.
            if (isLoadLastDay)
            {
                DateTime curDate = GetMaxDate(new Dictionary<string, List<string>>(), "riqi");
                // The date filter is added only when GetMaxDate returns something other than
                // DateHelper.MinValue; otherwise the count uses the caller's conditions alone.
                if (curDate != DateHelper.MinValue )
                {
                    if (options.Keys.Contains("where"))
                    {
                        // The date goes into the SQL text as yyyy-MM-dd with a PostgreSQL ::date
                        // cast, matching every record stored on that calendar day.
                        options["where"].Add("stock_cjdx_day.riqi = '" + curDate.ToString("yyyy-MM-dd") + "'::date");
                    }
                    else
                    {
                        options.Add("where", new List<string>() { "stock_cjdx_day.riqi = '" + curDate.ToString("yyyy-MM-dd") + "'::date" });
                    }
                }
            }
            // Runs the count on the same connection and table as every other query here, with
            // whatever conditions options now holds.
            return _GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }

        public static DateTime GetMaxDate(Dictionary<string, List<string>> options, string dateField)
        {
            // Replaces any select list the caller passed with a single max() column, and clears
            // ordering because the query returns one aggregate row. The caller's dictionary is
            // changed in place.
            if (options.ContainsKey("select"))
            {
                options["select"] = new List<string>() { "max(" + dateField + ")" };
            }
            else
            {
                options.Add("select", new List<string>() { "max(" + dateField + ")" });
            }

            if (options.ContainsKey("order"))
            {
                options["order"] = new List<string>() { };
            }
            else
            {
                options.Add("order", new List<string>() { });
            }
            string sql = _GetBaseQueryString(options, TABLE_NAME, ID_FIELD);
            // PostgreSQL names an unaliased max() column "max", which is the key read below.
            List<Dictionary<string, string>> rows = GetSqlData(CONNECTIONSTRING, TABLE_NAME, sql);
            DateTime date;
            // An empty result, or a NULL max from a table with no matching rows, fails TryParse
            // and falls through to DateHelper.MinValue.
            if (rows.Count > 0 && DateTime.TryParse(rows[0]["max"], out date))
            {
                // Returns only the date part, so a stored value that includes a time of day still
                // compares against whole days in the callers' ::date filters.
                return DateTime.Parse(rows[0]["max"]).Date;
            }
            else
            {
                return DateHelper.MinValue.Date ;
            }
        }

        public static Dictionary<DateTime, Dictionary<string, int>> GetStatisticsFractionNumData()
        {
            Dictionary<DateTime, Dictionary<string, int>> dicStatisticsFraction = new Dictionary<DateTime, Dictionary<string, int>>();
            // One row per trading day, ordered by date. A record counts as cjdx_null when none of
            // its three flags is set.
            string sql = _GetBaseQueryString(new Dictionary<string, List<string>>()
            {
                    ["select"] = new List<string>() { 
                        "riqi",
                        "COUNT(*) filter (where cjdx_low = 0 and cjdx_mid = 0 and cjdx_high = 0) as cjdx_null",
                        "COUNT(*) filter (where cjdx_low = 1) as cjdx_low",
                        "COUNT(*) filter (where cjdx_high = 1) as cjdx_high", 
                        "COUNT(*) filter (where cjdx_mid = 1) as cjdx_mid" 
                    },
                    ["group by"] = new List<string>() { 
                        "riqi" 
                    },
                    ["order"] = new List<string>() { 
                        "riqi"
                    }
            }, TABLE_NAME, ID_FIELD);

            // Each row's values arrive as text keyed by the aliases in the select list above,
            // which is why the counts below are parsed with int.Parse.
            List<Dictionary<string, string>> rows = GetSqlData(CONNECTIONSTRING, TABLE_NAME, sql);
            if (rows.Count > 0)
            {
                // Earliest day on which at least one record has a low, high or mid flag above
                // zero. Earlier days are dropped from the result, so leading days with only unset
                // flags never appear. When no day has a flag set, the result stays empty.
                DateTime sDate = rows.Where(w => (int.Parse(w["cjdx_low"]) > 0 || int.Parse(w["cjdx_high"]) > 0 || int.Parse(w["cjdx_mid"]) > 0 )).Select(s => DateTime.Parse(s["riqi"]).Date).DefaultIfEmpty(DateTime.MaxValue).Min();
                foreach (var row in rows)
                {
                    DateTime riqi = DateTime.Parse(row["riqi"]).Date;
                    // Keeps a row only if its day is on or after sDate; when sDate is
                    // DateTime.MaxValue no row passes.
                    if (DateTime.Compare(riqi, sDate) >= 0)
                    {                        
                        dicStatisticsFraction.Add(riqi, new Dictionary<string, int>());
                        // A record with more than one flag equal to 1 is counted in each matching
                        // bucket, so the four counts need not add up to the day's record count.
                        // For example, a day with 5 unset records, 3 low, 1 mid and 0 high gives
                        // cjdx_null 5, cjdx_low 3, cjdx_high 0, cjdx_mid 1.
                        dicStatisticsFraction[riqi].Add("cjdx_null", int.Parse(row["cjdx_null"]));
                        dicStatisticsFraction[riqi].Add("cjdx_low", int.Parse(row["cjdx_low"]));
                        dicStatisticsFraction[riqi].Add("cjdx_high", int.Parse(row["cjdx_high"]));
                        dicStatisticsFraction[riqi].Add("cjdx_mid", int.Parse(row["cjdx_mid"]));
                    }
                }
            }
            return dicStatisticsFraction;
        }

        public static Dictionary<long, DatabaseObject_StockCjdxDay> GetPosts(Dictionary<string, List<string>> options)
        {
            // Dictionary.Add throws if the caller's options already contain an "order" key, so
            // callers must leave ordering to this method. The caller's dictionary is changed in
            // place.
            options.Add("order", new List<string>() { "stock_cjdx_day.riqi" });
            var results = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            Dictionary<long, DatabaseObject_StockCjdxDay> dict = new Dictionary<long, DatabaseObject_StockCjdxDay>();
            // Builds instances by type name from the query results; each key is the record's id,
            // and duplicate keys would make Add throw.
            foreach (KeyValuePair<long, object> kvp in DatabaseObject.BuildMultiple(typeof(DatabaseObject_StockCjdxDay).ToString(), results))
                dict.Add(kvp.Key, (DatabaseObject_StockCjdxDay)kvp.Value);
            
            // An empty result returns a fresh empty dictionary and skips the numbering.
            if (dict.Count == 0)
            {
                return  new Dictionary<long, DatabaseObject_StockCjdxDay>();
            }
            // Numbers the records 1, 2, 3 in the dictionary's enumeration order. Only each
            // object's IsIndex property changes, not the dictionary, so changing it during the
            // foreach is allowed.
            long curIndex = 1;
            foreach (var kv in dict)
            {
                dict[kv.Key].IsIndex = curIndex;
                curIndex ++ ;
            }

            return dict;
        }

        public static Dictionary<long, List<DatabaseObject_StockCjdxDay>> GetPostForSql(List<string> options_w , int dayInterval = 1 )
        {
            // Any dayInterval below 1 selects one day relative to the latest stored date. For
            // example, with a latest day of 2 Mar, 0 selects 2 Mar and -1 selects the latest
            // stored date before it, the previous trading day. The default of 1 adds no date
            // filter.
            if (dayInterval < 1)
            {
                DateTime curDate = GetMaxDate(new Dictionary<string, List<string>>(), "riqi");
                // Each pass asks for the latest date strictly before the current one, so
                // dayInterval -2 runs two extra queries, stepping back two stored days; gaps such
                // as weekends are skipped because only stored dates are found.
                for (int d = 0; d > dayInterval; d--)
                {
                    curDate = GetMaxDate(new Dictionary<string, List<string>>() { { "where", new List<string>() { "stock_cjdx_day.riqi < '" + curDate.ToString("yyyy-MM-dd") + "'::date" } } }, "riqi");
                }
                // The date condition is appended to the caller's own list, so that list keeps it
                // after the call returns.
                options_w.Add( "stock_cjdx_day.riqi = '" + curDate.ToString("yyyy-MM-dd") + "'::date" );
            }

            // The caller's list becomes the where clause directly, not a copy.
            var _options = new Dictionary<string, List<string>>()
            {
                { "order", new List<string>() { "stock_cjdx_day.riqi" } },
                { "where", options_w }
            };
            string sql = _GetBaseQueryString(_options , TABLE_NAME, ID_FIELD);
            var rows = GetSqlData( CONNECTIONSTRING, TABLE_NAME, sql);
            Dictionary<long, List<DatabaseObject_StockCjdxDay>> dict = new Dictionary<long, List<DatabaseObject_StockCjdxDay>>();
            if (rows.Count > 0)
            {
                // Starts the background run only when the background server is not initialised, is
                // marked to run and has not already started; setting the start flag first means
                // later calls skip the start while it is set.
                if (!WcfClient.BackgroundServer.isBackgroundInit && WcfClient.BackgroundServer.isBackgroundRun && !WcfClient.BackgroundServer.isBackgroundRunStart)
                {
                    WcfClient.BackgroundServer.isBackgroundRunStart = true;
                    WcfClient.BackgroundServer.StartBackgroundRun();
                }
                // IsIndex follows the query's date order across all stocks, counting from 1, so it
                // is a position in the whole result, not within one stock.
                for (int i = 0; i < rows.Count; i++)
                {
                    DatabaseObject_StockCjdxDay obj = new DatabaseObject_StockCjdxDay();
                    obj.IsIndex = i + 1;
                    // Each numeric column that is blank becomes zero instead of making Parse
                    // throw; riqi has no blank check, and the two range columns are copied as raw
                    // text.
                    obj.TmpId = StringHelper.IsNullOrWhiteSpace(rows[i][ID_FIELD]) ? 0L : long.Parse(rows[i][ID_FIELD]);
                    obj.Stock_id = StringHelper.IsNullOrWhiteSpace(rows[i]["stock_id"]) ? 0L : long.Parse(rows[i]["stock_id"]);
                    obj.RiQi = Convert.ToDateTime(rows[i]["riqi"]);
                    obj.StockOpen = StringHelper.IsNullOrWhiteSpace(rows[i]["stock_open"]) ? 0M : decimal.Parse(rows[i]["stock_open"]);
                    obj.StockHigh = StringHelper.IsNullOrWhiteSpace(rows[i]["stock_high"]) ? 0M : decimal.Parse(rows[i]["stock_high"]);
                    obj.StockLow = StringHelper.IsNullOrWhiteSpace(rows[i]["stock_low"]) ? 0M : decimal.Parse(rows[i]["stock_low"]);
                    obj.StockClose = StringHelper.IsNullOrWhiteSpace(rows[i]["stock_close"]) ? 0M : decimal.Parse(rows[i]["stock_close"]);
                    obj.StockBeforeClose = StringHelper.IsNullOrWhiteSpace(rows[i]["stock_before_close"]) ? 0M : decimal.Parse(rows[i]["stock_before_close"]);
                    obj.StockVolume = StringHelper.IsNullOrWhiteSpace(rows[i]["stock_volume"]) ? 0L : long.Parse(rows[i]["stock_volume"]);
                    obj.StockAmount = StringHelper.IsNullOrWhiteSpace(rows[i]["stock_amount"]) ? 0M : decimal.Parse(rows[i]["stock_amount"]);
                    obj.CjdxLow = StringHelper.IsNullOrWhiteSpace(rows[i]["cjdx_low"]) ? 0 : int.Parse(rows[i]["cjdx_low"]);
                    obj.CjdxHigh = StringHelper.IsNullOrWhiteSpace(rows[i]["cjdx_high"]) ? 0 : int.Parse(rows[i]["cjdx_high"]);
                    obj.CjdxMid = StringHelper.IsNullOrWhiteSpace(rows[i]["cjdx_mid"]) ? 0 : int.Parse(rows[i]["cjdx_mid"]);
                    obj.Cyq = StringHelper.IsNullOrWhiteSpace(rows[i]["cyq"]) ? 0D : double.Parse(rows[i]["cyq"]);
                    obj.MaxVolumePriceRange = rows[i]["max_volume_price_range"];
                    obj.MaxVolumePriceProportion = StringHelper.IsNullOrWhiteSpace(rows[i]["max_volume_price_proportion"]) ? 0 : int.Parse(rows[i]["max_volume_price_proportion"]);
                    obj.ClosePriceRange = rows[i]["close_price_range"];
                    obj.ClosePriceProportion = StringHelper.IsNullOrWhiteSpace( rows[i]["close_price_proportion"]) ? 0 : int.Parse(rows[i]["close_price_proportion"]);
                    obj.MaxVolumePrice = StringHelper.IsNullOrWhiteSpace(rows[i]["max_volume_price"]) ? (decimal)0.0 : decimal.Parse(rows[i]["max_volume_price"]);
                    obj.ShortChange10 = StringHelper.IsNullOrWhiteSpace(rows[i]["short_change_10"]) ? (double)0.0 : double.Parse(rows[i]["short_change_10"]);
                    obj.ShortChange15 = StringHelper.IsNullOrWhiteSpace(rows[i]["short_change_15"]) ? (double)0.0 : double.Parse(rows[i]["short_change_15"]);
                    obj.ShortChange20 = StringHelper.IsNullOrWhiteSpace(rows[i]["short_change_20"]) ? (double)0.0 : double.Parse(rows[i]["short_change_20"]);

                    // Groups records by stock id; because rows arrive ordered by riqi, each
                    // stock's list stays in date order. For example, rows for stocks 7, 9, 7 give
                    // 7 → [first, third] and 9 → [second].
                    if (!dict.Keys.Contains(obj.Stock_id))
                    {
                        dict.Add(obj.Stock_id, new List<DatabaseObject_StockCjdxDay>());
                    }
                    dict[obj.Stock_id].Add(obj);
                }
                // Clears the start flag once all rows are built; this happens only when the query
                // returned rows.
                WcfClient.BackgroundServer.isBackgroundRunStart = false;
            }
            return dict;
        }

        /// <summary>
        /// Returns the same white brush for every record, whatever its values.
        /// </summary>
        public System.Drawing.Brush StatusBackground
        {
            get
            {
                return System.Drawing.Brushes.White;
            }
        }

        /// <summary>
        /// Looks up the menu name through the base class using this table's name.
        /// </summary>
        public static string FromMenuName
        {
            get { return DatabaseObject.GetFromMenuName(TABLE_NAME); }
        }
    }
}
