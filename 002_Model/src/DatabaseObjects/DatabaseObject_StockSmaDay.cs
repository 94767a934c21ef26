/*
 * Maps one row of stock_sma_day, one stock on one date with prices, volume and derived figures,
 * onto typed properties that are stored as text through the base class's indexer. The column
 * setters write only on a real change, then raise PropertyChanged and set IsEdit, while the
 * properties in the non-database region hold plain fields and only notify. GetMaxDate finds the
 * latest riqi under given conditions. GetPostsCount and GetPostForSql use it to limit a query to
 * that date, and GetPostForSql can step back trading day by trading day before building rows
 * grouped by stock_id. GetPosts loads rows through the generic BuildMultiple path instead.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using WcfClient;
using System.Drawing;
using System.Linq.Expressions;
using Infrastructure.Attribute;
using Infrastructure;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_StockSmaDay : DatabaseObject
    {
        //表对应类名称
        public const string TABLE_NAME = "stock_sma_day"; //表名称
        #region 默认属性
        private static string CONNECTIONSTRING = Settings.DesktopDbName;
        private const string ID_FIELD = "id"; //主键字段
        public DatabaseObject_StockSmaDay()
        {
            // Binds the instance to the desktop database, this table and id as key field;
            // GetPostForSql reads each column by name, so a column added here also needs a
            // matching line there.
            __construct(CONNECTIONSTRING, DatabaseObject_StockSmaDay.TABLE_NAME, DatabaseObject_StockSmaDay.ID_FIELD);
            
            add("stock_id", "long");
            add("riqi", "datetime");
            add("stock_open", "decimal");
            add("stock_high", "decimal");
            add("stock_low", "decimal");
            add("stock_close", "decimal");
            add("stock_before_close", "decimal");
            add("stock_volume", "long");
            add("stock_amount", "decimal");
            add("sma_low", "int");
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

            //删除/添加字段后需修改此处
        }

        #endregion 
        #region 调用自定义事件
        /// <summary>
        /// All six hooks return true, so no insert, update, delete or load on this table is held
        /// back or given extra steps here.
        /// </summary>
        protected override bool preInsert()//之前 InsertData
        {
            return true;//return false 停止插入
        }
        protected override bool preUpdate()//之前 UpdateData
        {
            return true;//return false 停止修改
        }
        protected override bool postInsert()//之后 InsertData
        {
            return true;
        }

        protected override bool postUpdate()//之后 UpdateData
        {
            return true;
        }
        protected override bool preDelete()//之前 DeleteData()
        {
            return true;
        }
        protected override bool postLoad()//之后 LoadPosts
        {
            return true;
        }


        #endregion 调用自定义事件
        #region 自定义方法

        #endregion 
        #region 自定义事件
        
        #endregion 自定义事件
        #region 静态方法
        /// <summary>
        /// 根据条件统计记录数
        /// </summary>
        /// <param name="options">查询条件</param>
        /// <returns>数量</returns>
        public static long GetPostsCount(Dictionary<string, List<string>> options,bool isLoadLastDay)
        {
            // When isLoadLastDay is set, the count is limited to the latest riqi in the whole
            // table; the clause is appended to the caller's own options dictionary, so a
            // dictionary reused later still carries it.
            if (isLoadLastDay)
            {
                DateTime maxDate = GetMaxDate(new Dictionary<string, List<string>>(), "riqi");
                // An empty table yields DateHelper.MinValue, and then no date clause is added, so
                // the count follows options alone.
                if (maxDate != DateHelper.MinValue)
                {
                    if (options.Keys.Contains("where"))
                    {
                        // The date is written as yyyy-MM-dd text and cast with ::date, so only the
                        // day part of maxDate takes part in the comparison.
                        options["where"].Add("stock_sma_day.riqi = '" + maxDate.ToString("yyyy-MM-dd") + "'::date");
                    }
                    else
                    {
                        options.Add("where", new List<string>() { "stock_sma_day.riqi = '" + maxDate.ToString("yyyy-MM-dd") + "'::date" });
                    }
                }
            }
            return DatabaseObject._GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }
        /// <summary>
        /// 值数据范围
        /// </summary>
        /// <returns></returns>
        public static DateTime GetMaxDate(Dictionary<string, List<string>> options, string dateField)
        {
            //检索设置列
            if (options.ContainsKey("select"))
                options["select"] = new List<string>() { "max(" + dateField + ")" };
            else
                options.Add("select", new List<string>() { "max(" + dateField + ")" });
            // Together with the select list just replaced by max(dateField), the order list is
            // emptied so the aggregate query carries no ordering columns; both keys are
            // overwritten in the caller's dictionary.
            if (options.ContainsKey("order"))
                options["order"] = new List<string>();
            else
                options.Add("order", new List<string>());
            // Only query text is built here and run through GetSqlData, so the result is raw
            // column text rather than objects.
            string query = _GetBaseQueryString(options, TABLE_NAME, ID_FIELD);
            var queryResult = GetSqlData(CONNECTIONSTRING, TABLE_NAME, query);
            // The aggregate is read under the column name "max"; no rows, an empty value or text
            // that is not a date all fall back to DateHelper.MinValue.Date.
            if (queryResult.Count > 0 && DateTime.TryParse(queryResult[0]["max"], out _))
            {
                // .Date drops the time part, so on this path callers get midnight of the latest
                // day.
                return DateTime.Parse(queryResult[0]["max"]).Date;
            }
            return DateHelper.MinValue.Date;
        }
        /// <summary>
        /// 获取文章列表
        /// </summary>
        /// <param name="options">查询选项</param>
        /// <returns>数据列表</returns>
        public static Dictionary<long, DatabaseObject_StockSmaDay> GetPosts(Dictionary<string, List<string>> options)
        {
            // Dictionary.Add throws if the caller already put an "order" key in options, and the
            // added ordering by riqi stays in the caller's dictionary after the call.
            options.Add("order", new List<string>() { "stock_sma_day.riqi" });
            IList<Dictionary<string, string>> query = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            Dictionary<long, DatabaseObject_StockSmaDay> posts = new Dictionary<long, DatabaseObject_StockSmaDay>();
            // typeof(...).ToString() gives the full type name that BuildMultiple needs in order to
            // create instances of this class.
            foreach (KeyValuePair<long, object> post in DatabaseObject.BuildMultiple(typeof(DatabaseObject_StockSmaDay).ToString(), query))
            {
                posts.Add(post.Key, (DatabaseObject_StockSmaDay)post.Value);
            }
            // With no rows a new empty dictionary is returned rather than posts itself.
            if (posts.Count == 0)
            {
                return new Dictionary<long, DatabaseObject_StockSmaDay>();
            }
            // IsIndex numbers the results from 1 in the dictionary's enumeration order.
            long i = 1;
            foreach (KeyValuePair<long, DatabaseObject_StockSmaDay> post in posts)
            {
                posts[post.Key].IsIndex = i;
                i++;
            }
            return posts;
        }

        /// <summary>
        /// Returns rows grouped by stock_id, each list in date order. dayInterval of 0 limits the
        /// query to the latest date. A negative value moves that many trading days (dates present
        /// in the table) back from it.
        /// </summary>
        public static Dictionary<long, List<DatabaseObject_StockSmaDay>> GetPostForSql(List<string> options_w, int dayInterval = 1)
        {
            // dayInterval=0本交易日
            // dayInterval=-1上一交易日
            if (dayInterval < 1)
            {
                //最大日期
                DateTime maxDate = GetMaxDate(new Dictionary<string, List<string>>(), "riqi");
                // Each step takes the latest stored date before the current one, so it moves by
                // trading days. If the table is empty, maxDate stays DateHelper.MinValue.
                for (int d = 0; d > dayInterval; d--)
                {
                    // Each pass asks for the latest riqi strictly before the current maxDate; with
                    // stored dates D1 < D2 < D3 and dayInterval -1, maxDate starts at D3 and one
                    // pass gives D2, while -2 takes two passes and gives D1. Only dates present in
                    // the table are visited, so days with no rows are skipped.
                    maxDate = GetMaxDate(new Dictionary<string, List<string>>() { { "where", new List<string>() { "stock_sma_day.riqi < '" + maxDate.ToString("yyyy-MM-dd") + "'::date" } } }, "riqi");
                }
                // The chosen day is appended to the caller's options_w list, which keeps the
                // clause after the call; with dayInterval of 1 or more no date clause is added and
                // options_w alone decides the rows.
                options_w.Add("stock_sma_day.riqi = '" + maxDate.ToString("yyyy-MM-dd") + "'::date");
            }
            // Ordering by riqi is what keeps each stock's list in date order below; options_w is
            // used as the whole where list.
            string query = _GetBaseQueryString(new Dictionary<string, List<string>>() { { "order", new List<string>() { "stock_sma_day.riqi" } }, { "where", options_w } }, TABLE_NAME, ID_FIELD);
            // Raw column text is read here instead of going through BuildMultiple, and each row is
            // mapped by hand in the loop below.
            var queryResult = GetSqlData(Settings.DesktopDbName, TABLE_NAME, query);
            Dictionary<long, List<DatabaseObject_StockSmaDay>> sqlData = new Dictionary<long, List<DatabaseObject_StockSmaDay>>(); ;
            if (queryResult.Count > 0)
            {
                // StartBackgroundRun is called only when rows were found and the three
                // BackgroundServer flags are in this state; isBackgroundRunStart is set first, so
                // a later call seeing it skips the start, and it is cleared after the loop whether
                // or not this call set it.
                if (!BackgroundServer.isBackgroundInit && BackgroundServer.isBackgroundRun && !BackgroundServer.isBackgroundRunStart)
                {
                    BackgroundServer.isBackgroundRunStart = true;
                    BackgroundServer.StartBackgroundRun();
                }

                for (int i = 0; i < queryResult.Count; i++)
                {
                    DatabaseObject_StockSmaDay Entity_StockSmaDay = new DatabaseObject_StockSmaDay();
                    
                    // IsIndex counts rows across the whole result from 1, not per stock; TmpId
                    // takes the key column, with 0 when that column is blank.
                    Entity_StockSmaDay.IsIndex = i + 1;
                    Entity_StockSmaDay.TmpId = StringHelper.IsNullOrWhiteSpace(queryResult[i][ID_FIELD]) ? 0 : long.Parse(queryResult[i][ID_FIELD]);

                    // Each numeric column follows one rule: blank or whitespace text becomes 0,
                    // otherwise the text is parsed, which throws if it is not a number of that
                    // type. Going through the setters also raises PropertyChanged and sets IsEdit
                    // wherever the value differs from the new object's stored text.
                    Entity_StockSmaDay.Stock_id = StringHelper.IsNullOrWhiteSpace(queryResult[i]["stock_id"]) ? 0 : long.Parse(queryResult[i]["stock_id"]);
                    // riqi is converted with no blank check, so every row must carry a date there.
                    Entity_StockSmaDay.RiQi = Convert.ToDateTime(queryResult[i]["riqi"]);
                    Entity_StockSmaDay.StockOpen = StringHelper.IsNullOrWhiteSpace(queryResult[i]["stock_open"]) ? 0 : decimal.Parse(queryResult[i]["stock_open"]);
                    Entity_StockSmaDay.StockHigh = StringHelper.IsNullOrWhiteSpace(queryResult[i]["stock_high"]) ? 0 : decimal.Parse(queryResult[i]["stock_high"]);
                    Entity_StockSmaDay.StockLow = StringHelper.IsNullOrWhiteSpace(queryResult[i]["stock_low"]) ? 0 : decimal.Parse(queryResult[i]["stock_low"]);
                    Entity_StockSmaDay.StockClose = StringHelper.IsNullOrWhiteSpace(queryResult[i]["stock_close"]) ? 0 : decimal.Parse(queryResult[i]["stock_close"]);
                    Entity_StockSmaDay.StockBeforeClose = StringHelper.IsNullOrWhiteSpace(queryResult[i]["stock_before_close"]) ? 0 : decimal.Parse(queryResult[i]["stock_before_close"]);
                    Entity_StockSmaDay.StockVolume = StringHelper.IsNullOrWhiteSpace(queryResult[i]["stock_volume"]) ? 0 : long.Parse(queryResult[i]["stock_volume"]);
                    Entity_StockSmaDay.StockAmount = StringHelper.IsNullOrWhiteSpace(queryResult[i]["stock_amount"]) ? 0 : decimal.Parse(queryResult[i]["stock_amount"]);

                    Entity_StockSmaDay.SmaLow = StringHelper.IsNullOrWhiteSpace(queryResult[i]["sma_low"]) ? 0 : int.Parse(queryResult[i]["sma_low"]);
                    Entity_StockSmaDay.Cyq = StringHelper.IsNullOrWhiteSpace(queryResult[i]["cyq"]) ? 0 : double.Parse(queryResult[i]["cyq"]);
                    // The two range columns are copied as raw text, with no blank handling.
                    Entity_StockSmaDay.MaxVolumePriceRange = queryResult[i]["max_volume_price_range"];
                    Entity_StockSmaDay.MaxVolumePriceProportion = StringHelper.IsNullOrWhiteSpace(queryResult[i]["max_volume_price_proportion"]) ? 0 : int.Parse(queryResult[i]["max_volume_price_proportion"]);
                    Entity_StockSmaDay.ClosePriceRange = queryResult[i]["close_price_range"];
                    Entity_StockSmaDay.ClosePriceProportion = StringHelper.IsNullOrWhiteSpace(queryResult[i]["close_price_proportion"]) ? 0 : int.Parse(queryResult[i]["close_price_proportion"]);
                    Entity_StockSmaDay.MaxVolumePrice = StringHelper.IsNullOrWhiteSpace(queryResult[i]["max_volume_price"]) ? 0 : decimal.Parse(queryResult[i]["max_volume_price"]);
                    Entity_StockSmaDay.ShortChange10 = StringHelper.IsNullOrWhiteSpace(queryResult[i]["short_change_10"]) ? 0 : double.Parse(queryResult[i]["short_change_10"]);
                    Entity_StockSmaDay.ShortChange15 = StringHelper.IsNullOrWhiteSpace(queryResult[i]["short_change_15"]) ? 0 : double.Parse(queryResult[i]["short_change_15"]);
                    Entity_StockSmaDay.ShortChange20 = StringHelper.IsNullOrWhiteSpace(queryResult[i]["short_change_20"]) ? 0 : double.Parse(queryResult[i]["short_change_20"]);

                    // Rows are grouped by Stock_id in arrival order; a row with a blank stock_id
                    // goes under key 0.
                    if (!sqlData.Keys.Contains(Entity_StockSmaDay.Stock_id))
                    {
                        sqlData.Add(Entity_StockSmaDay.Stock_id, new List<DatabaseObject_StockSmaDay>());
                    }
                    sqlData[Entity_StockSmaDay.Stock_id].Add(Entity_StockSmaDay);
                }
                // Clearing happens only inside the branch with rows; an empty result leaves the
                // background flags as they were and returns an empty dictionary.
                BackgroundServer.isBackgroundRunStart = false;
            }
            return sqlData;
        }

        /// <summary>
        /// 获取表对应文件夹名称
        /// </summary>
        public static string FromMenuName
        {
            get
            {
                return GetFromMenuName(TABLE_NAME);
            }
        }

        #endregion 静态方法

        #region 非数据库字段属性

        /// <summary>
        /// 股票状态背景色
        /// </summary>
        public System.Drawing.Brush StatusBackground
        {
            get
            {
                // Returns white every time; no column affects it.
                return Brushes.White;
            }
        }

        /// <summary>
        /// This field, code and the bool fields below are kept only in memory, not in the indexer,
        /// so their setters raise PropertyChanged but leave IsEdit unchanged.
        /// </summary>
        decimal quotesChange;
        /// <summary>
        /// 涨幅
        /// </summary>
        [CnColumnName("涨幅%")]
        public decimal QuotesChange
        {
            get
            {
                return quotesChange;
            }
            set
            {
                // Notifies only on a real change, so assigning the same value again raises no
                // event.
                if (quotesChange != value)
                {
                    quotesChange = value;
                    RaisePropertyChanged<decimal>(() => QuotesChange);//<5
                }
            }
        }

        string code;
        /// <summary>
        /// 代码
        /// </summary>
        [CnColumnName("代码")]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                if (code != value)
                {
                    code = value;
                    RaisePropertyChanged<string>(() => Code);//<5
                }
            }
        }

        /// <summary>
        /// Cjdx, Roc, Macd, Sma, Boll, Cci and Dma are in-memory booleans that follow the same
        /// change-then-notify pattern.
        /// </summary>
        bool cjdx;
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
                    RaisePropertyChanged<bool>(() => Cjdx);//<5
                }
            }
        }

        bool roc;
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
                    RaisePropertyChanged<bool>(() => Roc);//<5
                }
            }
        }

        bool macd;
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
                    RaisePropertyChanged<bool>(() => Macd);//<5
                }
            }
        }

        bool sma;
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
                    RaisePropertyChanged<bool>(() => Sma);//<5
                }
            }
        }
        bool boll;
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
                    RaisePropertyChanged<bool>(() => Boll);//<5
                }
            }
        }
        bool cci;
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
                    RaisePropertyChanged<bool>(() => Cci);//<5
                }
            }
        }
        bool dma;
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
                    RaisePropertyChanged<bool>(() => Dma);//<5
                }
            }
        }

        #endregion 非数据库字段属性

        #region 字段映射

        [CnColumnName("主表ID")]
        public long Stock_id
        {
            get
            {
                // Getters like this one parse the stored text on every read and throw if it is
                // empty or not a number of the property's type.
                return long.Parse(this["stock_id"]);
            }
            set
            {
                // The setter compares the stored text with value.ToString(), so an equal number
                // stored in another text form, such as "007" against 7, still counts as a change;
                // only on a change is the text written, PropertyChanged raised and IsEdit set for
                // the base class.
                if (this["stock_id"] != value.ToString())
                {
                    this["stock_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
                    RaisePropertyChanged<long>(() => Stock_id);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("日期")]
        public DateTime RiQi
        {
            get
            {
                return DateTime.Parse(this["riqi"]);
            }
            set
            {
                // The comparison uses the same yyyy-MM-dd HH:mm:ss form written below, so a value
                // held in any other text form counts as a change once and is then rewritten in
                // this form.
                if (this["riqi"] != value.ToString("yyyy-MM-dd HH:mm:ss"))
                {
                    this["riqi"] = (DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");
                    RaisePropertyChanged<DateTime>(() => RiQi);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("开盘")]
        public decimal StockOpen
        {
            get
            {
                return decimal.Parse(this["stock_open"]);
            }
            set
            {
                if (this["stock_open"] != value.ToString())
                {
                    // decimal.ToString keeps the scale, so with "5" stored, assigning 5.00m gives
                    // "5.00", which counts as a change and is stored in that form.
                    this["stock_open"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged<decimal>(() => StockOpen);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("最高")]
        public decimal StockHigh
        {
            get
            {
                return decimal.Parse(this["stock_high"]);
            }
            set
            {
                if (this["stock_high"] != value.ToString())
                {
                    this["stock_high"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged<decimal>(() => StockHigh);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("最低")]
        public decimal StockLow
        {
            get
            {
                return decimal.Parse(this["stock_low"]);
            }
            set
            {
                if (this["stock_low"] != value.ToString())
                {
                    this["stock_low"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged<decimal>(() => StockLow);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("收盘")]
        public decimal StockClose
        {
            get
            {
                return decimal.Parse(this["stock_close"]);
            }
            set
            {
                if (this["stock_close"] != value.ToString())
                {
                    this["stock_close"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged<decimal>(() => StockClose);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("昨收")]
        public decimal StockBeforeClose
        {
            get
            {
                return decimal.Parse(this["stock_before_close"]);
            }
            set
            {
                if (this["stock_before_close"] != value.ToString())
                {
                    this["stock_before_close"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged<decimal>(() => StockBeforeClose);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("成交量")]
        public long StockVolume
        {
            get
            {
                return long.Parse(this["stock_volume"]);
            }
            set
            {
                if (this["stock_volume"] != value.ToString())
                {
                    this["stock_volume"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
                    RaisePropertyChanged<long>(() => StockVolume);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("成交额")]
        public decimal StockAmount
        {
            get
            {
                return decimal.Parse(this["stock_amount"]);
            }
            set
            {
                if (this["stock_amount"] != value.ToString())
                {
                    this["stock_amount"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged<decimal>(() => StockAmount);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("Sma")]
        public int SmaLow
        {
            get
            {
                // sma_low and the two proportion columns are held as int, so stored text beyond
                // the int range makes their getters throw.
                return int.Parse(this["sma_low"]);
            }
            set
            {
                if (this["sma_low"] != value.ToString())
                {
                    this["sma_low"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0";
                    RaisePropertyChanged<int>(() => SmaLow);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("CYQ%")]
        public double Cyq
        {
            get
            {
                return double.Parse(this["cyq"]);
            }
            set
            {
                if (this["cyq"] != value.ToString())
                {
                    this["cyq"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged<double>(() => Cyq);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("峰位")]
        public string MaxVolumePriceRange
        {
            get
            {
                return this["max_volume_price_range"];
            }
            set
            {
                // String columns compare and store the value as given, with no parsing and no
                // fallback text.
                if (this["max_volume_price_range"] != value)
                {
                    this["max_volume_price_range"] = value;
                    RaisePropertyChanged<string>(() => MaxVolumePriceRange);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("峰量比%")]
        public int MaxVolumePriceProportion
        {
            get
            {
                return int.Parse(this["max_volume_price_proportion"]);
            }
            set
            {
                if (this["max_volume_price_proportion"] != value.ToString())
                {
                    this["max_volume_price_proportion"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0";
                    RaisePropertyChanged<int>(() => MaxVolumePriceProportion);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("价位")]
        public string ClosePriceRange
        {
            get
            {
                return this["close_price_range"];
            }
            set
            {
                if (this["close_price_range"] != value)
                {
                    this["close_price_range"] = value;
                    RaisePropertyChanged<string>(() => ClosePriceRange);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("价量比%")]
        public int ClosePriceProportion
        {
            get
            {
                return int.Parse(this["close_price_proportion"]);
            }
            set
            {
                if (this["close_price_proportion"] != value.ToString())
                {
                    this["close_price_proportion"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0";
                    RaisePropertyChanged<int>(() => ClosePriceProportion);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("峰价")]
        public decimal MaxVolumePrice
        {
            get
            {
                // Filled in GetPostForSql from max_volume_price, the last column the constructor
                // registers.
                return decimal.Parse(this["max_volume_price"]);
            }
            set
            {
                if (this["max_volume_price"] != value.ToString())
                {
                    this["max_volume_price"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged<decimal>(() => MaxVolumePrice);//<5
                    base.IsEdit = true;
                }
            }
        }

        [CnColumnName("10日最高%")]
        public double ShortChange10
        {
            get
            {
                return double.Parse(this["short_change_10"]);
            }
            set
            {
                if (this["short_change_10"] != value.ToString())
                {
                    // ShortChange15 and ShortChange20 below repeat this double pattern and differ
                    // only in column and property name.
                    this["short_change_10"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged<double>(() => ShortChange10);//<5
                    base.IsEdit = true;
                }
            }
        }
        [CnColumnName("15日最高%")]
        public double ShortChange15
        {
            get
            {
                return double.Parse(this["short_change_15"]);
            }
            set
            {
                if (this["short_change_15"] != value.ToString())
                {
                    this["short_change_15"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged<double>(() => ShortChange15);//<5
                    base.IsEdit = true;
                }
            }
        }
        [CnColumnName("20日最高%")]
        public double ShortChange20
        {
            get
            {
                return double.Parse(this["short_change_20"]);
            }
            set
            {
                if (this["short_change_20"] != value.ToString())
                {
                    // Like the other two short_change columns, this one is filled from its own
                    // column in GetPostForSql with blank text read as 0.
                    this["short_change_20"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged<double>(() => ShortChange20);//<5
                    base.IsEdit = true;
                }
            }
        }

        #endregion
    }
}
