/*
 * A Prism view model for one main-region tab, exported through MEF, that opens detail views for
 * the current daily work-plan task. The constructor finds this tab's menu entry, builds the header
 * and its breadcrumb, and subscribes to three events. When an event names this view, it checks the
 * shared `_InitLoginDatabaseObjects.WorkplanTask`. If that task is saved, it opens one edit detail
 * for each matching record, or one add detail when there are none. If not, it shows a message,
 * closes the tab and asks for the menu named "日常工作总览" to be shown.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Model;
using Model.DatabaseObjects;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ViewModel._Controllers;
using WcfClient;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// Shared creation means the container hands out one instance, so the event subscriptions below
    /// are made once per container.
    /// </summary>
    [Export(typeof(RiChangGongZuoPaiGongDanViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RiChangGongZuoPaiGongDanViewModel : CustomViewModelAction, IMainsViewModel
    {
        /// <summary>
        /// Receives string lists that describe which detail view to open and whether to add or
        /// edit.
        /// </summary>
        private readonly IDetailsController _detailsController;
        [ImportingConstructor]
        public RiChangGongZuoPaiGongDanViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IDetailsController detailsController)
            : base()
        {
            // Each dependency is checked before any field is assigned, so a failed construction
            // leaves no half-set state.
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



            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);

            // Picks this tab's menu entry by matching each menu's MainView against this class's
            // fixed MainView string; the header and breadcrumb are only set when that entry is
            // saved.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == this.MainView).ToList());
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                // The breadcrumb starts as the tab's own name, and RecursiveMenu then puts each
                // ancestor's name in front of it.
                headerInfoNote = HeaderInfo;
                RecursiveMenu(Menu.Parent_id);
            }


            // This subscription uses the static EventAggregatorRepository, while the other two use
            // the injected aggregator; all three handlers run on the UI thread.
            EventAggregatorRepository.EventAggregator.GetEvent<WcfClient.AddTaskDetailsViewEvent>().Subscribe(OnAddExecuted, ThreadOption.UIThread);
            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(OnDetailedExecuted, ThreadOption.UIThread);

            _eventAggregator.GetEvent<WaitViewSelectedEvent>().Subscribe(SetWaitId, ThreadOption.UIThread);
        }


        /// <summary>
        /// The payload is cast to a List&lt;string&gt; holding the record id at index 0 and a view
        /// name at index 1; int.Parse throws if the id is not numeric. For example, ["42",
        /// "RiChangGongZuoPaiGongDanView"] loads task 42 and then opens its details.
        /// </summary>
        void SetWaitId(object task_id_mainView)
        {
            List<string> id_idClass = ((List<string>)task_id_mainView);
            int id = int.Parse(id_idClass[0]);
            string MainView = id_idClass[1];
            if (MainView == this.MainView)
            {
                // Replaces the shared WorkplanTask, so every other reader of
                // `_InitLoginDatabaseObjects` sees the newly loaded task.
                _InitLoginDatabaseObjects.WorkplanTask = new DatabaseObject_TaskWorkplan();
                _InitLoginDatabaseObjects.WorkplanTask.load(id, null);
                OnDetailedExecuted(MainView);
            }
        }


        /// <summary>
        /// Opens an add detail only when the shared task is saved; the three-element list (main
        /// view, detail view, detail view model) has no record id.
        /// </summary>
        private void OnAddExecuted(string mainView)
        {
            if (mainView == Menu.MainView)
            {
                if (_InitLoginDatabaseObjects.WorkplanTask.isSaved())
                {
                    IList viewDetail = new List<string>();
                    viewDetail.Add(Menu.MainView);
                    viewDetail.Add(DetailViewName);
                    viewDetail.Add(DetailViewModelName);
                    _detailsController.OnAddExecuted(viewDetail);
                }
            }
        }
        private void OnDetailedExecuted(string mainView)
        {
            if (mainView != this.MainView)
            {
                return;
            }
            if (_InitLoginDatabaseObjects.WorkplanTask.isSaved())
            {
                // Two where conditions: the record belongs to the current task, and the current
                // user's id appears in either the duser_id or the DuserId column.
                ICollection<DatabaseObject_TaskWorkplanPaiGongDan> paiGongDans = DatabaseObject_TaskWorkplanPaiGongDan.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { "task_workplan_paigongdan.task_id=" + _InitLoginDatabaseObjects.WorkplanTask.GetId.ToString(), "(task_workplan_paigongdan.duser_id=" + _InitLoginDatabaseObjects.Duser.GetId.ToString() + " OR task_workplan_paigongdan.DuserId=" + _InitLoginDatabaseObjects.Duser.GetId.ToString() + ")" } } }).Values;

                IList viewDetail = new List<string>();
                // With no matching records, a single add detail is opened; otherwise each record
                // gets an edit detail whose list starts with the record id, giving four elements.
                if (paiGongDans.Count == 0)
                {
                    viewDetail = new List<string>();
                    viewDetail.Add(Menu.MainView);
                    viewDetail.Add(DetailViewName);
                    viewDetail.Add(DetailViewModelName);
                    _detailsController.OnAddExecuted(viewDetail);
                }
                else
                {

                    foreach (DatabaseObject_TaskWorkplanPaiGongDan paiGongDan in paiGongDans)
                    {
                        viewDetail = new List<string>();
                        viewDetail.Add(paiGongDan.GetId.ToString());
                        viewDetail.Add(Menu.MainView);
                        viewDetail.Add(DetailViewName);
                        viewDetail.Add(DetailViewModelName);
                        _detailsController.OnEditExecuted(viewDetail);
                    }
                }
            }
            else
            {
                // With no saved task, the user is told to pick or add a plan, this tab is removed,
                // and the main view of the menu named "日常工作总览" is published so that view is
                // selected instead.
                ShowMessageHeader.ShowMessage("无法完成对" + Menu.Name + "的操作，请选择或新增日常工作计划", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                RemoveMainItemView(this.Menu.MainView, false);
                DatabaseObject_Menu temp = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == "日常工作总览").ToList());
                _eventAggregator.GetEvent<MainViewSelectedEvent>().Publish(temp.MainView);
            }
        }

        /// <summary>
        /// Each call puts the parent's name and " » " in front of the breadcrumb, then walks
        /// further up only while that parent is saved and has a blank MainView. Example: tab C
        /// under B (blank MainView) under A (has a MainView) gives "A » B » C".
        /// </summary>
        void RecursiveMenu(long parent_id)
        {
            DatabaseObject_Menu menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            // The name is added before the isSaved check, so the last menu fetched is always
            // included in the breadcrumb.
            this.headerInfoNote = menu.Name + " » " + this.headerInfoNote;
            if (menu.isSaved() && StringHelper.IsNullOrWhiteSpace(menu.MainView))
            {
                RecursiveMenu(menu.Parent_id);
            }
        }







        /// <summary>
        /// These two names are passed to the details controller to pick the detail view and its
        /// view model.
        /// </summary>
        public string DetailViewName
        {
            get { return "AsRiChangGongZuoPaiGongDanView"; }
        }
        public string DetailViewModelName
        {
            get { return "AsRiChangGongZuoPaiGongDanViewModel"; }
        }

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




        string headerInfo;
        string headerInfoNote = "";
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public string HeaderInfo
        {
            get { return headerInfo; }
            set
            {
                if (headerInfo != value)
                {
                    headerInfo = value;
                    RaisePropertyChanged(() => HeaderInfo);
                }
            }
        }
        public string HeaderInfoNote
        {
            get { return headerInfoNote; }
            set
            {
                if (headerInfoNote != value)
                {
                    headerInfoNote = value;
                    RaisePropertyChanged(() => HeaderInfoNote);
                }
            }
        }



        /// <summary>
        /// A fixed key that is matched against menu entries and against the view names carried by
        /// events.
        /// </summary>
        public string MainView
        {
            get { return "RiChangGongZuoPaiGongDanView"; }
        }
    }
}
