/*
 * Drives a paged, selectable list of notice tasks for the current user's division and passes add
 * and edit requests to a details controller. A MainViewEvent carrying this view's name, the
 * refresh command, or a page-size change goes through GetPosts. GetPosts sets the shared where
 * filter and the total count, then calls SetPosts, which resets paging to page one and loads that
 * page through GetListStu. The paging commands recompute CurrentStart and CurrentEnd and reload
 * Tasks, and each new Tasks collection recomputes the selection totals. A WaitViewSelectedEvent
 * for this view sets Task_id, which opens the editor for that record.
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

namespace ViewModel.MainRegion {
    /// <summary>
    /// The shared creation policy makes the container hand out a single instance, so paging, filter
    /// and selection state are kept across every import of this view model.
    /// </summary>
    [Export(typeof(TongZhiViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TongZhiViewModel : CustomViewModelAction, IMainsViewModel {
        private ICollection<DatabaseObject_TaskTongZhi> tasks;
        /// <summary>
        /// Ids of rows that were already selected when select-all was switched on, so that
        /// switching it off can restore them.
        /// </summary>
        Dictionary<Int64, bool> OldSelected = new Dictionary<long, bool>();
        /// <summary>
        /// Where clauses shared by the count in GetPosts and the page queries in GetListStu, so
        /// every page uses the same filter as the total; the list stays empty until GetPosts runs.
        /// </summary>
        List<string> options = new List<string>();

        private readonly ICommand firstCommand;
        private readonly ICommand prevCommand;
        private readonly ICommand nextCommand;
        private readonly ICommand lastCommand;
        private readonly ICommand pageCountCommand;

        private readonly ViewModel._Controllers.IDetailsController _detailsController;

        [ImportingConstructor]
        public TongZhiViewModel(
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            ViewModel._Controllers.IDetailsController detailsController) {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _detailsController = detailsController ?? throw new ArgumentNullException(nameof(detailsController));
            
            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);
            RefreshCommand = new DelegateCommand(OnOpen);
            SelectItemCommand = new DelegateCommand(SelectItemExecute);
            SelectAllItemCommand = new DelegateCommand(SelectAllItemExecute);
            SelectAllNotItemCommand = new DelegateCommand(SelectAllNotItemExecute);
            firstCommand = new DelegateCommand(First);
            prevCommand = new DelegateCommand(Prev);
            nextCommand = new DelegateCommand(Next);
            lastCommand = new DelegateCommand(Last);
            pageCountCommand = new DelegateCommand<Object>(CurrentCount);
            AddCommand = new DelegateCommand(OnAdd);

            // Looks up the menu entry whose MainView equals this view's name. Only a saved entry
            // fills HeaderInfo and starts the breadcrumb; otherwise the header stays unset and the
            // breadcrumb stays empty.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());
            if (Menu.isSaved()) {
                HeaderInfo = Menu.Name;
                headerInfoNote = HeaderInfo;
                RecursiveMenu(Menu.Parent_id);
            }
            // Both handlers run on the UI thread because they change properties bound to the view.
            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetPosts, ThreadOption.UIThread);
            _eventAggregator.GetEvent<WaitViewSelectedEvent>().Subscribe(SetWaitId, ThreadOption.UIThread);
        }
        private string task_id = "0";
        public string Task_id {
            get { return task_id; }
            // OnEdit runs on every assignment, even when the value is unchanged, so choosing the
            // same task again still reopens its editor. Task_id must hold a number, because OnEdit
            // parses it with Int64.Parse.
            set {
                if (task_id != value) { task_id = value; RaisePropertyChanged(() => Task_id); }
                OnEdit();
            }
        }
        #region 主要流程命令编写
        private void OnOpen() {
            GetPosts(MainView);
        }
        /// <summary>
        /// The payload is a list of two strings: the task id, then the name of the main view it
        /// targets. Events for other views are ignored, but a non-numeric id makes Int64.Parse
        /// throw before the view check is reached.
        /// </summary>
        private void SetWaitId(object id_mainView) {
            List<string> li = (List<string>)id_mainView;
            Int64 i = Int64.Parse(li[0]);
            string mv = li[1];
            if (mv == MainView) {
                Task_id = i.ToString();
            }
        }
        #endregion

        #region 成员变量
        public string DetailViewName { get { return "AsTongZhiView"; } }
        public string DetailViewModelName { get { return "AsTongZhiViewModel"; } }
        #endregion

        public ICommand MainItemCloseCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand AnnexCommand { get; private set; }
        public ICommand PrintCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand DetailedCommand { get; private set; }

        /// <summary>
        /// The details controller receives the main view name, then the detail view name and the
        /// detail view model name, in that order.
        /// </summary>
        private void OnAdd() {
            IList param = new List<string>() {
                Menu.MainView,DetailViewName,DetailViewModelName
            };
            _detailsController.OnAddExecuted(param);
        }

        private void OnEdit() {
            // The record is loaded first, so the editor opens only when the id matches a stored
            // task; if load returns false, nothing happens. The loaded id goes first in the
            // parameter list, ahead of the three view names.
            Int64 task_id = Int64.Parse(Task_id);
            DatabaseObject_TaskTongZhi fit = new DatabaseObject_TaskTongZhi();
            if (fit.load(task_id, null)) {
                IList param = new List<string>() {
                    fit.GetId.ToString(),Menu.MainView,DetailViewName,DetailViewModelName
                };
                _detailsController.OnEditExecuted(param);
            }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="mainItemView"></param>
        private void GetPosts(string mainItemView) {
            if (mainItemView != MainView) { return; }
            // The filter is rebuilt on every call from the logged-in user's division, so the count
            // and the page loads that follow use the current division.
            options = new List<string>() { "task_tongzhi.division_id = " + _InitLoginDatabaseObjects.Duser.Division_id.ToString() };
            TaskCount = DatabaseObject_TaskTongZhi.GetPostsCount(new Dictionary<string, List<string>>() { { "where", options } });
            SetPosts();
        }
        /// <summary>
        /// 设置单页与总页数
        /// </summary>
        private void SetPosts() {
            // Computes the ceiling of TaskCount / PageCount with integer division. For 51 tasks at
            // 25 per page, 51 / 25 gives 2, and 2 * 25 = 50 < 51, so there are 3 pages; 50 tasks
            // gives exactly 2. With no tasks, TotalPage is 0 and CurrentEnd is 0, so the page
            // query asks for zero rows. PageCount must be positive, since it is the divisor here.
            TotalPage = (TaskCount / PageCount * PageCount) < (TaskCount) ? (TaskCount / PageCount + 1) : (TaskCount / PageCount);
            CurrentPage = 1;
            CurrentStart = 1;
            CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
            Tasks = GetListStu(CurrentStart - 1, CurrentEnd - CurrentStart + 1);
            // A fresh load clears every row's selection and the select-all flag.
            SelectAllNotItemExecute();
        }
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="startNum">起始位</param>
        /// <param name="count">条数</param>
        /// <returns></returns>
        public ICollection<DatabaseObject_TaskTongZhi> GetListStu(Int64 startNum, Int64 count) {
            // The limit pair is a zero-based offset followed by a row count, and rows come newest
            // first by task_id.
            List<string> listLimit = new List<string>() { startNum.ToString(), count.ToString() };
            IDictionary<Int64, DatabaseObject_TaskTongZhi> result = DatabaseObject_TaskTongZhi.GetPosts(new Dictionary<string, List<string>>() {
                { "where", options },
                { "limit",listLimit },
                { "order",new List<string>(){ "task_tongzhi.task_id DESC"} }
            });

            // Rows are numbered from one across all pages: an offset of 25 numbers the returned
            // rows 26, 27 and so on.
            startNum++;
            foreach (var v in result.Values) {
                v.IsIndex = startNum++;
            }
            return result.Values;
        }
        /// <summary>
        /// 从本级菜单开始 直到菜单显示 中间是否无该菜单
        /// </summary>
        /// <param name="parent_id"></param>
        private void RecursiveMenu(Int64 parent_id) {
            // Walks up the menu tree, putting each parent's name in front with " » ", so a view
            // under menus A and B gets "A » B » Name". The walk stops at the first parent that is
            // unsaved or has its own MainView, after that parent's name has been added.
            DatabaseObject_Menu node = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            headerInfoNote = node.Name + " » " + headerInfoNote;
            if (node.isSaved() && StringHelper.IsNullOrWhiteSpace(node.MainView)) { RecursiveMenu(node.Parent_id); }
        }
        /// <summary>
        /// 工单列表
        /// </summary>
        public ICollection<DatabaseObject_TaskTongZhi> Tasks {
            get { return tasks; }
            set {
                if (tasks != value) {
                    tasks = value;
                    RaisePropertyChanged(() => Tasks);
                    // Every new collection recomputes SelectCount and IsAllSelected for the rows
                    // it holds.
                    SelectItemExecute();
                }
            }
        }
        #region 有选中和取消选中功能
        private void SelectItemExecute() {
            SelectCount = Tasks.Count(i => i.IsSelected);
            // An empty or wholly unselected list never counts as all selected; otherwise a single
            // unselected row clears the flag.
            if (SelectCount == 0) {
                IsAllSelected = false;
                return;
            }
            foreach (var c in Tasks) {
                if (!c.IsSelected) {
                    IsAllSelected = false;
                    return;
                }
            }
            IsAllSelected = true;
        }
        private void SelectAllItemExecute() {
            // When IsAllSelected is true, the rows already selected are recorded in OldSelected,
            // and then every row on the page is selected.
            if (IsAllSelected == true) {
                OldSelected.Clear();
                foreach (var c in Tasks) {
                    if (c.IsSelected == true && !OldSelected.ContainsKey(c.GetId)) {
                        OldSelected.Add(c.GetId, c.IsSelected);
                    }
                    c.IsSelected = true;
                }
            } else if (IsAllSelected == false) {
                // When IsAllSelected is false, only the rows not recorded in OldSelected are
                // deselected, which returns the page to the selection it had before select-all.
                foreach (var c in Tasks) {
                    if (!OldSelected.ContainsKey(c.GetId)) {
                        c.IsSelected = false;
                    }
                }
            }
            SelectCount = Tasks.Count(i => i.IsSelected);
        }
        private void SelectAllNotItemExecute() {
            // OldSelected is left untouched here; it is cleared only the next time select-all is
            // switched on.
            foreach (var c in Tasks) {
                c.IsSelected = false;
            }
            IsAllSelected = false;
            SelectCount = Tasks.Count(i => i.IsSelected);
        }
        #endregion

        #region 绑定已选数量和是否全部选中
        public long SelectCount {
            get { return selectCount; }
            set {
                selectCount = value;
                RaisePropertyChanged(() => SelectCount);
            }
        }
        private long selectCount = 0;

        public bool IsAllSelected {
            get { return isAllSelected; }
            set {
                isAllSelected = value;
                RaisePropertyChanged(() => IsAllSelected);
            }
        }
        private bool isAllSelected = false;
        #endregion

        #region 选择项
        public ICommand SelectItemCommand { get; private set; }
        public ICommand SelectAllItemCommand { get; private set; }
        public ICommand SelectAllNotItemCommand { get; private set; }
        #endregion

        #region 分页功能
        #region 属性绑定
        /// <summary>
        /// 单页数量
        /// </summary>
        public long PageCount {
            get { return pageCount; }
            set {
                if (pageCount != value) {
                    pageCount = value;
                    RaisePropertyChanged(() => PageCount);
                }
            }
        }
        /// <summary>
        /// 总页数
        /// </summary>
        public long TotalPage {
            get { return totalPage; }
            set {
                if (totalPage != value) {
                    totalPage = value;
                    RaisePropertyChanged(() => TotalPage);
                }
            }
        }
        /// <summary>
        /// 当前页数
        /// </summary>
        public long CurrentPage {
            get { return currentPage; }
            set {
                if (currentPage != value) {
                    currentPage = value;
                    RaisePropertyChanged(() => CurrentPage);
                }
            }
        }
        /// <summary>
        /// 开始位置
        /// </summary>
        public long CurrentStart {
            get { return currentStart; }
            set {
                if (currentStart != value) {
                    currentStart = value;
                    RaisePropertyChanged(() => CurrentStart);
                }
            }
        }
        /// <summary>
        /// 结束位置
        /// </summary>
        public long CurrentEnd {
            get { return currentEnd; }
            set {
                if (currentEnd != value) {
                    currentEnd = value;
                    RaisePropertyChanged(() => CurrentEnd);
                }
            }
        }
        /// <summary>
        /// 总条数
        /// </summary>
        public long TaskCount {
            get { return taskCount; }
            set {
                if (taskCount != value) {
                    taskCount = value;
                    RaisePropertyChanged(() => TaskCount);
                }
            }
        }
        /// <summary>
        /// Pages hold 25 rows until the page-count command changes the size.
        /// </summary>
        private long pageCount = 25;
        private long totalPage;
        private long currentPage;
        private long currentStart;
        private long currentEnd;
        private long taskCount;
        #endregion
        #region 分页命令
        public ICommand NextCommand { get { return nextCommand; } }
        public ICommand LastCommand { get { return lastCommand; } }
        public ICommand FirstCommand { get { return firstCommand; } }
        public ICommand PrevCommand { get { return prevCommand; } }
        public ICommand PageCountCommand { get { return pageCountCommand; } }
        public ICommand PlusCommand { get; private set; }
        public ICommand ReduceCommand { get; private set; }
        #endregion
        #region 按钮方法实现
        private void Next() {
            if (CurrentPage < TotalPage) {
                // CurrentStart is computed from the page number before it is incremented. With 25
                // per page, 51 tasks and page 2: start is 51, end is min(75, 51) = 51, the page
                // becomes 3, and one row is fetched at offset 50.
                CurrentStart = CurrentPage * PageCount + 1;
                CurrentEnd = CurrentStart + PageCount - 1 > TaskCount ? TaskCount : CurrentStart + PageCount - 1;
                CurrentPage++;
                Tasks = GetListStu(CurrentStart - 1, CurrentEnd - CurrentStart + 1);
            }
        }
        private void Last() {
            CurrentPage = TotalPage;
            // With one page or none, the last page starts at row 1. Otherwise, with 51 tasks at 25
            // per page, page 3 starts at row 51 and ends at TaskCount.
            CurrentStart = TotalPage > 1 ? (CurrentPage - 1) * PageCount + 1 : 1;
            CurrentEnd = TaskCount;
            Tasks = GetListStu(CurrentStart - 1, CurrentEnd - CurrentStart + 1);
        }
        private void Prev() {
            if (CurrentPage > 1) {
                // The page is decremented first, and CurrentEnd is taken from the old CurrentStart
                // before that value is overwritten. From page 3 starting at row 51, this gives
                // page 2, end 50 and start 26.
                CurrentPage--;
                CurrentEnd = CurrentStart - 1;
                CurrentStart = (CurrentPage - 1) * PageCount + 1;
                Tasks = GetListStu(CurrentStart - 1, CurrentEnd - CurrentStart + 1);
            }
        }
        private void First() {
            CurrentPage = 1;
            CurrentStart = 1;
            // Performs the same reset as SetPosts, but without recounting the tasks or calling
            // SelectAllNotItemExecute.
            CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
            Tasks = GetListStu(CurrentStart - 1, CurrentEnd - CurrentStart + 1);
        }
        private void CurrentCount(Object quantity) {
            // The parameter is converted with Convert.ToInt32, then the list is recounted and sent
            // back to page one, so the current position is not kept.
            PageCount = Convert.ToInt32(quantity);
            GetPosts(MainView);
        }
        #endregion
        #endregion

        #region 框体信息
        public string HeaderInfo {
            get { return headerInfo; }
            set {
                if (headerInfo != value) {
                    headerInfo = value;
                    RaisePropertyChanged(() => HeaderInfo);
                }
            }
        }
        private string headerInfo;
        /// <summary>
        /// Breadcrumb of parent menu names built by RecursiveMenu, ending in this menu's own name.
        /// </summary>
        public string HeaderInfoNote {
            get { return headerInfoNote; }
            set {
                if (headerInfoNote != value) {
                    headerInfoNote = value;
                    RaisePropertyChanged(() => HeaderInfoNote);
                }
            }
        }
        private string headerInfoNote = "";
        /// <summary>
        /// The name that event payloads, the menu lookup and the details controller parameters are
        /// matched against.
        /// </summary>
        public string MainView { get { return "TongZhiView"; } }
        #endregion
    }
}
