/*
 * Lists the task table templates of one table type for the division held by
 * _InitLoginDatabaseObjects.Duser, and tracks checkbox selection over them. It is a single shared
 * MEF export. The constructor wires the commands and builds the header breadcrumb from the menu
 * entry whose MainView matches this view. It also subscribes to two event-aggregator events on the
 * UI thread. A MainViewEvent naming this view reloads Tasks through GetPosts, which then clears
 * every selection. A WaitViewSelectedEvent carrying an id for this view sets Task_id, whose setter
 * loads that record and asks the details controller to open it for editing, while changing
 * TableType reruns the query.
 */
using Infrastructure;
using Infrastructure.Interfaces;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;

using Model;
using Model.DatabaseObjects;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

using ViewModel._Controllers;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// Shared creation policy gives every importer the same instance, so its event subscriptions
    /// and selection state are shared too.
    /// </summary>
    [Export(typeof(TableTemplateViewModel)), PartCreationPolicy(CreationPolicy.Shared)]
    public class TableTemplateViewModel : CustomViewModelAction, IMainsViewModel
    {
        /// <summary>
        /// Stays null until GetPosts first assigns Tasks.
        /// </summary>
        private ICollection<DatabaseObject_TaskTableTemplate> tasks;
        private readonly IDetailsController _detailsController;

        // 二个 IsAllSelected 选中状态值
        private IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();
        // 统计选中总数
        private long selectCount;
        // 全选
        private bool isAllSelected;


        /// <summary>
        /// WHERE fragments for GetPostsForSql, rebuilt on each GetPosts.
        /// </summary>
        private List<string> options = new List<string>();
        /// <summary>
        /// Id kept as a string; OnEdit turns it back into a long with long.Parse.
        /// </summary>
        private string task_id = "0";
        /// <summary>
        /// Default type, used by the first query filter.
        /// </summary>
        private string tableType = "实物台账";

        private string headerInfo = null;
        /// <summary>
        /// Breadcrumb text; RecursiveMenu prepends each parent name to it.
        /// </summary>
        private string headerInfoNote = "";


        #region 窗口与事件

        [ImportingConstructor]
        public TableTemplateViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IDetailsController detailsController)
        {
            if (null == regionManager) throw new ArgumentNullException("regionManager");
            if (null == eventAggregator) throw new ArgumentNullException("eventAggregator");
            if (null == detailsController) throw new ArgumentNullException("detailsController");

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _detailsController = detailsController;


            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);
            RefreshCommand = new DelegateCommand(OnOpen);
            SelectItemCommand = new DelegateCommand(SelectItemExecute);
            SelectAllItemCommand = new DelegateCommand(SelectAllItemExecute);
            SelectAllNotItemCommand = new DelegateCommand(SelectAllNotItemExecute);
            AddCommand = new DelegateCommand(OnAdd);


            // Picks the menu entry for MainView; only a saved entry sets the header and
            // breadcrumb.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                headerInfoNote = HeaderInfo;
                // Example: a menu "B" whose parent "A" has an empty MainView gives "A » B".
                RecursiveMenu(Menu.Parent_id);
            }

            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetPosts, ThreadOption.UIThread);
            _eventAggregator.GetEvent<WaitViewSelectedEvent>().Subscribe(SetWaitId, ThreadOption.UIThread);
        }


        private void OnOpen()
        {
            GetPosts(MainView);
        }

        private void SetWaitId(object id_mainView)
        {
            // The payload must be a List<string> holding the id at index 0 and the target view
            // name at index 1. A different type fails the cast, and a non-numeric id makes
            // long.Parse throw even when the event is for another view.
            List<string> _id_mainView = (List<string>)id_mainView;
            long id = long.Parse(_id_mainView[0]);

            if (_id_mainView[1] == MainView)
            {
                // The parse round trip normalizes the id, e.g. "007" becomes "7".
                Task_id = id.ToString();
            }
        }

        private void OnAdd()
        {
            // The payload is positional: main view name, then detail view name, then its view
            // model name.
            IList payload = new List<string>();
            payload.Add(Menu.MainView);
            payload.Add(DetailViewName);
            payload.Add(DetailViewModelName);

            _detailsController.OnAddExecuted(payload);

        }
        private void OnEdit()
        {
            long id = long.Parse(Task_id);

            DatabaseObject_TaskTableTemplate db = new DatabaseObject_TaskTableTemplate() ;
            // If load returns false, no edit is requested; otherwise the record id is put in front
            // of the same three names used by OnAdd.
            if (db.load(id, null))
            {
                IList payload = new List<string>();
                payload.Add(db.GetId.ToString());
                payload.Add(Menu.MainView);
                payload.Add(DetailViewName);
                payload.Add(DetailViewModelName);
                //载入事件
                _detailsController.OnEditExecuted(payload);
            }

        }

        #endregion // 窗口与事件

        #region 辅助方法

        private void GetPosts(string mainItemView)
        {
            // Every instance receives each MainViewEvent, so events naming other views are
            // ignored.
            if (mainItemView != MainView) { return; }

            options = new List<string>();

            // Single quotes are doubled so the value stays inside the SQL string literal, e.g. A'B
            // becomes 'A''B'; null becomes an empty string.
            options.Add("task_tabletemplate.TableType='" + (TableType ?? "").Replace("'", "''") + "'");
            options.Add("task_tabletemplate.division_id=" + _InitLoginDatabaseObjects.Duser.Division_id);
            // Assigning a new collection runs SelectItemExecute through the Tasks setter.
            Tasks = DatabaseObject_TaskTableTemplate.GetPostsForSql(options, null).Values;

            // A reload therefore always starts with nothing selected.
            SelectAllNotItemExecute();
        }

        private void RecursiveMenu(long parent_id)
        {
            DatabaseObject_Menu db = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            headerInfoNote = db.Name + " » " + headerInfoNote;
            // Climbing stops at the first parent that is unsaved or that has its own MainView, so
            // only grouping menus are walked through.
            if (db.isSaved() && db.MainView.IsNullOrWhiteSpace()) { RecursiveMenu(db.Parent_id); }
        }

        #endregion // 辅助方法

        public ICollection<DatabaseObject_TaskTableTemplate> Tasks
        {
            get { return tasks; }
            set
            {
                // The check compares references, so a fresh collection with the same rows still
                // raises the notification.
                if (!ReferenceEquals(tasks, value))
                {
                    tasks = value;
                    this.RaisePropertyChanged(() => this.Tasks);
                    SelectItemExecute();
                }
            }
        }
        public string Task_id
        {
            get { return task_id; }
            set
            {
                if (task_id != value)
                {
                    task_id = value;
                    this.RaisePropertyChanged(() => this.Task_id);
                }
                // Runs outside the change check, so setting the same id again still reopens the
                // edit view.
                OnEdit();
            }
        }
        public string TableType
        {
            get { return tableType; }
            set
            {
                if (tableType != value)
                {
                    tableType = value;
                    this.RaisePropertyChanged(() => this.TableType);

                    // Changing the type reruns the query and clears the selection.
                    OnOpen();
                }
            }
        }

        public string DetailViewName
        {
            get { return "AsTableTemplateView"; }
        }
        public string DetailViewModelName
        {
            get { return "AsTableTemplateViewModel"; }
        }


        // 选择框选中事件： 选定个数；全选选择状态
        private void SelectItemExecute()
        {
            // Example: 3 rows with 2 checked gives SelectCount 2, and the loop below leaves
            // IsAllSelected false.
            this.SelectCount = this.Tasks.Count(i => i.IsSelected);

            if ( SelectCount == 0)
            {
                // 全部没选中
                this.IsAllSelected = false;
            }
            else
            {
                // The first unchecked row decides the answer and ends the method early.
                foreach (DatabaseObject_TaskTableTemplate item in this.Tasks)
                {
                    if (!item.IsSelected)
                    {
                        this.IsAllSelected = false;
                        return;
                    }
                }
                // 执行到这里，认为是 “全选” 
                this.IsAllSelected = true;
            }
        }

        // 全选框选中事件：记录为选中对应行ID
        private void SelectAllItemExecute()
        {
            // 全部选中
            if (this.IsAllSelected) 
            {
                // 先清除记录
                OldSelected.Clear();

                // 遍历所有记录选中项，记录COUNT到OldSelected.Count
                foreach (DatabaseObject_TaskTableTemplate item in this.Tasks)
                {
                    // Records which rows were checked before select-all. Example: rows 1, 2 and 3
                    // with only row 2 checked give OldSelected {2}, and then every row is checked.
                    if (item.IsSelected && (!OldSelected.ContainsKey(item.GetId)))
                    {
                        OldSelected.Add(item.GetId, item.IsSelected);
                    }
                    item.IsSelected = true;
                }
            }
            else if (!this.IsAllSelected)
            {
                foreach (DatabaseObject_TaskTableTemplate item in this.Tasks)
                {
                    // Continuing the example, unchecking the box clears rows 1 and 3, leaves row 2
                    // checked, and sets SelectCount to 1. OldSelected keeps its ids until the next
                    // check-all clears it.
                    if (!OldSelected.ContainsKey(item.GetId))
                    {
                        item.IsSelected = false;
                    }
                }
            }

            this.SelectCount = this.Tasks.Count(i => i.IsSelected);
        }

        // 取消全选，去除选择状态
        private void SelectAllNotItemExecute()
        {
            // 全不选择
            foreach (DatabaseObject_TaskTableTemplate item in this.Tasks)
            {
                item.IsSelected = false;
            }
            // The box is set directly, because no per-row selection handler runs here.
            this.IsAllSelected = false;
            this.SelectCount = this.Tasks.Count(i => i.IsSelected);
        }

        /// <summary>
        /// Raises the notification on every set, even when the value is unchanged.
        /// </summary>
        public long SelectCount
        {
            get { return selectCount; }
            set
            {
                selectCount = value;
                this.RaisePropertyChanged(() => this.SelectCount);
            }
        }
        /// <summary>
        /// Has no equality check, so each assignment notifies the bound checkbox.
        /// </summary>
        public bool IsAllSelected
        {
            get 
            { 
                return isAllSelected; 
            }
            set
            {
                isAllSelected = value;
                this.RaisePropertyChanged(() => this.IsAllSelected);
            }
        }


        #region 视图按钮属性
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

        public string HeaderInfo
        {
            get { return headerInfo; }
            set
            {
                if (headerInfo != value)
                {
                    headerInfo = value;
                    this.RaisePropertyChanged(() => this.HeaderInfo);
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
                    this.RaisePropertyChanged(() => this.HeaderInfoNote);
                }
            }
        }

        /// <summary>
        /// The key matched against menu entries, MainViewEvent payloads and WaitViewSelectedEvent
        /// targets.
        /// </summary>
        public string MainView
        {
            get { return "TableTemplateView"; }
        }
        #endregion // 视图按钮属性
    }
}
