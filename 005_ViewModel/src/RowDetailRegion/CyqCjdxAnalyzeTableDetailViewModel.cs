/*
 * Loads Cjdx stock records for a detail grid and marks some of them for highlighting. SetFpInfo
 * stores the Prism region manager and event aggregator, then calls SetStocks. SetStocks first
 * fetches day rows that match a fixed set of conditions, grouped by stock id, and then loads the
 * stock records for exactly those ids. Each record receives the last of its day rows and is
 * highlighted when that row's ShortChange20 reaches 4 or the record's RiQi is one of the 20 latest
 * dates in sh_aindex. The sorted list is published through Stocks, whose change notification
 * updates the bound view.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media;

namespace ViewModel.RowDetailRegion
{
    /// <summary>
    /// 股票查询结果数据库表格子页面ViewModel
    /// </summary>
    [Export(typeof(CyqCjdxAnalyzeTableDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CyqCjdxAnalyzeTableDetailViewModel : CustomViewModelAction
    {
        //依赖注入实例
        private PrintRegion.PublicDetailViewModel publicDetailViewModel;

        //表格
        private List<DatabaseObject_StockCjdx> stocks;


        /// <summary>
        /// 更新事件
        /// </summary>
        public event EventHandler UpdateViewRequested = (object e, EventArgs g) => { /*It is not allowed assign value NULL to event.*/ };
        /// <summary>
        /// 构造函数
        /// </summary>
        [ImportingConstructor]
        public CyqCjdxAnalyzeTableDetailViewModel(PrintRegion.PublicDetailViewModel publicDetailViewModel)
        {
            this.init(); 
            // A null dependency throws ArgumentNullException after init has already run.
            if (publicDetailViewModel == null)
            {
                throw new ArgumentNullException("publicDetailViewModel");
            }
            this.publicDetailViewModel = publicDetailViewModel;
        }

        /// <summary>
        /// 设置分析函数
        /// </summary>
        public void SetFpInfo(Microsoft.Practices.Prism.Regions.IRegionManager regionManager, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
        {
            // Both arguments are checked before either is stored, so a failed call leaves the
            // earlier services and Stocks in place.
            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;

            // Every call queries the database again; when day rows are found, Stocks is replaced
            // with a new list.
            SetStocks();
        }
        private void SetStocks()
        {
            //获取绑定数据
            List<string> strWhere = new List<string>();

            //获取带有cyq的股票日数据
            var stockdays = DatabaseObject_StockCjdxDay.GetPostForSql(new List<string> { "(stock_cjdx_day.cjdx_low=1 OR stock_cjdx_day.cjdx_mid=1 OR stock_cjdx_day.cjdx_high=1)", "stock_cjdx_day.cyq > 0", "stock_cjdx_day.max_volume_price_proportion > 75", "stock_cjdx_day.max_volume_price_range = '1/5'", "stock_cjdx_day.close_price_proportion > 75", "(stock_cjdx_day.close_price_range = '1/5' OR stock_cjdx_day.close_price_range = '1/4')" }, 1);
            // With no matching day rows nothing further runs, and Stocks keeps whatever value it
            // held before.
            if (stockdays.Count > 0)
            {

                //添加where条件
                strWhere.Add("stock_cjdx.stock_id IN (" + string.Join(",", stockdays.Keys) + ")");

                //获取股票交易对象带有代别
                List<DatabaseObject_StockCjdx> regdo = DatabaseObject_StockCjdx.GetPostForSql(strWhere, new List<string>(), 0).Values.ToList();
                

                // An empty result skips the date query and the highlighting, but the empty list is
                // still assigned to Stocks below.
                if (regdo.Count>0)
                {
                    //指数交易日期
                    string selectStr = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>> { { "select", new List<string> { "riqi" } }, { "group by", new List<string> { "riqi" } }, { "order", new List<string> { "riqi" } } }, "sh_aindex", "index_id");

                    //当日数据
                    var listDt = DatabaseObject.GetSqlData(Infrastructure.Settings.DesktopDbName, "sh_aindex", selectStr);

                    //筛选符合数据的数据库对象
                    if (listDt.Count > 0)
                    {
                        // Keeps the last 20 of the grouped riqi values. With 250 rows, Skip(230)
                        // is used; with 12 rows, Math.Max(0, -8) = 0 keeps all 12. Each value is
                        // parsed and cut to its Date so it compares with item.RiQi.Date.
                        var last20days = listDt.Skip(Math.Max(0, listDt.Count() - 20)).Select(s => DateTime.Parse(s["riqi"]).Date).ToList();

                        foreach (DatabaseObject_StockCjdx item in regdo)
                        {
                            // The records were selected by the keys of stockdays, so GetId indexes
                            // into it; LastOrDefault takes the final row of that stock's list.
                            item.LastDay = stockdays[item.GetId].LastOrDefault();


                            // Either test is enough. A ShortChange20 of 5 marks the record
                            // whatever its date, while 2 marks it only if RiQi falls on one of the
                            // 20 dates.
                            if (item.LastDay.ShortChange20 >= 4 || last20days.Contains(item.RiQi.Date))
                            {
                                //获取阳线
                                item.StatusBackground = Brushes.Red;
                                // Records that fail both tests keep the StatusBackground and
                                // IsSelected they were loaded with.
                                item.IsSelected= true;
                            }

                        }
                    }

                }

                // OrderBy is stable, so records with the same RiQi keep the order the query
                // returned.
                Stocks = regdo.OrderBy(o=>o.RiQi).ToList();
            }


        }
        /// <summary>
        /// 股票组
        /// </summary>
        public List<DatabaseObject_StockCjdx> Stocks
        {
            get { return stocks; }
            set
            {
                // This is a reference comparison, so only a different list instance raises
                // PropertyChanged; SetStocks always supplies a new one from ToList.
                if (stocks != value)
                {
                    stocks = value;
                    RaisePropertyChanged(() => Stocks);
                }
            }
        }


        /// <summary>
        /// 报表和报表数据对象设置
        /// </summary>

        #region
        #region

        #region 数据
        /// <summary>
        /// 子页面加载的View名称
        /// </summary>
        public string ReportViewName
        {
   
            get
            {

                // A constant that does not depend on the loaded data.
                return "PublicDetailView";

            }
        }
        /// <summary>
        /// 子页面加载的ViewModel名称
        /// </summary>
        public string ReportViewModelName
        {
            get
            {

                return "PublicDetailViewModel";

            }
        }

        #endregion
        #endregion
        #endregion
    }
}
