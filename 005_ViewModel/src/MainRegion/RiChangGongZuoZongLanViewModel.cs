/*
 * A shared view model lists the work plans the current user may see, with paging and row
 * selection. GetPosts runs on refresh, on a MainViewEvent naming this view, or after a page size
 * change. It rebuilds the SQL condition list in the options field, counts the matching rows and
 * calls SetPosts to compute the pages and load page one. The First, Prev, Next and Last handlers
 * adjust CurrentPage, CurrentStart and CurrentEnd, then call GetListStu, which reuses options. For
 * that reason GetPosts must run before any paging. Assigning Task_id loads that plan into the
 * shared WorkplanTask and publishes MainViewSelectedEvent with the view to open.
 */
namespace ViewModel.MainRegion
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Data;
    using System.Windows.Input;
    using System.Data.SqlClient;
    using ViewModel;
    using Model;
    using Model.DatabaseObjects;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Infrastructure.Interfaces;
    using System.Windows;
    using Infrastructure;

    [Export(typeof(RiChangGongZuoZongLanViewModel)), PartCreationPolicy(CreationPolicy.Shared)]
    public class RiChangGongZuoZongLanViewModel : CustomViewModelAction, IMainsViewModel
    {
        private ICollection<DatabaseObject_TaskWorkplan> tasks;
        /// <summary>
        /// Holds the ids of rows that were already selected when select-all was turned on, so
        /// turning it off leaves those rows selected.
        /// </summary>
        private IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();
        /// <summary>
        /// Condition fragments built by GetPosts and passed to every GetListStu call, so each page
        /// uses the same filter as the count.
        /// </summary>
        private List<string> options = new List<string>();
        private readonly ICommand firstCommand;
        private readonly ICommand prevCommand;
        private readonly ICommand nextCommand;
        private readonly ICommand lastCommand;
        private readonly ICommand pageCountCommand;
        private long selectCount;
        private bool isAllSelected;
        private string task_id = "0";
        /// <summary>
        /// Any value other than the two strings checked in GetPosts adds no status condition, so
        /// this default lists plans of every status.
        /// </summary>
        private string workplanStatus = "全部计划";
        /// <summary>
        /// Default page size; CurrentCount replaces it and reloads.
        /// </summary>
        private long pageCount = 25;
        private long totalPage;
        private Int64 currentPage;
        private Int64 currentStart;
        private Int64 currentEnd;
        private long taskCount;
        private string headerInfo;
        private string headerInfoNote = "";

        [ImportingConstructor]
        public RiChangGongZuoZongLanViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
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

            this.MainItemCloseCommand = new DelegateCommand<string>(this.RemoveMainItemView);
            // Refresh reruns the whole query for this view, which also resets to page one.
            this.RefreshCommand = new DelegateCommand(this.OnOpen);
            this.SelectItemCommand = new DelegateCommand(this.SelectItemExecute);
            this.SelectAllItemCommand = new DelegateCommand(this.SelectAllItemExecute);
            this.SelectAllNotItemCommand = new DelegateCommand(this.SelectAllNotItemExecute);
            this.firstCommand = new DelegateCommand(First);
            this.prevCommand = new DelegateCommand(Prev);
            this.nextCommand = new DelegateCommand(Next);
            this.lastCommand = new DelegateCommand(Last);
            this.pageCountCommand = new DelegateCommand<object>(CurrentCount);
            this.AddCommand = new DelegateCommand(this.OnAdd);

            this.Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == this.MainView).ToList());

            if (this.Menu.isSaved())
            {
                this.HeaderInfo = this.Menu.Name;
                this.headerInfoNote = this.HeaderInfo;
                this.RecursiveMenu(this.Menu.Parent_id);
            }

            // Any MainViewEvent naming this view reloads the list on the UI thread.
            this._eventAggregator.GetEvent<Model.MainViewEvent>().Subscribe(this.GetPosts, ThreadOption.UIThread);
        }
        private void OnOpen()
        {
            this.GetPosts(this.MainView);
        }
        private void OnAdd()
        {
            // Goes through the Task_id setter, which always calls OnEdit. As a result, id 0 is
            // loaded into a fresh WorkplanTask and a view is published.
            this.Task_id = "0";
        }
        private void OnEdit()
        {
            // long.Parse throws if Task_id is not numeric. The shared WorkplanTask is replaced
            // with a new object before it is loaded, so other view models see the newly selected
            // plan.
            long task_id = long.Parse(this.Task_id.ToString());
            _InitLoginDatabaseObjects.WorkplanTask = new DatabaseObject_TaskWorkplan();
            _InitLoginDatabaseObjects.WorkplanTask.load(task_id);

            if (StringHelper.IsNullOrWhiteSpace(_InitLoginDatabaseObjects.WorkplanTask.LastView))
            {
                // Without a stored LastView, the plan editor view is opened by its fixed name.
                this._eventAggregator.GetEvent<MainViewSelectedEvent>().Publish("RiChangGongZuoJiHuaView");
                return;
            }

            this._eventAggregator.GetEvent<MainViewSelectedEvent>().Publish(_InitLoginDatabaseObjects.WorkplanTask.LastView);
        }

        private void GetPosts(string mainItemView)
        {
            if (mainItemView == this.MainView)
            {
                options = new List<string>();
                Dictionary<string, List<string>> transactorOptions = new Dictionary<string, List<string>>();
                // Takes the tasks where the current user is a transactor and removes duplicate
                // ids.
                transactorOptions.Add("where", new List<string> { "task_workplan_transactor.duser_id=" + _InitLoginDatabaseObjects.Duser.GetId });
                List<long> task_id_key = DatabaseObject_TaskWorkplanTransactor.GetPosts(transactorOptions).Values.ToList().Select(s => s.Task_id).ToList().Distinct().ToList();
                // An empty list would produce "IN ()", which is invalid SQL, so 0 is added as a
                // placeholder. Example: ids {7, 9} give "IN (7,9)".
                if (task_id_key.Count == 0)
                    task_id_key.Add(0);
                // A plan is visible if it belongs to the user's division and department, or if the
                // user is one of its transactors. The values are joined straight into the SQL
                // text.
                options.Add("((task_workplan.division_id = " + _InitLoginDatabaseObjects.Duser.Division_id + " AND task_workplan.department_id = " + _InitLoginDatabaseObjects.Duser.Department_id + ") OR task_workplan.task_id IN (" + string.Join(",", task_id_key) + "))");
                switch (this.WorkplanStatus)
                {
                    case "未完成计划":
                        options.Add("task_workplan.status != 'F'");
                        break;
                    case "已完成计划":
                        options.Add("task_workplan.status = 'F'");
                        break;
                    default:
                        break;
                }

                // The count uses the same conditions as the page queries, so TotalPage matches
                // what paging can return.
                this.TaskCount = DatabaseObject_TaskWorkplan.GetPostsCount(new Dictionary<string, List<string>> { { "where", options } });

                this.SetPosts();
            }
        }

        /// <summary>
        /// 计算分页并加载首页
        /// </summary>
        private void SetPosts()
        {
            // Integer ceiling division. Example: 51 tasks and 25 per page give 51/25 = 2 and 2*25
            // = 50 < 51, so 3 pages; 50 tasks give 2 pages; 0 tasks give 0 pages.
            if (TaskCount / PageCount * PageCount < TaskCount)
                TotalPage = TaskCount / PageCount + 1;
            else
                TotalPage = TaskCount / PageCount;
            CurrentPage = 1;
            CurrentStart = 1;
            // The first page ends at whichever is smaller, PageCount or TaskCount; with 0 tasks
            // CurrentEnd is 0.
            if (PageCount > TaskCount)
                CurrentEnd = TaskCount;
            else
                CurrentEnd = PageCount;
            // GetListStu takes a zero-based offset and a row count: rows 1 to 25 become offset 0,
            // count 25, and an empty result becomes count 0.
            Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            // A freshly loaded page starts with nothing selected.
            this.SelectAllNotItemExecute();
        }

        public ICollection<DatabaseObject_TaskWorkplan> Tasks
        {
            get
            {
                return this.tasks;
            }
            set
            {
                if (this.tasks != value)
                {
                    this.tasks = value;
                    this.RaisePropertyChanged(() => this.Tasks);
                    // Replacing the list recomputes SelectCount and IsAllSelected for the new
                    // rows.
                    this.SelectItemExecute();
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
                    this.task_id = value;
                    this.RaisePropertyChanged(() => this.Task_id);
                }
                // Runs on every assignment, even when the value is unchanged, so choosing the same
                // plan again reloads it and publishes the view again.
                this.OnEdit();
            }
        }
        public string WorkplanStatus
        {
            get { return workplanStatus; }
            set
            {
                if (workplanStatus != value)
                {
                    this.workplanStatus = value;
                    this.RaisePropertyChanged(() => this.WorkplanStatus);
                }
            }
        }
        #region Tasks操作、SelectCount > TaskList选中的项目数量

        private void SelectItemExecute()
        {
            // IsAllSelected becomes true only when the list is non-empty and every row is
            // selected; an empty list or any unselected row makes it false.
            this.SelectCount = Tasks.Count(i => i.IsSelected);

            if (this.SelectCount == 0)
            {
                this.IsAllSelected = false;
                return;
            }

            foreach (var item in Tasks)
            {
                if (!item.IsSelected)
                {
                    this.IsAllSelected = false;
                    return;
                }
            }

            this.IsAllSelected = true;
        }

        private void SelectAllItemExecute()
        {
            // Reads IsAllSelected as the new checkbox state. When it is on, ids already selected
            // are recorded first and then every row is selected. When it is off, only rows not
            // recorded are cleared. Example: rows 1–3 with row 2 selected; select-all records row
            // 2, and clearing it leaves row 2 selected.
            if (this.IsAllSelected == true)
            {
                OldSelected.Clear();
                foreach (var item in Tasks)
                {
                    if (item.IsSelected == true && OldSelected.ContainsKey(item.GetId) == false)
                    {
                        OldSelected.Add(item.GetId, item.IsSelected);
                    }
                    item.IsSelected = true;
                }
            }
            else if (this.IsAllSelected != true)
            {
                foreach (var item in Tasks)
                {
                    if (OldSelected.ContainsKey(item.GetId) == false)
                    {
                        item.IsSelected = false;
                    }
                }
            }
            // Recounted after either branch so the displayed count matches the rows.
            this.SelectCount = Tasks.Count(i => i.IsSelected);
        }

        private void SelectAllNotItemExecute()
        {
            // Clears every row and the select-all flag but leaves OldSelected as it was.
            foreach (var item in Tasks)
            {
                item.IsSelected = false;
            }

            this.IsAllSelected = false;
            this.SelectCount = Tasks.Count(i => i.IsSelected);
        }

        public long SelectCount
        {
            get { return this.selectCount; }
            set
            {
                // Raises a notification on every set, even when the value is unchanged.
                this.selectCount = value;
                this.RaisePropertyChanged(() => this.SelectCount);
            }
        }

        public bool IsAllSelected
        {
            get { return this.isAllSelected; }
            set
            {
                this.isAllSelected = value;
                this.RaisePropertyChanged(() => this.IsAllSelected);
            }
        }

        #endregion
        #region PageCount 每页条数、 TotalPage 总页数、CurrentPage 当前页、CurrentStart 当前开始条、CurrentEnd 当前结束条、TaskCount 数据的数量；

        /// <summary>
        /// 列表每页最大条数 
        /// </summary>
        public long PageCount
        {
            get { return pageCount; }
            set
            {
                if (pageCount != value)
                {
                    this.pageCount = value;
                    this.RaisePropertyChanged(() => this.PageCount);
                }
            }
        }
        /// <summary>
        /// 获取当前页总页数
        /// </summary>
        public long TotalPage
        {
            get { return totalPage; }
            set
            {
                if (totalPage != value)
                {
                    totalPage = value;
                    this.RaisePropertyChanged(() => this.TotalPage);
                }
            }
        }
        /// <summary>
        /// 当前页
        /// </summary>
        public Int64 CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage != value)
                {
                    currentPage = value;
                    this.RaisePropertyChanged(() => this.CurrentPage);
                }
            }
        }
        /// <summary>
        /// 当前开始条
        /// </summary>
        public Int64 CurrentStart
        {
            get { return this.currentStart; }
            set
            {
                if (currentStart != value)
                {
                    currentStart = value;
                    this.RaisePropertyChanged(() => this.CurrentStart);
                }
            }
        }
        /// <summary>
        /// 当前结束条
        /// </summary>
        public Int64 CurrentEnd
        {
            get { return this.currentEnd; }
            set
            {
                if (currentEnd != value)
                {
                    currentEnd = value;
                    this.RaisePropertyChanged(() => this.CurrentEnd);
                }
            }
        }
        /// <summary>
        /// 数据总数
        /// </summary>
        public long TaskCount
        {
            get { return this.taskCount; }
            set
            {
                if (taskCount != value)
                {
                    taskCount = value;
                    this.RaisePropertyChanged(() => this.TaskCount);
                }
            }
        }
        /// <summary>
        /// 下一页
        /// </summary>
        private void Next()
        {
            // Example with 51 tasks and 25 per page: from page 1, start = 1*25+1 = 26 and end =
            // 50; from page 2, start = 51, and 51+24 > 51 so end = 51.
            if (CurrentPage < TotalPage)
            {
                CurrentStart = CurrentPage * PageCount + 1;
                if (CurrentStart + PageCount - 1 > TaskCount)
                    CurrentEnd = TaskCount;
                else
                    CurrentEnd = CurrentStart + PageCount - 1;
                CurrentPage++;
                // The backing fields read here were already updated by the property setters above.
                Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }
        /// <summary>
        /// 末页
        /// </summary>
        private void Last()
        {
            // Example with 51 tasks: start = (3-1)*25+1 = 51 and end = 51, so offset 50 and count
            // 1. With no tasks, TotalPage is 0, start is 1 and end is 0, giving count 0.
            CurrentPage = TotalPage;
            if (TotalPage > 1)
                CurrentStart = (CurrentPage - 1) * PageCount + 1;
            else
                CurrentStart = 1;
            CurrentEnd = TaskCount;
            Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }
        /// <summary>
        /// 上一页
        /// </summary>
        private void Prev()
        {
            if (CurrentPage > 1)
            {
                CurrentPage--;
                // The new end is one row before the old start, and the start is then worked out
                // from the page number. Example: page 3 starting at 51 becomes page 2 covering
                // rows 26 to 50.
                CurrentEnd = CurrentStart - 1;
                CurrentStart = (CurrentPage - 1) * PageCount + 1;
                Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }
        /// <summary>
        /// 首页
        /// </summary>
        private void First()
        {
            // Uses the same range rules as SetPosts but keeps the current filter and count.
            CurrentPage = 1;
            CurrentStart = 1;
            if (PageCount > TaskCount)
                CurrentEnd = TaskCount;
            else
                CurrentEnd = PageCount;
            Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }
        /// <summary>
        /// 切换每页条数执行命令
        /// </summary>
        private void CurrentCount(object quantity)
        {
            // The parameter is converted to an integer. The full GetPosts rebuild then recomputes
            // TotalPage and returns to page one.
            PageCount = Convert.ToInt32(quantity);
            GetPosts(this.MainView);
        }
        /// <summary>
        /// 获取当前页所需内容
        /// </summary>
        public ICollection<DatabaseObject_TaskWorkplan> GetListStu(long startNum, long count)
        {
            // The offset and count are passed as strings next to the shared conditions.
            List<string> option = new List<string>() { startNum.ToString(), count.ToString() };
            List<DatabaseObject_TaskWorkplan> taskWorkplans = DatabaseObject_TaskWorkplan.GetPostForSql(this.options, option);
            // IsIndex gets 1-based row numbers that continue across pages: offset 25 numbers the
            // rows 26, 27, and so on.
            startNum++;
            foreach (var item in taskWorkplans)
            {
                item.IsIndex = startNum++;
            }
            return taskWorkplans;
        }
        #endregion

        private void RecursiveMenu(long parent_id)
        {
            // Builds the same breadcrumb as the plan view: ancestor names are added at the front
            // with " » " while the parent is saved and has no MainView.
            var menus = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            this.headerInfoNote = menus.Name + " » " + this.headerInfoNote;

            if (menus.isSaved() && StringHelper.IsNullOrWhiteSpace(menus.MainView))
            {
                this.RecursiveMenu(menus.Parent_id);
            }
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

        /// <summary>
        /// The paging commands are exposed through read-only fields that the constructor fills.
        /// </summary>
        public ICommand NextCommand { get { return this.nextCommand; } }

        public ICommand LastCommand { get { return this.lastCommand; } }

        public ICommand FirstCommand { get { return this.firstCommand; } }

        public ICommand PrevCommand { get { return this.prevCommand; } }

        public ICommand PageCountCommand { get { return this.pageCountCommand; } }

        public ICommand PlusCommand { get; private set; }

        public ICommand ReduceCommand { get; private set; }

        public string MainView
        {
            // Used to find this view's menu entry, to filter MainViewEvent, and by RefreshCommand
            // and CurrentCount to trigger reloads.
            get { return "RiChangGongZuoZongLanView"; }
        }

        public string HeaderInfo
        {
            get { return headerInfo; }
            set
            {
                if (this.headerInfo != value)
                {
                    this.headerInfo = value;
                    this.RaisePropertyChanged(() => this.HeaderInfo);
                }
            }
        }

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
    }
}
