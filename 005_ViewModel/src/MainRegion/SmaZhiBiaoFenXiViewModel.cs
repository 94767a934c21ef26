/*
 * Lists stock SMA records for one screen, pages through them, tracks row selection and opens
 * detail views in "RowDetailRegion". A MainViewEvent or the refresh command reaches GetPosts,
 * which turns the day rows with sma_low=1 at the current DayInterval into a stock-id filter in
 * options and counts the matches into TaskCount. SetPosts and the First/Prev/Next/Last handlers
 * then set CurrentStart and CurrentEnd and load one page through GetListStu into Tasks, whose
 * setter updates the selection summary. Setting Task_id opens the chart for that row's code, and
 * the day and CYQ commands move DayInterval and StartDateTime or build an analysis.
 */
using ChartControls;
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ViewModel._Controllers;
using ViewModel.Handlers;
using ViewModel.RowDetailRegion;
using WcfClient;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// Shared MEF part: one instance serves every import, so paging, filter and selection state
    /// persist across navigations to this view.
    /// </summary>
    [Export(typeof(SmaZhiBiaoFenXiViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SmaZhiBiaoFenXiViewModel : CustomViewModelAction, IMainsViewModel
    {
        private readonly ICommand firstCommand;
        private readonly ICommand prevCommand;
        private readonly ICommand nextCommand;
        private readonly ICommand lastCommand;
        private readonly ICommand pageCountCommand;
        private readonly IDetailsController _detailsController;
        private readonly StockSmaChartDetailViewModel stockChartDetailViewModel;
        private readonly DataAnalyzeSmaDetailViewModel dataAnalyzeDetailViewModel;
        private readonly ZedGraphDetailViewModel zedGraphDetailViewModel;
        private readonly CyqSmaAnalyzeTableDetailViewModel cyqSmaAnalyzeTableDetailViewModel;
        private readonly ICommand previousDayCommand;
        private readonly ICommand nextDayCommand;
        private readonly ICommand cyqPercentageCommand;
        private readonly ICommand cyqAnalyzeTableCommand;

        /// <summary>
        /// Rows of the page currently shown; replaced as a whole on every page load so the Tasks
        /// setter can react.
        /// </summary>
        private ICollection<DatabaseObject_StockSma> tasks;
        /// <summary>
        /// WHERE fragments built by GetPosts and reused by GetListStu for every page, so the count
        /// and the page queries use the same filter.
        /// </summary>
        private List<string> options = new List<string>();
        /// <summary>
        /// Day offset passed to the SMA day queries; kept between -100 and 0 by OnPreviousDay and
        /// OnNextDay.
        /// </summary>
        private int dayInterval = 0;
        /// <summary>
        /// Starts from DatabaseObject_StockSmaDay.GetMaxDate with no conditions on the riqi column;
        /// OnCyqPercentage uses it as the upper bound for index dates.
        /// </summary>
        private DateTime? startDateTime = DatabaseObject_StockSmaDay.GetMaxDate(new Dictionary<string, List<string>>(), "riqi");
        private string task_id = "0";
        private string code;
        private DateTime? importDate = UnixTimeConverter.CurrentTimeStamp;
        private string inputFilename;
        /// <summary>
        /// Ids that were already selected when select-all was last checked, so that unchecking
        /// restores them instead of clearing everything.
        /// </summary>
        private IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();
        private long selectCount;
        private bool isAllSelected;
        /// <summary>
        /// Rows per page; SetPosts and all paging handlers derive page bounds from it.
        /// </summary>
        private long pageCount = 100;
        private long totalPage;
        private long currentPage;
        private long currentStart;
        private long currentEnd;
        private long taskCount;
        private string headerInfo;
        private string headerInfoNote = "";
        [ImportingConstructor]
        public SmaZhiBiaoFenXiViewModel(IRegionManager regionManager, IEventAggregator eventAggregator
            , IDetailsController detailsController, StockSmaChartDetailViewModel stockChartDetailViewModel
            , DataAnalyzeSmaDetailViewModel dataAnalyzeDetailViewModel, ZedGraphDetailViewModel zedGraphDetailViewModel
            , CyqSmaAnalyzeTableDetailViewModel cyqSmaAnalyzeTableDetailViewModel)
        {
            // Only these three services are checked; the detail view models are stored as passed
            // in.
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
            this.stockChartDetailViewModel = stockChartDetailViewModel;
            this.dataAnalyzeDetailViewModel = dataAnalyzeDetailViewModel;
            this.zedGraphDetailViewModel = zedGraphDetailViewModel;
            this.cyqSmaAnalyzeTableDetailViewModel = cyqSmaAnalyzeTableDetailViewModel;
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
            cyqPercentageCommand = new DelegateCommand<string>(OnCyqPercentage);
            cyqAnalyzeTableCommand = new DelegateCommand(OnCyqAnalyzeTable);

            // Finds this screen's menu entry by matching MainView among the logged-in user's
            // menus; when it is saved, the header shows its name and RecursiveMenu prefixes the
            // parent names to build the breadcrumb.
            Menu = DatabaseObject_Menu.getOneMenu(
                _InitLoginDatabaseObjects.Menus.Values.Where(w =>
                w.MainView == MainView).ToList());
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                headerInfoNote = HeaderInfo;
                RecursiveMenu(Menu.Parent_id);
            }

            // Both events are handled on the UI thread because the handlers change bound
            // properties; GetPosts ignores events meant for other views.
            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetPosts, ThreadOption.UIThread);
            _eventAggregator.GetEvent<DataSelectedEvent>().Subscribe(SelectItemExecute, ThreadOption.UIThread);
        }

        private void OnCyqAnalyzeTable()
        {
            cyqSmaAnalyzeTableDetailViewModel.SetFpInfo(_regionManager, _eventAggregator);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/CyqSmaAnalyzeTableDetailView", UriKind.Relative));
        }

        private void OnCyqPercentage(string cyq)
        {
            // Selects the distinct sh_aindex dates on or before StartDateTime in ascending order,
            // so the last row is the newest index date not after it; StartDateTime must have a
            // value here.
            var query = DatabaseObject._GetBaseQueryString(
                new Dictionary<string, List<string>>()
                {
                    ["select"] = new List<string>() { "riqi" },
                    ["where"] = new List<string>() { "sh_aindex.riqi <= '" + startDateTime.Value.ToString("yyyy-MM-dd") + "'::date" },
                    ["group by"] = new List<string>() { "riqi" },
                    ["order"] = new List<string>() { "riqi" }
                },
                "sh_aindex", "index_id");
            List<Dictionary<string, string>> indexs = DatabaseObject.GetSqlData(Settings.DesktopDbName, "sh_aindex", query);
            // With no index date found, nothing is built or opened.
            if (indexs.Count > 0)
            {
                //获取指数的最后时间
                DateTime indexDateTime = DateTime.Parse(indexs.LastOrDefault()["riqi"]).Date;

                // Loads day rows with a positive cyq strictly before that index date, using a
                // fixed interval of 1 rather than DayInterval.
                Dictionary<long, List<DatabaseObject_StockSmaDay>> pHH = DatabaseObject_StockSmaDay.GetPostForSql(
                    new List<string>() { "stock_sma_day.cyq > 0", "stock_sma_day.riqi < '" + indexDateTime.ToString("yyyy-MM-dd") + "'::date" }
                    , 1);

                //获取升降的趋势数据
                Dictionary<ShortType, List<DatabaseObject_StockSmaDay>> entitys = new Dictionary<ShortType, List<DatabaseObject_StockSmaDay>>();
                // The three trend buckets are created up front and handed to GetSmaAnalyzeData,
                // whose returned dictionary replaces this one.
                entitys.Add(ShortType.upwardTrend, new List<DatabaseObject_StockSmaDay>());
                entitys.Add(ShortType.downwardTrend, new List<DatabaseObject_StockSmaDay>());
                entitys.Add(ShortType.nothingTrend, new List<DatabaseObject_StockSmaDay>());
                entitys = ChartDatas.GetSmaAnalyzeData(pHH, entitys);
                dataAnalyzeDetailViewModel.DataAnalyze(_regionManager, _eventAggregator, entitys, AnalysisDayNumber, cyq);
                _regionManager.RequestNavigate("RowDetailRegion", new Uri("/DataAnalyzeSmaDetailView", UriKind.Relative));
            }
        }

        private void OnPreviousDay()
        {
            // Allowed range is -100 to 0: from 0, one hundred steps back reach -100 and the next
            // attempt only shows the message.
            if (dayInterval <= -100)
            {
                MessageBox.Show("超出范围", "错误信息");
                return;
            }
            // Setting DayInterval reloads the list at once through OnOpen; StartDateTime moves
            // afterwards and affects only later CYQ analysis.
            DayInterval -= 1;
            StartDateTime = StartDateTime.Value.AddDays(-1);
        }

        private void OnNextDay()
        {
            // At 0 the offset cannot move forward, so the next-day button cannot go past today's
            // data.
            if (dayInterval + 1 > 0)
            {
                MessageBox.Show("超出范围", "错误信息");
                return;
            }
            DayInterval += 1;
            StartDateTime = StartDateTime.Value.AddDays(1);
        }

        private void CalculateSell()
        {
            int num;
            //验证是否为数字并且在合理的区间内
            if (StringHelper.IsNullOrWhiteSpace(code) || !int.TryParse(code, out num) || num < 1 || num > 700000)
            {
                MessageBox.Show("代码输入有误", "错误信息");
                return;
            }
            var stockSma = new DatabaseObject_StockSma();
            if (!stockSma.loadByCode(code))
            {
                MessageBox.Show("无法获取数据，请检查代码", "错误信息");
                return;
            }
            // At least 100 day rows are needed before the chart is opened; with fewer, the message
            // shows the actual count.
            if (stockSma.Days.Count() < 100)
            {
                MessageBox.Show("评测数据小于100条,当前" + stockSma.Days.Count().ToString(), "错误信息");
                return;
            }
            // The chart view model receives the loaded record first, so the view it navigates to
            // already has its data.
            stockChartDetailViewModel.SetSellInfo(_regionManager, _eventAggregator, stockSma);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/StockSmaChartDetailView", UriKind.Relative));
        }

        private void OnOpen()
        {
            GetPosts(MainView);
        }

        private void GetPosts(string mainItemView)
        {
            // MainViewEvent is shared by many screens; only events naming this view reload it.
            if (mainItemView!= this.MainView) { return; }
            // The filter is rebuilt from scratch so that conditions from an earlier DayInterval do
            // not build up.
            options = new List<string>();

            // Only the keys of the result are used, as stock ids for the IN filter.
            var indexDayNames = DatabaseObject_StockSmaDay.GetPostForSql(new List<string> { "stock_sma_day.sma_low=1" }, DayInterval).Keys.ToList();
            if (indexDayNames.Count > 0)
            {
                options.Add("stock_sma.stock_id IN (" + string.Join(",", indexDayNames) + ")");
            }
            else
            {
                // Keeps the IN list non-empty so the generated SQL still parses when no day rows
                // match.
                options.Add("stock_sma.stock_id IN (0)");
            }

            TaskCount = DatabaseObject_StockSma.GetPostsCount(new Dictionary<string, List<string>> { { "where", options } });
            SetPosts();
        }

        private void SetPosts()
        {
            // Rounds up: 250 rows at 100 per page gives 250/100=2, 2*100=200<250, so 3 pages; 200
            // rows gives exactly 2; 0 rows gives 0.
            TotalPage = TaskCount / PageCount * PageCount < TaskCount ? TaskCount / PageCount + 1 : TaskCount / PageCount;
            CurrentPage = 1;
            CurrentStart = 1;
            CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
            // Converts the 1-based inclusive range to a 0-based offset and a count, e.g. 1..100
            // becomes offset 0, count 100.
            Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            // A new result set starts with nothing selected.
            SelectAllNotItemExecute();
        }

        public ICollection<DatabaseObject_StockSma> GetListStu(long startNum, long count)
        {
            // Offset and count go to GetPostForSql as strings alongside the shared filter and
            // current DayInterval.
            var list = new List<string> { startNum.ToString(), count.ToString() };

            var results = DatabaseObject_StockSma.GetPostForSql(options, list, DayInterval).Values.ToList();
            // Numbers rows 1-based across pages: offset 200 numbers the first row on page 3 as
            // 201.
            startNum = startNum + 1;
            foreach (var value in results)
            {
                value.IsIndex = startNum;
                startNum++;
                // Orange marks rows with IsTechnology equal to 1; red replaces it when IsBasic is
                // also 1; other rows keep their default background.
                if (value.IsTechnology == 1)
                {
                    value.StatusBackground = Brushes.Orange;
                    if (value.IsBasic == 1)
                    {
                        value.StatusBackground = Brushes.Red;
                    }
                }
            }
            return results;
        }

        private void RecursiveMenu(long parent_id)
        {
            DatabaseObject_Menu menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w =>
                w.GetId == parent_id).ToList());
            // The parent's name is prepended before the check, so the nearest parent always
            // appears in the breadcrumb.
            headerInfoNote = menu.Name + " » " + headerInfoNote;
            // Climbing stops at the first ancestor that is unsaved or has a MainView of its own.
            if (menu.isSaved() && StringHelper.IsNullOrWhiteSpace(menu.MainView))
            {
                RecursiveMenu(menu.Parent_id);
            }
        }

        public ICollection<DatabaseObject_StockSma> Tasks
        {
            get
            {
                return tasks;
            }
            set
            {
                // A new collection updates the selection summary right away, so SelectCount and
                // IsAllSelected match the page shown.
                if (tasks == value) { return; }
                tasks = value;
                RaisePropertyChanged(() => Tasks);
                SelectItemExecute(MainView);
            }
        }

        /// <summary>
        /// Any change reloads the list through OnOpen, which is how the day buttons refresh the
        /// data.
        /// </summary>
        public int DayInterval { get { return dayInterval; } set { if (dayInterval != value) { dayInterval = value; RaisePropertyChanged(() => DayInterval); OnOpen(); } } }

        public DateTime? StartDateTime { get { return startDateTime; } set { if (startDateTime != value) { startDateTime = value; RaisePropertyChanged(() => StartDateTime); } } }

        public string Task_id
        {
            get
            {
                return task_id;
            }
            // Runs the lookup and CalculateSell even if the id did not change, so choosing the
            // same row again reopens its chart; the id must belong to a row in the current Tasks.
            set
            {
                if (task_id != value) { task_id = value; RaisePropertyChanged(() => Task_id); }
                Code = Tasks.Where(w => w.GetId == long.Parse(task_id)).FirstOrDefault().Code;
                CalculateSell();
            }
        }

        public string Code { get { return code; } set { if (code != value) { code = value; RaisePropertyChanged(() => Code); } } }

        public DateTime? ImportDate { get { return importDate; } set { if (importDate != value) { importDate = value; RaisePropertyChanged(() => ImportDate); } } }

        public string InputFilename { get { return inputFilename; } set { if (inputFilename != value) { inputFilename = value; RaisePropertyChanged(() => InputFilename); } } }

        public int AnalysisDayNumber
        {
            get
            {
                return DataAnalyzeZedGraph.analysisDayNumber;
            }
        }

        public string DetailViewName
        {
            get
            {
                return "AsSmaZhiBiaoFenXiView";
            }
        }

        public string DetailViewModelName
        {
            get
            {
                return "AsSmaZhiBiaoFenXiViewModel";
            }
        }

        /// <summary>
        /// 涨跌中趋势的区间
        /// </summary>
        public string CyqInterval
        {
            get
            {
                // Shown as "min-max" from CalculateService's CYQ bounds.
                return CalculateService.MinCyq.ToString()+"-"+ CalculateService.MaxCyq.ToString();
            }
        }

        private void SelectItemExecute(string mainItemView)
        {
            // IsAllSelected is true only when the page has at least one row and every row is
            // selected; an empty page yields false.
            SelectCount = Tasks.Count(i => i.IsSelected);
            if (SelectCount == 0) { IsAllSelected = false; return; }
            foreach (var task in Tasks)
            {
                if (!task.IsSelected) { IsAllSelected = false; return; }
            }
            IsAllSelected = true;
        }
        private void SelectItemExecute()
        {
            SelectItemExecute(MainView);
        }

        private void SelectAllItemExecute()
        {
            // IsAllSelected has already been toggled by the bound checkbox when this runs, so its
            // value says which way the user clicked.
            if (IsAllSelected)
            {
                // Records the rows that were selected before checking all, then selects every row.
                OldSelected.Clear();
                foreach (var task in Tasks)
                {
                    if (task.IsSelected && !OldSelected.ContainsKey(task.GetId))
                    {
                        OldSelected.Add(task.GetId, task.IsSelected);
                    }
                    task.IsSelected = true;
                }
            }
            else if (!IsAllSelected)
            {
                // Unchecking clears only rows not recorded earlier: with B of A, B, C selected,
                // checking and then unchecking leaves B selected.
                foreach (var task in Tasks)
                {
                    if (!OldSelected.ContainsKey(task.GetId))
                    {
                        task.IsSelected = false;
                    }
                }
            }
            SelectCount = Tasks.Count(i => i.IsSelected);
        }

        /// <summary>
        /// Clears every row on the page but leaves OldSelected as it is.
        /// </summary>
        private void SelectAllNotItemExecute()
        {
            foreach (var task in Tasks)
            {
                task.IsSelected = false;
            }
            IsAllSelected = false;
            SelectCount = Tasks.Count(i => i.IsSelected);
        }

        public long SelectCount
        {
            get { return selectCount; }
            // Raises a change notification even when the value is the same.
            set
            {
                selectCount = value;
                RaisePropertyChanged(() => SelectCount);
            }
        }

        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                isAllSelected = value;
                RaisePropertyChanged(() => IsAllSelected);
            }
        }

        public long PageCount
        {
            get { return pageCount; }
            set
            {
                // A new page size rebuilds the filter and count through GetPosts and returns to
                // page 1.
                if (pageCount != value)
                {
                    pageCount = value;
                    RaisePropertyChanged(() => PageCount);
                    GetPosts(MainView);
                }
            }
        }

        public long TotalPage
        {
            get { return totalPage; }
            set
            {
                if (totalPage != value)
                {
                    totalPage = value;
                    RaisePropertyChanged(() => TotalPage);
                }
            }
        }

        public long CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage != value)
                {
                    currentPage = value;
                    RaisePropertyChanged(() => CurrentPage);
                }
            }
        }

        public long CurrentStart
        {
            get { return currentStart; }
            set
            {
                if (currentStart != value)
                {
                    currentStart = value;
                    RaisePropertyChanged(() => CurrentStart);
                }
            }
        }

        public long CurrentEnd
        {
            get { return currentEnd; }
            set
            {
                if (currentEnd != value)
                {
                    currentEnd = value;
                    RaisePropertyChanged(() => CurrentEnd);
                }
            }
        }

        public long TaskCount
        {
            get { return taskCount; }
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
            // Does nothing on the last page.
            if (CurrentPage < TotalPage)
            {
                // Uses CurrentPage before the increment: from page 2 with 100 per page and 250
                // rows, start is 201 and end is min(300, 250) = 250, then page 3 is loaded as
                // offset 200, count 50.
                CurrentStart = CurrentPage * PageCount + 1;
                CurrentEnd = CurrentStart + PageCount - 1 > TaskCount ? TaskCount : CurrentStart + PageCount - 1;
                CurrentPage++;
                Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }

        private void Last()
        {
            CurrentPage = TotalPage;
            // With 250 rows and 3 pages, start is 201 and end 250; with no rows TotalPage is 0,
            // giving page 0, start 1 and end 0, so a count of 0 is fetched.
            CurrentStart = TotalPage > 1 ? (CurrentPage - 1) * PageCount + 1 : 1;
            CurrentEnd = TaskCount;
            Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        private void Prev()
        {
            if (CurrentPage > 1)
            {
                CurrentPage--;
                // End is taken from the old start before start changes: from page 3 starting at
                // 201, the new end is 200 and the new start 101.
                CurrentEnd = CurrentStart - 1;
                CurrentStart = (CurrentPage - 1) * PageCount + 1;
                Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }

        private void First()
        {
            CurrentPage = 1;
            CurrentStart = 1;
            // Same bounds as SetPosts, but TotalPage is not recalculated.
            CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
            Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        private void CurrentCount(object quantity)
        {
            // When the size changes, the PageCount setter already calls GetPosts, so the reload
            // runs twice; when it is the same, only the explicit call below reloads.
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
        public ICommand NextCommand
        {
            get { return nextCommand; }
        }
        public ICommand LastCommand
        {
            get { return lastCommand; }
        }
        public ICommand FirstCommand
        {
            get { return firstCommand; }
        }
        public ICommand PrevCommand
        {
            get { return prevCommand; }
        }
        public ICommand PageCountCommand
        {
            get { return pageCountCommand; }
        }
        public ICommand PlusCommand { get; private set; }
        public ICommand ReduceCommand { get; private set; }

        public string HeaderInfo { get { return headerInfo; } set { if (headerInfo != value) { headerInfo = value; RaisePropertyChanged(() => HeaderInfo); } } }

        public string HeaderInfoNote { get { return headerInfoNote; } set { if (headerInfoNote != value) { headerInfoNote = value; RaisePropertyChanged(() => HeaderInfoNote); } } }

        /// <summary>
        /// Key that links this view model to its menu entry and to the MainViewEvent messages it
        /// handles.
        /// </summary>
        public string MainView
        {
            get
            {
                return "SmaZhiBiaoFenXiView";
            }
        }

        public ICommand PreviousDayCommand
        {
            get { return previousDayCommand; }
        }

        public ICommand NextDayCommand
        {
            get { return nextDayCommand; }
        }

        public ICommand CyqPercentageCommand
        {
            get { return cyqPercentageCommand; }
        }

        public ICommand CyqAnalyzeTableCommand
        {
            get { return cyqAnalyzeTableCommand; }
        }
    }
}
