/*
 * Turns a Cjdx stock's day rows into a day-line chart form and hosts it in a WinForms host that
 * the view binds through Host. SetSellInfo stores the Prism services and trims stock.Days to its
 * last 200 rows, writing the trimmed list back into the stock. It draws only when at least 100
 * rows remain, converting each row to a DayStockInfo.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace ViewModel.RowDetailRegion
{
    /// <summary>
    /// 分析型子页面ViewModel
    /// </summary>
    [Export(typeof(StockCjdxChartDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class StockCjdxChartDetailViewModel : CustomViewModelAction
    {
        /// <summary>
        /// Created once in the constructor; later charts replace its Child rather than the host
        /// itself.
        /// </summary>
        private WindowsFormsHost host;
        public event EventHandler UpdateViewRequested = (object e, EventArgs g) => { /*It is not allowed assign value NULL to event.*/ };
        /// <summary>
        /// 构造函数
        /// </summary>
        [ImportingConstructor]
        public StockCjdxChartDetailViewModel()
        {
            this.init();
            // 工作区使用的winformControl,第一次初始化参数
            this.host = new WindowsFormsHost();
        }
        /// <summary>
        /// Builds and shows the chart for one stock. A null service throws before anything changes.
        /// </summary>
        public void SetSellInfo(Microsoft.Practices.Prism.Regions.IRegionManager regionManager, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator, DatabaseObject_StockCjdx stock)
        {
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
            // This trims the passed object itself: 350 days become the last 200, and 150 stay 150.
            // The caller sees the shortened Days afterwards.
            stock.Days = stock.Days.Skip(Math.Max(0, stock.Days.Count() - 200)).ToList();
            //判断是否有日线数据
            if (stock.Days.Count >= 100)
            {
                // Reached only with 100 to 200 rows; with fewer, for example 80, the host keeps
                // whatever chart it showed before.
                List<ChartControls.StockImage.DayStockInfo> stocls = new List<ChartControls.StockImage.DayStockInfo>();
                foreach (Model.DatabaseObjects.DatabaseObject_StockCjdxDay o in stock.Days)
                {
                    var s = new ChartControls.StockImage.DayStockInfo();
                    s.day = o.RiQi;
                    s.OpenPrice = o.StockOpen;
                    s.HighestPrice = o.StockHigh;
                    s.LowestPrice = o.StockLow;
                    s.ClosePrice = o.StockClose;
                    s.Amount = o.StockAmount;
                    // Integer division after the cast to long: 4599 becomes 45.
                    s.TransCount = (long)o.StockVolume / 100;
                    // Up and Down receive the same CalculateService values for every row.
                    s.Up = Model.Helpers.CalculateService.smaUp;
                    s.Down = Model.Helpers.CalculateService.smaDown;
                    // A close of 9.9 after 11.0 gives -1.1 / 11.0 * 100 = -10.
                    s.QuotesChange = (o.StockClose - o.StockBeforeClose) / o.StockBeforeClose * 100;
                    s.Currency = stock.Currency;

                    stocls.Add(s);
                }

                // The form receives the converted rows plus the stock's Code and Name.
                ChartControls.StockImage.DayLineStockForm df = new ChartControls.StockImage.DayLineStockForm(stocls, stock.Code, stock.Name);
                df.Dock = System.Windows.Forms.DockStyle.Fill;
                // Dock Fill makes the form fill the host, and the new Child replaces any earlier
                // one.
                this.host.Child = df;
            }
        }
        /// <summary>
        /// 子图host
        /// </summary>
        public WindowsFormsHost Host
        {
            get { return host; }
            set
            {
                if (host != value)
                {
                    host = value;
                    RaisePropertyChanged(() => Host);
                }
            }
        }
    }
}
