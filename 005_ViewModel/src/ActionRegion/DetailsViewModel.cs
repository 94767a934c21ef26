/*
 * Holds the region manager and event aggregator injected through MEF, rejecting a null for either,
 * and exposes a fixed header text for its view.
 */
namespace ViewModel.ActionRegion
{
    using System;
    using System.ComponentModel.Composition;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using ViewModel._Controllers;

    /// <summary>
    /// NonShared creation means every import gets a new instance.
    /// </summary>
    [Export(typeof(DetailsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DetailsViewModel : CustomViewModelAction
    {
        #region 构造

        [ImportingConstructor]
        public DetailsViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IDetailsController detailsController)
        {
            if (eventAggregator == null) { throw new ArgumentNullException("eventAggregator"); }
            this._eventAggregator = eventAggregator;
            if (regionManager == null) { throw new ArgumentNullException("regionManager"); }
            this._regionManager = regionManager;
        }

        #endregion

        public string HeaderInfo
        {
            // Constant text, so there is no setter and no change notification.
            get { return "ADD & PRINT"; }
        }
    }
}
