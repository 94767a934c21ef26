/*
 * Maps one day of index quotes in the sh_aindex table, keyed by index_id, with a date, open, high,
 * low, close, volume, amount, change and turnover. Every setter writes only when the stored text
 * differs, then raises PropertyChanged and sets IsEdit so callers can tell the object was
 * modified. loadByDate loads a single day by matching the date column. GetPostForSql builds a
 * where/limit query ordered by date and turns each returned row into an object keyed by its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WcfClient;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_ShAindex : DatabaseObject
    {
        public const string TABLE_NAME = "sh_aindex"; // 表名
        private const string ID_FIELD = "index_id"; // id字段名
        /// <summary>
        /// Static field initializers run once, when the type is first used; GetPostForSql reads
        /// Settings.DesktopDbName directly instead of this field.
        /// </summary>
        public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName; // 连接字符串
        public DatabaseObject_ShAindex()
        {
            // Binds connection, table and id column before the columns are registered, each with
            // an empty default string.
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            add("riqi", "datetime", ""); // 日期
            add("stock_open", "double", ""); // 开盘
            add("stock_high", "double", ""); // 最高
            add("stock_low", "double", ""); // 最低
            add("stock_close", "double", ""); // 收盘
            add("stock_volume", "long", ""); // 成交量
            add("stock_amount", "double", ""); // 成交额
            add("stock_quotes_change", "double", ""); // 涨跌幅
            add("stock_currency", "double", ""); // 换手率
        }

        /// <summary>
        /// 获取日期
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("日期")]
        public DateTime RiQi
        {
            get { return DateTime.Parse(this["riqi"]); }
            set 
            {
                // The stored text is compared with the value in the yyyy-MM-dd HH:mm:ss form it is
                // saved in, so assigning the same moment again raises nothing and leaves IsEdit
                // untouched.
                if (this["riqi"] != value.ToString("yyyy-MM-dd HH:mm:ss"))
                {
                    this["riqi"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";
                    RaisePropertyChanged(() => RiQi);
                    // IsEdit is set only when the value actually changed; every setter in this
                    // class follows this pattern.
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 获取开盘
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("开盘")]
        public double StockOpen
        {
            get { return double.Parse(this["stock_open"]); }
            set 
            {
                // Numeric setters compare with value.ToString() in the current culture, and the
                // same text is what gets stored and later read back by double.Parse.
                if (this["stock_open"] != value.ToString())
                {
                    this["stock_open"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged(() => StockOpen);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 获取最高
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("最高")]
        public double StockHigh
        {
            get { return double.Parse(this["stock_high"]); }
            set 
            {
                if (this["stock_high"] != value.ToString())
                {
                    this["stock_high"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged(() => StockHigh);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 获取最低
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("最低")]
        public double StockLow
        {
            get { return double.Parse(this["stock_low"]); }
            set 
            {
                if (this["stock_low"] != value.ToString())
                {
                    this["stock_low"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged(() => StockLow);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 获取收盘
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("收盘")]
        public double StockClose
        {
            get { return double.Parse(this["stock_close"]); }
            set 
            {
                if (this["stock_close"] != value.ToString())
                {
                    this["stock_close"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged(() => StockClose);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 获取成交量
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("成交量")]
        public long StockVolume
        {
            get { return long.Parse(this["stock_volume"]); }
            set 
            {
                if (this["stock_volume"] != value.ToString())
                {
                    // Volume is kept as a long, unlike the other figures, which are doubles.
                    this["stock_volume"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
                    RaisePropertyChanged(() => StockVolume);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 获取成交额
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("成交额")]
        public double StockAmount
        {
            get { return double.Parse(this["stock_amount"]); }
            set 
            {
                if (this["stock_amount"] != value.ToString())
                {
                    this["stock_amount"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged(() => StockAmount);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 获取涨幅
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("涨幅")]
        public double StockQuotesChange
        {
            get { return double.Parse(this["stock_quotes_change"]); }
            set 
            {
                if (this["stock_quotes_change"] != value.ToString())
                {
                    this["stock_quotes_change"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged(() => StockQuotesChange);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 获取流通股
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("流通股")]
        public double StockCurrency
        {
            get { return double.Parse(this["stock_currency"]); }
            set 
            {
                if (this["stock_currency"] != value.ToString())
                {
                    this["stock_currency"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                    RaisePropertyChanged(() => StockCurrency);
                    IsEdit = true;
                }
            }
        }



        /// <summary>
        /// Nothing else is loaded for this table after the row, so the hook only reports success.
        /// </summary>
        protected override bool postLoad()
        {
            return true;
        }



        public bool loadByDate(DateTime date)
        {
            // The date is written as yyyy-MM-dd and cast with the PostgreSQL ::date syntax, so
            // only the calendar day is compared and any time of day in the argument is dropped.
            var sql = string.Format("Select * from {0} where riqi = '{1}'::date", _table, date.ToString("yyyy-MM-dd"));
            // Returns whatever _load reports for this query, which fills this object from the
            // result.
            return _load(sql);
        }

        /// <summary>
        /// 获取数量
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static long GetPostsCount(Dictionary<string, List<string>> options)
        {
            // Counts rows matching the same options format the base-class query builder takes.
            return _GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="options_where"></param>
        /// <param name="options_limit"></param>
        /// <returns></returns>
        public static Dictionary<long, DatabaseObject_ShAindex> GetPostForSql(List<string> options_where, List<string> options_limit)
        {
            //构建SQL
            string sql = DatabaseObject._GetBaseQueryString(
            new Dictionary<string, List<string>> { { "where", options_where }, { "limit", options_limit }, { "order", new List<string> { "sh_aindex.riqi ASC" } } },
            DatabaseObject_ShAindex.TABLE_NAME,
            DatabaseObject_ShAindex.ID_FIELD
            );

            // The built query always sorts by riqi ascending, so the rows arrive in date order.
            List<Dictionary<string, string>> results = DatabaseObject.GetSqlData(Infrastructure.Settings.DesktopDbName, DatabaseObject_ShAindex.TABLE_NAME, sql);

            Dictionary<long, DatabaseObject_ShAindex> lists = new Dictionary<long, DatabaseObject_ShAindex>();

            if (results.Count > 0)
            {
                for (int i = 0; i < results.Count; i++)
                {
                    DatabaseObject_ShAindex post = new DatabaseObject_ShAindex();

                    // Because of that ordering, IsIndex numbers the days from 1, starting with the
                    // oldest in the result.
                    post.IsIndex = i + 1;

                    // A blank id cell becomes 0, and the numeric columns below get the same
                    // blank-to-0 treatment before parsing.
                    post.TmpId = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i][DatabaseObject_ShAindex.ID_FIELD]) ? 0 : long.Parse(results[i][DatabaseObject_ShAindex.ID_FIELD]);
                    // The date has no blank check and goes straight to Convert.ToDateTime.
                    post.RiQi = Convert.ToDateTime(results[i]["riqi"]);
                    post.StockOpen = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["stock_open"]) ? 0 : double.Parse(results[i]["stock_open"]);
                    post.StockHigh = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["stock_high"]) ? 0 : double.Parse(results[i]["stock_high"]);
                    post.StockLow = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["stock_low"]) ? 0 : double.Parse(results[i]["stock_low"]);
                    post.StockClose = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["stock_close"]) ? 0 : double.Parse(results[i]["stock_close"]);
                    post.StockVolume = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["stock_volume"]) ? 0 : long.Parse(results[i]["stock_volume"]);
                    post.StockAmount = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["stock_amount"]) ? 0 : double.Parse(results[i]["stock_amount"]);
                    post.StockQuotesChange = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["stock_quotes_change"]) ? 0 : double.Parse(results[i]["stock_quotes_change"]);
                    post.StockCurrency = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["stock_currency"]) ? 0 : double.Parse(results[i]["stock_currency"]);
                    // Results are keyed by post.GetId; Dictionary.Add throws ArgumentException if
                    // two rows give the same key.
                    lists.Add(post.GetId, post);
                }
            }

            return lists;
        }

        /// <summary>
        /// Resolves this table's menu name through the base-class helper on every read.
        /// </summary>
        public static string FromMenuName
        {
            get
            {
                return GetFromMenuName(TABLE_NAME);
            }
        }
    }
}
