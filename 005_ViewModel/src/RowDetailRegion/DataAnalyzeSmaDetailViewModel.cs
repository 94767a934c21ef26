/*
 * Turns SMA day rows, grouped by ShortType, into DataAnalyzeZedGraph charts and shows the chart
 * for key 0 inside a WinForms host that the WPF view reaches through LowHost. DataAnalyze stores
 * the Prism services and hides the host. For each group, it copies every row into a DayStockInfo
 * and builds a chart from a one-entry dictionary, the cyq string and the tag "sma". Only the key-0
 * group makes the host visible and becomes its Child.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace ViewModel.RowDetailRegion
{
    /// <summary>
    /// 分析型子页面ViewModel
    /// </summary>
    [Export(typeof(DataAnalyzeSmaDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DataAnalyzeSmaDetailViewModel : CustomViewModelAction
    {
        /// <summary>
        /// Created once in the constructor and reused. DataAnalyze changes only its Child and
        /// Visibility, so those calls do not raise LowHost's change notification.
        /// </summary>
        private WindowsFormsHost lowHost;

        /// <summary>
        /// 更新事件
        /// </summary>
        public event EventHandler UpdateViewRequested = (object e, EventArgs g) => { /*It is not allowed assign value NULL to event.*/ };
        /// <summary>
        /// 构造函数
        /// </summary>
        [ImportingConstructor]
        public DataAnalyzeSmaDetailViewModel()
        {
            this.init();
            lowHost = new WindowsFormsHost();
        }

        /// <summary>
        /// 数据分析
        /// </summary>
        public void DataAnalyze( Microsoft.Practices.Prism.Regions.IRegionManager regionManager, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator, Dictionary<
            Infrastructure.ShortType,List<Model.DatabaseObjects.DatabaseObject_StockSmaDay>> shortTypeGroup, int analysisDayNumber, string cyq)
        {
            // A null argument throws before the services are stored or the host is touched.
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

            // Hidden until a group with key 0 is reached; if there is no such group, the host
            // stays collapsed.
            LowHost.Visibility = System.Windows.Visibility.Collapsed;

           
                // Each group gets its own one-entry dictionary, so the chart sees only that
                // group's rows, under that group's key.
                foreach (KeyValuePair<Infrastructure.ShortType, List<Model.DatabaseObjects.DatabaseObject_StockSmaDay>> of in shortTypeGroup)
                {
                    Dictionary<Infrastructure.ShortType,List<ChartControls.StockImage.DayStockInfo>> stocls = new Dictionary<Infrastructure.ShortType, List<ChartControls.StockImage.DayStockInfo>>();
                    stocls.Add(of.Key, new List<ChartControls.StockImage.DayStockInfo>());

                    // Rows are converted in the order the list holds them; nothing here sorts them
                    // by RiQi.
                    foreach (Model.DatabaseObjects.DatabaseObject_StockSmaDay o in of.Value)
                    {
                        var s = new ChartControls.StockImage.DayStockInfo();
                        s.day = o.RiQi;
                        s.OpenPrice = o.StockOpen;
                        s.HighestPrice = o.StockHigh;
                        s.LowestPrice = o.StockLow;
                        s.ClosePrice = o.StockClose;
                        s.Amount = o.StockAmount;
                        // The volume is cast to long before dividing, so the division is integer:
                        // 12345 becomes 123.
                        s.TransCount = (long)o.StockVolume / 100;
                        // Percent change against the previous close. A close of 10.5 after 10.0
                        // gives 0.5 / 10.0 * 100 = 5.
                        s.QuotesChange = (o.StockClose - o.StockBeforeClose) / o.StockBeforeClose * 100;
                        // SmaLow is carried into the chart's ShortLow field.
                        s.ShortLow = o.SmaLow;
                        s.Cyq = o.Cyq;
                        s.MaxVolumePriceRange = o.MaxVolumePriceRange;
                        s.MaxVolumePriceProportion = o.MaxVolumePriceProportion;
                        s.ClosePriceRange = o.ClosePriceRange;
                        s.ClosePriceProportion = o.ClosePriceProportion;
                        s.MaxVolumePrice = o.MaxVolumePrice;
                        s.Code = o.Code;
                        s.ShortChange10 = o.ShortChange10;
                        s.ShortChange15 = o.ShortChange15;
                        s.ShortChange20 = o.ShortChange20;

                        stocls[of.Key].Add(s);
                    }

                // The chart is built for every group, before the key test below.
                ChartControls.DataAnalyzeZedGraph daz = new ChartControls.DataAnalyzeZedGraph(stocls, cyq, "sma");

                    // Only the group with key 0 is shown. Any other key is skipped, and the
                    // remaining groups are still processed.
                    if (of.Key != 0)
                    {
                        continue;
                    }
                    // Dictionary keys are unique, so at most one group reaches here, and its chart
                    // replaces any Child left by an earlier call.
                    LowHost.Visibility = System.Windows.Visibility.Visible;
                    LowHost.Child = daz;

                }
            
            
        }

        /// <summary>
        /// 子图lowHost
        /// </summary>
        public WindowsFormsHost LowHost
        {
            get { return lowHost; }
            set
            {
                // Only a different host instance raises PropertyChanged.
                if (lowHost != value)
                {
                    lowHost = value;
                    RaisePropertyChanged(() => LowHost);
                }
            }
        }
    }
}
