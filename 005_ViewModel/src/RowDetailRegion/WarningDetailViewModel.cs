/*
 * Shows one QingDan item on a detail page and completes it from the database. SetFpInfo stores the
 * Prism services and assigns the item. It then loads the DatabaseObject_TaskTongZhi whose id is
 * the item's Id, and on success fills the item's Files with attachment names mapped to service
 * paths and rebuilds its Content from the parsed task content. The view and view model names are
 * fixed constants.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model.DataSource;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ViewModel.Handlers;
using ViewModel.ReportRegion;

namespace ViewModel.RowDetailRegion
{
    /// <summary>
    /// 重大情况详情子页面ViewModel
    /// </summary>
    [Export(typeof(WarningDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class WarningDetailViewModel : CustomViewModelAction
    {
        //依赖注入实例
        private PrintRegion.PublicDetailViewModel publicDetailViewModel;

        //初始化绑定清单
        PublishSharedQingDan qingDan;
        
        /// <summary>
        /// 更新事件
        /// </summary>
        public event EventHandler UpdateViewRequested = (object e, EventArgs g) => { /*It is not allowed assign value NULL to event.*/ };
        /// <summary>
        /// 构造函数
        /// </summary>
        [ImportingConstructor]
        public WarningDetailViewModel(PrintRegion.PublicDetailViewModel publicDetailViewModel)
        {
            // init runs before the null check, so a null dependency throws only after it.
            this.init(); 
            if (publicDetailViewModel == null)
            {
                throw new ArgumentNullException("publicDetailViewModel");
            }
            this.publicDetailViewModel = publicDetailViewModel;
        }

        /// <summary>
        /// 设置分析函数
        /// </summary>
        public void SetFpInfo(Microsoft.Practices.Prism.Regions.IRegionManager regionManager, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator,PublishSharedQingDan qingDan)
        {
            // Both services are checked before anything is stored or loaded.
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

            // Assigned before the load, so the later Files and Content changes act on this same
            // object without going through the QingDan setter again.
            QingDan = qingDan;
            
            //强制加载显示的时候获取所有附件和信息
            DatabaseObject_TaskTongZhi dotz = new DatabaseObject_TaskTongZhi();
            // When load returns false, Files and Content keep the values the item arrived with.
            if (dotz.load(QingDan.Id))
            {
                // 加入附件
                if (dotz.Annexs.Count>0)
                {
                    // Maps a display name to the attachment's download path.
                    Dictionary<string, string> annexDt = new Dictionary<string, string>();

                    foreach (DatabaseObject_TaskAnnex item in dotz.Annexs)
                    {
                        // File names act as keys; a repeated name gets the attachment id before
                        // its extension so every attachment stays listed.
                        string annexKey = item.Filename;
                        if (annexDt.ContainsKey(annexKey))
                        {
                            // For example, two attachments named plan.doc with ids 7 and 9 become
                            // keys plan.doc and plan(9).doc.
                            annexKey = System.IO.Path.GetFileNameWithoutExtension(item.Filename) + "(" + item.GetId.ToString() + ")" + System.IO.Path.GetExtension(item.Filename);
                        }
                        // The value joins ServiceAnnexPath and the id with no separator; indexer
                        // assignment means a key that still collides replaces the earlier entry
                        // instead of throwing.
                        annexDt[annexKey] = item.ServiceAnnexPath + item.GetId.ToString();
                    }

                    // Files is replaced only when at least one attachment exists; otherwise the
                    // item's earlier Files stay.
                    QingDan.Files = annexDt;
                }

                //加入该完善的数据
                QingDan.Content = "";
                // Content is cleared first, then rebuilt by joining each parsed item's Content in
                // order, with nothing between them.
                foreach (TaskPublicItem item in DataFormatHelper.GetDataTable(" ", dotz.Content, false, true, true, true, true, true))
                {
                    QingDan.Content += item.Content;
                }
            }


        }


        /// <summary>
        /// 清单数据项
        /// </summary>
        public PublishSharedQingDan QingDan
        {
            get { return qingDan; }
            set
            {
                // Only a different instance raises PropertyChanged; changing the current item's
                // members does not.
                if (qingDan != value)
                {
                    qingDan = value;
                    RaisePropertyChanged(() => QingDan);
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

                // A constant that is independent of the item being shown.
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
