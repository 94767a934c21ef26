/*
 * Drives a paged grid of stock_cjdx records that have a cjdx_low, cjdx_mid or cjdx_high flag on a
 * chosen day, along with the import routine that sets those flags. GetPosts builds the shared
 * where-clause list from DayInterval. SetPosts and the First, Prev, Next and Last handlers turn
 * TaskCount and PageCount into a row window, and GetListStu loads that window into Tasks, whose
 * setter refreshes the selection state. ImportDetails reads a day's Excel and CSV files, extends
 * stored day rows and short-change figures, runs CalculateCjdxService in three passes and saves
 * the matching stocks. It then moves StartDateTime and DayInterval to the imported day so the grid
 * reloads. Other commands mark rows for technology or basic analysis, open detail views in
 * RowDetailRegion, or delete selected rows.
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
using System.Threading;
using System.Windows;
using System.Windows.Input;
using View.RowDetailRegion;
using ViewModel._Controllers;
using ViewModel.Handlers;
using ViewModel.RowDetailRegion;
using WcfClient;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// Exported as a shared MEF part, so every import of this type from the container gets the same
    /// instance, and its paging, selection and date state carries over between navigations.
    /// </summary>
    [Export(typeof(StockDataMaintenanceViewModel))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public class StockDataMaintenanceViewModel : CustomViewModelAction, IMainsViewModel
    {
        #region Commands
        /// <summary>
        /// Paging commands. The constructor binds each one to First, Prev, Next or Last, which move
        /// the CurrentStart/CurrentEnd window and reload Tasks for that window.
        /// </summary>
        public ICommand FirstCommand { get { return firstCommand; } }
        private readonly ICommand firstCommand;

        public ICommand PrevCommand { get { return prevCommand; } }
        private readonly ICommand prevCommand;

        public ICommand NextCommand { get { return nextCommand; } }
        private readonly ICommand nextCommand;

        public ICommand LastCommand { get { return lastCommand; } }
        private readonly ICommand lastCommand;

        /// <summary>
        /// Takes the new page size as an object, which CurrentCount converts with Convert.ToInt32,
        /// so the parameter must be convertible to an integer.
        /// </summary>
        public ICommand PageCountCommand { get { return pageCountCommand; } }
        private readonly ICommand pageCountCommand;
        private readonly IDetailsController _detailsController;

        public ICommand MainItemCloseCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand AnnexCommand { get; private set; }
        public ICommand PrintCommand { get; private set; }
        public ICommand DeleteCommand
        {
            get { return deleteCommand; }
        }
        public ICommand DetailedCommand { get; private set; }
        public ICommand SelectItemCommand { get; private set; }
        public ICommand SelectAllItemCommand { get; private set; }
        public ICommand SelectAllNotItemCommand { get; private set; }
        /// <summary>
        /// Runs ImportDetails, the long import and calculation routine, synchronously on the thread
        /// that executes the command, including its dialogs and pauses.
        /// </summary>
        public ICommand ImportDetailsCommand
        {
            get { return importDetailsCommand; }
        }
        private readonly ICommand importDetailsCommand;
        private readonly ICommand statisticsFractionCommand;
        /// <summary>
        /// Runs OnStatisticsFraction, which fills the chart view model before navigating to it.
        /// </summary>
        public ICommand StatisticsFractionCommand
        {
            get { return statisticsFractionCommand; }
        }

        /// <summary>
        /// 上一交易日
        /// </summary>
        public ICommand PreviousDayCommand
        {
            get { return previousDayCommand; }
        }
        /// <summary>
        /// Bound to OnPreviousDay, which moves DayInterval and StartDateTime one calendar day back
        /// together.
        /// </summary>
        private readonly ICommand previousDayCommand;

        /// <summary>
        /// 下一交易日
        /// </summary>
        public ICommand NextDayCommand
        {
            get { return nextDayCommand; }
        }
        /// <summary>
        /// Bound to OnNextDay, which refuses to move past DayInterval 0.
        /// </summary>
        private readonly ICommand nextDayCommand;

        /// <summary>
        /// 加量
        /// </summary>
        public ICommand PlusCommand { get; private set; }
        /// <summary>
        /// 减量
        /// </summary>
        public ICommand ReduceCommand { get; private set; }
        /// <summary>
        /// 专业分析
        /// </summary>
        public ICommand TechnologyAnalyzeCommand
        {
            get { return technologyAnalyzeCommand; }
        }
        /// <summary>
        /// Bound to OnTechnologyAnalyze, which works on the rows of the current page only.
        /// </summary>
        private readonly ICommand technologyAnalyzeCommand;

        /// <summary>
        /// 基本面分析
        /// </summary>
        public ICommand BasicAnalyzeCommand
        {
            get { return basicAnalyzeCommand; }
        }
        /// <summary>
        /// Bound to OnBasicAnalyze, which marks qualifying technology rows of the current page with
        /// IsBasic = 1.
        /// </summary>
        private readonly ICommand basicAnalyzeCommand;
        #endregion

        #region Declarations

        /// <summary>
        /// Receives the sell info in CalculateSell before StockCjdxChartDetailView is shown in
        /// RowDetailRegion.
        /// </summary>
        private readonly RowDetailRegion.StockCjdxChartDetailViewModel stockChartDetailViewModel;
        /// <summary>
        /// Filled by OnStatisticsFraction before navigation to ZedGraphDetailView, so the chart
        /// view finds its data ready.
        /// </summary>
        private readonly ZedGraphDetailViewModel zedGraphDetailViewModel;
        readonly ICommand deleteCommand;
        /// <summary>
        /// 执行读取数据
        /// </summary>
        Dictionary<DatabaseObject_StockCjdx, List<DatabaseObject_StockCjdxDay>> readStocks = null;
        /// <summary>
        /// Dialogs are held in fields while they are open; OnCheck sets checkImportDetailView back
        /// to null once its dialog has closed.
        /// </summary>
        WarningImportDetailView warningImportDetailView = null;
        CheckImportDetailView checkImportDetailView = null;
        /// <summary>
        /// Takes a row id as an object. OnCheck parses its string form with long.Parse, so the
        /// value must be an integer id.
        /// </summary>
        readonly ICommand checkCommand;
        public ICommand CheckCommand
        {
            get { return checkCommand; }
        }
        /// <summary>
        /// Holds trading dates read from sh_aindex during an import, at most the latest 100. Each
        /// stock's CSV history is compared with this list's length before the stock enters
        /// readStocks.
        /// </summary>
        List<DateTime> openRiQis = null;
        /// <summary>
        /// Ids of rows that were already selected when select-all was switched on.
        /// SelectAllItemExecute uses them so that switching select-all off leaves those rows
        /// selected.
        /// </summary>
        private IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();
        #endregion

        #region Constructor
        /// <summary>
        /// Field initializers run before this body, including the database read that sets
        /// startDateTime.
        /// </summary>
        [ImportingConstructor]
        public StockDataMaintenanceViewModel(
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IDetailsController detailsController,
            RowDetailRegion.StockCjdxChartDetailViewModel stockChartDetailViewModel,
            ZedGraphDetailViewModel zedGraphDetailViewModel)
        {
            // Only these three dependencies are checked for null; the two detail view models are
            // stored as they are given.
            if (regionManager == null) { throw new ArgumentNullException("regionManager"); }
            if (eventAggregator == null) { throw new ArgumentNullException("eventAggregator"); }
            if (detailsController == null) { throw new ArgumentNullException("detailsController"); }
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _detailsController = detailsController;
            this.stockChartDetailViewModel = stockChartDetailViewModel;
            this.zedGraphDetailViewModel = zedGraphDetailViewModel;
            // MainItemCloseCommand passes its string parameter to RemoveMainItemView. The select
            // commands take no parameter and call the parameterless handlers below.
            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);
            RefreshCommand = new DelegateCommand(OnOpen);
            this.importDetailsCommand = new DelegateCommand(ImportDetails);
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
            deleteCommand = new DelegateCommand(OnDeleteExecuted);
            statisticsFractionCommand = new DelegateCommand(OnStatisticsFraction);
            technologyAnalyzeCommand = new DelegateCommand(OnTechnologyAnalyze);
            basicAnalyzeCommand = new DelegateCommand(OnBasicAnalyze);
            checkCommand = new DelegateCommand<object>(OnCheck);
            // Finds the menu entry whose MainView matches this view's key. When that entry is
            // saved, its name becomes HeaderInfo, and RecursiveMenu prefixes the names of its
            // parent entries into headerInfoNote.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                headerInfoNote = HeaderInfo;
                RecursiveMenu(Menu.Parent_id);
            }
            // Reload requests arrive as MainViewEvent carrying a view name, and GetPosts ignores
            // any name other than MainView. Both handlers run on the UI thread. No load happens in
            // the constructor, so Tasks stays null until the first reload.
            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetPosts, ThreadOption.UIThread);
            _eventAggregator.GetEvent<DataSelectedEvent>().Subscribe(SelectItemExecute, ThreadOption.UIThread);
            this.openRiQis = new List<DateTime>();
        }

        /// <summary>
        /// Loads per-day counts keyed by date and then by a string key and hands them to the chart
        /// view model with the field name cjdx_num. Only after that does it navigate, so the view
        /// opens with the prepared series.
        /// </summary>
        private void OnStatisticsFraction()
        {
            Dictionary<DateTime, Dictionary<string, int>> dayDatas = DatabaseObject_StockCjdxDay.GetStatisticsFractionNumData();
            this.zedGraphDetailViewModel.StatisticsFraction(this._regionManager, this._eventAggregator, dayDatas, "cjdx_num");
            this._regionManager.RequestNavigate("RowDetailRegion", new Uri("/ZedGraphDetailView", UriKind.Relative));
        }

        /// <summary>
        /// Opens a modal dialog for one row of the current page, prefilled with its name, code and
        /// technology flag. The id must belong to a row on the current page, because the row is
        /// looked up in Tasks. Only a DialogResult of true writes anything back; closing or
        /// cancelling leaves the row unchanged.
        /// </summary>
        private void OnCheck(object id)
        {
            long stock_id = long.Parse(id.ToString());
            DatabaseObject_StockCjdx sitem = Tasks.Where(w => w.GetId == stock_id).FirstOrDefault();
            this.checkImportDetailView = new CheckImportDetailView();
            this.checkImportDetailView.name.Text = sitem.Name;
            this.checkImportDetailView.code.Text = sitem.Code;
            this.checkImportDetailView.is_technology.IsChecked = sitem.IsTechnology == 1 ? true : false;
            this.checkImportDetailView.Owner = DialogHelper.GetTopWindow();
            this.checkImportDetailView.ShowDialog();
            if (this.checkImportDetailView.DialogResult.HasValue)
            {
                if (this.checkImportDetailView.DialogResult.Value)
                {
                    // Any confirmed edit resets IsBasic to 0, so the row has to pass
                    // OnBasicAnalyze again to be marked basic.
                    sitem.IsTechnology = this.checkImportDetailView.is_technology.IsChecked.Value ? 1 : 0;
                    sitem.IsBasic = 0;
                    if (sitem.Save(true))
                    {
                        // The colour changes only when the save succeeds. Orange marks a
                        // technology row and blue an unflagged one; GetListStu assigns only orange
                        // or red when a page is reloaded.
                        sitem.StatusBackground = sitem.IsTechnology == 1 ? System.Windows.Media.Brushes.Orange : System.Windows.Media.Brushes.Blue;
                    }
                }
            }
            this.checkImportDetailView = null;
        }

        private void OnTechnologyAnalyze()
        {
            // Without a date nothing is analysed.
            if (!this.startDateTime.HasValue)
            {
                return;
            }
            // The page decides the share sent to DepthAnalysis: 80% up to 10 rows, then 70%, 60%,
            // 50% and 40%, and 30% above 30 rows. Tasks holds only the current page, so these
            // thresholds count page rows, not all matching records. Each of the three calls sorts
            // by RiskWarning ascending, then descending by IncomeCompare, JingLiRunLv or JingYiLv.
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 40 rows give 12,
            // 12 rows give 8.4 rounded to 8, and 25 rows give 12.5 rounded to 12.
            if (Tasks.Count > 30)
            {
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.IncomeCompare).Take(Convert.ToInt32(tasks.Count * 0.3)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingLiRunLv).Take(Convert.ToInt32(tasks.Count * 0.3)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingYiLv).Take(Convert.ToInt32(tasks.Count * 0.3)).ToList());
            }
            else if (Tasks.Count > 25)
            {
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.IncomeCompare).Take(Convert.ToInt32(tasks.Count * 0.4)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingLiRunLv).Take(Convert.ToInt32(tasks.Count * 0.4)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingYiLv).Take(Convert.ToInt32(tasks.Count * 0.4)).ToList());
            }
            else if (Tasks.Count > 20)
            {
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.IncomeCompare).Take(Convert.ToInt32(tasks.Count * 0.5)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingLiRunLv).Take(Convert.ToInt32(tasks.Count * 0.5)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingYiLv).Take(Convert.ToInt32(tasks.Count * 0.5)).ToList());
            }
            else if (Tasks.Count > 15)
            {
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.IncomeCompare).Take(Convert.ToInt32(tasks.Count * 0.6)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingLiRunLv).Take(Convert.ToInt32(tasks.Count * 0.6)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingYiLv).Take(Convert.ToInt32(tasks.Count * 0.6)).ToList());
            }
            else if (Tasks.Count > 10)
            {
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.IncomeCompare).Take(Convert.ToInt32(tasks.Count * 0.7)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingLiRunLv).Take(Convert.ToInt32(tasks.Count * 0.7)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingYiLv).Take(Convert.ToInt32(tasks.Count * 0.7)).ToList());
            }
            else
            {
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.IncomeCompare).Take(Convert.ToInt32(tasks.Count * 0.8)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingLiRunLv).Take(Convert.ToInt32(tasks.Count * 0.8)).ToList());
                DepthAnalysis.CjdxTechnologyAnalyze(this.startDateTime.Value, tasks.OrderBy(o => o.RiskWarning).ThenByDescending(o => o.JingYiLv).Take(Convert.ToInt32(tasks.Count * 0.8)).ToList());
            }
        }

        private void OnBasicAnalyze()
        {
            // Keeps technology rows of the current page that have a blank risk warning and whose
            // growth and ratio fields meet the listed minimums. They are then ordered by those
            // fields in turn, highest first, so CleanProfitCompare decides first and later fields
            // only break ties.
            List<DatabaseObject_StockCjdx> stocks = Tasks.Where(w => w.IsTechnology == 1 && StringHelper.IsNullOrWhiteSpace(w.RiskWarning) && w.CleanProfitCompare >= 5 && w.IncomeCompare >= 5 && w.JingLiRunLv >= 5 && w.JingYiLv >= 2 && w.YingYeLiRunLv >= 0 && w.MaoLiLv >= 0 && w.Earnings >= 0 && w.InvestmentIncome >= 0 && w.TiaoZhengJingZi >= 0 && w.QuanYiBi >= 0).ToList();
            stocks = stocks.OrderByDescending(o => o.CleanProfitCompare).ThenByDescending(o => o.IncomeCompare).ThenByDescending(o => o.JingLiRunLv).ThenByDescending(o => o.JingYiLv).ThenByDescending(o => o.YingYeLiRunLv).ThenByDescending(o => o.MaoLiLv).ThenByDescending(o => o.Earnings).ThenByDescending(o => o.InvestmentIncome).ThenByDescending(o => o.TiaoZhengJingZi).ThenByDescending(o => o.QuanYiBi).ToList();
            // One to three qualifying rows keep at most the first two: three become two and one
            // stays one. Above three rows, 60% is kept, rounded by Convert.ToInt32, so 7 rows give
            // 4 and 10 give 6. Rows outside the kept set are not touched, so IsBasic marks set
            // earlier remain.
            if (stocks.Count > 0)
            {
                if (stocks.Count <= 3)
                {
                    stocks = stocks.Take(2).ToList();
                }
                else
                {
                    stocks = stocks.Take(Convert.ToInt32(stocks.Count * 0.6)).ToList();
                }
                foreach (var stock in stocks)
                {
                    stock.IsBasic = 1;
                    // The red colour is set only when the save reports success; a failed save
                    // leaves IsBasic set on the object but the colour unchanged.
                    if (stock.Save(true))
                    {
                        stock.StatusBackground = System.Windows.Media.Brushes.Red;
                    }
                }
            }
        }

        private void OnPreviousDay()
        {
            // The DayInterval setter reloads the grid first, and StartDateTime then moves back one
            // calendar day to stay in step. No lower limit is applied.
            this.DayInterval -= 1;
            this.StartDateTime = this.StartDateTime.Value.AddDays(-1);
        }

        private void OnNextDay()
        {
            // DayInterval 0 stands for the latest stored day date. Any step that would make the
            // interval positive is refused with an error box, and neither value changes.
            if (this.dayInterval + 1 > 0)
            {
                MessageBox.Show("超出范围", "错误信息");
                return;
            }
            this.DayInterval += 1;
            this.StartDateTime = this.StartDateTime.Value.AddDays(1);
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void OnDeleteExecuted()
        {
            // Shows a confirmation with the selected count; nothing happens unless the answer is
            // OK. Only rows of the current page with IsSelected are deleted. Each one is reloaded
            // by id into a fresh object and deleted only if that load succeeds. GetPosts then
            // rebuilds the filter and returns to page one.
            if (this.SelectCount > 0)
            {
                if (ShowMessageHeader.ShowMessage("你确定要删除 " + SelectCount.ToString() + " 条记录？", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true) == MessageBoxResult.OK)
                {
                    foreach (var item in tasks)
                    {
                        if (item.IsSelected)
                        {
                            DatabaseObject_StockCjdx sitem = new DatabaseObject_StockCjdx();
                            if (sitem.load(item.GetId))
                            {
                                sitem.delete(true);
                            }
                        }
                    }
                    GetPosts(MainView);
                    MessageBox.Show("提交成功");
                }
            }
            else
            {
                MessageBox.Show("请选中项目");
            }
        }

        /// <summary>
        /// 计算卖点评分
        /// </summary>
        private void CalculateSell()
        {
            int a = 0;
            // Code must be a whole number from 1 to 700000. Empty text, text that fails
            // int.TryParse, or a value outside that range stops with an error box before any
            // database access.
            if (StringHelper.IsNullOrWhiteSpace(code) || !int.TryParse(code, out a) || a < 1 || a > 700000)
            {
                MessageBox.Show("代码输入有误", "错误信息");
                return;
            }
            // The stock is loaded by its code and must have at least 100 day rows. With 99, the
            // error box reports the current count of 99 and no view opens.
            DatabaseObject_StockCjdx sitem = new DatabaseObject_StockCjdx();
            if (!sitem.loadByCode(code))
            {
                MessageBox.Show("无法获取数据，请检查代码", "错误信息");
                return;
            }
            if (sitem.Days.Count() < 100)
            {
                MessageBox.Show("评测数据小于100条,当前" + sitem.Days.Count().ToString(), "错误信息");
                return;
            }
            // The detail view model is filled before navigation, so StockCjdxChartDetailView opens
            // with this stock's sell info.
            this.stockChartDetailViewModel.SetSellInfo(this._regionManager, this._eventAggregator, sitem);
            this._regionManager.RequestNavigate("RowDetailRegion", new Uri("/StockCjdxChartDetailView", UriKind.Relative));
        }

        /// <summary>
        /// 读取数据毛线信息
        /// </summary>
        private void ImportDetails()
        {
            // The steps run in a fixed order: read the day's Excel detail list, update and confirm
            // the index data, collect recent trading dates, prune and extend stored stocks,
            // recompute short-change figures, then run three CalculateCjdxService passes. A
            // declined confirmation or a failed check returns early and skips every later step.
            // Data saved by earlier steps stays in place.
            if (ShowMessageHeader.ShowMessage("开始读取数据?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true) == MessageBoxResult.OK)
            {
                Dictionary<DatabaseObject_StockCjdx, DatabaseObject_StockCjdxDay> stocks = new Dictionary<DatabaseObject_StockCjdx, DatabaseObject_StockCjdxDay>();
                // The background run starts only when it is not initialising, is enabled and is
                // not already starting. isBackgroundRunStart is set before the start and reset in
                // each finally block, so the same guard is repeated before each long step.
                if (!BackgroundServer.isBackgroundInit && BackgroundServer.isBackgroundRun && !BackgroundServer.isBackgroundRunStart)
                {
                    BackgroundServer.isBackgroundRunStart = true;
                    BackgroundServer.StartBackgroundRun();
                }
                try
                {
                    // Reads the stock list for ImportDate, mapping each stock to its day row from
                    // the Excel file. Any exception is shown in a message box and ends the import.
                    stocks = EPPlusFormExcel.StockCjdxDetailsFormExcel("D:\\var\\www\\www.datahost.example\\资料\\stockdata\\", ImportDate.Value);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "错误信息");
                    return;
                }
                finally
                {
                    BackgroundServer.isBackgroundRunStart = false;
                }
                if (stocks == null || stocks.Count == 0)
                {
                    return;
                }
                // A second confirmation shows how many stocks were read. After it, the stored
                // index rows are updated from Excel for ImportDate.
                if (ShowMessageHeader.ShowMessage("从主表中选出" + stocks.Count.ToString() + ",开始计算?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true) == MessageBoxResult.OK)
                {
                    Dictionary<long, DatabaseObject_ShAindex> indexes = DatabaseObject_ShAindex.GetPostForSql(new List<string>(), new List<string>());
                    EPPlusFormExcel.UpdateShIndexFormExcel(indexes.Values.ToList(), "D:\\var\\www\\www.datahost.example\\资料\\stockdata\\", ImportDate.Value);
                    #region
                    DatabaseObject_ShAindex shAindex = new DatabaseObject_ShAindex();
                    // The import needs the sh_aindex row for the import date. The warning dialog
                    // shows that row, and anything other than an OK result stops here.
                    if (shAindex.loadByDate(ImportDate.Value.Date))
                    {
                        this.warningImportDetailView = new WarningImportDetailView(shAindex, ImportDate.Value.Date);
                        warningImportDetailView.ShowDialog();
                        if (!warningImportDetailView.DialogResult.HasValue || !warningImportDetailView.DialogResult.Value)
                        {
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("上证数据不存在", "错误信息");
                        return;
                    }

                    #region 拿到周期数据
                    // Builds a query that selects the distinct riqi values of sh_aindex, grouped
                    // and ordered by riqi.
                    string sql = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>>
                    {
                        {
                            "select",
                            new List<string>
                            {
                                "riqi"
                            }
                        },
                        {
                            "group by",
                            new List<string>
                            {
                                "riqi"
                            }
                        },
                        {
                            "order",
                            new List<string>
                            {
                                "riqi"
                            }
                        }
                    }, "sh_aindex", "index_id");
                    List<Dictionary<string, string>> shAindexDays = DatabaseObject.GetSqlData(Settings.DesktopDbName, "sh_aindex", sql);
                    if (shAindexDays.Count > 0)
                    {
                        this.openRiQis = new List<DateTime>();
                        // Keeps only the last 100 dates in query order: 30 rows all stay, while
                        // 250 rows skip the first 150. When the query returns no rows, openRiQis
                        // keeps whatever the previous import left in it.
                        shAindexDays = shAindexDays.Skip(Math.Max(0, shAindexDays.Count() - 100)).ToList();
                        foreach (var shaindexday in shAindexDays)
                        {
                            this.openRiQis.Add(DateTime.Parse(shaindexday["riqi"]).Date);
                        }
                    }
                    // If the import date is not among those trading dates, nothing is
                    // recalculated.
                    if (!this.openRiQis.Contains(ImportDate.Value.Date))
                    {
                        MessageBox.Show("未获取到上证A指的数据", "提示信息");
                        return;
                    }
                    #endregion
                    // Loads the stored stocks keyed by code. A stock is deleted when none of its
                    // last 250 day rows has Cyq above zero, or when one of those rows with Cyq
                    // above zero falls on the import date. The codes of successful deletions are
                    // then removed from postDays, so the extension step below skips those stocks.
                    Dictionary<string, DatabaseObject_StockCjdx> postDays = DatabaseObject_StockCjdx.GetPostForSql(new List<string>(), new List<string>(), 1);
                    List<string> delCodes = new List<string>();
                    foreach (var pd in postDays.Values)
                    {
                        List<DatabaseObject_StockCjdxDay> _days = pd.Days.Skip(Math.Max(0, pd.Days.Count() - 250)).Where(w => w.Cyq > 0).ToList();
                        if (_days.Count == 0)
                        {
                            if (pd.delete(true))
                            {
                                delCodes.Add(pd.Code);
                            }
                        }
                        else if (_days.Where(w => w.RiQi.Date == this.ImportDate.Value.Date).ToList().Count > 0)
                        {
                            if (pd.delete(true))
                            {
                                delCodes.Add(pd.Code);
                            }
                        }
                    }
                    if (delCodes.Count > 0)
                    {
                        foreach (var delCode in delCodes)
                        {
                            postDays.Remove(delCode);
                        }
                    }
                    #endregion
                    try
                    {
                        // readStocks is rebuilt on every import. It maps each stock to its CSV day
                        // list and holds only the stocks whose CSV history lines up with openRiQis
                        // by count.
                        this.readStocks = new Dictionary<DatabaseObject_StockCjdx, List<DatabaseObject_StockCjdxDay>>();
                        foreach (var stock in stocks)
                        {
                            if (!BackgroundServer.isBackgroundInit && BackgroundServer.isBackgroundRun && !BackgroundServer.isBackgroundRunStart)
                            {
                                BackgroundServer.isBackgroundRunStart = true;
                                BackgroundServer.StartBackgroundRun();
                            }
                            // Reads the stock's CSV day history up to the date of its Excel day
                            // row. A null or empty result skips the stock entirely.
                            List<DatabaseObject_StockCjdxDay> days = Csv.StockCjdxDayFormCsv("D:\\var\\www\\www.datahost.example\\资料\\stockdata\\", stock.Key.Code, stock.Value.RiQi.Date);
                            if (days != null && days.Count > 0)
                            {
                                if (postDays.Keys.Contains(stock.Key.Code))
                                {
                                    // For a stock that is already stored, only CSV days later than
                                    // its stored last day are saved. beforeClose starts at the
                                    // first CSV close and then moves to each day's close, so every
                                    // saved day gets the previous CSV day's close as
                                    // StockBeforeClose. With closes 10, 11 and 12 and a stored
                                    // last day equal to the first CSV day, the two new rows get 10
                                    // and 11.
                                    DatabaseObject_StockCjdx _stock = postDays[stock.Key.Code];
                                    decimal beforeClose = days.FirstOrDefault().StockClose;
                                    foreach (var day in days)
                                    {
                                        if (DateTime.Compare(day.RiQi.Date, _stock.LastDay.RiQi.Date) > 0)
                                        {
                                            day.Stock_id = _stock.GetId;
                                            day.StockBeforeClose = beforeClose;
                                            day.Save(true);
                                        }
                                        beforeClose = day.StockClose;
                                    }
                                    // The stock is reloaded by id so that Days includes the rows
                                    // just saved.
                                    long stock_id = _stock.GetId;
                                    _stock = new DatabaseObject_StockCjdx();
                                    _stock.load(stock_id);
                                    // Only the last 31 day rows are reworked, and only when at
                                    // least one of them has Cyq above zero.
                                    var _stockDays = _stock.Days.Skip(Math.Max(0, _stock.Days.Count() - 31)).ToList();
                                    if (_stockDays.Count > 0)
                                    {
                                        if (_stockDays.Where(w => w.Cyq > 0).ToList().Count > 0)
                                        {
                                            #region 设置初始风险,且只能手动修改
                                            // A risk warning from the Excel import is written only
                                            // while the stored one is blank, so any value already
                                            // present is kept.
                                            if (EPPlusFormExcel.riskWarningsCodes.Keys.Contains(_stock.Code) && StringHelper.IsNullOrWhiteSpace(_stock.RiskWarning))
                                            {
                                                _stock.RiskWarning = EPPlusFormExcel.riskWarningsCodes[_stock.Code];
                                                _stock.Save(true);
                                            }
                                            #endregion
                                            #region 计算短线信息
                                            // For each of those rows with Cyq above zero, sums the
                                            // daily percentage changes of up to 20 following days
                                            // as a running total. It records the highest running
                                            // total reached within 10, 15 and 20 days. Daily
                                            // changes of +2, -1 and +3 give totals of 2, 1 and 4,
                                            // so all three fields become 4 when only three days
                                            // follow. A row on the last stored day has no
                                            // following days, gets no values and is not saved.
                                            foreach (var stockday in _stockDays)
                                            {
                                                if (stockday.Cyq > 0)
                                                {
                                                    int index = _stock.Days.IndexOf(stockday);
                                                    List<double> shortchanges = new List<double>(); ;
                                                    double shortchange = 0;
                                                    for (int i = index + 1; i <= index + 20; i++)
                                                    {
                                                        if (i < _stock.Days.Count)
                                                        {
                                                            // Each daily change is (close - previous close) /
                                                            // previous close * 100, computed in decimal. A zero
                                                            // StockBeforeClose therefore throws
                                                            // DivideByZeroException, which the outer catch shows
                                                            // before ending the import.
                                                            shortchange += Convert.ToDouble((_stock.Days[i].StockClose - _stock.Days[i].StockBeforeClose) / _stock.Days[i].StockBeforeClose * 100);
                                                            shortchanges.Add(shortchange);
                                                            if (i <= index + 10)
                                                            {
                                                                stockday.ShortChange10 = shortchanges.Max();
                                                            }
                                                            if (i <= index + 15)
                                                            {
                                                                stockday.ShortChange15 = shortchanges.Max();
                                                            }
                                                            if (i <= index + 20)
                                                            {
                                                                stockday.ShortChange20 = shortchanges.Max();
                                                            }
                                                        }
                                                    }
                                                    if (shortchanges.Count > 0)
                                                    {
                                                        stockday.Save(true);
                                                    }
                                                }
                                            }
                                            #endregion
                                        }
                                    }
                                }
                                // The stock enters readStocks only when its last 100 or fewer CSV
                                // dates number the same as openRiQis. With 100 index dates, a
                                // stock needs at least 100 CSV days.
                                List<DateTime> riQis = days.Select(s => s.RiQi.Date).ToList();
                                riQis = riQis.Skip(Math.Max(0, riQis.Count() - 100)).ToList();
                                if (this.openRiQis.Count == riQis.Count)
                                {
                                    this.readStocks.Add(stock.Key, days);
                                }
                            }
                        }
                        // When no stock qualifies, the calculation passes are skipped and
                        // StartDateTime is not moved.
                        if (this.readStocks.Count == 0)
                        {
                            MessageBox.Show("导入空数据，请检查数据源日期", "错误信息");
                            return;
                        }
                        #region 低见性
                        // First pass, with ShortType 低见性. A fresh service is built for each read
                        // stock and the calculation chain runs in parallel. The && chain stops at
                        // the first step that returns false, so ProcessVolume and CalculateCyq run
                        // only when all five steps succeed, and CalculateCyq also needs a
                        // non-empty ChipDatas.
                        List<CalculateCjdxService> calculateCjdxServices = new List<CalculateCjdxService>();
                        if (!BackgroundServer.isBackgroundInit && BackgroundServer.isBackgroundRun && !BackgroundServer.isBackgroundRunStart)
                        {
                            BackgroundServer.isBackgroundRunStart = true;
                            BackgroundServer.StartBackgroundRun();
                        }
                        foreach (var stock in this.readStocks)
                        {
                            CalculateCjdxService calculateCjdxService = new CalculateCjdxService(stock.Key, stock.Value);
                            calculateCjdxServices.Add(calculateCjdxService);
                        }
                        calculateCjdxServices.AsParallel().ForAll(t =>
                        {
                            if (t.CalculateCjdx(ShortType.低见性) && t.CalculateRoc(ShortType.低见性) && t.CalculateCci() && t.CalculateSma() && t.CalculateBoll())
                            {
                                t.ProcessVolume(8);
                                if (t.ChipDatas.Count > 0)
                                {
                                    t.CalculateCyq();
                                }
                            }
                        });
                        // Only stocks whose last-day Cyq lies strictly between
                        // CalculateService.MinCyq and MaxCyq, and whose CjdxLow flag is 1, are
                        // saved. The saves run one at a time, and Thread.Sleep pauses the
                        // executing thread for one second after each.
                        calculateCjdxServices = calculateCjdxServices.Where(w => w.readStock.LastDay.Cyq > CalculateService.MinCyq && w.readStock.LastDay.Cyq < CalculateService.MaxCyq && w.readStock.LastDay.CjdxLow == 1).ToList();
                        foreach (var calculateCjdxService in calculateCjdxServices)
                        {
                            calculateCjdxService.SaveData();
                            Thread.Sleep(1000);
                        }
                        #endregion
                        #region 中见性
                        // Second pass: repeats the first with ShortType 中见性, using new services
                        // built from the same readStocks entries, and saves the stocks whose
                        // CjdxMid flag is 1.
                        if (!BackgroundServer.isBackgroundInit && BackgroundServer.isBackgroundRun && !BackgroundServer.isBackgroundRunStart)
                        {
                            BackgroundServer.isBackgroundRunStart = true;
                            BackgroundServer.StartBackgroundRun();
                        }
                        calculateCjdxServices = new List<CalculateCjdxService>();
                        foreach (var stock in this.readStocks)
                        {
                            CalculateCjdxService calculateCjdxService = new CalculateCjdxService(stock.Key, stock.Value);
                            calculateCjdxServices.Add(calculateCjdxService);
                        }
                        calculateCjdxServices.AsParallel().ForAll(t =>
                        {
                            if (t.CalculateCjdx(ShortType.中见性) && t.CalculateRoc(ShortType.中见性) && t.CalculateCci() && t.CalculateSma() && t.CalculateBoll())
                            {
                                t.ProcessVolume(8);
                                if (t.ChipDatas.Count > 0)
                                {
                                    t.CalculateCyq();
                                }
                            }
                        });
                        calculateCjdxServices = calculateCjdxServices.Where(w => w.readStock.LastDay.Cyq > CalculateService.MinCyq && w.readStock.LastDay.Cyq < CalculateService.MaxCyq && w.readStock.LastDay.CjdxMid == 1).ToList();
                        foreach (var calculateCjdxService in calculateCjdxServices)
                        {
                            calculateCjdxService.SaveData();
                            Thread.Sleep(1000);
                        }
                        #endregion
                        #region 高见性
                        // Third pass: repeats the same steps with ShortType 高见性 and saves the
                        // stocks whose CjdxHigh flag is 1 within the same Cyq range.
                        if (!BackgroundServer.isBackgroundInit && BackgroundServer.isBackgroundRun && !BackgroundServer.isBackgroundRunStart)
                        {
                            BackgroundServer.isBackgroundRunStart = true;
                            BackgroundServer.StartBackgroundRun();
                        }
                        calculateCjdxServices = new List<CalculateCjdxService>();
                        foreach (var stock in this.readStocks)
                        {
                            CalculateCjdxService calculateCjdxService = new CalculateCjdxService(stock.Key, stock.Value);
                            calculateCjdxServices.Add(calculateCjdxService);
                        }
                        calculateCjdxServices.AsParallel().ForAll(t =>
                        {
                            if (t.CalculateCjdx(ShortType.高见性) && t.CalculateRoc(ShortType.高见性) && t.CalculateCci() && t.CalculateSma() && t.CalculateBoll())
                            {
                                t.ProcessVolume(8);
                                if (t.ChipDatas.Count > 0)
                                {
                                    t.CalculateCyq();
                                }
                            }
                        });
                        calculateCjdxServices = calculateCjdxServices.Where(w => w.readStock.LastDay.Cyq > CalculateService.MinCyq && w.readStock.LastDay.Cyq < CalculateService.MaxCyq && w.readStock.LastDay.CjdxHigh == 1).ToList();
                        foreach (var calculateCjdxService in calculateCjdxServices)
                        {
                            calculateCjdxService.SaveData();
                            Thread.Sleep(1000);
                        }
                        #endregion
                    }
                    catch (Exception e)
                    {
                        // An exception in any pass shows its message and skips the date update
                        // below. Rows saved by earlier passes stay saved.
                        MessageBox.Show(e.Message, "错误信息");
                        return;
                    }
                    finally
                    {
                        BackgroundServer.isBackgroundRunStart = false;
                    }
                    // Moves the grid to the imported day. DayInterval becomes the negative day
                    // distance from the latest stored date, so a latest date of the 10th and an
                    // import date of the 8th give -2. The DayInterval setter reloads when the
                    // value changes, and OnOpen reloads again in every case.
                    this.StartDateTime = this.ImportDate;
                    int dayInterval = -(DatabaseObject_StockCjdxDay.GetMaxDate(new Dictionary<string, List<string>>(), "riqi").Date.Subtract(this.StartDateTime.Value.Date).Days);
                    this.DayInterval = dayInterval;
                    this.OnOpen();
                    MessageBox.Show("提示信息：操作成功");
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void OnOpen()
        {
            // Reloads through the same path that MainViewEvent uses, passing this view's own key
            // so the name check passes.
            GetPosts(MainView);
        }


        #region Task Grid

        /// <summary>
        /// 获取记录
        /// </summary>
        /// <param name="mainItemView"></param>
        private void GetPosts(string mainItemView)
        {
            // Serves both direct calls and MainViewEvent; any other view name leaves the grid as
            // it is.
            if (mainItemView != MainView)
            {
                return;
            }
            // Rebuilds the shared where-clause list that GetListStu reads: the ids of stocks with
            // a day row carrying any of the three cjdx flags for DayInterval. When there are no
            // such ids, the clause IN (0) keeps the id list non-empty, so the count and page
            // queries keep the same shape.
            options = new List<string>();
            List<long> stock_ids = DatabaseObject_StockCjdxDay.GetPostForSql(new List<string>()
            {
                "(stock_cjdx_day.cjdx_low=1 OR stock_cjdx_day.cjdx_mid=1 OR stock_cjdx_day.cjdx_high=1)",
            }, this.DayInterval).Keys.ToList();
            if (stock_ids.Count > 0)
            {
                options.Add("stock_cjdx.stock_id IN (" + String.Join(",", stock_ids) + ")");
            }
            else
            {
                options.Add("stock_cjdx.stock_id IN (0)");
            }
            // TaskCount counts every matching stock, not one page. SetPosts then returns to page
            // one.
            TaskCount = DatabaseObject_StockCjdx.GetPostsCount(new Dictionary<string, List<string>>() { { "where", options } });
            SetPosts();
        }

        /// <summary>
        /// 设置记录变量
        /// </summary>
        private void SetPosts()
        {
            // TotalPage is the ceiling of TaskCount / PageCount: 250 rows at 100 per page give 3
            // pages, 200 rows give 2, and 0 rows give 0. CurrentEnd is capped at TaskCount, so 250
            // rows show rows 1 to 100 and 40 rows show rows 1 to 40.
            TotalPage = TaskCount % PageCount == 0 ? TaskCount / PageCount : TaskCount / PageCount + 1;
            CurrentPage = 1;
            CurrentStart = 1;
            CurrentEnd = PageCount <= TaskCount ? PageCount : TaskCount;
            // GetListStu takes a zero-based offset and a row count, so rows 1 to 100 become offset
            // 0 and count 100; with no rows, the count is 0. Every reload through here clears the
            // selection.
            Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            SelectAllNotItemExecute();
        }

        /// <summary>
        /// 分页获取记录
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public ICollection<DatabaseObject_StockCjdx> GetListStu(long startNum, long count)
        {
            // The local options list holds the offset and count, while the field this.options
            // supplies the where clauses. IsIndex numbers rows from startNum + 1, so offset 100
            // numbers the page from 101.
            List<string> options = new List<string>() { startNum.ToString(), count.ToString() };
            List<DatabaseObject_StockCjdx> tasks = DatabaseObject_StockCjdx.GetPostForSql(this.options, options, this.DayInterval).Values.ToList();
            startNum++;
            foreach (var task in tasks)
            {
                task.IsIndex = startNum++;
                // Technology rows turn orange, and rows that are also marked basic turn red. Other
                // rows keep the colour they were loaded with.
                if (task.IsTechnology == 1)
                {
                    task.StatusBackground = System.Windows.Media.Brushes.Orange;
                    if (task.IsBasic == 1)
                    {
                        task.StatusBackground = System.Windows.Media.Brushes.Red;
                    }
                }
            }
            return tasks;
        }

        /// <summary>
        /// 选择单条
        /// </summary>
        /// <param name="mainItemView"></param>
        private void SelectItemExecute(string mainItemView)
        {
            // The view name is not used. IsAllSelected is true only when at least one row exists
            // and every row is selected. An empty page gives SelectCount 0 and IsAllSelected
            // false.
            SelectCount = Tasks.Count(i => i.IsSelected == true);
            if (SelectCount == 0)
            {
                IsAllSelected = false;
                return;
            }
            foreach (var item in Tasks)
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
        /// 选择单条（重写）
        /// </summary>
        private void SelectItemExecute()
        {
            SelectItemExecute(MainView);
        }

        /// <summary>
        /// 选择全部
        /// </summary>
        private void SelectAllItemExecute()
        {
            // Acts on the current value of IsAllSelected. Switching on records the rows that were
            // already selected and then selects all. Switching off clears only the rows that were
            // not recorded. With A selected among rows A, B and C, switching on and then off
            // leaves A selected.
            if (IsAllSelected)
            {
                OldSelected.Clear();
                foreach (var sitem in Tasks)
                {
                    if (sitem.IsSelected)
                    {
                        if (!OldSelected.ContainsKey(sitem.GetId))
                        {
                            OldSelected.Add(sitem.GetId, sitem.IsSelected);
                        }
                    }
                    sitem.IsSelected = true;
                }
            }
            else if (!IsAllSelected)
            {
                foreach (var sitem in Tasks)
                {
                    if (!OldSelected.ContainsKey(sitem.GetId))
                    {
                        sitem.IsSelected = false;
                    }
                }
            }
            // Recounted after either branch, so the displayed count matches the rows as they now
            // stand.
            SelectCount = Tasks.Count(i => i.IsSelected == true);
        }

        /// <summary>
        /// 取消选择
        /// </summary>
        private void SelectAllNotItemExecute()
        {
            // Clears every row on the page but leaves OldSelected unchanged, so a later switch-off
            // of select-all still spares the rows recorded earlier.
            foreach (var sitem in Tasks)
            {
                sitem.IsSelected = false;
            }
            IsAllSelected = false;
            SelectCount = Tasks.Count(i => i.IsSelected == true);
        }

        /// <summary>
        /// Holds only the current page. Assigning a different collection notifies the view and
        /// recomputes SelectCount and IsAllSelected. The selection handlers, OnCheck and Task_id
        /// read it, so a page must have been loaded before they run.
        /// </summary>
        public ICollection<DatabaseObject_StockCjdx> Tasks
        {
            get { return tasks; }
            set
            {
                if (tasks != value)
                {
                    tasks = value;
                    RaisePropertyChanged(() => Tasks);
                    SelectItemExecute(MainView);
                }
            }
        }
        private ICollection<DatabaseObject_StockCjdx> tasks;

        #endregion

        /// <summary>
        /// On page 1 of 250 rows at 100 per page, the start becomes 101 and the end 200. On page 2,
        /// the start becomes 201 and the end 250, capped at TaskCount. On the last page nothing
        /// changes.
        /// </summary>
        private void Next()
        {
            if (CurrentPage < TotalPage)
            {
                CurrentStart = CurrentPage * PageCount + 1;
                CurrentEnd = (CurrentStart + PageCount - 1) > TaskCount ? TaskCount : (CurrentStart + PageCount - 1);
                CurrentPage += 1;
                Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }

        /// <summary>
        /// With 250 rows this gives page 3 with rows 201 to 250. With no rows, TotalPage is 0, so
        /// CurrentPage becomes 0, the start 1 and the end 0, and GetListStu asks for zero rows.
        /// </summary>
        private void Last()
        {
            CurrentPage = TotalPage;
            CurrentStart = TotalPage <= 1 ? 1 : (CurrentPage - 1) * PageCount + 1;
            CurrentEnd = TaskCount;
            Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        private void Prev()
        {
            // The new end is taken from the current start, so CurrentStart must hold the first row
            // of the current page. A start of 201 gives an end of 200 and a new start of 101.
            if (CurrentPage > 1)
            {
                CurrentPage -= 1;
                CurrentEnd = CurrentStart - 1;
                CurrentStart = (CurrentPage - 1) * PageCount + 1;
                Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }

        private void First()
        {
            // Uses the same window as SetPosts but does not recount TaskCount or clear the
            // selection itself.
            CurrentPage = 1;
            CurrentStart = 1;
            CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
            Tasks = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        private void CurrentCount(object quantity)
        {
            // The PageCount setter already reloads when the size changes, and GetPosts then
            // reloads once more; that second reload also covers an unchanged size.
            this.PageCount = Convert.ToInt32(quantity);
            GetPosts(MainView);
        }

        /// <summary>
        /// Offset in calendar days from the latest stored day date: 0 for that date and negative
        /// for earlier ones. It is passed to both the flag query and the page query, and every
        /// change reloads the grid through OnOpen.
        /// </summary>
        public int DayInterval
        {
            get
            {
                return dayInterval;
            }
            set
            {
                if (this.dayInterval != value)
                {
                    this.dayInterval = value;
                    RaisePropertyChanged(() => DayInterval);
                    this.OnOpen();
                }
            }
        }
        private int dayInterval;

        /// <summary>
        /// Date sent to the technology analysis. OnPreviousDay, OnNextDay and ImportDetails move it
        /// together with DayInterval, but setting it alone does not reload the grid.
        /// </summary>
        public DateTime? StartDateTime
        {
            get
            {
                return startDateTime;
            }
            set
            {
                if (this.startDateTime != value)
                {
                    this.startDateTime = value;
                    RaisePropertyChanged(() => StartDateTime);
                }
            }
        }
        /// <summary>
        /// Starts at the latest day date in the database, read when the object is created, which
        /// matches DayInterval 0.
        /// </summary>
        private DateTime? startDateTime = DatabaseObject_StockCjdxDay.GetMaxDate(new Dictionary<string, List<string>>(), "riqi");

        /// <summary>
        /// Setting it always recomputes, even when the id is unchanged: Code is taken from the
        /// current-page row with this id and CalculateSell runs. The value must parse as a long and
        /// belong to a row on the current page.
        /// </summary>
        public string Task_id
        {
            get { return task_id; }
            set
            {
                if (task_id != value)
                {
                    task_id = value;
                    RaisePropertyChanged(() => Task_id);
                }
                this.Code = tasks.Where(w => w.GetId == long.Parse(task_id)).FirstOrDefault().Code;
                CalculateSell();
            }
        }
        private string task_id = "0";

        /// <summary>
        /// Stock code that CalculateSell checks for range before loading the stock by it.
        /// </summary>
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
        string code;

        /// <summary>
        /// ImportDetails reads ImportDate.Value throughout, so a date must be set before an import.
        /// Only its Date part is compared with stored dates.
        /// </summary>
        public DateTime? ImportDate
        {
            get
            {
                return importDate;
            }
            set
            {
                if (this.importDate != value)
                {
                    this.importDate = value;
                    RaisePropertyChanged(() => ImportDate);
                }
            }
        }
        /// <summary>
        /// Starts from UnixTimeConverter.CurrentTimeStamp.
        /// </summary>
        DateTime? importDate = UnixTimeConverter.CurrentTimeStamp;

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
        private string inputFilename;

        /// <summary>
        /// 分析提取天数
        /// </summary>
        public int AnalysisDayNumber { get { return DataAnalyzeZedGraph.analysisDayNumber; } }

        /// <summary>
        /// Fixed view and view-model names exposed through IMainsViewModel.
        /// </summary>
        public string DetailViewName
        {
            get { return "AsCjdxShuJuWeiHuView"; }
        }

        public string DetailViewModelName
        {
            get { return "AsCjdxShuJuWeiHuViewModel"; }
        }

        /// <summary>
        /// Text of the Cyq bounds used by the import filters, written as MinCyq, a dash, then
        /// MaxCyq; both bounds are exclusive in those filters.
        /// </summary>
        public string CyqInterval
        {
            get
            {
                return CalculateService.MinCyq.ToString() + "-" + CalculateService.MaxCyq.ToString();
            }
        }

        #endregion

        #region Declarations
        // Paging
        public long PageCount
        {
            get
            {
                return pageCount;
            }
            set
            {
                if (this.pageCount != value)
                {
                    this.pageCount = value;
                    RaisePropertyChanged(() => PageCount);
                    GetPosts(MainView);
                }
            }
        }
        /// <summary>
        /// Rows per page, 100 by default. A changed value reloads from page one through GetPosts.
        /// </summary>
        private long pageCount = 100;
        /// <summary>
        /// Unlike the other paging properties, SelectCount and IsAllSelected raise a change
        /// notification on every assignment, even when the value is the same.
        /// </summary>
        public long SelectCount
        {
            get
            {
                return selectCount;
            }
            set
            {
                this.selectCount = value;
                RaisePropertyChanged(() => SelectCount);
            }
        }
        private long selectCount;

        public bool IsAllSelected
        {
            get
            {
                return isAllSelected;
            }
            set
            {
                this.isAllSelected = value;
                RaisePropertyChanged(() => IsAllSelected);
            }
        }
        private bool isAllSelected;

        /// <summary>
        /// Number of pages, set only in SetPosts; Last moves to this page.
        /// </summary>
        public long TotalPage
        {
            get
            {
                return totalPage;
            }
            set
            {
                if (this.totalPage != value)
                {
                    this.totalPage = value;
                    RaisePropertyChanged(() => TotalPage);
                }
            }
        }
        private long totalPage;

        public long CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                if (this.currentPage != value)
                {
                    this.currentPage = value;
                    RaisePropertyChanged(() => CurrentPage);
                }
            }
        }
        private long currentPage;

        /// <summary>
        /// One-based row numbers of the first row on the current page; the paging methods pass
        /// currentStart - 1 to GetListStu as the offset.
        /// </summary>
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
        private long currentStart;

        /// <summary>
        /// One-based row number of the last row on the current page; currentEnd - currentStart + 1
        /// gives the row count for GetListStu.
        /// </summary>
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
        private long currentEnd;

        /// <summary>
        /// Total number of matching stocks across all pages, set by GetPosts.
        /// </summary>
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
        private long taskCount;

        /// <summary>
        /// Where clauses shared by GetPosts, which replaces the list, and GetListStu, which reads
        /// it for every page.
        /// </summary>
        private List<string> options = new List<string>
        {
        };

        #endregion

        #region Methods

        #region Header

        /// <summary>
        /// 标题信息
        /// </summary>
        public string HeaderInfo
        {
            get { return this.headerInfo; }
            set
            {
                if (this.headerInfo != value)
                {
                    this.headerInfo = value;
                    RaisePropertyChanged(() => HeaderInfo);
                }
            }
        }

        string headerInfo;

        /// <summary>
        /// 完整标题信息
        /// </summary>
        public string HeaderInfoNote
        {
            get { return this.headerInfoNote; }
            set
            {
                if (this.headerInfoNote != value)
                {
                    this.headerInfoNote = value;
                    RaisePropertyChanged(() => HeaderInfoNote);
                }
            }
        }

        string headerInfoNote = "";
        /// <summary>
        /// Key matched against menu entries in the constructor and against MainViewEvent payloads
        /// in GetPosts.
        /// </summary>
        public string MainView
        {
            get { return "CjdxShuJuWeiHuView"; }
        }
        #endregion

        #region private

        /// <summary>
        /// 完整路径中的字段中第一个为上级目录，也是点击后应该展开的目录
        /// </summary>
        /// <param name="parent_id"></param>
        private void RecursiveMenu(long parent_id)
        {
            // Each call prefixes the parent's name and " » " to headerInfoNote, so a menu X under
            // group G gives "G » X". The walk goes on while the parent is saved and has a blank
            // MainView, and it stops after adding the first parent that fails either test. It
            // writes the field directly, so no change notification is raised.
            DatabaseObject_Menu parent = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            headerInfoNote = parent.Name + " » " + headerInfoNote;
            if (parent.isSaved() && StringHelper.IsNullOrWhiteSpace(parent.MainView))
            {
                RecursiveMenu(parent.Parent_id);
            }
        }


        #endregion
        #endregion
    }
}
