/*
 * Maps one row of the stock_cjdx table, keyed by stock_id, onto a bindable model. The model also
 * carries the stock's day rows and a set of analysis flags. Column values are held as text in the
 * base class's field map. Each column property parses that text on read; on write it stores new
 * text, raises change notification and marks the object edited. postLoad fetches the day rows and
 * picks the last one as LastDay, and the price and indicator properties all read through LastDay.
 * Static helpers load many stocks with their days, mark a stock against banded history in
 * SetTechnology, and build a market-index stock whose flags come from CalculateCjdxService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using Infrastructure;
using Infrastructure.Attribute;
using Model.Helpers;

namespace Model.DatabaseObjects
{
    /// <summary>
    /// Besides the registered columns, instances hold unpersisted state: the day list, the chosen
    /// last day, analysis flags filled by the static helpers, and WPF display settings for a stock
    /// list.
    /// </summary>
    public class DatabaseObject_StockCjdx : DatabaseObject
    {
        #region 静态化

        /// <summary>
        /// Read once when the type initialises, so a later change to Settings.DesktopDbName reaches
        /// neither the constructor nor GetPosts; GetPostForSql reads the setting directly instead.
        /// </summary>
        private static string CONNECTIONSTRING = Settings.DesktopDbName;

        public const string TABLE_NAME = "stock_cjdx";
        /// <summary>
        /// Primary key column; GetPosts and GetPostForSql also order their results by it,
        /// ascending.
        /// </summary>
        private const string ID_FIELD = "stock_id";

        /// <summary>
        /// Of the three labels, only STATUS_Q is returned by this class, through FuQuanStatus.
        /// </summary>
        public const string STATUS_Q = "前复权";
        public const string STATUS_B = "不复权";
        public const string STATUS_H = "后复权";

        #endregion

        /// <summary>
        /// Results of SetTechnology, which clears all three at the start of every call; they are
        /// not among the columns registered in the constructor.
        /// </summary>
        private bool isMaxCyq = false;
        private bool isCloseCyq = false;
        private bool isCyq = false;


        /// <summary>
        /// Set by GetIndexAnalyzeDateForCjdx on the index object; cjdx holds the average that the
        /// calculation service returns.
        /// </summary>
        private bool isCjdx = false;
        private bool isHsl = false;
        private bool isKdj = false;
        private bool isSma = false;
        private decimal cjdx;

        /// <summary>
        /// Kept apart from the flags above and exposed only through the Index properties.
        /// </summary>
        private bool isIndexSma = false;
        private bool isIndexCjdx = false;
        private bool isIndexKdj = false;
        private bool isIndexHsl = false;
        private decimal icjdx;

        /// <summary>
        /// Starts empty rather than null, so Days.Count and Days.AddRange work before any load, as
        /// GetPostForSql relies on.
        /// </summary>
        private List<DatabaseObject_StockCjdxDay> days = new List<DatabaseObject_StockCjdxDay>();
        /// <summary>
        /// A blank day object rather than null, so the getters that read LastDay return its
        /// defaults instead of throwing before days are loaded or when a stock has none.
        /// </summary>
        private DatabaseObject_StockCjdxDay lastDay = new DatabaseObject_StockCjdxDay();
        /// <summary>
        /// Replaced only on the index object, by the result of CalculateCjdxType.
        /// </summary>
        private ShortType cjdxType = ShortType.Obscilation;
        
        public DatabaseObject_StockCjdx() : base()
        {
            // Binds this instance to the desktop database, the stock_cjdx table and its stock_id
            // key; each add call that follows registers a column with a type name and default
            // text.
            base.__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            add("code", "chr", "");
            add("name", "chr", "");
            add("industry", "chr", "");
            add("clean_profit", "decimal", "");
            add("clean_profit_compare", "decimal", "");
            add("investment_income", "decimal", "");
            add("income_compare", "decimal", "");
            add("earnings", "decimal", "");
            add("currency", "decimal", "");
            add("quan_yi_bi", "decimal", "");
            add("jing_yi_lv", "decimal", "");
            add("mao_li_lv", "decimal", "");
            add("ying_ye_li_run_lv", "decimal", "");
            add("jing_li_run_lv", "decimal", "");
            add("tiao_zheng_jing_zi", "decimal", "");
            // Date columns default to DateHelper.MinValue in the same yyyy-MM-dd HH:mm:ss text the
            // date setters write, so an untouched date and a re-set one compare as equal text.
            add("shangshi_riqi", "datetime", DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
            add("finance_riqi", "datetime", DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
            add("risk_warning", "text", "");
            add("is_basic", "int", "");
            add("is_technology", "int", "");
        }


        #region 字段

        /// <summary>
        /// 代码
        /// </summary>        
        [CnColumnName("代码")]
        public string Code
        {
            // Text columns compare and store the value as given; any different value, null
            // included, counts as a change and sets IsEdit.
            get { return this["code"]; }
            set
            {
                if (this["code"] != value)
                {
                    this["code"] = value;
                    RaisePropertyChanged(() => Code);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 名称
        /// </summary>        
        [CnColumnName("名称")]
        public string Name
        {
            get { return this["name"]; }
            set
            {
                if (this["name"] != value)
                {
                    this["name"] = value;
                    RaisePropertyChanged(() => Name);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 细分行业
        /// </summary>        
        [CnColumnName("细分行业")]
        public string Industry
        {
            get { return this["industry"]; }
            set
            {
                if (this["industry"] != value)
                {
                    this["industry"] = value;
                    RaisePropertyChanged(() => Industry);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 净利润
        /// </summary>        
        [CnColumnName("净利润")]
        public decimal CleanProfit
        {
            // The getter parses the stored column text on every read, so that text must be a
            // number decimal.Parse accepts, or the read throws.
            get { return decimal.Parse(this["clean_profit"]); }
            set
            {
                // nvalue falls back to "0" only when the value's own text fails to parse, but the
                // change test compares value.ToString(), not nvalue, with the stored text. Because
                // the comparison is by text, a stored "1.50" and a new 1.5m ("1.5") differ, so the
                // setter writes, notifies and sets IsEdit. The numeric setters below follow the
                // same pattern.
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["clean_profit"] != value.ToString())
                {
                    this["clean_profit"] = nvalue;
                    RaisePropertyChanged(() => CleanProfit);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 利润同比
        /// </summary>        
        [CnColumnName("利润同比")]
        public decimal CleanProfitCompare
        {
            get { return decimal.Parse(this["clean_profit_compare"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["clean_profit_compare"] != value.ToString())
                {
                    this["clean_profit_compare"] = nvalue;
                    RaisePropertyChanged(() => CleanProfitCompare);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 投资收益
        /// </summary>        
        [CnColumnName("投资收益")]
        public decimal InvestmentIncome
        {
            get { return decimal.Parse(this["investment_income"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["investment_income"] != value.ToString())
                {
                    this["investment_income"] = nvalue;
                    RaisePropertyChanged(() => InvestmentIncome);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 收入同比
        /// </summary>        
        [CnColumnName("收入同比")]
        public decimal IncomeCompare
        {
            get { return decimal.Parse(this["income_compare"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["income_compare"] != value.ToString())
                {
                    this["income_compare"] = nvalue;
                    RaisePropertyChanged(() => IncomeCompare);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 每股收益
        /// </summary>        
        [CnColumnName("每股收益")]
        public decimal Earnings
        {
            get { return decimal.Parse(this["earnings"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["earnings"] != value.ToString())
                {
                    this["earnings"] = nvalue;
                    RaisePropertyChanged(() => Earnings);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 权益比%
        /// </summary>        
        [CnColumnName("权益比%")]
        public decimal QuanYiBi
        {
            get { return decimal.Parse(this["quan_yi_bi"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["quan_yi_bi"] != value.ToString())
                {
                    this["quan_yi_bi"] = nvalue;
                    RaisePropertyChanged(() => QuanYiBi);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 净益率%
        /// </summary>        
        [CnColumnName("净益率%")]
        public decimal JingYiLv
        {
            get { return decimal.Parse(this["jing_yi_lv"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["jing_yi_lv"] != value.ToString())
                {
                    this["jing_yi_lv"] = nvalue;
                    RaisePropertyChanged(() => JingYiLv);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 毛利率%
        /// </summary>        
        [CnColumnName("毛利率%")]
        public decimal MaoLiLv
        {
            get { return decimal.Parse(this["mao_li_lv"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["mao_li_lv"] != value.ToString())
                {
                    this["mao_li_lv"] = nvalue;
                    RaisePropertyChanged(() => MaoLiLv);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 营业利润率%
        /// </summary>        
        [CnColumnName("营业利润率%")]
        public decimal YingYeLiRunLv
        {
            get { return decimal.Parse(this["ying_ye_li_run_lv"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["ying_ye_li_run_lv"] != value.ToString())
                {
                    this["ying_ye_li_run_lv"] = nvalue;
                    RaisePropertyChanged(() => YingYeLiRunLv);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 净利润率%
        /// </summary>        
        [CnColumnName("净利润率%")]
        public decimal JingLiRunLv
        {
            get { return decimal.Parse(this["jing_li_run_lv"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["jing_li_run_lv"] != value.ToString())
                {
                    this["jing_li_run_lv"] = nvalue;
                    RaisePropertyChanged(() => JingLiRunLv);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 调整后净资
        /// </summary>        
        [CnColumnName("调整后净资")]
        public decimal TiaoZhengJingZi
        {
            get { return decimal.Parse(this["tiao_zheng_jing_zi"]); }
            set
            {
                var nvalue = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                if (this["tiao_zheng_jing_zi"] != value.ToString())
                {
                    this["tiao_zheng_jing_zi"] = nvalue;
                    RaisePropertyChanged(() => TiaoZhengJingZi);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 流通股(亿)
        /// </summary>        
        [CnColumnName("流通股(亿)")]
        public double Currency
        {
            // Same pattern as the decimal columns, but parsed and formatted as double.
            get { return double.Parse(this["currency"]); }
            set
            {
                var nvalue = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
                if (this["currency"] != value.ToString())
                {
                    this["currency"] = nvalue;
                    RaisePropertyChanged(() => Currency);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 上市日期
        /// </summary>        
        [CnColumnName("上市日期")]
        public DateTime ShangShiRiQi
        {
            get { return DateTime.Parse(this["shangshi_riqi"]); }
            set
            {
                // The date is stored as yyyy-MM-dd HH:mm:ss, so fractional seconds are dropped.
                // The change test uses the same format, so a value that differs only below a
                // second leaves the text and IsEdit unchanged.
                var nvalue = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";
                if (this["shangshi_riqi"] != value.ToString("yyyy-MM-dd HH:mm:ss"))
                {
                    this["shangshi_riqi"] = nvalue;
                    RaisePropertyChanged(() => ShangShiRiQi);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 财务更新
        /// </summary>        
        [CnColumnName("财务更新")]
        public DateTime FinanceRiqi
        {
            get { return DateTime.Parse(this["finance_riqi"]); }
            set
            {
                var nvalue = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";
                if (this["finance_riqi"] != value.ToString("yyyy-MM-dd HH:mm:ss"))
                {
                    this["finance_riqi"] = nvalue;
                    RaisePropertyChanged(() => FinanceRiqi);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 风险提示
        /// </summary>        
        [CnColumnName("风险提示")]
        public string RiskWarning
        {
            get { return this["risk_warning"]; }
            set
            {
                if (this["risk_warning"] != value)
                {
                    this["risk_warning"] = value;
                    RaisePropertyChanged(() => RiskWarning);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 基本
        /// </summary>        
        [CnColumnName("基本")]
        public int IsBasic
        {
            // Integer flag columns are parsed with int.Parse on every read; their setters match
            // the decimal ones.
            get { return int.Parse(this["is_basic"]); }
            set
            {
                var nvalue = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0";
                if (this["is_basic"] != value.ToString())
                {
                    this["is_basic"] = nvalue;
                    RaisePropertyChanged(() => IsBasic);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 技术
        /// </summary>        
        [CnColumnName("技术")]
        public int IsTechnology
        {
            get { return int.Parse(this["is_technology"]); }
            set
            {
                var nvalue = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0";
                if (this["is_technology"] != value.ToString())
                {
                    this["is_technology"] = nvalue;
                    RaisePropertyChanged(() => IsTechnology);
                    IsEdit = true;
                }
            }
        }

        #region Stock其他状态

        /// <summary>
        /// Always STATUS_Q, whatever data was loaded.
        /// </summary>
        public string FuQuanStatus { get { return STATUS_Q; } }

        #endregion

        #endregion

        #region Day

        /// <summary>
        /// Replacement is tested by reference, so assigning a new list with equal content still
        /// notifies; adding or removing items in the current list does not notify.
        /// </summary>
        public List<DatabaseObject_StockCjdxDay> Days
        {
            get { return days; }
            set
            {
                if (days != value)
                {
                    days = value;
                    RaisePropertyChanged(() => Days);
                }
            }
        }

        /// <summary>
        /// Setting LastDay leaves Days untouched; postLoad and GetPostForSql set it to the list's
        /// last element.
        /// </summary>
        public DatabaseObject_StockCjdxDay LastDay
        {
            get { return lastDay; }
            set
            {
                if (lastDay != value)
                {
                    lastDay = value;
                    RaisePropertyChanged(() => LastDay);
                }
            }
        }

        /// <summary>
        /// 日期
        /// </summary>
        [CnColumnName("日期")]
        public DateTime RiQi
        {
            // These getters expose the last day's values as columns of the stock row. They change
            // whenever LastDay is reassigned but raise no change notification of their own.
            get { return LastDay.RiQi; }
        }


        /// <summary>
        /// 开盘
        /// </summary>
        [CnColumnName("开盘")]
        public decimal StockOpen
        {
            get { return LastDay.StockOpen; }
        }

        /// <summary>
        /// 最高
        /// </summary>
        [CnColumnName("最高")]
        public decimal StockHigh
        {
            get { return LastDay.StockHigh; }
        }

        /// <summary>
        /// 最低
        /// </summary>
        [CnColumnName("最低")]
        public decimal StockLow
        {
            get { return LastDay.StockLow; }
        }

        /// <summary>
        /// 收盘
        /// </summary>
        [CnColumnName("收盘")]
        public decimal StockClose
        {
            get { return LastDay.StockClose; }
        }

        /// <summary>
        /// 昨收
        /// </summary>
        [CnColumnName("昨收")]
        public decimal StockBeforeClose
        {
            get { return LastDay.StockBeforeClose; }
        }

        /// <summary>
        /// 成交量
        /// </summary>
        [CnColumnName("成交量")]
        public long StockVolume
        {
            get { return LastDay.StockVolume; }
        }

        /// <summary>
        /// 成交额
        /// </summary>
        [CnColumnName("成交额")]
        public decimal StockAmount
        {
            get { return LastDay.StockAmount; }
        }

        /// <summary>
        /// Cjdx低位
        /// </summary>
        [CnColumnName("Cjdx低位")]
        public int CjdxLow
        {
            get { return LastDay.CjdxLow; }
        }

        /// <summary>
        /// Cjdx高位
        /// </summary>
        [CnColumnName("Cjdx高位")]
        public int CjdxHigh
        {
            get { return LastDay.CjdxHigh; }
        }

        /// <summary>
        /// Cjdx中位
        /// </summary>
        [CnColumnName("Cjdx中位")]
        public int CjdxMid
        {
            get { return LastDay.CjdxMid; }
        }

        #endregion

        /// <summary>
        /// 涨幅%
        /// </summary>
        [CnColumnName("涨幅%")]
        public decimal QuotesChange
        {
            // QuotesChange is written onto the day object by postLoad or GetPostForSql when the
            // previous close is positive; otherwise it keeps whatever the day already carried.
            get { return LastDay.QuotesChange; }
        }

        /// <summary>
        /// CYQ%
        /// </summary>
        [CnColumnName("CYQ%")]
        public double Cyq
        {
            get { return LastDay.Cyq; }
        }

        /// <summary>
        /// 10日最高%
        /// </summary>
        [CnColumnName("10日最高%")]
        public double ShortChange10
        {
            get { return LastDay.ShortChange10; }
        }

        /// <summary>
        /// 15日最高%
        /// </summary>
        [CnColumnName("15日最高%")]
        public double ShortChange15
        {
            get { return LastDay.ShortChange15; }
        }

        /// <summary>
        /// 20日最高%
        /// </summary>
        [CnColumnName("20日最高%")]
        public double ShortChange20
        {
            get { return LastDay.ShortChange20; }
        }

        /// <summary>
        /// 峰位
        /// </summary>
        [CnColumnName("峰位")]
        public string MaxVolumePriceRange
        {
            get { return LastDay.MaxVolumePriceRange; }
        }

        /// <summary>
        /// 峰量比
        /// </summary>
        [CnColumnName("峰量比")]
        public int MaxVolumePriceProportion
        {
            get { return LastDay.MaxVolumePriceProportion; }
        }

        /// <summary>
        /// 价位
        /// </summary>
        [CnColumnName("价位")]
        public string ClosePriceRange
        {
            get { return LastDay.ClosePriceRange; }
        }

        /// <summary>
        /// 价量比
        /// </summary>
        [CnColumnName("价量比")]
        public int ClosePriceProportion
        {
            get { return LastDay.ClosePriceProportion; }
        }

        /// <summary>
        /// 峰价
        /// </summary>
        [CnColumnName("峰价")]
        public decimal MaxVolumePrice
        {
            get { return LastDay.MaxVolumePrice; }
        }

        /// <summary>
        /// Loads the stock row whose code matches. Returns false without querying for blank input,
        /// and otherwise returns whatever _load returns.
        /// </summary>
        public bool loadByCode(string code)
        {
            // Trimming first makes " 600000 " and "600000" select the same row and sends
            // whitespace-only input to the blank check.
            var nowCode = code.Trim();
            if (StringHelper.IsNullOrWhiteSpace(nowCode))
            {
                return false;
            }

            // Single quotes are doubled before the code is placed inside the quoted SQL literal,
            // so O'X becomes O''X and stays one literal.
            string query = string.Format("Select * from {0} where code = '{1}'", _table, nowCode.Replace("'", "''"));
            return _load(query);
        }

        /// <summary>
        /// These hooks accept every insert and update, before and after, without changes.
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

        /// <summary>
        /// Deletes each day row held in Days before the stock row itself. Only days already loaded
        /// into Days are removed, so if the days were never loaded, none are deleted here.
        /// </summary>
        protected override bool preDelete()
        {
            foreach (var day in Days)
            {
                day.delete(true);
            }

            return true;
        }

        /// <summary>
        /// Fetches this stock's days by stock_cjdx_day.stock_id, takes the last one as LastDay and
        /// derives its percent change.
        /// </summary>
        protected override bool postLoad()
        {
            // Days keep the order of the dictionary that DatabaseObject_StockCjdxDay.GetPosts
            // returns, and the choice of LastDay depends on that order.
            Days = DatabaseObject_StockCjdxDay.GetPosts(new Dictionary<string, List<string>>
            {
                {
                    "where",
                    new List<string>
                    {
                        "stock_cjdx_day.stock_id=" + GetId
                    }
                },
            }).Values.ToList().ToList();


            // With no days, LastDay keeps its previous object, which is the blank one on a fresh
            // instance.
            if (Days.Count > 0)
            {
                LastDay = Days.LastOrDefault();
                if (LastDay.StockBeforeClose > 0)
                {
                    // Percent change from the previous close: a close of 11 against a previous
                    // close of 10 gives (11 - 10) / 10 * 100 = 10. The positive check avoids
                    // dividing by zero on a day without a previous close.
                    LastDay.QuotesChange = (LastDay.StockClose - LastDay.StockBeforeClose) / LastDay.StockBeforeClose * 100;
                }
                
            }


            return true;
        }

        /// <summary>
        /// Row count for the same option dictionary shape that GetPosts takes.
        /// </summary>
        public static long GetPostsCount(Dictionary<string, List<string>> options)
        {
            return _GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }

        /// <summary>
        /// Loads the stocks matching options, attaches each stock's days with one query per stock,
        /// and numbers the stocks from 1.
        /// </summary>
        public static Dictionary<long, DatabaseObject_StockCjdx> GetPosts(Dictionary<string, List<string>> options)
        {
            // Adds an order entry to the caller's own dictionary. Dictionary.Add throws if that
            // key is already present, so options must not carry an order entry, and the same
            // dictionary cannot be passed in twice.
            options.Add("order", new List<string>
            {
                $"{TABLE_NAME}.{ID_FIELD} ASC"
            });


            var rows = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            var dict = new Dictionary<long, DatabaseObject_StockCjdx>();
            // BuildMultiple creates the objects from the type name; each is cast back to this type
            // and keyed by id.
            foreach (var keyValuePair in BuildMultiple(typeof(DatabaseObject_StockCjdx).ToString(), rows))
            {
                dict.Add(keyValuePair.Key, (DatabaseObject_StockCjdx) keyValuePair.Value);
            }

            // With no rows, an empty dictionary is returned before any day query runs.
            if (dict.Count <= 0)
            {
                return new Dictionary<long, DatabaseObject_StockCjdx>();
            }

            // IsIndex is a 1-based position in the dictionary's enumeration order: three stocks
            // get 1, 2 and 3.
            var index = 1L;
            foreach (var keyValuePair in dict)
            {
                var stocks = DatabaseObject_StockCjdxDay.GetPosts(new Dictionary<string, List<string>>
                {
                    {
                        "where",
                        new List<string>
                        {
                            "stock_cjdx_day.stock_id=" +
                            keyValuePair.Key
                        }
                    },
                }).Values.ToList().ToList();

                // Assigning through the indexer changes the stock object, not the dictionary, so
                // the enumeration can continue. LastDay is not set in this method.
                dict[keyValuePair.Key].Days = stocks;
                dict[keyValuePair.Key].IsIndex = index;
                index++;
            }

            return dict;
        }

        /// <summary>
        /// Loads stocks with one query for the stock rows and one for all days, keyed by code;
        /// dayInterval is passed straight to the day loader.
        /// </summary>
        public static Dictionary<string, DatabaseObject_StockCjdx> GetPostForSql(List<string> options_where, List<string> options_limit, int dayInterval = 1)
        {
            var sqlOptions = new Dictionary<string, List<string>>
            {
                {"where", options_where},
                {"limit", options_limit},
                {
                    "order",
                    new List<string>
                    {
                        $"{TABLE_NAME}.{ID_FIELD} ASC"
                    }
                }
            };

            var query = _GetBaseQueryString(sqlOptions, TABLE_NAME, ID_FIELD);
            // Uses Settings.DesktopDbName directly rather than the CONNECTIONSTRING field.
            var rows = GetSqlData(Settings.DesktopDbName, TABLE_NAME, query);
            var dict = new Dictionary<string, DatabaseObject_StockCjdx>();
            if (rows.Count > 0)
            {
                // Day rows for every stock are fetched once with an empty where list and looked up
                // by stock id below, where GetPosts runs one query per stock.
                var stockDays = DatabaseObject_StockCjdxDay.GetPostForSql(new List<string>(), dayInterval);

                for (var i = 0; i < rows.Count; i++)
                {
                    var stock = new DatabaseObject_StockCjdx();
                    // Position among the result rows, starting at 1. A skipped duplicate still
                    // uses up its number, so the numbering can have gaps.
                    stock.IsIndex = i + 1;
                    // A blank key becomes id 0.
                    stock.TmpId = StringHelper.IsNullOrWhiteSpace(rows[i][ID_FIELD]) ? 0 : long.Parse(rows[i][ID_FIELD]);
                    stock.Code = rows[i]["code"];
                    // Code is the dictionary key, so a second row with the same code would make
                    // Add throw. Instead the first row is kept, a message box names the repeat,
                    // and this row is skipped before its other fields are read.
                    if (dict.Keys.Contains(stock.Code))
                    {
                        MessageBox.Show("Stock代码重复:" + stock.GetId + " | " + stock.Code + " | ", "错误信息");
                        continue;
                    }

                    // Each value goes through its property setter, so every field whose text
                    // differs from the constructor default also sets IsEdit on the new object.
                    // Blank numeric text becomes 0; non-blank text must parse, or the method
                    // throws.
                    stock.Name = rows[i]["name"];
                    stock.Industry = rows[i]["industry"];
                    stock.CleanProfit = StringHelper.IsNullOrWhiteSpace(rows[i]["clean_profit"]) ? 0 : decimal.Parse(rows[i]["clean_profit"]);
                    stock.CleanProfitCompare = StringHelper.IsNullOrWhiteSpace(rows[i]["clean_profit_compare"]) ? 0 : decimal.Parse(rows[i]["clean_profit_compare"]);
                    stock.InvestmentIncome = StringHelper.IsNullOrWhiteSpace(rows[i]["investment_income"]) ? 0 : decimal.Parse(rows[i]["investment_income"]);
                    stock.IncomeCompare = StringHelper.IsNullOrWhiteSpace(rows[i]["income_compare"]) ? 0 : decimal.Parse(rows[i]["income_compare"]);
                    stock.Earnings = StringHelper.IsNullOrWhiteSpace(rows[i]["earnings"]) ? 0 : decimal.Parse(rows[i]["earnings"]);
                    stock.QuanYiBi = StringHelper.IsNullOrWhiteSpace(rows[i]["quan_yi_bi"]) ? 0 : decimal.Parse(rows[i]["quan_yi_bi"]);
                    stock.JingYiLv = StringHelper.IsNullOrWhiteSpace(rows[i]["jing_yi_lv"]) ? 0 : decimal.Parse(rows[i]["jing_yi_lv"]);
                    stock.MaoLiLv = StringHelper.IsNullOrWhiteSpace(rows[i]["mao_li_lv"]) ? 0 : decimal.Parse(rows[i]["mao_li_lv"]);
                    stock.YingYeLiRunLv = StringHelper.IsNullOrWhiteSpace(rows[i]["ying_ye_li_run_lv"]) ? 0 : decimal.Parse(rows[i]["ying_ye_li_run_lv"]);
                    stock.JingLiRunLv = StringHelper.IsNullOrWhiteSpace(rows[i]["jing_li_run_lv"]) ? 0 : decimal.Parse(rows[i]["jing_li_run_lv"]);
                    stock.TiaoZhengJingZi = StringHelper.IsNullOrWhiteSpace(rows[i]["tiao_zheng_jing_zi"]) ? 0 : decimal.Parse(rows[i]["tiao_zheng_jing_zi"]);
                    stock.Currency = StringHelper.IsNullOrWhiteSpace(rows[i]["currency"]) ? 0 : double.Parse(rows[i]["currency"]);
                    // Dates go through Convert.ToDateTime, so this text must be a date it can
                    // read.
                    stock.ShangShiRiQi = Convert.ToDateTime(rows[i]["shangshi_riqi"]);
                    stock.FinanceRiqi = Convert.ToDateTime(rows[i]["finance_riqi"]);
                    stock.RiskWarning = rows[i]["risk_warning"];
                    stock.IsBasic = StringHelper.IsNullOrWhiteSpace(rows[i]["is_basic"]) ? 0 : int.Parse(rows[i]["is_basic"]);
                    stock.IsTechnology = StringHelper.IsNullOrWhiteSpace(rows[i]["is_technology"]) ? 0 : int.Parse(rows[i]["is_technology"]);

                    // stockDays maps a stock id to that stock's day rows. The day objects are
                    // added by reference, so the QuotesChange written below lands on the same
                    // objects stockDays holds.
                    if (stockDays.Keys.Contains(stock.GetId))
                    {
                        stock.Days.AddRange(stockDays[stock.GetId]);
                    }

                    if (stock.Days.Count > 0)
                    {
                        // Same last-day and percent-change step as postLoad.
                        stock.LastDay = stock.Days.LastOrDefault();
                        if (stock.LastDay.StockBeforeClose > 0)
                        {
                            stock.LastDay.QuotesChange = (stock.LastDay.StockClose - stock.LastDay.StockBeforeClose) / stock.LastDay.StockBeforeClose * 100;
                        }
                    }


                    dict.Add(stock.Code, stock);
                }
            }

            return dict;
        }

        /// <summary>
        /// Sets IsMaxCyq, IsCloseCyq and IsCyq when the stock's current peak-volume proportion,
        /// close proportion and Cyq fall in 5-point bands where enough of the group's days had the
        /// chosen ShortChange at or above shortQuotes. Only group.Value is read from the group.
        /// </summary>
        public static void SetTechnology(DatabaseObject_StockCjdx stock, KeyValuePair<ShortType, List<DatabaseObject_StockCjdxDay>> group, int analysisDayNumber, int shortQuotes, int cyqRatio)
        {
            // The flags are cleared first, so an empty group, or an analysisDayNumber other than
            // 10, 15 or 20, leaves all three false.
            stock.IsMaxCyq = false;
            stock.IsCloseCyq = false;
            stock.IsCyq = false;
            if (group.Value.Count > 0)
            {
                // A copy of the group's list; all the filters below read from it.
                var days = new List<DatabaseObject_StockCjdxDay>();
                days.AddRange(group.Value);
                var maxRange = new Dictionary<KeyValuePair<int, int>, List<string>>();
                var closeRange = new Dictionary<KeyValuePair<int, int>, List<string>>();
                var cyqRange = new List<KeyValuePair<int, int>>();
                var maxDay = new List<DatabaseObject_StockCjdxDay>();
                var closeDay = new List<DatabaseObject_StockCjdxDay>();
                var cyqDay = new List<DatabaseObject_StockCjdxDay>();
                var qualifiedDay = new List<DatabaseObject_StockCjdxDay>();
                // Twenty bands of width 5, from [0,5) to [95,100): proportion is the inclusive
                // lower edge and index the exclusive upper edge. A value below 0, or 100 and
                // above, falls in no band.
                for (int proportion = 0, index = 5; index <= 100; proportion += 5, index += 5)
                {
                    maxDay = days.Where(w => w.MaxVolumePriceProportion >= proportion && w.MaxVolumePriceProportion < index).ToList();
                    closeDay = days.Where(w => w.ClosePriceProportion >= proportion && w.ClosePriceProportion < index).ToList();
                    // Cyq is a double, so 4.9 falls in [0,5) and 5.0 in [5,10).
                    cyqDay = days.Where(w => w.Cyq >= proportion && w.Cyq < index).ToList();

                    // analysisDayNumber chooses which ShortChange field counts: 10, 15 or 20. The
                    // three cases differ only in that field.
                    switch (analysisDayNumber)
                    {
                        case 10:
                        {
                            // A band needs at least two days before its share is judged.
                            if (maxDay.Count >= 2)
                            {
                                qualifiedDay = maxDay.Where(w => w.ShortChange10 >= shortQuotes).ToList();
                                // The share is a truncated integer percent: 3 qualifying days out
                                // of 4 give 75, which passes a cyqRatio of 70 but not 80; 2 out of
                                // 3 give 66, so a cyqRatio of 67 fails.
                                if ((qualifiedDay.Count * 100 / maxDay.Count) >= cyqRatio)
                                {
                                    // Records the band with the distinct MaxVolumePriceRange
                                    // strings of the qualifying days only. Each band key is added
                                    // at most once, because each band is visited once.
                                    maxRange.Add(new KeyValuePair<int, int>(proportion, index), qualifiedDay.GroupBy(g => g.MaxVolumePriceRange).Select(s => s.Key).ToList());
                                }
                            }

                            // Close bands work the same way, keyed on ClosePriceProportion, and
                            // keep the distinct ClosePriceRange strings.
                            if (closeDay.Count >= 2)
                            {
                                qualifiedDay = closeDay.Where(w => w.ShortChange10 >= shortQuotes).ToList();
                                if ((qualifiedDay.Count * 100 / closeDay.Count) >= cyqRatio)
                                {
                                    closeRange.Add(new KeyValuePair<int, int>(proportion, index), qualifiedDay.GroupBy(g => g.ClosePriceRange).Select(s => s.Key).ToList());
                                }
                            }

                            if (cyqDay.Count >= 2)
                            {
                                qualifiedDay = cyqDay.Where(w => w.ShortChange10 >= shortQuotes).ToList();
                                if ((qualifiedDay.Count * 100 / cyqDay.Count) >= cyqRatio)
                                {
                                    // CYQ bands record only the band itself, with no range
                                    // strings.
                                    cyqRange.Add(new KeyValuePair<int, int>(proportion, index));
                                }
                            }

                            break;
                        }
                        // Same as the 10-day case, judged on ShortChange15.
                        case 15:
                        {
                            if (maxDay.Count >= 2)
                            {
                                qualifiedDay = maxDay.Where(w => w.ShortChange15 >= shortQuotes).ToList();
                                if ((qualifiedDay.Count * 100 / maxDay.Count) >= cyqRatio)
                                {
                                    maxRange.Add(new KeyValuePair<int, int>(proportion, index), qualifiedDay.GroupBy(g => g.MaxVolumePriceRange).Select(s => s.Key).ToList());
                                }
                            }

                            if (closeDay.Count >= 2)
                            {
                                qualifiedDay = closeDay.Where(w => w.ShortChange15 >= shortQuotes).ToList();
                                if ((qualifiedDay.Count * 100 / closeDay.Count) >= cyqRatio)
                                {
                                    closeRange.Add(new KeyValuePair<int, int>(proportion, index), qualifiedDay.GroupBy(g => g.ClosePriceRange).Select(s => s.Key).ToList());
                                }
                            }

                            if (cyqDay.Count >= 2)
                            {
                                qualifiedDay = cyqDay.Where(w => w.ShortChange15 >= shortQuotes).ToList();
                                if ((qualifiedDay.Count * 100 / cyqDay.Count) >= cyqRatio)
                                {
                                    cyqRange.Add(new KeyValuePair<int, int>(proportion, index));
                                }
                            }

                            break;
                        }
                        // Same as the 10-day case, judged on ShortChange20.
                        case 20:
                        {
                            if (maxDay.Count >= 2)
                            {
                                qualifiedDay = maxDay.Where(w => w.ShortChange20 >= shortQuotes).ToList();
                                if ((qualifiedDay.Count * 100 / maxDay.Count) >= cyqRatio)
                                {
                                    maxRange.Add(new KeyValuePair<int, int>(proportion, index), qualifiedDay.GroupBy(g => g.MaxVolumePriceRange).Select(s => s.Key).ToList());
                                }
                            }

                            if (closeDay.Count >= 2)
                            {
                                qualifiedDay = closeDay.Where(w => w.ShortChange20 >= shortQuotes).ToList();
                                if ((qualifiedDay.Count * 100 / closeDay.Count) >= cyqRatio)
                                {
                                    closeRange.Add(new KeyValuePair<int, int>(proportion, index), qualifiedDay.GroupBy(g => g.ClosePriceRange).Select(s => s.Key).ToList());
                                }
                            }

                            if (cyqDay.Count >= 2)
                            {
                                qualifiedDay = cyqDay.Where(w => w.ShortChange20 >= shortQuotes).ToList();
                                if ((qualifiedDay.Count * 100 / cyqDay.Count) >= cyqRatio)
                                {
                                    cyqRange.Add(new KeyValuePair<int, int>(proportion, index));
                                }
                            }

                            break;
                        }
                    }
                }

                // Second pass: the stock's own values, which read its LastDay, are tested against
                // the bands recorded above.
                var iProportion = 0;
                // Like the bands above, this check is half-open, so a value sitting on a boundary
                // such as 5 is tested against the band that counted it, [5,10), only.
                for (var index = 5; index <= 100; iProportion += 5, index += 5)
                {
                    // IsMaxCyq needs both conditions: the stock's proportion must lie in a
                    // recorded band, and its MaxVolumePriceRange must be among that band's
                    // strings. The loop only ever sets flags to true, so a later band cannot clear
                    // one.
                    if (stock.MaxVolumePriceProportion >= iProportion && stock.MaxVolumePriceProportion < index
                        && maxRange.Keys.Contains(new KeyValuePair<int, int>(iProportion, index))
                        && maxRange[new KeyValuePair<int, int>(iProportion, index)].Contains(stock.MaxVolumePriceRange))
                    {
                        stock.IsMaxCyq = true;
                    }

                    // Same test for the close band and ClosePriceRange.
                    if (stock.ClosePriceProportion >= iProportion && stock.ClosePriceProportion < index
                        && closeRange.Keys.Contains(new KeyValuePair<int, int>(iProportion, index))
                        && closeRange[new KeyValuePair<int, int>(iProportion, index)].Contains(stock.ClosePriceRange))
                    {
                        stock.IsCloseCyq = true;
                    }

                    // IsCyq needs only the band to have been recorded.
                    if (stock.Cyq >= iProportion && stock.Cyq < index
                        && cyqRange.Contains(new KeyValuePair<int, int>(iProportion, index)))
                    {
                        stock.IsCyq = true;
                    }
                }

            }

        }

        /// <summary>
        /// Builds a stock object for the market index from DatabaseObject_ShAindex rows up to
        /// startDateTime, runs the Cjdx calculation steps on it, then applies index-only rules that
        /// can raise the SMA, CJDX and KDJ flags.
        /// </summary>
        public static DatabaseObject_StockCjdx GetIndexAnalyzeDateForCjdx(DateTime startDateTime, int allCount, int hslCount, int kdjCount, int smaCount)
        {
            //创建模拟大盘实体
            var stockIndex = new DatabaseObject_StockCjdx();
            // Code 000000 and the name index identify this object; it has no id and is not saved
            // here.
            stockIndex.Code = "000000";
            stockIndex.Name = "index";
            // Loads every index row, then keeps those on or before the date part of startDateTime.
            var indexs = DatabaseObject_ShAindex.GetPostForSql(new List<string>(), new List<string>()).Values.ToList()
                .Where(w => DateTime.Compare(w.RiQi, startDateTime.Date) <= 0).ToList();

            foreach (var index in indexs)
            {
                var day = new DatabaseObject_StockCjdxDay();
                day.RiQi = index.RiQi;
                day.StockOpen = Convert.ToDecimal(index.StockOpen);
                day.StockHigh = Convert.ToDecimal(index.StockHigh);
                day.StockLow = Convert.ToDecimal(index.StockLow);
                day.StockClose = Convert.ToDecimal(index.StockClose);
                // The previous close is derived from the close and the percent change: a close of
                // 3300 with a change of 10 gives 3300 * 100 / 110 = 3000.
                day.StockBeforeClose = Convert.ToDecimal(index.StockClose * 100 / (index.StockQuotesChange + 100));
                day.StockVolume = index.StockVolume;
                day.StockAmount = Convert.ToDecimal(index.StockAmount);
                stockIndex.Days.Add(day);
            }

            // With no index row on or before the start date there is nothing to calculate, and the
            // index is returned with no flag set.
            if (indexs.Count == 0)
            {
                return stockIndex;
            }
            // Currency comes from the last kept index row. The service below receives the days on
            // or before startDateTime, which is every day kept above, since each one is on or
            // before that date's midnight.
            stockIndex.Currency = indexs.LastOrDefault().StockCurrency;

            //计算极度三函数
            var mathCjdxService = new CalculateCjdxService(stockIndex, stockIndex.Days.Where(w => DateTime.Compare(w.RiQi, startDateTime) <= 0).ToList());

            //第一步：初始化极度类型字段，count或区间值
            stockIndex.CjdxType = mathCjdxService.CalculateCjdxType();
            //第二步：CJDX算法：0000
            stockIndex.IsCjdx = mathCjdxService.CalculateCjdx();
            //第三步：根据CJDX计算HSL算法：000+up
            stockIndex.IsHsl = mathCjdxService.CalculateHsl(stockIndex.IsCjdx);
            //第四步：根据CJDX计算KDJ算法：00+up+up
            stockIndex.IsKdj = mathCjdxService.CalculateKdj(stockIndex.IsCjdx);
            //第五步：根据CJDX计算SMA算法：0+up+up+up
            stockIndex.IsSma = mathCjdxService.CalculateCompareSmaForRegion(stockIndex.IsCjdx, stockIndex.IsHsl, stockIndex.IsKdj);

            // The five steps above must run in that order: HSL and KDJ take IsCjdx, and the SMA
            // step takes all three flags. The average is taken here, before the index-only
            // fallbacks below change any flag.
            stockIndex.Cjdx = mathCjdxService.CalculateAverageCjdx();


            //指数才有的方法
            if (!stockIndex.IsSma)
            {
                // Index-only fallback for SMA. When the regular step failed, it passes only if the
                // type is Crest or Low, the CJDX, HSL and KDJ flags are all set, and the three
                // extra service checks pass. && stops at the first false, so the later checks are
                // not called.
                stockIndex.IsSma = (stockIndex.CjdxType == ShortType.Crest || stockIndex.CjdxType == ShortType.Low) && (stockIndex.IsCjdx && stockIndex.IsHsl && stockIndex.IsKdj && mathCjdxService.CalculateCordonKdj() && mathCjdxService.CalculateCompareSma())
                                   && mathCjdxService.CalculateCordonSma();
            }

            if (!stockIndex.IsCjdx)
            {
                // These fallbacks run after IsSma is final, so a CJDX or KDJ flag raised here does
                // not feed back into IsSma; each needs its count to be at least 2. IsHsl gets no
                // fallback.
                stockIndex.IsCjdx = allCount >= 2 && stockIndex.IsSma;
            }

            if (!stockIndex.IsKdj)
            {
                stockIndex.IsKdj = kdjCount >= 2 && stockIndex.IsSma;
            }

            return stockIndex;
        }

        #region Args

        /// <summary>
        /// The Args properties are not registered columns, so setting them raises change
        /// notification but leaves IsEdit alone.
        /// </summary>
        public ShortType CjdxType
        {
            get { return cjdxType; }
            set
            {
                if (cjdxType != value)
                {
                    cjdxType = value;
                    RaisePropertyChanged(() => CjdxType);
                }
            }
        }

        public bool IsMaxCyq
        {
            get { return isMaxCyq; }
            set
            {
                if (isMaxCyq != value)
                {
                    isMaxCyq = value;
                    RaisePropertyChanged(() => IsMaxCyq);
                }
            }
        }

        public bool IsCloseCyq
        {
            get { return isCloseCyq; }
            set
            {
                if (isCloseCyq != value)
                {
                    isCloseCyq = value;
                    RaisePropertyChanged(() => IsCloseCyq);
                }
            }
        }

        public bool IsCyq
        {
            get { return isCyq; }
            set
            {
                if (isCyq != value)
                {
                    isCyq = value;
                    RaisePropertyChanged(() => IsCyq);
                }
            }
        }

        public bool IsCjdx
        {
            get { return isCjdx; }
            set
            {
                if (isCjdx != value)
                {
                    isCjdx = value;
                    RaisePropertyChanged(() => IsCjdx);
                }
            }
        }

        public bool IsHsl
        {
            get { return isHsl; }
            set
            {
                if (isHsl != value)
                {
                    isHsl = value;
                    RaisePropertyChanged(() => IsHsl);
                }
            }
        }

        public bool IsKdj
        {
            get { return isKdj; }
            set
            {
                if (isKdj != value)
                {
                    isKdj = value;
                    RaisePropertyChanged(() => IsKdj);
                }
            }
        }

        public bool IsSma
        {
            get { return isSma; }
            set
            {
                if (isSma != value)
                {
                    isSma = value;
                    RaisePropertyChanged(() => IsSma);
                }
            }
        }

        /// <summary>
        /// Holds the average from CalculateAverageCjdx on the index object; other stocks keep 0
        /// unless it is set from outside.
        /// </summary>
        public decimal Cjdx
        {
            get { return cjdx; }
            set
            {
                if (cjdx != value)
                {
                    cjdx = value;
                    RaisePropertyChanged(() => Cjdx);
                }
            }
        }
        

        #endregion

        #region Index
        /// <summary>
        /// Index flags notify on change like the Args flags and are not table columns either.
        /// </summary>
        public bool IsIndexSma
        {
            get { return isIndexSma; }
            set
            {
                if (isIndexSma != value)
                {
                    isIndexSma = value;
                    RaisePropertyChanged(() => IsIndexSma);
                }
            }
        }

        public bool IsIndexCjdx
        {
            get { return isIndexCjdx; }
            set
            {
                if (isIndexCjdx != value)
                {
                    isIndexCjdx = value;
                    RaisePropertyChanged(() => IsIndexCjdx);
                }
            }
        }

        public bool IsIndexKdj
        {
            get { return isIndexKdj; }
            set
            {
                if (isIndexKdj != value)
                {
                    isIndexKdj = value;
                    RaisePropertyChanged(() => IsIndexKdj);
                }
            }
        }

        public bool IsIndexHsl
        {
            get { return isIndexHsl; }
            set
            {
                if (isIndexHsl != value)
                {
                    isIndexHsl = value;
                    RaisePropertyChanged(() => IsIndexHsl);
                }
            }
        }

        public decimal Icjdx
        {
            get { return icjdx; }
            set
            {
                if (icjdx != value)
                {
                    icjdx = value;
                    RaisePropertyChanged(() => Icjdx);
                }
            }
        }

        #endregion

        #region StockList

        /// <summary>
        /// List display state: the check button starts hidden and the background starts white.
        /// </summary>
        private Visibility displayCheckButton = Visibility.Hidden;
        private Brush statusBackground = Brushes.White;

        public Visibility DisplayCheckButton
        {
            get { return displayCheckButton; }
            set
            {
                if (displayCheckButton != value)
                {
                    displayCheckButton = value;
                    RaisePropertyChanged(() => DisplayCheckButton);
                }
            }
        }

        public Brush StatusBackground
        {
            get { return statusBackground; }
            set
            {
                if (statusBackground != value)
                {
                    statusBackground = value;
                    RaisePropertyChanged(() => StatusBackground);
                }
            }
        }

        #endregion

        /// <summary>
        /// Looks up the menu name by table name through the base class each time it is read.
        /// </summary>
        public static string FromMenuName => DatabaseObject.GetFromMenuName(TABLE_NAME);
    }
}
