/*
 * Drives a paged list of stock records whose daily rows carry any of the three cjdx flags for a
 * chosen day offset, plus a date-driven depth analysis, and opens detail views in
 * "RowDetailRegion". GetPosts builds a shared where-clause in options and counts the matches.
 * SetPosts then works out the pages, and GetListStu loads one page into Tasks, which in turn
 * recomputes the selection state. DayInterval and StartDateTime move together through the
 * previous/next day commands: changing DayInterval reloads the list, and changing StartDateTime
 * reruns the depth analysis that fills Stocks. The other commands prepare one of the injected
 * detail view models and then navigate the detail region to its view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using Model.Helpers;
using WcfClient;
using Infrastructure.Interfaces;
using Infrastructure;
using ViewModel.Handlers;
using System.Windows.Media;
using ViewModel._Controllers;
using ViewModel.RowDetailRegion;
using ChartControls;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// Exported as a shared MEF part, so one instance per container keeps its paging, selection and
    /// date state across navigations.
    /// </summary>
    [Export(typeof(CjdxZhiBiaoFenXiViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CjdxZhiBiaoFenXiViewModel : CustomViewModelAction, IMainsViewModel
    {
	    #region 构造函数相关	    
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="regionManager"></param>
        /// <param name="eventAggregator"></param>        
        [ImportingConstructor]
        public CjdxZhiBiaoFenXiViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IDetailsController detailsController, StockCjdxChartDetailViewModel stockChartDetailViewModel, DataAnalyzeCjdxDetailViewModel dataAnalyzeDetailViewModel, DepthAnalysisHelpDetailViewModel depthAnalysisHelpDetailViewModel, CyqCjdxAnalyzeTableDetailViewModel cyqCjdxAnalyzeTableDetailViewModel)
        {
            if (regionManager == null) throw new ArgumentNullException("regionManager");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            if (detailsController == null) throw new ArgumentNullException("detailsController");

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _detailsController = detailsController;
            this.stockChartDetailViewModel = stockChartDetailViewModel;
            this.dataAnalyzeDetailViewModel = dataAnalyzeDetailViewModel;
            this.depthAnalysisHelpDetailViewModel = depthAnalysisHelpDetailViewModel;
            this.cyqCjdxAnalyzeTableDetailViewModel = cyqCjdxAnalyzeTableDetailViewModel;

            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);
            RefreshCommand = new DelegateCommand(OnOpen);
            SelectItemCommand = new DelegateCommand(SelectItemExecute);
            SelectAllItemCommand = new DelegateCommand(SelectAllItemExecute);
            SelectAllNotItemCommand = new DelegateCommand(SelectAllNotItemExecute);
            firstCommand = new DelegateCommand(First);
            prevCommand = new DelegateCommand(Prev);
            nextCommand = new DelegateCommand(Next);
            lastCommand = new DelegateCommand(Last);
            pageCountCommand = new DelegateCommand<object>(CurrentCount);
            previousDayCommand = new DelegateCommand(OnPreviousDay);
            nextDayCommand = new DelegateCommand(OnNextDay);
            depthAnalysisHelpCommand = new DelegateCommand(OnDepthAnalysisHelp);
            depthAnalysisCommand = new DelegateCommand(OnDepthAnalysis);
            showTaskCommand = new DelegateCommand<string>(OnShowTask);
            cyqPercentageCommand = new DelegateCommand<string>(OnCyqPercentage);
            cyqAnalyzeTableCommand = new DelegateCommand(OnCyqAnalyzeTable);

            // Picks the menu entry whose MainView equals this view's key; when it is saved, its
            // name becomes the header and the parent chain is prepended as a breadcrumb by
            // RecursiveMenu.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == this.MainView).ToList());
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                headerInfoNote = HeaderInfo;
                RecursiveMenu(Menu.Parent_id);
            }

            // Assigned through the property, so a non-null latest riqi already runs
            // OnDepthAnalysis during construction.
            StartDateTime = DatabaseObject_StockCjdxDay.GetMaxDate(new Dictionary<string, List<string>>(), "riqi");

            // GetPosts ignores payloads other than MainView, so only refresh events for this view
            // reload the list; the false argument keeps a weak reference to this subscriber.
            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetPosts, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<DataSelectedEvent>().Subscribe(SelectItemExecute, ThreadOption.UIThread);
        }
        #endregion

        private readonly ICommand firstCommand;

        private readonly ICommand prevCommand;

        private readonly ICommand nextCommand;

        private readonly ICommand lastCommand;

        private readonly ICommand pageCountCommand;

        private readonly IDetailsController _detailsController;

        private readonly StockCjdxChartDetailViewModel stockChartDetailViewModel;

        private readonly DataAnalyzeCjdxDetailViewModel dataAnalyzeDetailViewModel;

        private readonly DepthAnalysisHelpDetailViewModel depthAnalysisHelpDetailViewModel;

        private readonly CyqCjdxAnalyzeTableDetailViewModel cyqCjdxAnalyzeTableDetailViewModel;

        /// <summary>
        /// Records of the page currently shown; replaced as a whole by GetListStu on every page
        /// change or reload.
        /// </summary>
        private ICollection<DatabaseObject_StockCjdx> tasks;

        /// <summary>
        /// Result of the depth analysis, ordered by RiQi; filled only by OnDepthAnalysis.
        /// </summary>
        private List<DatabaseObject_StockCjdx> stocks;

        /// <summary>
        /// Day offset passed to the cjdx day queries; the previous/next day commands keep it
        /// between -100 and 0.
        /// </summary>
        private int dayInterval;

        private DateTime? startDateTime;

        private readonly ICommand previousDayCommand;

        private readonly ICommand nextDayCommand;

        private readonly ICommand depthAnalysisHelpCommand;

        private readonly ICommand depthAnalysisCommand;

        private readonly ICommand showTaskCommand;

        private readonly ICommand cyqPercentageCommand;

        private readonly ICommand cyqAnalyzeTableCommand;

        #region 属性
        /// <summary>
        /// 显示信息
        /// </summary>
        public ICollection<DatabaseObject_StockCjdx> Tasks
        {
            get
            {
                return tasks;
            }
            set
            {
                if (tasks != value)
                {
                    tasks = value;
                    RaisePropertyChanged(() => Tasks);
                    // A new page replaces the records, so the selected count and select-all flag
                    // are recomputed for it.
                    SelectItemExecute(MainView);
                }
            }
        }

        public List<DatabaseObject_StockCjdx> Stocks
        {
            get
            {
                return stocks;
            }
            set
            {
                if (stocks != value)
                {
                    stocks = value;
                    RaisePropertyChanged(() => Stocks);
                }
            }
        }

        public int DayInterval
        {
            get
            {
                return dayInterval;
            }
            set
            {
                if (dayInterval != value)
                {
                    dayInterval = value;
                    RaisePropertyChanged(() => DayInterval);
                    // Any change of the offset reloads the filtered list from page one via OnOpen
                    // and GetPosts.
                    OnOpen();
                }
            }
        }

        public DateTime? StartDateTime
        {
            get
            {
                return startDateTime;
            }
            set
            {
                if (startDateTime != value)
                {
                    startDateTime = value;
                    RaisePropertyChanged(() => StartDateTime);
                    if (startDateTime.HasValue)
                    {
                        // Only a non-null date triggers the depth analysis, because
                        // OnDepthAnalysis reads startDateTime.Value; clearing the date just
                        // notifies.
                        OnDepthAnalysis();
                    }
                }
            }
        }

        /// <summary>
        /// Where-clause fragments built by GetPosts and reused by every GetListStu call, so all
        /// pages use the same stock id filter until the next GetPosts.
        /// </summary>
        List<string> options = new List<string>();

        string task_id = "0";

        public string Task_id
        {
            get
            {
                return task_id;
            }
            set
            {
                if (task_id != value)
                {
                    task_id = value;
                    RaisePropertyChanged(() => Task_id);
                }
                // Runs on every assignment, even an unchanged one: finds the record in the current
                // page whose GetId equals the parsed id, takes its Code and opens the chart for
                // it.
                Code = Tasks.Where(w => w.GetId == long.Parse(task_id)).FirstOrDefault().Code;
                CalculateSell();
            }
        }

        string code;

        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                if (code != value)
                {
                    code = value;
                    RaisePropertyChanged(() => Code);
                }
            }
        }

        DateTime? importDate = UnixTimeConverter.CurrentTimeStamp;
        /// <summary>
        /// 导入时间
        /// </summary>
        public DateTime? ImportDate
        {
            get
            {
                return importDate;
            }
            set
            {
                if (importDate != value)
                {
                    importDate = value;
                    RaisePropertyChanged(() => ImportDate);
                }
            }
        }

        string inputFilename;

        public string InputFilename
        {
            get
            {
                return inputFilename;
            }
            set
            {
                if (inputFilename != value)
                {
                    inputFilename = value;
                    RaisePropertyChanged(() => InputFilename);
                }
            }
        }
        #endregion

        private long selectCount;

        private bool isAllSelected;

        public int AnalysisDayNumber
        {
            // Day count read from a static field of DataAnalyzeZedGraph and handed to the data
            // analysis in OnCyqPercentage.
            get => DataAnalyzeZedGraph.analysisDayNumber;
        }

        public string DetailViewName { get { return "AsCjdxZhiBiaoFenXiView"; } }
        public string DetailViewModelName { get { return "AsCjdxZhiBiaoFenXiViewModel"; } }

        /// <summary>
        /// Text shown as the cyq range, for example MinCyq 10 and MaxCyq 90 give "10-90".
        /// </summary>
        public string CyqInterval { get { return CalculateService.MinCyq.ToString() + "-" + CalculateService.MaxCyq.ToString(); } }

        /// <summary>
        /// Ids that were already selected before select-all was ticked; unticking select-all leaves
        /// these selected and clears the rest.
        /// </summary>
        IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();
        /// <summary>
        /// 选中一个
        /// </summary>
        /// <param name="mainItemView"></param>
        private void SelectItemExecute(string mainItemView)
        {
            // The parameter is not used: the count is taken from Tasks, and IsAllSelected becomes
            // true only when at least one item is selected and no item is unselected, so an empty
            // page gives false.
            SelectCount = Tasks.Where(i => i.IsSelected).Count();
            if (SelectCount == 0)
            {
                IsAllSelected = false;
                return;
            }
            foreach (DatabaseObject_StockCjdx item in Tasks)
            {
                if (!item.IsSelected)
                {
                    IsAllSelected = false;
                    return;
                }
            }
            IsAllSelected = true;
        }

        /// <summary>
        /// 点击选中事件
        /// </summary>
        private void SelectItemExecute()
        {
            SelectItemExecute(MainView);
        }

        /// <summary>
        /// 所有选中事件
        /// </summary>
        private void SelectAllItemExecute()
        {
            // Reads IsAllSelected as it stands when the command runs. Example with items A, B and
            // C where only A is selected: ticking stores {A} and selects all three; unticking then
            // clears B and C while A stays selected.
            if (IsAllSelected)
            {
                OldSelected.Clear();
                foreach (DatabaseObject_StockCjdx item in Tasks)
                {
                    if (item.IsSelected && !OldSelected.ContainsKey(item.GetId))
                    {
                        OldSelected.Add(item.GetId, item.IsSelected);
                    }
                    item.IsSelected = true;
                }
            }
            else if (!IsAllSelected)
            {
                foreach (DatabaseObject_StockCjdx item in Tasks)
                {
                    if (!OldSelected.ContainsKey(item.GetId))
                    {
                        item.IsSelected = false;
                    }
                }
            }
            SelectCount = Tasks.Where(i => i.IsSelected).Count();
        }

        /// <summary>
        /// 清除所有选择
        /// </summary>
        private void SelectAllNotItemExecute()
        {
            // Clears every item, including those remembered in OldSelected, but leaves OldSelected
            // itself unchanged.
            foreach (DatabaseObject_StockCjdx item in Tasks)
            {
                item.IsSelected = false;
            }
            this.IsAllSelected = false;
            this.SelectCount = Tasks.Where(i => i.IsSelected).Count();
        }

        /// <summary>
        /// 当前选择的集合
        /// </summary>
        public long SelectCount
        {
            get
            {
                return selectCount;
            }
            set
            {
                // Notifies on every assignment, even when the value is the same.
                selectCount = value;
                RaisePropertyChanged(() => SelectCount);
            }
        }

        public bool IsAllSelected
        {
            get
            {
                return isAllSelected;
            }
            set
            {
                isAllSelected = value;
                RaisePropertyChanged(() => IsAllSelected);
            }
        }

        long pageCount = 100;
        /// <summary>
        /// 数量
        /// </summary>
        public long PageCount
        {
            get
            {
                return pageCount;
            }
            set
            {
                if (pageCount != value)
                {
                    pageCount = value;
                    RaisePropertyChanged(() => PageCount);
                    // A new page size reloads the list and resets the view to page one.
                    GetPosts(MainView);
                }
            }
        }

        private long totalPage;
        /// <summary>
        /// 总页数
        /// </summary>
        public long TotalPage
        {
            get
            {
                return totalPage;
            }
            set
            {
                if (totalPage != value)
                {
                    totalPage = value;
                    RaisePropertyChanged(() => TotalPage);
                }
            }
        }

        private long currentPage;
        /// <summary>
        /// 当前页
        /// </summary>
        public long CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                if (currentPage != value)
                {
                    currentPage = value;
                    RaisePropertyChanged(() => CurrentPage);
                }
            }
        }

        private long currentStart;
        /// <summary>
        /// 当前开始数量
        /// </summary>
        public long CurrentStart
        {
            get
            {
                return currentStart;
            }
            set
            {
                if (currentStart != value)
                {
                    currentStart = value;
                    RaisePropertyChanged(() => CurrentStart);
                }
            }
        }

        private long currentEnd;
        /// <summary>
        /// 当前结束数量
        /// </summary>
        public long CurrentEnd
        {
            get
            {
                return currentEnd;
            }
            set
            {
                if (currentEnd != value)
                {
                    currentEnd = value;
                    RaisePropertyChanged(() => CurrentEnd);
                }
            }
        }

        private long taskCount;
        /// <summary>
        /// 总数量
        /// </summary>
        public long TaskCount
        {
            get
            {
                return taskCount;
            }
            set
            {
                if (taskCount != value)
                {
                    taskCount = value;
                    RaisePropertyChanged(() => TaskCount);
                }
            }
        }

        private void Next()
        {
            // Example with PageCount 100 and TaskCount 250 on page 1: start becomes 101, end
            // becomes min(200, 250) = 200, and the page becomes 2, so GetListStu fetches offset
            // 100 with count 100. The next call gives 201 to 250, which fetches offset 200 with
            // count 50.
            if (CurrentPage < TotalPage)
            {
                CurrentStart = CurrentPage * PageCount + 1;
                CurrentEnd = (CurrentStart + PageCount - 1 > TaskCount ? TaskCount : CurrentStart + PageCount - 1);
                CurrentPage++;
                Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }
        private void Last()
        {
            // With 250 records and 3 pages, the range is 201 to 250. With no records TotalPage is
            // 0, so the start is 1, the end is 0 and the fetch count is 0.
            CurrentPage = TotalPage;
            CurrentStart = TotalPage > 1 ? ((CurrentPage - 1) * PageCount + 1) : 1;
            CurrentEnd = TaskCount;
            Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        private void Prev()
        {
            // Relies on CurrentStart still holding the first row of the current page: from page 3
            // (start 201) this gives page 2, end 200 and start 101.
            if (CurrentPage > 1)
            {
                CurrentPage--;
                CurrentEnd = CurrentStart - 1;
                CurrentStart = (CurrentPage - 1) * PageCount + 1;
                Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }

        private void First()
        {
            CurrentPage = 1;
            CurrentStart = 1;
            // The end is capped at TaskCount, so 40 records with a page size of 100 show rows 1 to
            // 40.
            CurrentEnd = (PageCount > TaskCount ? TaskCount : PageCount);
            Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        private void CurrentCount(object quantity)
        {
            // Assigning PageCount already reloads when the size changes, and GetPosts then runs
            // again, so a changed size loads twice and an unchanged one loads once.
            PageCount = Convert.ToInt32(quantity);
            GetPosts(MainView);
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
        public ICommand NextCommand => nextCommand;
        public ICommand LastCommand => lastCommand;
        public ICommand FirstCommand => firstCommand;
        public ICommand PrevCommand => prevCommand;
        public ICommand PageCountCommand => pageCountCommand;
        public ICommand PlusCommand { get; private set; }
        public ICommand ReduceCommand { get; private set; }
        string headerInfo;

        public string HeaderInfo
        {
            get
            {
                return headerInfo;
            }
            set
            {
                if (headerInfo != value)
                {
                    headerInfo = value;
                    RaisePropertyChanged(() => HeaderInfo);
                }
            }
        }

        string headerInfoNote = "";

        public string HeaderInfoNote
        {
            get
            {
                return headerInfoNote;
            }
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
        /// Key that matches this view's menu entry and filters the MainViewEvent and
        /// DataSelectedEvent payloads.
        /// </summary>
        public string MainView { get => "CjdxZhiBiaoFenXiView"; }

        public ICommand PreviousDayCommand => previousDayCommand;

        public ICommand NextDayCommand => nextDayCommand;

        public ICommand DepthAnalysisHelpCommand => depthAnalysisHelpCommand;

        public ICommand DepthAnalysisCommand => depthAnalysisCommand;

        public ICommand ShowTaskCommand => showTaskCommand;

        public ICommand CyqPercentageCommand => cyqPercentageCommand;

        public ICommand CyqAnalyzeTableCommand => cyqAnalyzeTableCommand;

        private void OnCyqAnalyzeTable()
        {
            // The detail view model is prepared before navigation so that the view shows its state
            // once the region switches.
            cyqCjdxAnalyzeTableDetailViewModel.SetFpInfo(_regionManager, _eventAggregator);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/CyqCjdxAnalyzeTableDetailView", UriKind.Relative));
        }

        private void OnCyqPercentage(string cyq)
        {
            // Finds the distinct index dates in sh_aindex on or before the start date, ordered
            // ascending; dates are embedded as yyyy-MM-dd literals cast to date, and startDateTime
            // must be non-null.
            var query = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>>() { { "select", new List<string>() { "riqi" } }, { "where", new List<string>() { "sh_aindex.riqi <= '" + startDateTime.Value.ToString("yyyy-MM-dd") + "'::date" } }, { "group by", new List<string>() { "riqi" } }, { "order", new List<string>() { "riqi" } } }, "sh_aindex", "index_id");
            var data = DatabaseObject.GetSqlData(Settings.DesktopDbName, "sh_aindex", query);
            if (data.Count > 0)
            {
                // The last row is the latest index date not after the start date; if no such date
                // exists, the method does nothing.
                DateTime lastDateTime = DateTime.Parse(data.LastOrDefault()["riqi"]).Date;
                // Loads day rows with cyq above zero strictly before that date, with a day
                // interval of 1.
                var posts = DatabaseObject_StockCjdxDay.GetPostForSql(options_w: new List<string>() { "stock_cjdx_day.cyq > 0", "stock_cjdx_day.riqi < '" + lastDateTime.ToString("yyyy-MM-dd") + "'::date" }, dayInterval: 1);
                // Seeded with an empty list for each of L, M and H and then replaced by the
                // dictionary that GetCjdxAnalyzeData returns.
                var postsData = new Dictionary<ShortType, List<DatabaseObject_StockCjdxDay>>() { { ShortType.L, new List<DatabaseObject_StockCjdxDay>() }, { ShortType.M, new List<DatabaseObject_StockCjdxDay>() }, { ShortType.H, new List<DatabaseObject_StockCjdxDay>() } };
                postsData = ChartDatas.GetCjdxAnalyzeData(posts, postsData);
                // Hands the grouped rows, the analysis day count and the chosen cyq argument to
                // the analysis view model, then shows its view.
                dataAnalyzeDetailViewModel.DataAnalyze(_regionManager, _eventAggregator, postsData, AnalysisDayNumber, cyq);
                _regionManager.RequestNavigate("RowDetailRegion", new Uri("/DataAnalyzeCjdxDetailView", UriKind.Relative));
            }
        }

        private void OnDepthAnalysis()
        {
            // Same date query as in OnCyqPercentage: the index dates up to the start date in
            // ascending order.
            var query = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>>() { { "select", new List<string>() { "riqi" } }, { "where", new List<string>() { "sh_aindex.riqi <= '" + startDateTime.Value.ToString("yyyy-MM-dd") + "'::date" } }, { "group by", new List<string>() { "riqi" } }, { "order", new List<string>() { "riqi" } } }, "sh_aindex", "index_id");
            var data = DatabaseObject.GetSqlData(Settings.DesktopDbName, "sh_aindex", query);
            if (data.Count > 0)
            {
                // Keeps at most the last 30 dates; for example 45 dates skip 15, and Math.Max
                // stops a negative skip when fewer than 30 exist.
                data = data.Skip(Math.Max(0, data.Count() - 30)).ToList();

                DateTime firstDateTime = DateTime.Parse(data.FirstOrDefault()["riqi"]).Date;
                DateTime lastDateTime = DateTime.Parse(data.LastOrDefault()["riqi"]).Date;
                // The first and last kept dates bound the window passed to KstAnalysis, and its
                // result is sorted by RiQi into Stocks.
                Stocks = DepthAnalysis.KstAnalysis(firstDateTime, lastDateTime).ToList().OrderBy(o => o.RiQi).ToList();
            }
        }

        private void OnDepthAnalysisHelp()
        {
            // Prepares the help view model before navigation, in the same way as the other detail
            // commands.
            depthAnalysisHelpDetailViewModel.SetFpInfo(_regionManager, _eventAggregator);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/DepthAnalysisHelpDetailView", UriKind.Relative));
        }

        private void OnShowTask(string code)
        {
            // Sets the code and opens its chart in one step, without needing a row from the
            // current page.
            Code = code;
            CalculateSell();
        }

        private void CalculateSell()
        {
            // Reads the code field: it must parse as an integer from 1 to 700000, otherwise an
            // error box is shown and nothing is loaded.
            if (StringHelper.IsNullOrWhiteSpace(code) || !int.TryParse(code, out int n) || n < 1 || n > 700000)
            {
                MessageBox.Show("代码输入有误", "错误信息");
                return;
            }

            DatabaseObject_StockCjdx post = new DatabaseObject_StockCjdx();
            // A code that passes the range check may still have no record, which is reported
            // separately from a malformed code.
            if (!post.loadByCode(code))
            {
                MessageBox.Show("无法获取数据，请检查代码", "错误信息");
                return;
            }

            // Fewer than 100 day rows are refused, and the message includes the actual count.
            if (post.Days.Count() < 100)
            {
                MessageBox.Show("评测数据小于100条,当前" + post.Days.Count().ToString(), "错误信息");
                return;
            }

            // Only a fully loaded record with enough days reaches the chart view model, and the
            // region is navigated after it is set.
            stockChartDetailViewModel.SetSellInfo(_regionManager, _eventAggregator, post);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/StockCjdxChartDetailView", UriKind.Relative));
        }

        private void OnPreviousDay()
        {
            // Stops at an offset of -100; otherwise decrementing DayInterval reloads the list
            // first, and moving the date back a calendar day then reruns the depth analysis.
            if (dayInterval <= -100)
            {
                MessageBox.Show("超出范围", "错误信息");
                return;
            }
            DayInterval -= 1;
            StartDateTime = StartDateTime.Value.AddDays(-1);
        }

        private void OnNextDay()
        {
            // Refuses to move past an offset of 0, so starting from 0 the next day command only
            // works after a previous day step.
            if (dayInterval + 1 > 0)
            {
                MessageBox.Show("超出范围", "错误信息");
                return;
            }
            DayInterval += 1;
            StartDateTime = StartDateTime.Value.AddDays(1);
        }

        private void OnOpen()
        {
            GetPosts(MainView);
        }

        private void GetPosts(string mainItemView)
        {
            // Ignores events meant for other main views.
            if (mainItemView != MainView) return;

            // Rebuilt on each reload, so the clause from the last call is dropped before the new
            // stock id filter is added.
            options = new List<string>();
            //这里是开始分析
            List<long> posts = DatabaseObject_StockCjdxDay.GetPostForSql(new List<string>() { "(stock_cjdx_day.cjdx_low=1 OR stock_cjdx_day.cjdx_mid=1 OR stock_cjdx_day.cjdx_high=1)" }, DayInterval).Keys.ToList();
            if (posts.Count > 0)//存在记录
            {
                options.Add("stock_cjdx.stock_id IN (" + string.Join(",", posts) + ")");
            }
            else//不存在记录，返回数量为0
            {
                // With no matching ids the filter becomes IN (0), which gives a count of zero and
                // empty pages instead of an empty IN list, which is invalid SQL.
                options.Add("stock_cjdx.stock_id IN (0)");
            }
            TaskCount = DatabaseObject_StockCjdx.GetPostsCount(new Dictionary<string, List<string>> { { "where", options } });

            // Counting comes first because SetPosts derives the pages from TaskCount.
            SetPosts();
        }

        /// <summary>
        /// 设置每页
        /// </summary>
        private void SetPosts()
        {
            // Ceiling division: 250 records with a page size of 100 give 2*100 = 200 < 250, so 3
            // pages; 200 records give 2 pages; 0 records give 0 pages.
            TotalPage = (TaskCount / PageCount * PageCount < TaskCount) ? TaskCount / PageCount + 1 : TaskCount / PageCount;//总页数
            CurrentPage = 1;//当前页为1
            CurrentStart = 1;//当前开始条目为1
            CurrentEnd = (PageCount > TaskCount ? TaskCount : PageCount);
            Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            // Every reload starts with nothing selected.
            SelectAllNotItemExecute();//默认全不选
        }

        public ICollection<DatabaseObject_StockCjdx> GetListStu(long startNum, long count)
        {
            // Offset and row count for the page query, where the offset is zero-based: page 2 of
            // 100 passes "100" and "100".
            List<string> options2 = new List<string>() { startNum.ToString(), count.ToString() };
            var posts = DatabaseObject_StockCjdx.GetPostForSql(options_where: options, options2, DayInterval).Values.ToList();

            // Rows are numbered for display from offset plus one, so a page fetched at offset 100
            // is numbered 101, 102 and so on.
            startNum++;
            foreach (DatabaseObject_StockCjdx item in posts)
            {
                item.IsIndex = startNum++;
                // IsTechnology equal to 1 marks a row orange, and IsBasic equal to 1 as well turns
                // it red; other rows keep their existing background.
                if (item.IsTechnology == 1)
                {
                    item.StatusBackground = Brushes.Orange;

                    if (item.IsBasic == 1)
                    {
                        item.StatusBackground = Brushes.Red;
                    }
                }
            }
            return posts;
        }

        private void RecursiveMenu(long parent_id)
        {
            // Takes the menu with the given parent id and prepends its name with " » ", before the
            // isSaved check, producing a header note such as "Parent » Child".
            DatabaseObject_Menu oneMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            headerInfoNote = oneMenu.Name + " » " + headerInfoNote;
            // Climbs further only while the parent is saved and has no MainView of its own, so the
            // chain stops at the first ancestor that is itself a view.
            if (oneMenu.isSaved() && StringHelper.IsNullOrWhiteSpace(oneMenu.MainView))
            {
                RecursiveMenu(oneMenu.Parent_id);
            }
        }
    }
}
