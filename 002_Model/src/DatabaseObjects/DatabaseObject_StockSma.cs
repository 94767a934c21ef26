/*
 * Holds one stock's row from the stock_sma table and the in-memory analysis state built around it.
 * Each column value is kept as a string through the base indexer, and typed properties parse it on
 * read and format it on write. Loading happens in one of three ways: loadByCode goes through the
 * base _load and then postLoad to attach the stock's daily records; GetPosts queries the day
 * records once per stock; GetPostForSql fetches all day records in one query and builds each
 * object by hand, keyed by code. The latest day in Days becomes LastDay, and a block of read-only
 * properties passes its figures through for display. SetTechnology and GetIndexAnalyzeDateForSma
 * then set boolean screening flags, which, like the Cjdx fields and UI properties, are never
 * registered as table columns.
 */
using Infrastructure;
using Infrastructure.Attribute;
using Microsoft.Practices.Prism.ViewModel;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Model.DatabaseObjects
{
    /// <summary>
    /// Persistent stock record plus screening state; only the columns registered in the constructor
    /// are stored, everything else lives only on the object.
    /// </summary>
    public class DatabaseObject_StockSma : DatabaseObject
    {
        #region 固定属性
        /// <summary>
        /// Read once when the type is initialised and passed both to the base constructor call and
        /// to the static count and query helpers.
        /// </summary>
        private static string CONNECTIONSTRING = Settings.DesktopDbName;
        public const string TABLE_NAME = "stock_sma";
        /// <summary>
        /// Key column of stock_sma; day records point back to it through stock_sma_day.stock_id,
        /// which postLoad and GetPosts filter on.
        /// </summary>
        private const string ID_FIELD = "stock_id";
        #endregion

        #region 常用属性

        //前复权
        public const string STATUS_Q = "前复权";
        //不复权
        public const string STATUS_B = "不复权";
        //后复权
        public const string STATUS_H = "后复权";

        /// <summary>
        /// These three are not registered with add, so they are never loaded or saved; they change
        /// only through their properties, mostly from the CjdxType setter.
        /// </summary>
        private int cjdxLow;
        private int cjdxMid;
        private int cjdxHigh;

        #endregion

        #region 表单字段

        /// <summary>
        /// 股票上每股赚了多少钱。扣除优先股息（但不扣除普通股息）提成后的每股盈余。是反映股份公司盈利水平的重要指标，一般来讲，每股盈余越大越好。
        /// </summary>
        [CnColumnName("每股收益")]
        public decimal Earnings
        {
            // Parses the stored string with decimal.Parse, so the column must hold a number; the
            // constructor default is an empty string, which is why GetPostForSql turns blank
            // columns into 0 before assigning.
            get
            {
                return decimal.Parse(this["earnings"]);
            }
            // Every stored-field setter follows the same pattern: compare text forms, store, raise
            // PropertyChanged, then set IsEdit so the base knows the row needs saving.
            set
            {
                // The comparison is on strings, so assigning a value whose text equals what is
                // stored does nothing, while 0 against the empty default still counts as a change.
                if (this["earnings"] != value.ToString())
                {
                    // The round trip through TryParse only decides between the value's own text
                    // and the fallback "0"; the stored form is whatever decimal.ToString produces.
                    this["earnings"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged(() => Earnings);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 权益比，指该股票持有人每股所持有的股票，
        /// </summary>
        [CnColumnName("权益比%")]
        public decimal QuanYiBi
        {
            get
            {
                // Same string-backed pattern as Earnings; a non-numeric stored value makes this
                // getter throw.
                return decimal.Parse(this["quan_yi_bi"]);
            }
            set
            {
                if (this["quan_yi_bi"] != value.ToString())
                {
                    // Falls back to "0" when the text form of the value cannot be parsed back.
                    this["quan_yi_bi"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged(() => QuanYiBi);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 净益率
        /// </summary>
        [CnColumnName("净益率%")]
        public decimal JingYiLv
        {
            get
            {
                // Same parse-on-read rule as Earnings.
                return decimal.Parse(this["jing_yi_lv"]);
            }
            set
            {
                if (this["jing_yi_lv"] != value.ToString())
                {
                    this["jing_yi_lv"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged(() => JingYiLv);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 毛利率
        /// </summary>
        [CnColumnName("毛利率%")]
        public decimal MaoLiLv
        {
            get
            {
                // Same parse-on-read rule as Earnings.
                return decimal.Parse(this["mao_li_lv"]);
            }
            set
            {
                if (this["mao_li_lv"] != value.ToString())
                {
                    this["mao_li_lv"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged(() => MaoLiLv);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 营业利润率
        /// </summary>
        [CnColumnName("营业利润率%")]
        public decimal YingYeLiRunLv
        {
            get
            {
                // Same parse-on-read rule as Earnings.
                return decimal.Parse(this["ying_ye_li_run_lv"]);
            }
            set
            {
                if (this["ying_ye_li_run_lv"] != value.ToString())
                {
                    this["ying_ye_li_run_lv"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged(() => YingYeLiRunLv);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 净利润率
        /// </summary>
        [CnColumnName("净利润率%")]
        public decimal JingLiRunLv
        {
            get
            {
                // Same parse-on-read rule as Earnings.
                return decimal.Parse(this["jing_li_run_lv"]);
            }
            set
            {
                if (this["jing_li_run_lv"] != value.ToString())
                {
                    this["jing_li_run_lv"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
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
            get
            {
                // Same parse-on-read rule as Earnings.
                return decimal.Parse(this["tiao_zheng_jing_zi"]);
            }
            set
            {
                if (this["tiao_zheng_jing_zi"] != value.ToString())
                {
                    this["tiao_zheng_jing_zi"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged(() => TiaoZhengJingZi);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 指位于证券交易所上市交易可以进行正常买卖的股份；流通股本一般指A股（个人投资者买卖的股份）数量。其股权证停止流通的期间是半年；半年后上市方可在股市流通。亿股
        /// </summary>
        [CnColumnName("流通股(亿)")]
        public double Currency
        {
            get
            {
                // Read as double although the constructor registers the column as "decimal"; the
                // stored text is parsed with double.Parse.
                return double.Parse(this["currency"]);
            }
            set
            {
                if (this["currency"] != value.ToString())
                {
                    // Stores double.ToString's text, falling back to "0" when it does not parse
                    // back.
                    this["currency"] = double.TryParse(value.ToString(), out _checkdouble) ? value.ToString() : "0";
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
            get
            {
                // DateTime.Parse reads the stored text, which the constructor seeds with
                // DateHelper.MinValue in the same fixed format, so a fresh object reads back
                // without throwing.
                return DateTime.Parse(this["shangshi_riqi"]);
            }
            set
            {
                // The stored text is always in "yyyy-MM-dd HH:mm:ss" form, so the new value is
                // formatted the same way before comparing; fractional seconds are dropped and
                // never count as a change.
                if (this["shangshi_riqi"] != value.ToString("yyyy-MM-dd HH:mm:ss"))
                {
                    // On a failed round trip the fallback is the fixed text "1970-01-01 00:00:00",
                    // not the DateHelper.MinValue default the constructor uses.
                    this["shangshi_riqi"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";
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
            get
            {
                // Same fixed-format storage as ShangShiRiQi.
                return DateTime.Parse(this["finance_riqi"]);
            }
            set
            {
                if (this["finance_riqi"] != value.ToString("yyyy-MM-dd HH:mm:ss"))
                {
                    // Same fallback text as ShangShiRiQi when the round trip fails.
                    this["finance_riqi"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";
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
            get
            {
                // Returned as stored, with no parsing; GetPostForSql copies the raw column text
                // in.
                return this["risk_warning"];
            }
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
        /// 是否基本
        /// </summary>
        [CnColumnName("基本")]
        public int IsBasic
        {
            get
            {
                // Parsed with int.Parse, so the empty constructor default has to be replaced
                // before reading.
                return int.Parse(this["is_basic"]);
            }
            set
            {
                if (this["is_basic"] != value.ToString())
                {
                    // Falls back to "0" if the value's text does not parse back as an int.
                    this["is_basic"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0";
                    RaisePropertyChanged(() => IsBasic);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 是否技术
        /// </summary>
        [CnColumnName("技术")]
        public int IsTechnology
        {
            get
            {
                // Same int handling as IsBasic.
                return int.Parse(this["is_technology"]);
            }
            set
            {
                if (this["is_technology"] != value.ToString())
                {
                    this["is_technology"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0";
                    RaisePropertyChanged(() => IsTechnology);
                    IsEdit = true;
                }
            }
        }

        #endregion

        #region WhereCondition
        /// <summary>
        /// 代码
        /// </summary>
        [CnColumnName("代码")]
        public string Code
        {
            // Code is what loadByCode searches on and what GetPostForSql uses as its dictionary
            // key, so it must be unique among the rows returned.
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
            // Stored as given; no trimming or validation.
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
            // Stored as given, like Name.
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
            get
            {
                // Same decimal parse-on-read rule as Earnings.
                return decimal.Parse(this["clean_profit"]);
            }
            set
            {
                if (this["clean_profit"] != value.ToString())
                {
                    this["clean_profit"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged(() => CleanProfit);
                    IsEdit = true;
                }
            }
        }
        /// <summary>
        /// 扣非净利润同比
        /// </summary>
        [CnColumnName("利润同比")]
        public decimal CleanProfitCompare
        {
            get
            {
                // Same decimal parse-on-read rule as Earnings.
                return decimal.Parse(this["clean_profit_compare"]);
            }
            set
            {
                if (this["clean_profit_compare"] != value.ToString())
                {
                    this["clean_profit_compare"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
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
            get
            {
                // Same decimal parse-on-read rule as Earnings.
                return decimal.Parse(this["investment_income"]);
            }
            set
            {
                if (this["investment_income"] != value.ToString())
                {
                    this["investment_income"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged(() => InvestmentIncome);
                    IsEdit = true;
                }
            }
        }

        /// <summary>
        /// 收入同比，收入进行比较
        /// </summary>
        [CnColumnName("收入同比")]
        public decimal IncomeCompare
        {
            get
            {
                // Same decimal parse-on-read rule as Earnings.
                return decimal.Parse(this["income_compare"]);
            }
            set
            {
                if (this["income_compare"] != value.ToString())
                {
                    this["income_compare"] = decimal.TryParse(value.ToString(), out _checkdecimal) ? value.ToString() : "0";
                    RaisePropertyChanged(() => IncomeCompare);
                    IsEdit = true;
                }
            }
        }


        #endregion

        #region WhereConditionBySelect

        /// <summary>
        /// 定义当前状态
        /// </summary>
        public string FuQuanStatus
        {
            // Always returns STATUS_Q regardless of anything else on the object; nothing in this
            // class switches it to STATUS_B or STATUS_H.
            get
            {
                return STATUS_Q;
            }
        }

        /// <summary>
        /// 历史数据集合
        /// </summary>
        private List<DatabaseObject_StockSmaDay> days = new List<DatabaseObject_StockSmaDay>();
        /// <summary>
        /// The stock's daily records, filled by postLoad, GetPosts or GetPostForSql; LastDay is
        /// taken from its last element, so order matters.
        /// </summary>
        public List<DatabaseObject_StockSmaDay> Days
        {
            get
            {
                return this.days;
            }

            set
            {
                // Compares references, so changing items inside the same list raises no
                // notification; only assigning a different list does.
                if (this.days != value)
                {
                    this.days = value;
                    RaisePropertyChanged(() => Days);
                }
            }
        }

        /// <summary>
        /// Starts as an empty day object so the pass-through properties below can be read before
        /// any history is attached, instead of failing on null.
        /// </summary>
        private DatabaseObject_StockSmaDay lastDay = new DatabaseObject_StockSmaDay();

        /// <summary>
        /// Set by the loading code to the last element of Days; when Days is empty it stays at the
        /// initial empty day object.
        /// </summary>
        public DatabaseObject_StockSmaDay LastDay
        {
            get
            {
                return this.lastDay;
            }

            set
            {
                // Reference comparison, like Days.
                if (this.lastDay != value)
                {
                    this.lastDay = value;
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
            // All properties from here to MaxVolumePrice are read-only views of LastDay, so they
            // change only when LastDay is replaced or its fields are updated.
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
        /// Sma低位
        /// </summary>
        [CnColumnName("Sma")]
        public int SmaLow
        {
            // Comes from the day record as is; nothing in this class calculates it.
            get { return LastDay.SmaLow; }
        }
        /// <summary>
        /// 涨幅%
        /// </summary>
        [CnColumnName("涨幅%")]
        public decimal QuotesChange
        {
            // This value is recalculated on LastDay by postLoad and GetPostForSql whenever the
            // previous close is positive; for example, a close of 11 after 10 gives (11 - 10) / 10
            // * 100 = 10.
            get { return LastDay.QuotesChange; }
        }
        /// <summary>
        /// CYQ%
        /// </summary>
        [CnColumnName("CYQ%")]
        public double Cyq
        {
            // SetTechnology compares this against 5-point Cyq bands built from a group's days.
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
            // SetTechnology matches this label against the labels recorded for the stock's
            // MaxVolumePriceProportion band.
            get { return LastDay.MaxVolumePriceRange; }
        }
        /// <summary>
        /// 峰量比%
        /// </summary>
        [CnColumnName("峰量比%")]
        public int MaxVolumePriceProportion
        {
            // Integer percentage that SetTechnology bins into bands of width 5.
            get { return LastDay.MaxVolumePriceProportion; }
        }
        /// <summary>
        /// 价位
        /// </summary>
        [CnColumnName("价位")]
        public string ClosePriceRange
        {
            // SetTechnology matches this label against the labels recorded for the stock's
            // ClosePriceProportion band.
            get { return LastDay.ClosePriceRange; }
        }
        /// <summary>
        /// 价量比%
        /// </summary>
        [CnColumnName("价量比%")]
        public int ClosePriceProportion
        {
            // Integer percentage that SetTechnology bins the same way as MaxVolumePriceProportion.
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
        /// 成交低
        /// </summary>
        [CnColumnName("Cjdx低位")]
        public int CjdxLow
        {
            get
            {
                // In-memory only; the CjdxType setter sets it to 1 when the type is Low.
                return this.cjdxLow;
            }

            set
            {
                // Unlike stored fields, this setter does not set IsEdit, since the value is not a
                // table column.
                if (this.cjdxLow != value)
                {
                    this.cjdxLow = value;
                    RaisePropertyChanged(() => CjdxLow);
                }
            }
        }
        /// <summary>
        /// 成交中
        /// </summary>
        [CnColumnName("Cjdx中位")]
        public int CjdxMid
        {
            get
            {
                // Set to 1 by the CjdxType setter when the type is Mid.
                return this.cjdxMid;
            }

            set
            {
                if (this.cjdxMid != value)
                {
                    this.cjdxMid = value;
                    RaisePropertyChanged(() => CjdxMid);
                }
            }
        }
        /// <summary>
        /// 成交高
        /// </summary>
        [CnColumnName("Cjdx高位")]
        public int CjdxHigh
        {
            get
            {
                // Set to 1 by the CjdxType setter when the type is High.
                return this.cjdxHigh;
            }

            set
            {
                if (this.cjdxHigh != value)
                {
                    this.cjdxHigh = value;
                    RaisePropertyChanged(() => CjdxHigh);
                }
            }
        }

        #endregion

        #region WhatConstructor
        /// <summary>
        /// Registers every stored column with its type and default; only these names exist for the
        /// indexer and the base load and save code.
        /// </summary>
        public DatabaseObject_StockSma()
        {
            // Must run before the add calls so the base knows the connection, table and key column
            // they belong to.
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            add("code", "chr", "");
            add("name", "chr", "");
            add("industry", "chr", "");
            // Numeric columns start as empty strings, so their getters cannot be read until a
            // value is assigned or loaded.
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
            // Date columns start as DateHelper.MinValue in the same fixed format the setters
            // write, keeping the text comparison in the setters consistent.
            add("shangshi_riqi", "datetime", DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
            add("finance_riqi", "datetime", DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
            add("risk_warning", "text", "");
            add("is_basic", "int", "");
            add("is_technology", "int", "");
        }
        #endregion

        #region 工作方法

        /// <summary>
        /// load by code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public bool loadByCode(string code)
        {
            // The code is trimmed before both the emptiness check and the query, so " 600000 " and
            // "600000" find the same row.
            string __code = code.Trim();
            if (StringHelper.IsNullOrWhiteSpace(__code))
            {
                // A blank code returns false without touching the database.
                return false;
            }

            // Single quotes are doubled so a quote inside the code stays part of the string
            // literal; for example, a'b is sent as 'a''b'.
            string __sql = string.Format("Select * from {0} where code = '{1}'", _table, __code.Replace("'", "''"));
            // The result of _load is returned as is.
            return _load(__sql);
        }

        #endregion

        #region 过滤器
        /// <summary>
        /// The insert and update hooks do no work and return true.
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
        /// Deletes every attached day record before the stock itself is removed, so only the days
        /// currently in Days are removed; an object whose Days was never loaded deletes none.
        /// </summary>
        protected override bool preDelete()
        {
            foreach (DatabaseObject_StockSmaDay item in Days)
            {
                // Each day is deleted through its own delete call with true as its argument.
                item.delete(true);
            }
            return true;
        }
        /// <summary>
        /// Runs after the base load and attaches the stock's history using the loaded key from
        /// GetId.
        /// </summary>
        protected override bool postLoad()
        {
            // Queries stock_sma_day for rows whose stock_id equals this stock's key and keeps the
            // values of the returned dictionary in their enumeration order.
            Days = Enumerable.ToList(DatabaseObject_StockSmaDay.GetPosts(new Dictionary<string, List<string>>() {
                { "where", new List<string>() { "stock_sma_day.stock_id=" + GetId }
                } }).Values);

            // With no days, LastDay keeps whatever it held before, which on a new object is the
            // empty default day.
            if (Days.Count > 0)
            {
                // The last record in the order GetPosts returned them is treated as the latest
                // trading day.
                LastDay = Days.LastOrDefault();

                // The previous close must be positive to divide by it; otherwise QuotesChange
                // keeps the value the day record already had.
                if (LastDay.StockBeforeClose > 0)
                {
                    // Overwrites QuotesChange on the day object itself, so the value shown through
                    // this stock's QuotesChange property is this recalculated one.
                    LastDay.QuotesChange = (LastDay.StockClose - LastDay.StockBeforeClose) / LastDay.StockBeforeClose * 100;
                }
            }

            return true;
        }

        #endregion

        #region 产生数据
        /// <summary>
        /// Counts matching rows through the base helper with this table's connection, name and key;
        /// no day records are touched.
        /// </summary>
        public static long GetPostsCount(Dictionary<string, List<string>> options)
        {
            return _GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

        }
        /// <summary>
        /// Loads stocks through the base query and builder, then runs one day-record query per
        /// stock.
        /// </summary>
        public static Dictionary<long, DatabaseObject_StockSma> GetPosts(Dictionary<string, List<string>> options)
        {
            // Adds the ordering to the caller's dictionary: the caller must not already have an
            // "order" key, since Dictionary.Add throws on a duplicate key, and the key stays in
            // the dictionary after the call.
            options.Add("order", new List<string>() { TABLE_NAME + ".stock_id ASC" });
            IList<Dictionary<string, string>> Objects = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            Dictionary<long, DatabaseObject_StockSma> Collection = new Dictionary<long, DatabaseObject_StockSma>();
            // BuildMultiple is told the type by its full name and returns objects keyed by id,
            // which are cast back to this type.
            foreach (KeyValuePair<long, object> item in BuildMultiple(typeof(DatabaseObject_StockSma).ToString(), Objects))
            {
                Collection.Add(item.Key, (DatabaseObject_StockSma)item.Value);
            }

            // Returns early so no day queries run when nothing matched.
            if (Collection.Count == 0)
            {
                return new Dictionary<long, DatabaseObject_StockSma>();
            }

            // Running counter that numbers the stocks from 1 in the order the dictionary
            // enumerates them.
            long test = 1;
            //获取历史数据
            foreach (KeyValuePair<long, DatabaseObject_StockSma> item in Collection)
            {
                // Unlike postLoad, this only sets Days and does not set LastDay or recalculate
                // QuotesChange, so the pass-through properties still read the default empty day.
                Collection[item.Key].Days = Enumerable.ToList(DatabaseObject_StockSmaDay.GetPosts(new Dictionary<string, List<string>>() {
                    { "where", new List<string>() { "stock_sma_day.stock_id=" + item.Key }
                    } }).Values);
                // IsIndex gets 1, 2, 3 and so on, following stock_id ascending as ordered by the
                // query.
                Collection[item.Key].IsIndex = test;
                test++;
            }
            return Collection;
        }
        /// <summary>
        /// 获取本地数据，使用纯Sql进行
        /// </summary>
        /// <param name="options_where"></param>
        /// <param name="options_limit"></param>
        /// <returns></returns>
        public static Dictionary<string, DatabaseObject_StockSma> GetPostForSql(List<string> options_where, List<string> options_limit, int dayInterval = 1)
        {
            // The caller's where and limit lists are used as given; the order is fixed to stock_id
            // ascending.
            Dictionary<string, List<string>> options = new Dictionary<string, List<string>>() {
                    { "where", options_where },
                    { "limit", options_limit },
                    { "order", new List<string>() { TABLE_NAME + ".stock_id ASC" } }
                };
            // Only the SQL text is built by the base helper; the query itself runs through
            // GetSqlData and returns rows as column-name-to-string dictionaries.
            string __sql = _GetBaseQueryString(options, TABLE_NAME, ID_FIELD);
            List<Dictionary<string, string>> Objects = DatabaseObject.GetSqlData(Settings.DesktopDbName, TABLE_NAME, __sql);
            Dictionary<string, DatabaseObject_StockSma> Collection = new Dictionary<string, DatabaseObject_StockSma>();
            // Day records are only fetched when at least one stock row came back; an empty result
            // returns an empty dictionary.
            if (Objects.Count > 0)
            {
                //获取历史数据
                Dictionary<long, List<DatabaseObject_StockSmaDay>> dayCollection = DatabaseObject_StockSmaDay.GetPostForSql(new List<string>(), dayInterval);


                // Day records were fetched once above with no where filter and keyed by stock id,
                // so each stock picks up its own list from that dictionary instead of running a
                // query per stock.
                for (int i = 0; i < Objects.Count; i++)
                {
                    // Each row becomes a new object whose values go through the property setters,
                    // so each assignment raises PropertyChanged and marks the object edited in the
                    // same way as any other setter call.
                    DatabaseObject_StockSma new_item = new DatabaseObject_StockSma();
                    // Numbered from the row position, so a skipped duplicate leaves a gap in the
                    // numbering.
                    new_item.IsIndex = (i + 1);
                    // A blank key column becomes 0.
                    new_item.TmpId = StringHelper.IsNullOrWhiteSpace(Objects[i][ID_FIELD]) ? 0 : long.Parse(Objects[i][ID_FIELD]);
                    new_item.Code = Objects[i]["code"];
                    // The collection is keyed by code, so only the first row with a given code is
                    // kept.
                    if (Collection.Keys.Contains(new_item.Code))
                    {
                        // Shows a blocking message box naming the id and code of the repeated row,
                        // then skips the rest of that row.
                        MessageBox.Show("Stock代码重复:" + new_item.GetId + " | " + new_item.Code + " | ", "错误信息");
                        continue;
                    }
                    new_item.Name = Objects[i]["name"];
                    new_item.Industry = Objects[i]["industry"];
                    // Every numeric column follows this rule: blank text becomes 0 and anything
                    // else must parse, or the call throws.
                    new_item.CleanProfit = StringHelper.IsNullOrWhiteSpace(Objects[i]["clean_profit"]) ? 0 : decimal.Parse(Objects[i]["clean_profit"]);
                    new_item.CleanProfitCompare = StringHelper.IsNullOrWhiteSpace(Objects[i]["clean_profit_compare"]) ? 0 : decimal.Parse(Objects[i]["clean_profit_compare"]);
                    new_item.InvestmentIncome = StringHelper.IsNullOrWhiteSpace(Objects[i]["investment_income"]) ? 0 : decimal.Parse(Objects[i]["investment_income"]);
                    new_item.IncomeCompare = StringHelper.IsNullOrWhiteSpace(Objects[i]["income_compare"]) ? 0 : decimal.Parse(Objects[i]["income_compare"]);
                    new_item.Earnings = StringHelper.IsNullOrWhiteSpace(Objects[i]["earnings"]) ? 0 : decimal.Parse(Objects[i]["earnings"]);
                    new_item.QuanYiBi = StringHelper.IsNullOrWhiteSpace(Objects[i]["quan_yi_bi"]) ? 0 : decimal.Parse(Objects[i]["quan_yi_bi"]);
                    new_item.JingYiLv = StringHelper.IsNullOrWhiteSpace(Objects[i]["jing_yi_lv"]) ? 0 : decimal.Parse(Objects[i]["jing_yi_lv"]);
                    new_item.MaoLiLv = StringHelper.IsNullOrWhiteSpace(Objects[i]["mao_li_lv"]) ? 0 : decimal.Parse(Objects[i]["mao_li_lv"]);
                    new_item.YingYeLiRunLv = StringHelper.IsNullOrWhiteSpace(Objects[i]["ying_ye_li_run_lv"]) ? 0 : decimal.Parse(Objects[i]["ying_ye_li_run_lv"]);
                    new_item.JingLiRunLv = StringHelper.IsNullOrWhiteSpace(Objects[i]["jing_li_run_lv"]) ? 0 : decimal.Parse(Objects[i]["jing_li_run_lv"]);
                    new_item.TiaoZhengJingZi = StringHelper.IsNullOrWhiteSpace(Objects[i]["tiao_zheng_jing_zi"]) ? 0 : decimal.Parse(Objects[i]["tiao_zheng_jing_zi"]);
                    // Currency is parsed as a double to match its property type.
                    new_item.Currency = StringHelper.IsNullOrWhiteSpace(Objects[i]["currency"]) ? 0 : double.Parse(Objects[i]["currency"]);
                    // Dates are converted with Convert.ToDateTime, with no blank check like the
                    // numeric columns have.
                    new_item.ShangShiRiQi = Convert.ToDateTime(Objects[i]["shangshi_riqi"]);
                    new_item.FinanceRiqi = Convert.ToDateTime(Objects[i]["finance_riqi"]);
                    new_item.RiskWarning = Objects[i]["risk_warning"];
                    new_item.IsBasic = StringHelper.IsNullOrWhiteSpace(Objects[i]["is_basic"]) ? 0 : int.Parse(Objects[i]["is_basic"]);
                    new_item.IsTechnology = StringHelper.IsNullOrWhiteSpace(Objects[i]["is_technology"]) ? 0 : int.Parse(Objects[i]["is_technology"]);

                    // Stocks with no entry in the day dictionary keep an empty Days list.
                    if (dayCollection.Keys.Contains(new_item.GetId))
                    {
                        // The day objects are shared with the day dictionary; they are added, not
                        // copied.
                        new_item.Days.AddRange(dayCollection[new_item.GetId]);
                    }

                    // Same LastDay and QuotesChange step as postLoad, repeated here because this
                    // path does not go through the base load.
                    if (new_item.Days.Count > 0)
                    {
                        new_item.LastDay = new_item.Days.LastOrDefault();

                        if (new_item.LastDay.StockBeforeClose > 0)
                        {
                            // For example, a previous close of 8 and a close of 7.6 give (7.6 - 8)
                            // / 8 * 100 = -5.
                            new_item.LastDay.QuotesChange = (new_item.LastDay.StockClose - new_item.LastDay.StockBeforeClose) / new_item.LastDay.StockBeforeClose * 100;
                        }
                    }

                    // Keyed by code, unlike GetPosts, which keys by id.
                    Collection.Add(new_item.Code, new_item);
                }
            }
            return Collection;
        }

        /// <summary>
        /// 股票筛选技术
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="group"></param>
        public static void SetTechnology(DatabaseObject_StockSma stock, KeyValuePair<ShortType, List<DatabaseObject_StockSmaDay>> group, int analysisDayNumber, int shortQuotes, int cyqRatio)
        {
            // All three flags are cleared first, so an empty group or an unhandled
            // analysisDayNumber leaves them all false.
            stock.IsMaxCyq = false;
            stock.IsCloseCyq = false;
            stock.IsCyq = false;

            // Builds band statistics from the group's days, then tests this stock's latest values
            // against them.
            if (group.Value.Count > 0)
            {
                List<DatabaseObject_StockSmaDay> groupDays = new List<DatabaseObject_StockSmaDay>();
                // The group's list is copied into groupDays, so the filters below never touch the
                // caller's list.
                groupDays.AddRange(group.Value);

                // 峰位集合
                Dictionary<KeyValuePair<int, int>, List<string>> maxRanges = new Dictionary<KeyValuePair<int, int>, List<string>>();
                // 价位
                Dictionary<KeyValuePair<int, int>, List<string>> closeRanges = new Dictionary<KeyValuePair<int, int>, List<string>>();
                // CYQ比例
                List<KeyValuePair<int, int>> _cyqRatio = new List<KeyValuePair<int, int>>();

                // These four lists are rebuilt for every band; only maxRanges, closeRanges and
                // _cyqRatio keep results across bands.
                List<DatabaseObject_StockSmaDay> maxVolumeBandDays = new List<DatabaseObject_StockSmaDay>();
                List<DatabaseObject_StockSmaDay> closeBandDays = new List<DatabaseObject_StockSmaDay>();
                List<DatabaseObject_StockSmaDay> cyqBandDays = new List<DatabaseObject_StockSmaDay>();
                List<DatabaseObject_StockSmaDay> risingDays = new List<DatabaseObject_StockSmaDay>();

                // Walks 20 half-open bands of width 5: [0,5), [5,10), up to [95,100).
                for (int a = 0, b = 5; b <= 100; a += 5, b += 5)
                {
                    // A day falls into at most one band per measure because the bands do not
                    // overlap.
                    maxVolumeBandDays = Enumerable.ToList(Enumerable.Where(groupDays, w => (w.MaxVolumePriceProportion >= a && w.MaxVolumePriceProportion < b)));
                    closeBandDays = Enumerable.ToList(Enumerable.Where(groupDays, w => (w.ClosePriceProportion >= a && w.ClosePriceProportion < b)));
                    // Cyq is a double, so a value such as 4.9 lands in [0,5) and 5.0 in [5,10).
                    cyqBandDays = Enumerable.ToList(Enumerable.Where(groupDays, w => (w.Cyq >= a && w.Cyq < b)));
                    // The analysis length picks which forward change is tested: ShortChange10, 15
                    // or 20; any other number skips all checks, so nothing is recorded and every
                    // flag stays false.
                    switch (analysisDayNumber)
                    {
                        case 10:
                            // A band needs at least two days before it is judged, so a single day
                            // can never qualify a band on its own.
                            if (maxVolumeBandDays.Count >= 2)
                            {
                                // A day counts as rising when its 10-day change is at least
                                // shortQuotes.
                                risingDays = Enumerable.ToList(Enumerable.Where(maxVolumeBandDays, w => (w.ShortChange10 >= shortQuotes)));
                                // The share is an integer percentage, truncated; for example, 2
                                // rising out of 3 gives 200 / 3 = 66, which passes a cyqRatio of
                                // 60 but not 70. The same cyqRatio threshold applies to all three
                                // measures.
                                if (risingDays.Count * 100 / maxVolumeBandDays.Count >= cyqRatio)
                                {
                                    // Records the band together with the distinct
                                    // MaxVolumePriceRange labels of its rising days; the stock
                                    // later matches only if its own label is one of them.
                                    maxRanges.Add(new KeyValuePair<int, int>(a, b), Enumerable.ToList(Enumerable.Select(Enumerable.GroupBy(risingDays, g => g.MaxVolumePriceRange), s => s.Key)));
                                }
                            }

                            if (closeBandDays.Count >= 2)
                            {
                                // This reuses risingDays. Each check overwrites it, so the
                                // three checks are independent of each other.
                                risingDays = Enumerable.ToList(Enumerable.Where(closeBandDays, w => (w.ShortChange10 >= shortQuotes)));
                                if (risingDays.Count * 100 / closeBandDays.Count >= cyqRatio)
                                {
                                    // Same as the volume peak check, but records the distinct
                                    // ClosePriceRange labels of the rising days.
                                    closeRanges.Add(new KeyValuePair<int, int>(a, b), Enumerable.ToList(Enumerable.Select(Enumerable.GroupBy(risingDays, g => g.ClosePriceRange), s => s.Key)));
                                }
                            }

                            if (cyqBandDays.Count >= 2)
                            {
                                risingDays = Enumerable.ToList(Enumerable.Where(cyqBandDays, w => (w.ShortChange10 >= shortQuotes)));
                                if (risingDays.Count * 100 / cyqBandDays.Count >= cyqRatio)
                                {
                                    // For Cyq only the band itself is recorded, with no label to
                                    // match.
                                    _cyqRatio.Add(new KeyValuePair<int, int>(a, b));
                                }
                            }
                            break;
                        // Same three checks as the 10-day case, using ShortChange15.
                        case 15:
                            if (maxVolumeBandDays.Count >= 2)
                            {
                                risingDays = Enumerable.ToList(Enumerable.Where(maxVolumeBandDays, w => (w.ShortChange15 >= shortQuotes)));
                                if (risingDays.Count * 100 / maxVolumeBandDays.Count >= cyqRatio)
                                {
                                    maxRanges.Add(new KeyValuePair<int, int>(a, b), Enumerable.ToList(Enumerable.Select(Enumerable.GroupBy(risingDays, g => g.MaxVolumePriceRange), s => s.Key)));
                                }
                            }

                            if (closeBandDays.Count >= 2)
                            {
                                risingDays = Enumerable.ToList(Enumerable.Where(closeBandDays, w => (w.ShortChange15 >= shortQuotes)));
                                if (risingDays.Count * 100 / closeBandDays.Count >= cyqRatio)
                                {
                                    closeRanges.Add(new KeyValuePair<int, int>(a, b), Enumerable.ToList(Enumerable.Select(Enumerable.GroupBy(risingDays, g => g.ClosePriceRange), s => s.Key)));
                                }
                            }

                            if (cyqBandDays.Count >= 2)
                            {
                                risingDays = Enumerable.ToList(Enumerable.Where(cyqBandDays, w => (w.ShortChange15 >= shortQuotes)));
                                if (risingDays.Count * 100 / cyqBandDays.Count >= cyqRatio)
                                {
                                    _cyqRatio.Add(new KeyValuePair<int, int>(a, b));
                                }
                            }
                            break;
                        // Same three checks again, using ShortChange20.
                        case 20:
                            if (maxVolumeBandDays.Count >= 2)
                            {
                                risingDays = Enumerable.ToList(Enumerable.Where(maxVolumeBandDays, w => (w.ShortChange20 >= shortQuotes)));
                                if (risingDays.Count * 100 / maxVolumeBandDays.Count >= cyqRatio)
                                {
                                    maxRanges.Add(new KeyValuePair<int, int>(a, b), Enumerable.ToList(Enumerable.Select(Enumerable.GroupBy(risingDays, g => g.MaxVolumePriceRange), s => s.Key)));
                                }
                            }

                            if (closeBandDays.Count >= 2)
                            {
                                risingDays = Enumerable.ToList(Enumerable.Where(closeBandDays, w => (w.ShortChange20 >= shortQuotes)));
                                if (risingDays.Count * 100 / closeBandDays.Count >= cyqRatio)
                                {
                                    closeRanges.Add(new KeyValuePair<int, int>(a, b), Enumerable.ToList(Enumerable.Select(Enumerable.GroupBy(risingDays, g => g.ClosePriceRange), s => s.Key)));
                                }
                            }

                            if (cyqBandDays.Count >= 2)
                            {
                                risingDays = Enumerable.ToList(Enumerable.Where(cyqBandDays, w => (w.ShortChange20 >= shortQuotes)));
                                if (risingDays.Count * 100 / cyqBandDays.Count >= cyqRatio)
                                {
                                    _cyqRatio.Add(new KeyValuePair<int, int>(a, b));
                                }
                            }
                            break;
                    }
                }

                // start trails a by 5, so each pass tests the same [start, a) band that the first
                // loop built.
                int start = 0;
                for (int a = 5; a <= 100; a += 5)
                {
                    // The upper bound here is exclusive (< a), as in the binning above. A value on
                    // a boundary, such as 10, is tested against 10–15 only, and a value of 100
                    // matches no bin.
                    if (stock.MaxVolumePriceProportion >= start && stock.MaxVolumePriceProportion < a && maxRanges.Keys.Contains(new KeyValuePair<int, int>(start, a)) && maxRanges[new KeyValuePair<int, int>(start, a)].Contains(stock.MaxVolumePriceRange))
                    {
                        // Needs both the stock's proportion in a recorded band and its peak-range
                        // label among that band's labels; for example, proportion 37 with label X
                        // qualifies only if [35,40) was recorded with X.
                        stock.IsMaxCyq = true;
                    }
                    // Same two-part test for the close-price proportion and its range label.
                    if (stock.ClosePriceProportion >= start && stock.ClosePriceProportion < a && closeRanges.Keys.Contains(new KeyValuePair<int, int>(start, a)) && closeRanges[new KeyValuePair<int, int>(start, a)].Contains(stock.ClosePriceRange))
                    {
                        stock.IsCloseCyq = true;
                    }
                    // Cyq needs only its band to be recorded.
                    if (stock.Cyq >= start && stock.Cyq < a && _cyqRatio.Contains(new KeyValuePair<int, int>(start, a)))
                    {
                        stock.IsCyq = true;
                    }
                    // Since the bands do not overlap, each flag can be set in at most one pass.
                    start += 5;
                }

            }
        }
        #endregion

        #region index 技术分析

        /// <summary>
        /// Screening flags from here down are in-memory only; their setters raise PropertyChanged
        /// but do not set IsEdit.
        /// </summary>
        private bool isMaxCyq;
        public bool IsMaxCyq
        {
            get
            {
                return this.isMaxCyq;
            }

            set
            {
                if (this.isMaxCyq != value)
                {
                    this.isMaxCyq = value;
                    RaisePropertyChanged(() => IsMaxCyq);
                }
            }
        }

        private bool isCloseCyq;
        public bool IsCloseCyq
        {
            get
            {
                return this.isCloseCyq;
            }

            set
            {
                if (this.isCloseCyq != value)
                {
                    this.isCloseCyq = value;
                    RaisePropertyChanged(() => IsCloseCyq);
                }
            }
        }
        private bool isCyq;
        public bool IsCyq
        {
            get
            {
                return this.isCyq;
            }

            set
            {
                if (this.isCyq != value)
                {
                    this.isCyq = value;
                    RaisePropertyChanged(() => IsCyq);
                }
            }
        }
        /// <summary>
        /// Set by GetIndexAnalyzeDateForSma, first from CalculateCjdx and then possibly from its
        /// fallback rule.
        /// </summary>
        private bool isCjdx;
        /// <summary>
        /// 成交对象
        /// </summary>
        public bool IsCjdx
        {
            get
            {
                return this.isCjdx;
            }

            set
            {
                if (this.isCjdx != value)
                {
                    this.isCjdx = value;
                    RaisePropertyChanged(() => IsCjdx);
                }
            }
        }
        /// <summary>
        /// Set from CalculateHsl, which receives the IsCjdx result.
        /// </summary>
        private bool isHsl;
        /// <summary>
        /// 换手对象
        /// </summary>
        public bool IsHsl
        {
            get
            {
                return this.isHsl;
            }

            set
            {
                if (this.isHsl != value)
                {
                    this.isHsl = value;
                    RaisePropertyChanged(() => IsHsl);
                }
            }
        }
        /// <summary>
        /// Set from CalculateCompareSmaForRegion, with a fallback rule applied when that returns
        /// false.
        /// </summary>
        private bool isSma;
        /// <summary>
        /// SMA对象
        /// </summary>
        public bool IsSma
        {
            get
            {
                return this.isSma;
            }

            set
            {
                if (this.isSma != value)
                {
                    this.isSma = value;
                    RaisePropertyChanged(() => IsSma);
                }
            }
        }
        /// <summary>
        /// Set from CalculateKdj, with a fallback based on kdjCount.
        /// </summary>
        private bool isKdj;
        /// <summary>
        /// Kdj对象
        /// </summary>
        public bool IsKdj
        {
            get
            {
                return this.isKdj;
            }

            set
            {
                if (this.isKdj != value)
                {
                    this.isKdj = value;
                    RaisePropertyChanged(() => IsKdj);
                }
            }
        }
        /// <summary>
        /// Holds the result of CalculateAverageCjdx for the index object.
        /// </summary>
        private decimal cjdx;
        /// <summary>
        /// 成交对象
        /// </summary>
        public decimal Cjdx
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
                    RaisePropertyChanged(() => Cjdx);
                }
            }
        }
        /// <summary>
        /// Not assigned anywhere in this class.
        /// </summary>
        private bool isIndexSma;
        /// <summary>
        /// 全等为同一区域空间
        /// </summary>
        public bool IsIndexSma
        {
            get
            {
                return isIndexSma;
            }

            set
            {
                if (isIndexSma != value)
                {
                    isIndexSma = value;
                    RaisePropertyChanged(() => IsIndexSma);
                }
            }
        }
        private bool isIndexCjdx;
        /// <summary>
        /// 同区域
        /// </summary>
        public bool IsIndexCjdx
        {
            get
            {
                return isIndexCjdx;
            }

            set
            {
                if (isIndexCjdx != value)
                {
                    isIndexCjdx = value;
                    RaisePropertyChanged(() => IsIndexCjdx);
                }
            }
        }
        private bool isIndexKdj;
        /// <summary>
        /// 同区域
        /// </summary>
        public bool IsIndexKdj
        {
            get
            {
                return isIndexKdj;
            }

            set
            {
                if (isIndexKdj != value)
                {
                    isIndexKdj = value;
                    RaisePropertyChanged(() => IsIndexKdj);
                }
            }
        }
        private bool isIndexHsl;
        /// <summary>
        /// 同区域
        /// </summary>
        public bool IsIndexHsl
        {
            get
            {
                return isIndexHsl;
            }

            set
            {
                if (isIndexHsl != value)
                {
                    isIndexHsl = value;
                    RaisePropertyChanged(() => IsIndexHsl);
                }
            }
        }

        /// <summary>
        /// Not assigned anywhere in this class.
        /// </summary>
        private decimal icjdx;
        /// <summary>
        /// 指数成交额
        /// </summary>
        public decimal Icjdx
        {
            get
            {
                return icjdx;
            }

            set
            {
                if (icjdx != value)
                {
                    icjdx = value;
                    RaisePropertyChanged(() => Icjdx);
                }
            }
        }

        /// <summary>
        /// Starts at High, so a new object reports High until assigned.
        /// </summary>
        private ShortType cjdxType = ShortType.High;
        /// <summary>
        /// 表示当前成交量在什么位置
        /// </summary>
        public ShortType CjdxType
        {
            get
            {
                return cjdxType;
            }

            // No equality check: every assignment raises PropertyChanged and runs the switch
            // again.
            set
            {
                cjdxType = value;
                RaisePropertyChanged(() => CjdxType);

                // Sets the matching Cjdx field to 1 but never clears the others; for example,
                // assigning Low and then High leaves both CjdxLow and CjdxHigh at 1.
                switch (cjdxType)
                {
                    case ShortType.Low: CjdxLow = 1; break;
                    case ShortType.Mid: CjdxMid = 1; break;
                    case ShortType.High: CjdxHigh = 1; break;
                }
            }
        }

        /// <summary>
        /// 批量选择
        /// </summary>
        private Visibility displayCheckButton = Visibility.Hidden;

        /// <summary>
        /// Starts Hidden; only changes when a caller assigns it.
        /// </summary>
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

        /// <summary>
        /// 状态的背景色
        /// </summary>
        private Brush statusBackground = Brushes.White;
        /// <summary>
        /// Starts White; the setter compares brush references, so assigning the same brush instance
        /// raises no notification.
        /// </summary>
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

        /// <summary>
        /// 获取指定区间的Sma
        /// </summary>
        /// <returns></returns>
        public static DatabaseObject_StockSma GetIndexAnalyzeDateForSma(DateTime startDateTime, int allCount, int hslCount, int kdjCount, int smaCount)
        {
            // Builds a synthetic stock for the market index so the same SMA calculations can run
            // on it; it is never loaded from stock_sma.
            DatabaseObject_StockSma indexStock = new DatabaseObject_StockSma();
            // Fixed code and name mark this object as the index rather than a real stock.
            indexStock.Code = "000000";
            indexStock.Name = "index";
            // Loads all index rows and keeps those dated on or before the start date's day, so any
            // time of day on startDateTime is ignored here.
            List<DatabaseObject_ShAindex> indexDays = Enumerable.ToList(Enumerable.Where(Enumerable.ToList(DatabaseObject_ShAindex.GetPostForSql(new List<string>(), new List<string>()).Values), w => (DateTime.Compare(w.RiQi, startDateTime.Date) <= 0)));
            foreach (DatabaseObject_ShAindex item in indexDays)
            {
                // Each index row becomes a day record; no Sma, Cyq or range fields are filled in.
                DatabaseObject_StockSmaDay indexDay = new DatabaseObject_StockSmaDay();
                indexDay.RiQi = item.RiQi;
                indexDay.StockOpen = Convert.ToDecimal(item.StockOpen);
                indexDay.StockHigh = Convert.ToDecimal(item.StockHigh);
                indexDay.StockLow = Convert.ToDecimal(item.StockLow);
                indexDay.StockClose = Convert.ToDecimal(item.StockClose);
                // The previous close is derived from the close and percentage change: close * 100
                // / (change + 100); for example, a close of 3300 with a change of 10 gives 3300 *
                // 100 / 110 = 3000.
                indexDay.StockBeforeClose = Convert.ToDecimal(item.StockClose * 100 / (item.StockQuotesChange + 100));
                indexDay.StockVolume = item.StockVolume;
                indexDay.StockAmount = Convert.ToDecimal(item.StockAmount);
                indexStock.Days.Add(indexDay);
            }
            // With no index row on or before the start date there is nothing to calculate, and the
            // index is returned with no flag set.
            if (indexDays.Count == 0)
            {
                return indexStock;
            }
            // The index's Currency is taken from the last of the kept index rows.
            indexStock.Currency = indexDays.LastOrDefault().StockCurrency;

            // 计算它的状态
            CalculateSmaService calculateSmaService = new CalculateSmaService(indexStock, Enumerable.ToList(Enumerable.Where(indexStock.Days, w => (DateTime.Compare(w.RiQi, startDateTime) <= 0))));
            // 计算sma价格位置
            indexStock.CjdxType = calculateSmaService.CalculateCjdxType();
            // The calls run in a fixed order: CjdxType first, then IsCjdx, whose result is passed
            // to CalculateHsl and CalculateKdj, and IsSma takes all three; moving a line up would
            // pass a stale flag. The service gets only days up to startDateTime itself, a tighter
            // limit than the date-only filter above.
            indexStock.IsCjdx = calculateSmaService.CalculateCjdx();
            //计算换手
            indexStock.IsHsl = calculateSmaService.CalculateHsl(indexStock.IsCjdx);
            // 计算Kdj
            indexStock.IsKdj = calculateSmaService.CalculateKdj(indexStock.IsCjdx);
            // 计算所在区域
            indexStock.IsSma = calculateSmaService.CalculateCompareSmaForRegion(indexStock.IsCjdx, indexStock.IsHsl, indexStock.IsKdj);
            // Stores the service's average in Cjdx; it does not feed any flag below.
            indexStock.Cjdx = calculateSmaService.CalculateAverageCjdx();

            // 单独计算趋势
            if (!indexStock.IsSma)
            {
                // Fallback for IsSma: needs CjdxType Low or Mid, all three flags true, and the
                // three cordon and compare checks true; CjdxType is High unless the service
                // returned otherwise.
                indexStock.IsSma = ((indexStock.CjdxType == ShortType.Low || indexStock.CjdxType == ShortType.Mid) && (indexStock.IsCjdx && indexStock.IsHsl && indexStock.IsKdj && calculateSmaService.CalculateCordonKdj() && calculateSmaService.CalculateCompareSma()) && calculateSmaService.CalculateCordonSma());
            }
            if (!indexStock.IsCjdx)
            {
                // Runs after the IsSma fallback, which required IsCjdx true, so here IsSma can
                // only be true if CalculateCompareSmaForRegion already returned true; allCount of
                // 2 or more is also needed.
                indexStock.IsCjdx = (allCount >= 2 && indexStock.IsSma);
            }
            if (!indexStock.IsKdj)
            {
                // Same form as the IsCjdx fallback, gated on kdjCount of 2 or more and IsSma.
                indexStock.IsKdj = (kdjCount >= 2 && indexStock.IsSma);
            }

            // The index object is never saved; it only carries the calculated flags and days back
            // to the caller.
            return indexStock;
        }

        #endregion

        #region 文件增删改查

        /// <summary>
        /// 从哪个文档过来
        /// </summary>
        public static string FromMenuName
        {
            // Resolved by the base class from this table's name each time it is read.
            get { return DatabaseObject.GetFromMenuName(TABLE_NAME); }
        }
        #endregion
    }
}
