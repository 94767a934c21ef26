/*
 * Builds one statistics chart from counts grouped by date and places it in a single Windows Forms
 * host that a WPF view binds to through Host. StatisticsFraction checks its arguments, stores the
 * region manager and aggregator, then replaces the host's child with a newly built chart. Because
 * the part is Shared, every caller works with the same host.
 */
using ChartControls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Forms.Integration;

namespace ViewModel.RowDetailRegion
{
    [Export(typeof(ZedGraphDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ZedGraphDetailViewModel : CustomViewModelAction
    {
        private WindowsFormsHost host;

        public event EventHandler UpdateViewRequested = delegate { };

        /// <summary>
        /// DI CTOR
        /// </summary>
        [ImportingConstructor]
        public ZedGraphDetailViewModel() {
            init();
            this.host = new WindowsFormsHost();

        }
        /// <summary>
        /// Each inner dictionary maps a string to a count for that date. indexType is passed
        /// through unchanged to CreateStatisticsFraction.
        /// </summary>
        public void StatisticsFraction(IRegionManager regionManager, IEventAggregator eventAggregator, Dictionary<DateTime, Dictionary<string, int>> group, string indexType)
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

            // A new control is built on every call, so earlier data is discarded rather than
            // merged. The host itself stays the same, so Host raises no change notification.
            ZedGraphUserControl w = new ZedGraphUserControl();
            w.CreateStatisticsFraction(group, indexType);
            this.host.Child = w;
           


        }

        public WindowsFormsHost Host
        {
            get { return this.host; }
            // The setter raises PropertyChanged only when a different host instance is assigned.
            set
            {
                if (this.host != value)
                {
                    this.host = value;
                    this.RaisePropertyChanged(() => this.Host);
                }
            }
        }
    }
}
