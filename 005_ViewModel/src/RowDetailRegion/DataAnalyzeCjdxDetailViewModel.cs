/*
 * Shows up to three charts of daily stock rows, one per low, mid and high group, each inside its
 * own Windows Forms host so a WPF view can display it. The view binds to LowHost, MidHost and
 * HighHost, and DataAnalyze fills them. Each call first hides all three hosts, then converts each
 * group's database rows into DayStockInfo values, builds a chart from them and shows the host that
 * matches the group's key. Because the part is Shared, every import gets the same instance, so
 * repeated calls reuse and overwrite the same three hosts.
 */
using ChartControls;
using ChartControls.StockImage;
using Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Forms.Integration;

namespace ViewModel.RowDetailRegion
{
    [Export(typeof(DataAnalyzeCjdxDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DataAnalyzeCjdxDetailViewModel : CustomViewModelAction
    {
        /// <summary>
        /// The constructor creates all three hosts, so DataAnalyze can set Visibility on them
        /// without a null check.
        /// </summary>
        private WindowsFormsHost lowHost;
        private WindowsFormsHost midHost;
        private WindowsFormsHost highHost;

        /// <summary>
        /// The empty delegate means the event can be raised without a null check even when nothing
        /// has subscribed.
        /// </summary>
        public event EventHandler UpdateViewRequested = delegate { };

        /// <summary>
        /// DI CTOR
        /// </summary>
        [ImportingConstructor]
        public DataAnalyzeCjdxDetailViewModel() { 
            init();
            this.lowHost = new WindowsFormsHost();
            this.midHost = new WindowsFormsHost();
            this.highHost = new WindowsFormsHost();
        }

        /// <summary>
        /// Throws ArgumentNullException for a null region manager or event aggregator before any
        /// state changes. Each entry of shortTypeGroup becomes one chart, and cyq is passed to
        /// every chart.
        /// </summary>
        public void DataAnalyze(IRegionManager regionManager, IEventAggregator eventAggregator, Dictionary<ShortType, List<DatabaseObject_StockCjdxDay>> shortTypeGroup, int analysisDayNumber, string cyq)
        {
            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            // Everything starts collapsed, so a group missing from this call stays hidden even
            // though its host still holds the previous chart.
            LowHost.Visibility = Visibility.Collapsed;
            MidHost.Visibility = Visibility.Collapsed;
            HighHost.Visibility = Visibility.Collapsed;


            foreach (var temp0 in shortTypeGroup)
            {
                  // A new dictionary is made for each group and holds only that group's key, so
                  // each chart receives one group.
                  Dictionary<ShortType, List<DayStockInfo>> shortTypeGroup1 = new Dictionary<ShortType, List<DayStockInfo>>();
                  shortTypeGroup1.Add(temp0.Key, new List<DayStockInfo>());
                 foreach (DatabaseObject_StockCjdxDay day in temp0.Value)
                 {
                     DayStockInfo temp = new DayStockInfo();

                     temp.day = day.RiQi;

                     temp.OpenPrice = day.StockOpen;
                     temp.HighestPrice = day.StockHigh;
                     temp.LowestPrice = day.StockLow;
                     temp.ClosePrice = day.StockClose;
                     temp.Amount = day.StockAmount;
                     temp.TransCount = day.StockVolume / 100;

                     // This is the percent change from the previous close to this close, for
                     // example (11 - 10) / 10 * 100 = 10.
                     temp.QuotesChange = (day.StockClose - day.StockBeforeClose) / day.StockBeforeClose * 100;

                     temp.ShortLow = day.CjdxLow;
                     temp.ShortMid = day.CjdxMid;
                     temp.ShortHigh = day.CjdxHigh;

                     temp.Cyq = day.Cyq;
                     temp.MaxVolumePriceRange = day.MaxVolumePriceRange;
                     temp.MaxVolumePriceProportion = day.MaxVolumePriceProportion;

                     temp.ClosePriceRange = day.ClosePriceRange;
                     temp.ClosePriceProportion = day.ClosePriceProportion;
                     temp.MaxVolumePrice = day.MaxVolumePrice;

                     temp.Code = day.Code;

                     temp.ShortChange10 = day.ShortChange10;
                     temp.ShortChange15 = day.ShortChange15;
                     temp.ShortChange20 = day.ShortChange20;
                     

                     shortTypeGroup1[temp0.Key].Add(temp);
                 }

                 // A new chart is built on every call and replaces the host's previous Child.
                 ChartControls.DataAnalyzeZedGraph w = new DataAnalyzeZedGraph(shortTypeGroup1, cyq, "cjdx");
                switch (temp0.Key)
                {

                    case ShortType.Low:
                        LowHost.Visibility = Visibility.Visible;

                        // Assigning Child does not replace the host object, so no PropertyChanged
                        // is raised here; the view is already bound to this host.
                        LowHost.Child = w;
                        break;
                    case ShortType.Mid:
                        MidHost.Visibility = Visibility.Visible;

                        MidHost.Child = w;
                        break;
                    case ShortType.High:
                        HighHost.Visibility = Visibility.Visible;

                        HighHost.Child = w;
                        break;
                    // A key other than Low, Mid or High leaves the method, so groups that come
                    // after it in the loop get no chart.
                    default:
                        return;
                 
                }
            
             }
            
        }

        public WindowsFormsHost LowHost
        {
            get { return this.lowHost; }
            // The setters raise PropertyChanged only when a different host instance is assigned.
            set
            {
                if (this.lowHost != value)
                {
                    this.lowHost = value;
                    this.RaisePropertyChanged(() => this.LowHost);
                }
            }
        }

        public WindowsFormsHost MidHost
        {
            get { return this.midHost; }
            set
            {
                if (this.midHost != value)
                {
                    this.midHost = value;
                    this.RaisePropertyChanged(() => this.MidHost);
                }
            }
        }

        public WindowsFormsHost HighHost
        {
            get { return this.highHost; }
            set
            {
                if (this.highHost != value)
                {
                    this.highHost = value;
                    this.RaisePropertyChanged(() => this.HighHost);
                }
            }
        }
    }
}
