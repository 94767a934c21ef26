/*
 * Holds the Prism region manager and event aggregator for a detail page and names the view and
 * view model that the page loads. Construction requires a PublicDetailViewModel; SetFpInfo must
 * then supply the two Prism services.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.ComponentModel.Composition;

namespace ViewModel.RowDetailRegion
{
    /// <summary>
    /// 量能分析子页面ViewModel
    /// </summary>
    [Export(typeof(DepthAnalysisHelpDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DepthAnalysisHelpDetailViewModel : CustomViewModelAction
    {
        /// <summary>
        /// Injected through the importing constructor and stored here.
        /// </summary>
        private PrintRegion.PublicDetailViewModel publicDetailViewModel;
        /// <summary>
        /// 更新事件
        /// </summary>
        public event EventHandler UpdateViewRequested = (object e, EventArgs g) => { /*It is not allowed assign value NULL to event.*/ };
        /// <summary>
        /// 构造函数
        /// </summary>
        [ImportingConstructor]
        public DepthAnalysisHelpDetailViewModel(PrintRegion.PublicDetailViewModel publicDetailViewModel)
        {
            // The constructor only validates and stores its dependency; a null value throws
            // ArgumentNullException.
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
            // Both services are checked before either is assigned, so a failed call changes
            // nothing.
            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            // Storing the services is this method's only effect; no data is loaded here.
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
        }

        /// <summary>
        /// 报表和报表数据对象设置
        /// </summary>

        #region
        #region

        private static readonly object lockObj = new object();

        #region 数据
        /// <summary>
        /// 子页面加载的View名称
        /// </summary>
        public string ReportViewName
        {
         
            get
            {

                // A constant name, the same one returned by the other detail view models in this
                // folder.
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

                // Paired with ReportViewName above.
                return "PublicDetailViewModel";

            }
        }

        #endregion

        #endregion
        #endregion
    }
}
