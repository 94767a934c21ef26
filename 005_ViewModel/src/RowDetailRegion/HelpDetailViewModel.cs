/*
 * Holds the region manager and event aggregator for a help detail panel, and names the detail view
 * and view model that the panel reports through. The constructor needs a PublicDetailViewModel and
 * rejects null, and SetFpInfo must be called before the inherited _regionManager and
 * _eventAggregator fields are set. Because the part is exported as shared, every import gets the
 * same instance, so each SetFpInfo call replaces the services given earlier.
 */
namespace ViewModel.RowDetailRegion
{
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Model;
    using Model.DatabaseObjects;
    using Model.Helpers;
    using System;
    using System.ComponentModel.Composition;
    using ViewModel;
    using ViewModel.Handlers;
    using ViewModel.PrintRegion;

    [Export(typeof(HelpDetailViewModel)), PartCreationPolicy(CreationPolicy.Shared)]
    public class HelpDetailViewModel : CustomViewModelAction
    {
        private static readonly object lockObj = new object();
        private PublicDetailViewModel publicDetailViewModel;

        public event EventHandler UpdateViewRequested;

        [ImportingConstructor]
        public HelpDetailViewModel(PublicDetailViewModel publicDetailViewModel)
        {
            this.UpdateViewRequested = delegate {
                return;
            };
            if (publicDetailViewModel == null)
            {
                throw new ArgumentNullException("publicDetailViewModel");
            }
            this.publicDetailViewModel = publicDetailViewModel;
        }

        /// <summary>
        /// Both services are required and are checked before either field is written, so a null
        /// argument leaves the earlier pair untouched.
        /// </summary>
        public void SetFpInfo(IRegionManager regionManager, IEventAggregator eventAggregator)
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
        }

        /// <summary>
        /// Both report names are fixed strings, so this panel always shows its report through the
        /// public detail view and view model.
        /// </summary>
        public string ReportViewName
        {
            get
            {
                return "PublicDetailView";
            }
        }

        public string ReportViewModelName
        {
            get
            {
                return "PublicDetailViewModel";
            }
        }
    }
}
