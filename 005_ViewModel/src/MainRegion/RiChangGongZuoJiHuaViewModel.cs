/*
 * A single shared view model sits behind the daily work plan main view and hands requests to the
 * details controller. The constructor finds this view's menu entry by the MainView name and builds
 * the breadcrumb path. It then subscribes to MainViewEvent and WaitViewSelectedEvent on the UI
 * thread. When either event names this view, OnDetailedExecuted reads the task held in
 * _InitLoginDatabaseObjects.WorkplanTask. A zero id asks the controller to add a detail view, and
 * a positive id asks it to edit that task.
 */
namespace ViewModel.MainRegion
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Data;
    using System.Windows.Input;
    using System.Data.SqlClient;

    using ViewModel;
    using ViewModel._Controllers;
    using Model;
    using Model.DatabaseObjects;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Infrastructure.Interfaces;
    using System.Windows;
    using Infrastructure;

    /// <summary>
    /// The Shared creation policy gives one instance per MEF container, so the subscriptions made
    /// in the constructor last as long as that instance.
    /// </summary>
    [Export(typeof(RiChangGongZuoJiHuaViewModel)), PartCreationPolicy(CreationPolicy.Shared)]
    public class RiChangGongZuoJiHuaViewModel : CustomViewModelAction, IMainsViewModel
    {
        #region 引入CustomViewModelAction、private字段

        private string headerInfo;
        private readonly IDetailsController _detailsController;
        /// <summary>
        /// Starts empty; the constructor seeds it with the menu name and RecursiveMenu then puts
        /// ancestor names in front of it.
        /// </summary>
        private string headerInfoNote = "";

        #endregion
        #region 构造函数
        /// <summary>
        /// 用MEF创建在运行时被设置为属性的新实例
        /// </summary>
        [ImportingConstructor]
        public RiChangGongZuoJiHuaViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IDetailsController detailsController)
        {
            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            if (detailsController == null)
            {
                throw new ArgumentNullException("detailsController");
            }

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _detailsController = detailsController;

            this.MainItemCloseCommand = new DelegateCommand<string>(this.RemoveMainItemView);

            // The menu entry is looked up by this view's MainView name, and the header is only
            // built when the entry it returns reports isSaved.
            this.Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == this.MainView).ToList());

            if (this.Menu.isSaved())
            {
                this.HeaderInfo = this.Menu.Name;
                // Sets the backing field directly, so no HeaderInfoNote change notification is
                // raised while the breadcrumb is being built.
                this.headerInfoNote = this.HeaderInfo;
                this.RecursiveMenu(this.Menu.Parent_id);
            }

            // ThreadOption.UIThread makes both handlers run on the UI dispatcher, so they can
            // touch bound properties.
            this._eventAggregator.GetEvent<MainViewEvent>().Subscribe(this.OnDetailedExecuted, ThreadOption.UIThread);
            this._eventAggregator.GetEvent<WaitViewSelectedEvent>().Subscribe(this.SetWaitId, ThreadOption.UIThread);
        }
        /// <summary>
        /// 从待填报中选择进行编辑时，传入自定义主界面名称，新增明细ViewModel
        /// </summary>
        /// <param name="task_id_mainView"></param>
        private void SetWaitId(object task_id_mainView)
        {
            // The payload must be a List<string> holding the task id first and the main view name
            // second; any other shape makes the cast or int.Parse throw. Only the view name
            // decides whether anything happens next.
            List<string> args = (List<string>)task_id_mainView;
            int task_id = int.Parse(args[0]);
            string mainView = args[1];

            if (mainView == this.MainView)
            {
                this.OnDetailedExecuted(mainView);
            }
        }
        #endregion
        #region 通知明细处理

        /// <summary>
        /// 自定义明细
        /// </summary>
        private void OnDetailedExecuted(string mainItemView)
        {
            // The events reach every subscriber, so each view model drops the ones that name a
            // different main view.
            if (mainItemView != this.MainView)
                return;

            IList args = new List<string>();
            // WorkplanTask is shared login state set elsewhere. An id of 0 means a new plan, a
            // positive id means an existing one, and a negative id falls through both branches and
            // does nothing.
            if (_InitLoginDatabaseObjects.WorkplanTask.GetId == 0)
            {
                // The controller reads this list by position: main view, detail view, detail view
                // model.
                args.Add(this.Menu.MainView);
                args.Add(this.DetailViewName);
                args.Add(this.DetailViewModelName);
                _detailsController.OnAddExecuted(args);
                return;
            }
            else if (_InitLoginDatabaseObjects.WorkplanTask.GetId > 0)
            {
                // For edits the task id comes first, which shifts the three names back by one
                // position compared with the add list.
                args.Add(_InitLoginDatabaseObjects.WorkplanTask.GetId.ToString());
                args.Add(this.Menu.MainView);
                args.Add(this.DetailViewName);
                args.Add(this.DetailViewModelName);
                _detailsController.OnEditExecuted(args);
            }
        }
        #endregion
        #region 递归路径

        /// <summary>
        /// 递归路径
        /// </summary>
        private void RecursiveMenu(long parent_id)
        {
            // Finds the parent menu by id and adds its name with " » " at the front of the path.
            // It keeps climbing while that parent is saved and has no MainView of its own.
            // Example: "Plan" under a grouping menu "Work" gives "Work » Plan".
            var menus = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            this.headerInfoNote = menus.Name + " » " + this.headerInfoNote;

            if (menus.isSaved() && StringHelper.IsNullOrWhiteSpace(menus.MainView))
            {
                this.RecursiveMenu(menus.Parent_id);
            }
        }
        #endregion
        #region 字段

        /// <summary>
        /// 明细DetailView
        /// </summary>
        public string DetailViewName
        {
            get
            {
                // These view and view model names are passed to the details controller to pick the
                // detail view to open.
                return "AsRiChangGongZuoJiHuaView";
            }
        }

        /// <summary>
        /// 明细DetailViewModel
        /// </summary>
        public string DetailViewModelName
        {
            get
            {
                return "AsRiChangGongZuoJiHuaViewModel";
            }
        }

        #endregion
        #region 引入CustomViewModelAction、公共属性

        public ICommand MainItemCloseCommand { get; private set; }

        public ICommand RefreshCommand { get; private set; }

        public ICommand AddCommand { get; private set; }

        public ICommand EditCommand { get; private set; }

        public ICommand SaveCommand { get; private set; }

        public ICommand AnnexCommand { get; private set; }

        public ICommand PrintCommand { get; private set; }

        public ICommand DeleteCommand { get; private set; }

        public ICommand DetailedCommand { get; private set; }

        public ICommand SelectItemCommand { get; private set; }

        public ICommand SelectAllItemCommand { get; private set; }

        public ICommand SelectAllNotItemCommand { get; private set; }

        public ICommand NextCommand { get; private set; }

        public ICommand LastCommand { get; private set; }

        public ICommand FirstCommand { get; private set; }

        public ICommand PrevCommand { get; private set; }

        public ICommand PageCountCommand { get; private set; }

        public ICommand PlusCommand { get; private set; }

        public ICommand ReduceCommand { get; private set; }

        #endregion

        #region HeaderInfo- HeaderInfoNote- MainView

        public string MainView
        {
            // Compared against menu entries and incoming event payloads to recognise this view.
            get { return "RiChangGongZuoJiHuaView"; }
        }

        public string HeaderInfo
        {
            get { return headerInfo; }
            set
            {
                // Notification is raised only when the value actually changes.
                if (this.headerInfo != value)
                {
                    this.headerInfo = value;
                    this.RaisePropertyChanged(() => this.HeaderInfo);
                }
            }
        }
        /// <summary>
        /// 返回当前路径名称
        /// </summary>
        public string HeaderInfoNote
        {
            get { return headerInfoNote; }
            set
            {
                if (this.headerInfoNote != value)
                {
                    this.headerInfoNote = value;
                    this.RaisePropertyChanged(() => this.HeaderInfoNote);
                }
            }
        }

        #endregion
    }
}
