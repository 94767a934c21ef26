/*
 * Loads SMA stock records for a detail grid and highlights some of them. SetFpInfo stores the
 * Prism services and triggers SetStocks. SetStocks selects day rows with sma_low = 1 plus fixed
 * cyq and price-range conditions, then loads the stock records whose ids occur among those rows. A
 * record is marked red and selected when its last day row has ShortChange20 of at least 4 or its
 * RiQi matches one of the 20 latest sh_aindex dates. The list, ordered by RiQi, reaches the view
 * through the Stocks property.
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
    [Export(typeof(CyqSmaAnalyzeTableDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CyqSmaAnalyzeTableDetailViewModel : CustomViewModelAction
    {
        //表格
        private List<DatabaseObject_StockSma> stocks;


        /// <summary>
        /// 更新事件
        /// </summary>
        public event EventHandler UpdateViewRequested = (object e, EventArgs g) => { /*It is not allowed assign value NULL to event.*/ };
        /// <summary>
        /// 构造函数
        /// </summary>
        [ImportingConstructor]
        public CyqSmaAnalyzeTableDetailViewModel()
        {
            this.init();            
        }

        /// <summary>
        /// 设置分析函数
        /// </summary>
        public void SetFpInfo(Microsoft.Practices.Prism.Regions.IRegionManager regionManager, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
        {
            // Validation comes first; a null argument throws before any field or the list changes.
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

            // The load runs synchronously inside this call, so the grid is refilled each time
            // SetFpInfo is called.
            SetStocks();
        }
        private void SetStocks()
        {
            //获取绑定数据
            List<string> strWhere = new List<string>();

            //获取带有cyq的股票日数据
            var stockdays = DatabaseObject_StockSmaDay.GetPostForSql(new List<string> { "stock_sma_day.sma_low = 1", "stock_sma_day.cyq > 0", "stock_sma_day.max_volume_price_proportion > 75", "stock_sma_day.max_volume_price_range = '1/5'", "stock_sma_day.close_price_proportion > 75", "(stock_sma_day.close_price_range = '1/5' OR stock_sma_day.close_price_range = '1/4')" }, 1);
            // No matching day rows means no IN clause can be built; the method ends and Stocks is
            // left as it was.
            if (stockdays.Count > 0)
            {

                //添加where条件
                strWhere.Add("stock_sma.stock_id IN (" + string.Join(",", stockdays.Keys) + ")");

                //获取股票交易对象带有代别
                List<DatabaseObject_StockSma> regdo = DatabaseObject_StockSma.GetPostForSql(strWhere, new List<string>(), 0).Values.ToList();
                

                // When no records load, highlighting is skipped, but the empty list is still
                // published below.
                if (regdo.Count>0)
                {
                    //指数交易日期
                    string selectStr = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>> { { "select", new List<string> { "riqi" } }, { "group by", new List<string> { "riqi" } }, { "order", new List<string> { "riqi" } } }, "sh_aindex", "index_id");

                    //当日数据
                    var listDt = DatabaseObject.GetSqlData(Infrastructure.Settings.DesktopDbName, "sh_aindex", selectStr);

                    //筛选符合数据的数据库对象
                    if (listDt.Count > 0)
                    {
                        // For 30 index dates, Skip(10) leaves the final 20; for 5 dates, all 5
                        // remain. Dates are compared without time of day.
                        var last20days = listDt.Skip(Math.Max(0, listDt.Count() - 20)).Select(s => DateTime.Parse(s["riqi"]).Date).ToList();

                        foreach (DatabaseObject_StockSma item in regdo)
                        {
                            // Every loaded record's id came from stockdays.Keys, so this lookup
                            // finds its list; the last row of that list becomes LastDay.
                            item.LastDay = stockdays[item.GetId].LastOrDefault();


                            // For example, a record dated inside the 20-day window is marked even
                            // when its ShortChange20 is 0.
                            if (item.LastDay.ShortChange20 >= 4 || last20days.Contains(item.RiQi.Date))
                            {
                                //获取阳线
                                item.StatusBackground = Brushes.Red;
                                // Nothing resets unmatched records, so their loaded
                                // StatusBackground and IsSelected values stay.
                                item.IsSelected= true;
                            }

                        }
                    }

                }

                // The grid receives the records in ascending RiQi order.
                Stocks = regdo.OrderBy(o=>o.RiQi).ToList();
            }


        }
        /// <summary>
        /// 股票组
        /// </summary>
        public List<DatabaseObject_StockSma> Stocks
        {
            get { return stocks; }
            set
            {
                // Assigning the same list instance again raises no change notification.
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

        /// <summary>
        /// 子页面加载的View名称
        /// </summary>
        public string ReportViewName
        {

            get
            {

                // A fixed view name that is the same for every load.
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
    }
}
