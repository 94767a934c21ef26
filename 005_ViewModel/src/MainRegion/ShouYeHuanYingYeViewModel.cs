/*
 * Backs a main view: on construction it finds its own menu entry, builds a breadcrumb header from
 * that entry's ancestors, fills the publish list, opens a notice in the detail region and loads a
 * stock list for the latest 30 index dates. The region manager and event aggregator stored by the
 * constructor are shared by every handler. Each handler (the notice step, show publish, show task,
 * analysis help) first hands data and these two services to a detail view model. It then asks the
 * region manager to navigate "RowDetailRegion" to the matching view.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ViewModel.Handlers;
using ViewModel.RowDetailRegion;
using WcfClient;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// With the Shared creation policy the container keeps one instance, so the constructor's
    /// lookups, notice navigation and analysis query run once for that instance.
    /// </summary>
    [Export(typeof(ShouYeHuanYingYeViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ShouYeHuanYingYeViewModel : CustomViewModelAction, IMainsViewModel
    {
        private readonly ICommand showPublishCommand;
        private readonly ICommand showTaskCommand;
        private readonly ICommand depthAnalysisHelpCommand;
        private readonly ICommand depthAnalysisCommand;
        private readonly PublishSharedDetailViewModel publishSharedDetailViewModel;
        private readonly WarningDetailViewModel warningDetailViewModel;
        private readonly StockCjdxChartDetailViewModel stockChartDetailViewModel;
        private readonly DepthAnalysisHelpDetailViewModel depthAnalysisHelpDetailViewModel;
        private ObservableCollection<PublishShared> publishShareds;
        private List<DatabaseObject_StockCjdx> stocks;
        private string headerInfo;
        /// <summary>
        /// Both dates start at the moment of construction; nothing else in this class changes them
        /// except through their setters.
        /// </summary>
        private DateTime? startDateTime = DateTime.Now;
        private DateTime? stopDateTime = DateTime.Now;
        /// <summary>
        /// Starts empty; the constructor seeds it with the menu name and RecursiveMenu prepends
        /// ancestor names to it.
        /// </summary>
        private string headerInfoNote = "";

        [ImportingConstructor]
        public ShouYeHuanYingYeViewModel(IRegionManager regionManager, IEventAggregator eventAggregator,
            PublishSharedDetailViewModel publishSharedDetailViewModel,
            WarningDetailViewModel warningDetailViewModel,
            StockCjdxChartDetailViewModel stockChartDetailViewModel,
            DepthAnalysisHelpDetailViewModel depthAnalysisHelpDetailViewModel)
        {
            init();
            // The services must be non-null because every navigation handler and the notice step
            // in this constructor call into them.
            if (regionManager == null)
                throw new ArgumentNullException(nameof(regionManager));
            if (eventAggregator == null)
                throw new ArgumentNullException(nameof(eventAggregator));
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this.publishSharedDetailViewModel = publishSharedDetailViewModel;
            this.warningDetailViewModel = warningDetailViewModel;
            this.stockChartDetailViewModel = stockChartDetailViewModel;
            this.depthAnalysisHelpDetailViewModel = depthAnalysisHelpDetailViewModel;

            // Of the command properties declared below, only this one is assigned in the
            // constructor besides the four backing-field commands.
            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);
            this.showPublishCommand = new DelegateCommand<object>(this.OnShowPublish);
            this.showTaskCommand = new DelegateCommand<string>(this.OnShowTask);
            this.depthAnalysisHelpCommand = new DelegateCommand(this.OnDepthAnalysisHelp);
            this.depthAnalysisCommand = new DelegateCommand(this.OnDepthAnalysis);

            // The menu is matched by comparing each cached menu's MainView with this class's fixed
            // MainView string, so the two must stay equal.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values
                .Where(w => w.MainView == MainView).ToList());
            // The header and breadcrumb are only set when the resolved menu reports itself as
            // saved; otherwise HeaderInfo stays null and HeaderInfoNote stays empty.
            if (Menu.isSaved())
            {
                this.HeaderInfo = Menu.Name;
                // Writes the field rather than the property, so the breadcrumb is built without
                // raising change notifications.
                this.headerInfoNote = HeaderInfo;
                this.RecursiveMenu(Menu.Parent_id);
            }


            // These calls need _regionManager and _eventAggregator, which is why they run after
            // the fields are assigned.
            this.GetPublishShared();
            this.OnWarning();
            this.OnDepthAnalysis();
        }

        private void OnDepthAnalysis()
        {
            // Builds a query that returns each distinct riqi value from sh_aindex, grouped and
            // ordered by riqi.
            string sql = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>>(){
                {"select",new List<string>(){
                    "riqi"
                }},
                 {"group by",new List<string>(){
                    "riqi"
                }},
                  {"order",new List<string>(){
                      "riqi"
                }}
            },
            "sh_aindex", "index_id");
            var dts = DatabaseObject.GetSqlData(Settings.DesktopDbName, "sh_aindex", sql);
            // With no rows, Stocks keeps its previous value, which is null on the first call.
            if (dts.Count > 0)
            {
                // Keeps at most the last 30 rows: with 45 rows Skip(15) leaves 30; with 12 rows
                // Max(0, -18) is 0, so all 12 stay.
                dts = dts.Skip(Math.Max(0, dts.Count() - 30)).ToList();
                // The first and last kept rows give the date range, with any time part dropped;
                // DateTime.Parse throws if riqi is not a parsable date.
                var start = DateTime.Parse(dts.FirstOrDefault()["riqi"]).Date;
                var stop = DateTime.Parse(dts.LastOrDefault()["riqi"]).Date;
                // Assigning a new sorted list replaces the reference, so the Stocks setter raises
                // its change notification.
                this.Stocks = DepthAnalysis.KstAnalysis(start, stop).ToList().OrderBy(o => o.RiQi).ToList();
            }
        }

        /// <summary>
        /// 显示任务
        /// </summary>
        /// <param name="code"></param>
        private void OnShowTask(string code)
        {
            DatabaseObject_StockCjdx dbo = new DatabaseObject_StockCjdx();
            // The command parameter is a stock code; if loading by it fails, the user gets an
            // error box and nothing is navigated.
            if (!dbo.loadByCode(code))
            {
                MessageBox.Show("无法获取数据，请检查代码", "错误信息");
                return;
            }
            // At least 100 day rows are required: 99 rows are rejected with the count shown, 100
            // rows pass.
            if (dbo.Days.Count() < 100)
            {
                MessageBox.Show($"评测数据小于100条,当前{dbo.Days.Count().ToString()}", "错误信息");
                return;
            }
            // The detail view model must be given the loaded object before navigation so the chart
            // view has data when it appears.
            this.stockChartDetailViewModel.SetSellInfo(_regionManager, _eventAggregator, dbo);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/StockCjdxChartDetailView", UriKind.Relative));
        }

        private void OnDepthAnalysisHelp()
        {
            this.depthAnalysisHelpDetailViewModel.SetFpInfo(_regionManager, _eventAggregator);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/DepthAnalysisHelpDetailView", UriKind.Relative));
        }

        private void authTmpMethod(DatabaseObject_Menu auth_menu, ICollection<DatabaseObject_Duser> Dusers)
        {
            if (auth_menu.Name == "软件菜单分类")
                return;
            foreach (DatabaseObject_Duser dv in Dusers)
            {
                if (!dv.Auths.Select(s => s.Authority).ToList().Contains(auth_menu.GetId))
                {
                    new DatabaseObject_DuserAuth()
                    {
                        Duser_id = dv.GetId,
                        Authority = auth_menu.GetId
                    }.Save(true);
                }
            }
            this.authTmpMethod(_InitLoginDatabaseObjects.Menus.Values
                .Where(w => w.GetId == auth_menu.Parent_id).FirstOrDefault(), Dusers);
        }

        private void OnWarning()
        {
            DatabaseObject_TaskTongZhi dbo = new DatabaseObject_TaskTongZhi();
            // Only a notice found under this exact title is shown; if none loads, no navigation
            // happens.
            if (dbo.loadByTitle("重要申明"))
            {
                var pub = new PublishSharedQingDan();
                pub.Id = dbo.GetId;
                pub.BianHao = dbo.BianHao.ToString();
                pub.Title = dbo.Title;
                pub.Content = dbo.Content;
                pub.DivisionName = "";
                // PublishType is the name of the menu entry resolved from those named "通知".
                pub.PublishType = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == "通知").ToList()).Name;
                pub.Submitdate = dbo.Submitdate;
                pub.FenLeiName = "";

                // Running from the constructor, this fills the detail region as soon as this view
                // model is created.
                warningDetailViewModel.SetFpInfo(_regionManager, _eventAggregator, pub);
                _regionManager.RequestNavigate("RowDetailRegion", new Uri("/WarningDetailView", UriKind.Relative));
            }
        }

        private void GetPublishShared()
        {
            // A new collection replaces the old one, raising one PropertyChanged, and later Adds
            // notify through the ObservableCollection itself.
            this.PublishShareds = new ObservableCollection<PublishShared>();
            DatabaseObject_Menu parentMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == "发布管理").ToList());
            // Candidates are the direct children of the menu named "发布管理" in the cached login
            // menus.
            var menus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == parentMenu.GetId).ToList();
            if (menus.Count > 0)
            {
                foreach (var dbo in menus)
                {
                    // Children whose Directions is null or whitespace are left out of the list.
                    if (!StringHelper.IsNullOrWhiteSpace(dbo.Directions))
                    {
                        var p = new PublishShared(dbo);
                        this.PublishShareds.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// 显示发布
        /// </summary>
        /// <param name="o"></param>
        private void OnShowPublish(object o)
        {
            // If the parameter is not a PublishSharedQingDan, pub is null and is still passed to
            // the detail view model.
            PublishSharedQingDan pub = o as PublishSharedQingDan;
            this.publishSharedDetailViewModel.SetFpInfo(_regionManager, _eventAggregator, pub);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/PublishSharedDetailView", UriKind.Relative));
        }

        /// <summary>
        /// Prepends the parent's name, then climbs while the parent is saved and has a blank
        /// MainView. Example: note "C", parent "B" with no MainView, grandparent "A" with one gives
        /// "B » C", then "A » B » C", then stops. The stopping ancestor's name is still included.
        /// </summary>
        private void RecursiveMenu(long parent_id)
        {
            var dbo = DatabaseObject_Menu.getOneMenu(
                _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            this.headerInfoNote = dbo.Name + " » " + this.headerInfoNote;
            if (dbo.isSaved() && StringHelper.IsNullOrWhiteSpace(dbo.MainView))
            {
                this.RecursiveMenu(dbo.Parent_id);
            }
        }

        /// <summary>
        /// Like the other properties below, the setter raises PropertyChanged only when the new
        /// value differs, by reference for the collections.
        /// </summary>
        public ObservableCollection<PublishShared> PublishShareds
        {
            get { return this.publishShareds; }
            set
            {
                if (this.publishShareds != value)
                {
                    this.publishShareds = value;
                    this.RaisePropertyChanged(() => this.PublishShareds);
                }
            }
        }

        public List<DatabaseObject_StockCjdx> Stocks
        {
            get { return this.stocks; }
            set
            {
                if (this.stocks != value)
                {
                    this.stocks = value;
                    this.RaisePropertyChanged(() => this.Stocks);
                }
            }
        }

        public DateTime? StartDateTime
        {
            get { return this.startDateTime; }
            set
            {
                if (this.startDateTime != value)
                {
                    this.startDateTime = value;
                    this.RaisePropertyChanged(() => this.StartDateTime);
                }
            }
        }

        public DateTime? StopDateTime
        {
            get { return this.stopDateTime; }
            set
            {
                if (this.stopDateTime != value)
                {
                    this.stopDateTime = value;
                    this.RaisePropertyChanged(() => this.StopDateTime);
                }
            }
        }
        public ICommand MainItemCloseCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// This and the remaining command properties through ReduceCommand have private setters
        /// that nothing in this class calls, so they stay null.
        /// </summary>
        public ICommand RefreshCommand
        {
            get;
            private set;
        }

        public ICommand AddCommand
        {
            get;
            private set;
        }

        public ICommand EditCommand
        {
            get;
            private set;
        }

        public ICommand SaveCommand
        {
            get;
            private set;
        }

        public ICommand AnnexCommand
        {
            get;
            private set;
        }

        public ICommand PrintCommand
        {
            get;
            private set;
        }

        public ICommand DeleteCommand
        {
            get;
            private set;
        }

        public ICommand DetailedCommand
        {
            get;
            private set;
        }

        public ICommand SelectItemCommand
        {
            get;
            private set;
        }

        public ICommand SelectAllItemCommand
        {
            get;
            private set;
        }

        public ICommand SelectAllNotItemCommand
        {
            get;
            private set;
        }

        public ICommand NextCommand
        {
            get;
            private set;
        }
        public ICommand LastCommand
        {
            get;
            private set;
        }

        public ICommand FirstCommand
        {
            get;
            private set;
        }
        public ICommand PrevCommand
        {
            get;
            private set;
        }

        public ICommand PageCountCommand
        {
            get;
            private set;
        }

        public ICommand PlusCommand
        {
            get;
            private set;
        }

        public ICommand ReduceCommand
        {
            get;
            private set;
        }

        public string HeaderInfo
        {
            get
            {
                return this.headerInfo;
            }
            set
            {
                if (this.headerInfo != value)
                {
                    this.headerInfo = value;
                    RaisePropertyChanged(() => this.HeaderInfo);
                }
            }
        }

        public string HeaderInfoNote
        {
            get
            {
                return this.headerInfoNote;
            }
            set
            {
                if (this.headerInfoNote != value)
                {
                    this.headerInfoNote = value;
                    RaisePropertyChanged(() => this.HeaderInfoNote);
                }
            }
        }



        /// <summary>
        /// 视图模块名称
        /// </summary>
        public string MainView
        {
            // Fixed key used by the constructor to find this view's menu entry.
            get { return "ShouYeHuanYingYeView"; }
        }

        /// <summary>
        /// The four commands below are read-only wrappers over fields assigned once in the
        /// constructor.
        /// </summary>
        public ICommand ShowPublishCommand
        {
            get { return this.showPublishCommand; }
        }

        public ICommand ShowTaskCommand
        {
            get
            {
                return showTaskCommand;
            }
        }

        public ICommand DepthAnalysisHelpCommand
        {
            get
            {
                return depthAnalysisHelpCommand;
            }
        }

        public ICommand DepthAnalysisCommand
        {
            get
            {
                return depthAnalysisCommand;
            }
        }
    }
}
