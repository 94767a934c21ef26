/*
 * Lists stored DatabaseObject_StockSma records that have a day row with sma_low=1 at the chosen
 * day offset, pages them, and lets the user select, delete, flag and analyse them. It also imports
 * new day data and recalculates it. GetPosts turns the offset into an id filter kept in options
 * and counts the matches; SetPosts and the paging commands then fetch one page at a time through
 * GetListStu into Tasks, and each new Tasks value recomputes the selection state. Changing
 * DayInterval or PageCount re-runs GetPosts and returns to page 1. ImportDetails reads Excel and
 * CSV sources, appends new day rows, runs CalculateSmaService in parallel and saves the results
 * that pass the Cyq and SmaLow checks. It then moves StartDateTime and DayInterval to the import
 * date and reloads the list.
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
using System.Windows.Media;
using ViewModel._Controllers;
using ViewModel.RowDetailRegion;
using WcfClient;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// Shared creation means the container hands out one instance, so the event subscriptions made
    /// in the constructor exist once and the paging and selection state is shared by every
    /// consumer.
    /// </summary>
    [Export(typeof(SmaShuJuWeiHuViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SmaShuJuWeiHuViewModel : CustomViewModelAction, IMainsViewModel
    {
        private readonly ICommand firstCommand;
        private readonly ICommand prevCommand;
        private readonly ICommand nextCommand;
        private readonly ICommand lastCommand;
        private readonly ICommand pageCountCommand;
        private readonly IDetailsController _detailsController;
        private readonly ICommand importDetailsCommand;
        private readonly StockSmaChartDetailViewModel stockChartDetailViewModel;
        private readonly ICommand previousDayCommand;
        private readonly ICommand nextDayCommand;
        private readonly ICommand deleteCommand;
        private readonly ICommand technologyAnalyzeCommand;
        private readonly ICommand basicAnalyzeCommand;
        private readonly ICommand checkCommand;

        /// <summary>
        /// Filled by ImportDetails with the stocks whose CSV rows passed the date-count check, each
        /// mapped to those rows; every entry becomes one CalculateSmaService.
        /// </summary>
        Dictionary<DatabaseObject_StockSma, List<DatabaseObject_StockSmaDay>> readStocks;
        View.RowDetailRegion.CheckImportDetailView checkImportDetailView;

        /// <summary>
        /// WHERE fragments built by GetPosts and reused by GetListStu for every page fetch, so page
        /// fetches only see the filter of the last GetPosts call.
        /// </summary>
        private List<string> options = new List<string>();
        /// <summary>
        /// Trading dates taken from the last, at most 100, distinct riqi values of sh_aindex;
        /// ImportDetails requires the import date to be among them and compares its count with each
        /// stock's CSV date count.
        /// </summary>
        private List<DateTime> openRiQis;
        private ICollection<DatabaseObject_StockSma> tasks;
        /// <summary>
        /// Day offset passed to both the id query and the page query; OnNextDay keeps it at 0 or
        /// below.
        /// </summary>
        private int dayInterval;
        private string code;
        private string inputFilename = null;
        private long selectCount = 0;
        private bool isAllSelected = false;
        private long totalPage;
        private long currentPage;
        private long currentStart;
        private long currentEnd;
        private long taskCount;
        private string headerInfo;
        /// <summary>
        /// Starts at the latest stored riqi across all day rows and is moved in step with
        /// dayInterval by the day buttons.
        /// </summary>
        private DateTime? startDateTime = DatabaseObject_StockSmaDay.GetMaxDate(new Dictionary<string, List<string>>(), "riqi");
        private string task_id = "0";
        private DateTime? importDate = UnixTimeConverter.CurrentTimeStamp;
        private string headerInfoNote = "";
        /// <summary>
        /// Ids that were already selected before "select all" was checked, so unchecking it
        /// deselects only the rows that select-all added.
        /// </summary>
        private IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();
        /// <summary>
        /// Rows per page; SetPosts and the paging methods derive page bounds from it.
        /// </summary>
        private long pageCount = 100;

        [ImportingConstructor]
        public SmaShuJuWeiHuViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IDetailsController detailsController, StockSmaChartDetailViewModel stockChartDetailViewModel)
        {
            // Only these three dependencies are checked; each fails construction with
            // ArgumentNullException.
            if (regionManager == null)
            {
                throw new ArgumentNullException(nameof(regionManager));
            }
            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }
            if (detailsController == null)
            {
                throw new ArgumentNullException(nameof(detailsController));
            }

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _detailsController = detailsController;
            this.stockChartDetailViewModel = stockChartDetailViewModel;

            this.MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);
            this.RefreshCommand = new DelegateCommand(OnOpen);
            this.importDetailsCommand = new DelegateCommand(ImportDetails);

            this.SelectItemCommand = new DelegateCommand(SelectItemExecute);

            this.SelectAllItemCommand = new DelegateCommand(SelectAllItemExecute);
            this.SelectAllNotItemCommand = new DelegateCommand(SelectAllNotItemExecute);

            this.firstCommand = new DelegateCommand(First);
            this.prevCommand = new DelegateCommand(Prev);
            this.nextCommand = new DelegateCommand(Next);
            this.lastCommand = new DelegateCommand(Last);
            this.pageCountCommand = new DelegateCommand<object>(CurrentCount);
            this.previousDayCommand = new DelegateCommand(OnPreviousDay);
            this.nextDayCommand = new DelegateCommand(OnNextDay);
            this.deleteCommand = new DelegateCommand(OnDeleteExecuted);
            this.technologyAnalyzeCommand = new DelegateCommand(OnTechnologyAnalyze);
            this.basicAnalyzeCommand = new DelegateCommand(OnBasicAnalyze);
            this.checkCommand = new DelegateCommand<object>(OnCheck);

            // The menu entry is found by matching this view's MainView key; when it is saved, its
            // name becomes the header and RecursiveMenu prefixes the names of its ancestors to the
            // note.
            this.Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());
            if (this.Menu.isSaved())
            {
                HeaderInfo = this.Menu.Name;
                headerInfoNote = HeaderInfo;

                RecursiveMenu(this.Menu.Parent_id);
            }

            // Both handlers run on the UI thread; GetPosts ignores MainViewEvent payloads for
            // other views, and DataSelectedEvent only recomputes the selection counts.
            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetPosts, ThreadOption.UIThread);
            _eventAggregator.GetEvent<DataSelectedEvent>().Subscribe(SelectItemExecute, ThreadOption.UIThread);

            // Starts empty, so an import before any sh_aindex dates have been read fails the date
            // check.
            openRiQis = new List<DateTime>();
        }

        /// <summary>
        /// Edits the IsTechnology flag of one row on the current page through a modal dialog. The
        /// id must belong to a row in Tasks, because the row is looked up there and dereferenced
        /// without a check. On OK the flag is saved, IsBasic is reset to 0, and the row turns
        /// orange for technology or blue otherwise, but only if Save succeeds.
        /// </summary>
        private void OnCheck(
            object id
        )
        {
            var stock_id = long.Parse(id.ToString());
            var stock = Tasks.Where(w => w.GetId == stock_id).FirstOrDefault();
            checkImportDetailView = new View.RowDetailRegion.CheckImportDetailView();
            checkImportDetailView.name.Text = stock.Name;
            checkImportDetailView.code.Text = stock.Code;
            checkImportDetailView.is_technology.IsChecked = stock.IsTechnology == 1;
            checkImportDetailView.Owner = DialogHelper.GetTopWindow();
            checkImportDetailView.ShowDialog();
            // DialogResult stays null when the dialog is closed without a result, and nothing is
            // saved in that case.
            if (checkImportDetailView.DialogResult != null)
            {
                if ((bool)checkImportDetailView.DialogResult)
                {
                    stock.IsTechnology = (bool)checkImportDetailView.is_technology.IsChecked ? 1 : 0;
                    stock.IsBasic = 0;
                    if (stock.Save())
                    {
                        stock.StatusBackground = (stock.IsTechnology == 1 ? Brushes.Orange : Brushes.Blue);
                    }
                }
            }
            // Clearing the field drops the reference to the closed dialog; a new one is built on
            // every check.
            checkImportDetailView = null;
        }

        /// <summary>
        /// Needs a start date; the whole current page, not only the selected rows, is handed to
        /// SmaTechnologyAnalyze with that date.
        /// </summary>
        private void OnTechnologyAnalyze()
        {
            if (startDateTime == null)
            {
                return;
            }
            ViewModel.Handlers.DepthAnalysis.SmaTechnologyAnalyze((DateTime)startDateTime, tasks.ToList());
        }

        /// <summary>
        /// Keeps technology-flagged rows of the current page that have no risk warning and meet
        /// every minimum on the ratio fields. It ranks them by those fields in the order listed,
        /// with each later field breaking ties of the earlier ones. Only the top part is marked
        /// IsBasic and shown in red.
        /// </summary>
        private void OnBasicAnalyze()
        {
            var stocks = Tasks.Where(w => w.IsTechnology == 1
                && w.RiskWarning.IsNullOrWhiteSpace()
                && w.CleanProfitCompare >= 5 && w.IncomeCompare >= 5 && w.JingLiRunLv >= 5 && w.JingYiLv >= 2 &&
                w.YingYeLiRunLv >= 0 && w.MaoLiLv >= 0 && w.Earnings >= 0 && w.InvestmentIncome >= 0 && w.TiaoZhengJingZi >= 0 && w.QuanYiBi >= 0
            ).ToList();
            stocks = stocks.OrderByDescending(o => o.CleanProfitCompare)
                .ThenByDescending(o => o.IncomeCompare)
                .ThenByDescending(o => o.JingLiRunLv)
                .ThenByDescending(o => o.JingYiLv)
                .ThenByDescending(o => o.YingYeLiRunLv)
                .ThenByDescending(o => o.MaoLiLv)
                .ThenByDescending(o => o.Earnings)
                .ThenByDescending(o => o.InvestmentIncome)
                .ThenByDescending(o => o.TiaoZhengJingZi)
                .ThenByDescending(o => o.QuanYiBi)
            .ToList();
            if (stocks.Count > 0)
            {
                // With one to three candidates at most two are kept (1 stays 1, 3 becomes 2).
                // Above three, 75% are kept, and Convert.ToInt32 rounds halves to even: 10 gives
                // 7.5 and keeps 8, 6 gives 4.5 and keeps 4.
                if (stocks.Count <= 3)
                {
                    stocks = stocks.Take(2).ToList();
                }
                else
                {
                    stocks = stocks.Take(Convert.ToInt32(stocks.Count * 0.75)).ToList();
                }
                foreach (DatabaseObject_StockSma cs in stocks)
                {
                    cs.IsBasic = 1;
                    // The red background is applied only after a successful save, so a failed save
                    // leaves the row's colour unchanged.
                    if (cs.Save())
                    {
                        cs.StatusBackground = (Brushes.Red);
                    }
                }
            }
        }

        /// <summary>
        /// Setting DayInterval re-queries the list first; StartDateTime must already hold a value,
        /// because it is cast before being moved back one day.
        /// </summary>
        private void OnPreviousDay()
        {
            DayInterval--;
            StartDateTime = ((DateTime)StartDateTime).AddDays(-1);
        }

        private void OnNextDay()
        {
            // Keeps the offset at 0 or below: from -1 the step to 0 is allowed, and from 0 it
            // shows an error and changes nothing.
            if ((dayInterval + 1) > 0)
            {
                MessageBox.Show("超出范围", "错误信息");
                return;
            }
            DayInterval++;
            StartDateTime = ((DateTime)StartDateTime).AddDays(1);
        }

        /// <summary>
        /// Deletes only the selected rows of the current page. Each row is reloaded by id and
        /// deleted only if the load succeeds. The list is then re-queried, which returns to page 1
        /// and clears the selection.
        /// </summary>
        private void OnDeleteExecuted()
        {
            if (this.SelectCount > 0)
            {
                if (ShowMessageHeader.ShowMessage("你确定要删除 " + this.SelectCount.ToString() + " 条记录？",
                    MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                {
                    foreach (var t in Tasks)
                    {
                        if (t.IsSelected)
                        {
                            DatabaseObject_StockSma exec = new DatabaseObject_StockSma();
                            if (exec.load(t.GetId))
                            {
                                exec.delete();
                            }
                        }
                    }

                    this.GetPosts(MainView);
                    MessageBox.Show("提交成功");
                }
            }
            else
            {
                MessageBox.Show("请选中项目");
            }
        }

        /// <summary>
        /// Validates code as an integer from 1 to 700000, loads the stock by that code and requires
        /// at least 100 stored days. It then hands the stock to the chart view model and navigates
        /// the row detail region to its view. Each failed check shows an error and stops.
        /// </summary>
        private void CalculateSell()
        {
            int code_int = 0;
            if (code.IsNullOrWhiteSpace() || !int.TryParse(code, out code_int) || code_int < 1 || code_int > 700000)
            {
                MessageBox.Show("代码输入有误", "错误信息");
                return;
            }

            DatabaseObject_StockSma stock = new DatabaseObject_StockSma();
            if (!stock.loadByCode(code))
            {
                MessageBox.Show("无法获取数据，请检查代码", "错误信息");
                return;
            }

            if (stock.Days.Count() < 100)
            {
                MessageBox.Show("评测数据小于100条,当前" + stock.Days.Count().ToString(), "错误信息");
                return;
            }

            stockChartDetailViewModel.SetSellInfo(_regionManager, _eventAggregator, stock);

             _regionManager.RequestNavigate("RowDetailRegion", new Uri("/" + "StockSmaChartDetailView", UriKind.Relative));
        }

        /// <summary>
        /// Runs the whole import on the calling thread. Two confirmations come first. Then the
        /// Excel read, the trading-date check against sh_aindex, the clean-up of stored stocks and
        /// the update of their days from CSV take place. After that the parallel calculation runs
        /// and the qualifying results are saved, and finally the view moves to the import date. Any
        /// exception in the main block shows its message and skips the final reload.
        /// </summary>
        private void ImportDetails()
        {
            if (ShowMessageHeader.ShowMessage("开始读取数据?",
                MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
            {
                return;
            }

            var readStockSmaDays = new Dictionary<DatabaseObject_StockSma, DatabaseObject_StockSmaDay>();
            // The background server is started only when it is not initialised, is set to run and
            // is not already starting; the starting flag is cleared in the finally block whatever
            // the outcome.
            if (!WcfClient.BackgroundServer.isBackgroundInit && WcfClient.BackgroundServer.isBackgroundRun && !WcfClient.BackgroundServer.isBackgroundRunStart)
            {
                WcfClient.BackgroundServer.isBackgroundRunStart = true;
                WcfClient.BackgroundServer.StartBackgroundRun();
            }
            try
            {
                // The result maps each stock read from Excel to one day row, whose RiQi later
                // serves as the end date for that stock's CSV read.
                readStockSmaDays = EPPlusFormExcel.StockSmaDetailsFormExcel("D:\\var\\www\\quotes.example\\资料\\stockdata\\", (DateTime)importDate);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误信息");
                return;
            }
            finally
            {
                WcfClient.BackgroundServer.isBackgroundRunStart = false;
            }

            if (readStockSmaDays == null || readStockSmaDays.Count == 0)
            {
                return;
            }

            if (ShowMessageHeader.ShowMessage("从主表中选出" + readStockSmaDays.Count.ToString() + ",开始计算?",
                MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
            {
                return;
            }

            // Builds a query for the distinct riqi values of sh_aindex in ascending order; only
            // the last 100 are kept below.
            string sql = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>>() {
                { "select", new List<string> { "riqi" } },
                { "group by", new List<string> { "riqi" } },
                { "order", new List<string> { "riqi" } }
            }, "sh_aindex", "index_id");

            List<Dictionary<string, string>> dics = DatabaseObject.GetSqlData(Settings.DesktopDbName, "sh_aindex", sql);
            if (dics.Count > 0)
            {
                openRiQis = new List<DateTime>();
                dics = dics.Skip(Math.Max(0, dics.Count() - 100)).ToList();
                foreach (var dic in dics)
                {
                    openRiQis.Add(DateTime.Parse(dic["riqi"]).Date);
                }
            }

            // The import date must be a known sh_aindex trading date; otherwise nothing is
            // written.
            if (openRiQis.Contains(((DateTime)importDate).Date) == false)
            {
                MessageBox.Show("未获取到上证A指的数据", "提示信息");
                return;
            }

            // Loads the stored stocks keyed by code, so codes removed below count as not stored in
            // the CSV loop.
            var stocks = DatabaseObject_StockSma.GetPostForSql(new List<string>(), new List<string>(), 1);
            var deletes = new List<string>();

            foreach (DatabaseObject_StockSma detail in stocks.Values)
            {
                // Among the last 250 stored days, only those with Cyq above zero count. A stock
                // with none of them is deleted. A stock whose counted days already include the
                // import date is deleted as well, and the short-circuit means delete runs only
                // when such a day exists.
                var days = detail.Days.Skip(Math.Max(0, detail.Days.Count() - 250)).Where(w => w.Cyq > 0).ToList();
                if (days.Count == 0)
                {
                    if (detail.delete())
                    {
                        deletes.Add(detail.Code);
                    }
                    continue;
                }

                if (days.Where(w => w.RiQi.Date == ((DateTime)importDate).Date).ToList().Count > 0 && detail.delete())
                {
                    deletes.Add(detail.Code);
                    continue;
                }
            }
            // Removing the deleted codes makes the CSV loop skip the day-row update for them,
            // while their CSV data can still enter readStocks.
            if (deletes.Count > 0)
            {
                foreach (var code in deletes)
                {
                    stocks.Remove(code);
                }
            }

            try
            {
                readStocks = new Dictionary<DatabaseObject_StockSma, List<DatabaseObject_StockSmaDay>>();
                foreach (var item in readStockSmaDays)
                {
                    if (!WcfClient.BackgroundServer.isBackgroundInit && WcfClient.BackgroundServer.isBackgroundRun && !WcfClient.BackgroundServer.isBackgroundRunStart)
                    {
                        WcfClient.BackgroundServer.isBackgroundRunStart = true;
                        WcfClient.BackgroundServer.StartBackgroundRun();
                    }
                    string csv_dir = "D:\\var\\www\\quotes.example\\资料\\stockdata\\";
                    // Reads the CSV rows for this code up to the date of the row from Excel; a
                    // stock without rows is skipped entirely.
                    var csvs = Csv.StockSmaDayFormCsv(csv_dir, item.Key.Code, item.Value.RiQi.Date);
                    if (csvs == null || csvs.Count == 0)
                    {
                        continue;
                    }

                    if (stocks.Keys.Contains(item.Key.Code))
                    {
                        var detail = stocks[item.Key.Code];

                        // Only CSV rows dated after the stored last day are saved. Each gets the
                        // previous CSV row's close as StockBeforeClose, and the first row uses its
                        // own close. Example: closes 10, 11, 12 with the last stored day on the
                        // first row's date save the second row with before-close 10 and the third
                        // with 11.
                        decimal beforClose = csvs.FirstOrDefault().StockClose;
                        foreach (var m in csvs)
                        {
                            if (DateTime.Compare(m.RiQi.Date, detail.LastDay.RiQi.Date) > 0)
                            {
                                m.Stock_id = detail.GetId;
                                m.StockBeforeClose = beforClose;
                                m.Save();
                            }
                            beforClose = m.StockClose;
                        }

                        // Reloading by id picks up the rows just saved, so the following window
                        // includes them.
                        long detailId = detail.GetId;
                        detail = new DatabaseObject_StockSma();
                        detail.load(detailId);
                        // Works on the last 31 days, and only if at least one of them has Cyq
                        // above zero.
                        var daysLast = detail.Days.Skip(Math.Max(0, detail.Days.Count() - 31)).ToList();
                        if (daysLast.Count > 0 && daysLast.Where(w => w.Cyq > 0).ToList().Count > 0)
                        {
                            // A risk warning from the Excel read is copied only when the stock has
                            // none yet.
                            if (EPPlusFormExcel.riskWarningsCodes.Keys.Contains(detail.Code) && detail.RiskWarning.IsNullOrWhiteSpace())
                            {
                                detail.RiskWarning = EPPlusFormExcel.riskWarningsCodes[detail.Code];
                                detail.Save();
                            }

                            foreach (var t in daysLast)
                            {
                                if (t.Cyq > 0)
                                {
                                    // For each day with Cyq above zero, the daily percent changes
                                    // of up to 20 following days are summed into a running total.
                                    // ShortChange10, 15 and 20 take the highest running total
                                    // within the first 10, 15 and 20 of those days. Example:
                                    // changes of +2, -1 and +3 give totals 2, 1 and 4, so each
                                    // value becomes 4. A day with no following rows is not saved.
                                    var ss = detail.Days.IndexOf(t);
                                    var rateChanges10 = new List<double>();
                                    double rateChange = 0;
                                    for (int s = ss + 1; s <= (ss + 20); s++)
                                    {
                                        if (s < detail.Days.Count)
                                        {
                                            rateChange += Convert.ToDouble((detail.Days[s].StockClose - detail.Days[s].StockBeforeClose) / detail.Days[s].StockBeforeClose * 100);
                                            rateChanges10.Add(rateChange);
                                            if (s <= (ss + 10))
                                            {
                                                t.ShortChange10 = rateChanges10.Max();
                                            }
                                            if (s <= (ss + 15))
                                            {
                                                t.ShortChange15 = rateChanges10.Max();
                                            }
                                            if (s <= (ss + 20))
                                            {
                                                t.ShortChange20 = rateChanges10.Max();
                                            }
                                        }
                                    }
                                    if (rateChanges10.Count > 0)
                                    {
                                        t.Save();
                                    }
                                }
                            }
                        }
                    }

                    // A stock enters readStocks only when the count of its last, at most 100, CSV
                    // dates equals the count of openRiQis; the dates themselves are not compared.
                    List<DateTime> osRiQis = csvs.Select(s => s.RiQi.Date).ToList();
                    osRiQis = osRiQis.Skip(Math.Max(0, osRiQis.Count() - 100)).ToList();
                    if (openRiQis.Count == osRiQis.Count)
                    {
                        readStocks.Add(item.Key, csvs);
                    }
                }

                if (readStocks.Count == 0)
                {
                    MessageBox.Show("导入空数据，请检查数据源日期", "错误信息");
                    return;
                }

                var calculateSmaServices = new List<CalculateSmaService>();
                if (!WcfClient.BackgroundServer.isBackgroundInit && WcfClient.BackgroundServer.isBackgroundRun && !WcfClient.BackgroundServer.isBackgroundRunStart)
                {
                    WcfClient.BackgroundServer.isBackgroundRunStart = true;
                    WcfClient.BackgroundServer.StartBackgroundRun();
                }
                foreach (var readStock in readStocks)
                {
                    var calculateSmaService = new CalculateSmaService(readStock.Key, readStock.Value);
                    calculateSmaServices.Add(calculateSmaService);
                }

                // Each service runs on the thread pool. ProcessVolume runs only after CalculateSma
                // returns true, and CalculateCyq runs only when chip data was produced.
                calculateSmaServices.AsParallel().ForAll(t =>
                {
                    if (t.CalculateSma())
                    {
                        t.ProcessVolume(8);
                        if (t.ChipDatas.Count > 0)
                        {
                             t.CalculateCyq();
                        }
                    }
                }); 

                // Only results whose last day has SmaLow equal to 1 and a Cyq strictly between
                // MinCyq and MaxCyq are saved. They are saved one by one with a one-second pause
                // after each, so the call blocks for about a second per saved stock.
                calculateSmaServices = calculateSmaServices.Where(w => w.readStock.LastDay.Cyq > CalculateService.MinCyq 
                                    && w.readStock.LastDay.Cyq < CalculateService.MaxCyq && w.readStock.LastDay.SmaLow == 1).ToList();
                foreach (var calculateSmaService in calculateSmaServices)
                {
                    calculateSmaService.SaveData();
                    System.Threading.Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误信息");
                return;
            }
            finally
            {
                WcfClient.BackgroundServer.isBackgroundRunStart = false;
            }

            // The offset is minus the whole days between the latest stored riqi and the import
            // date; for example, latest 10th and import 8th give -2. Setting DayInterval reloads
            // only when the value changes, and OnOpen reloads once more regardless.
            this.StartDateTime = importDate;
            this.DayInterval = -1 * (DatabaseObject_StockSmaDay.GetMaxDate(new Dictionary<string, List<string>>(), "riqi").Date.Subtract(((DateTime)this.StartDateTime).Date).Days);
            OnOpen();

            MessageBox.Show("提示信息：操作成功");
        }

        private void OnOpen()
        {
            this.GetPosts(MainView);
        }

        /// <summary>
        /// Ignores requests for other views. It turns the stock ids with an sma_low=1 day at the
        /// current offset into the IN filter held in options, counts the matching stocks and resets
        /// paging through SetPosts.
        /// </summary>
        private void GetPosts(string mainItemView)
        {
            if (mainItemView != this.MainView)
            {
                return;
            }

            options = new List<string>();
            var ids = DatabaseObject_StockSmaDay.GetPostForSql(new List<string> { "stock_sma_day.sma_low=1" }, dayInterval).Keys.ToList();
            if (ids.Count > 0)
            {
                options.Add("stock_sma.stock_id IN (" + String.Join(",", ids) + ")");
            }
            else
            {
                // With no ids the filter still needs a value list, so a list holding only 0 is
                // used instead.
                options.Add("stock_sma.stock_id IN (0)");
            }

            this.TaskCount = DatabaseObject_StockSma.GetPostsCount(new Dictionary<string, List<string>>
            {
                { "where", options }
            });

            this.SetPosts();
        }

        /// <summary>
        /// TotalPage is the ceiling of TaskCount / PageCount: 250 rows at 100 per page give 200
        /// &lt; 250, so 3 pages. The first page is then fetched and every selection cleared. With
        /// zero rows TotalPage and CurrentEnd are 0 and the fetch asks for 0 rows.
        /// </summary>
        private void SetPosts()
        {
            this.TotalPage = this.TaskCount / this.PageCount * this.PageCount < this.TaskCount ? this.TaskCount / this.PageCount + 1 : this.TaskCount / this.PageCount;

            this.CurrentPage = 1;
            this.CurrentStart = 1;
            this.CurrentEnd = PageCount > this.TaskCount ? this.TaskCount : this.PageCount;

            Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            this.SelectAllNotItemExecute();
        }

        /// <summary>
        /// startNum is a zero-based offset and count is the number of rows; both go to
        /// GetPostForSql as text along with the shared options and offset. Rows are numbered from
        /// startNum + 1, so offset 100 numbers the page 101, 102 and onward. Technology rows turn
        /// orange, or red when also basic, and other rows keep their current background.
        /// </summary>
        public ICollection<DatabaseObject_StockSma> GetListStu(long startNum, long count)
        {
            var parameters = new List<string>
             {
                 startNum.ToString(),
                 count.ToString()
             };

            var stocks = DatabaseObject_StockSma.GetPostForSql(options, parameters, dayInterval).Values.ToList();
            startNum++;

            foreach (var cs in stocks)
            {
                cs.IsIndex = startNum++;
                if (cs.IsTechnology == 1)
                {
                    cs.StatusBackground = (Brushes.Orange);
                    if (cs.IsBasic == 1)
                    {
                        cs.StatusBackground = Brushes.Red;
                    }
                }
            }

            return stocks;
        }

        /// <summary>
        /// Prefixes each ancestor's name and a » separator to the note. It climbs while the
        /// ancestor is saved and has no MainView of its own, so it stops at the first unsaved entry
        /// or one bound to a view. That entry's name is still added.
        /// </summary>
        private void RecursiveMenu(long parent_id)
        {
            DatabaseObject_Menu rsm = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            headerInfoNote = rsm.Name + " » " + headerInfoNote;

            if (rsm.isSaved() && rsm.MainView.IsNullOrWhiteSpace())
            {
                RecursiveMenu(rsm.Parent_id);
            }
        }

        /// <summary>
        /// Compared by reference; each new collection recomputes SelectCount and IsAllSelected for
        /// the new rows.
        /// </summary>
        public ICollection<DatabaseObject_StockSma> Tasks
        {
            get { return tasks; }
            set
            {
                if (this.tasks != value)
                {
                    this.tasks = value;
                    RaisePropertyChanged(() => Tasks);
                    SelectItemExecute(MainView);
                }
            }
        }

        /// <summary>
        /// Every change reloads the list from page 1 at the new offset.
        /// </summary>
        public int DayInterval
        {
            get { return dayInterval; }
            set
            {
                if (this.dayInterval != value)
                {
                    this.dayInterval = value;
                    RaisePropertyChanged(() => DayInterval);
                    OnOpen();
                }
            }
        }
        public DateTime? StartDateTime
        {
            get { return startDateTime; }
            set
            {
                if (startDateTime != value)
                {
                    startDateTime = value;
                    RaisePropertyChanged(() => StartDateTime);
                }
            }
        }

        /// <summary>
        /// The lookup and CalculateSell run on every set, even when the value is unchanged. The id
        /// must parse as a number and match a row in Tasks, whose code then drives the chart
        /// navigation.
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
                Code = Tasks.Where(w => w.GetId == long.Parse(task_id)).FirstOrDefault().Code;
                CalculateSell();
            }
        }

        public string Code
        {
            get { return code; }
            set
            {
                if (code != value)
                {
                    code = value;
                    RaisePropertyChanged(() => Code);
                }
            }
        }

        public DateTime? ImportDate
        {
            get { return importDate; }
            set
            {
                if (importDate != value)
                {
                    importDate = value;
                    RaisePropertyChanged(() => ImportDate);
                }
            }
        }

        public string InputFilename
        {
            get { return inputFilename; }
            set
            {
                if (inputFilename != value)
                {
                    inputFilename = value;
                    RaisePropertyChanged(() => InputFilename);
                }
            }
        }

        public int AnalysisDayNumber
        {
            get { return DataAnalyzeZedGraph.analysisDayNumber; }
        }

        #region 接口属性======================
        public string DetailViewName { get { return "AsSmaShuJuWeiHuView"; } }
        public string DetailViewModelName { get { return "AsSmaShuJuWeiHuViewModel"; } }
        #endregion 接口属性===================
        /// <summary>
        /// Shows the same MinCyq and MaxCyq bounds that ImportDetails uses to decide which results
        /// are saved.
        /// </summary>
        public string CyqInterval { get { return CalculateService.MinCyq.ToString() + "-" + CalculateService.MaxCyq.ToString(); } }

        #region 多项选中功能
        /// <summary>
        /// SelectCount is the number of selected rows on the current page, and IsAllSelected is
        /// true only when that page is non-empty and every row is selected; the argument is not
        /// used.
        /// </summary>
        private void SelectItemExecute(string mainItemView)
        {
            this.SelectCount = Tasks.Count(i => i.IsSelected == true);
            if (this.SelectCount == 0)
            {
                this.IsAllSelected = false;
                return;
            }
            foreach (var t in Tasks)
            {
                if (t.IsSelected == false)
                {
                    this.IsAllSelected = false;
                    return;
                }
            }
            this.IsAllSelected = true;
        }

        private void SelectItemExecute()
        {
            SelectItemExecute(MainView);
        }

        /// <summary>
        /// Checking select-all first records the ids that were already selected, then selects every
        /// row; unchecking deselects only rows not recorded. Example: with rows 1, 2 and 3 and only
        /// row 2 selected, checking selects all three, and unchecking leaves row 2 selected.
        /// </summary>
        private void SelectAllItemExecute()
        {
            if (this.IsAllSelected)
            {
                this.OldSelected.Clear();
                foreach (var m in Tasks)
                {
                    if (m.IsSelected == true && !this.OldSelected.ContainsKey(m.GetId))
                    {
                        this.OldSelected.Add(m.GetId, m.IsSelected);
                    }
                    m.IsSelected = true;
                }
            }
            else if (this.IsAllSelected == false)
            {
                foreach (var m in Tasks)
                {
                    if (!this.OldSelected.ContainsKey(m.GetId))
                    {
                        m.IsSelected = false;
                    }
                }
            }
            this.SelectCount = Tasks.Count(i => i.IsSelected == true);
        }

        /// <summary>
        /// Clears the selection of every row on the page; SetPosts calls this after each reload.
        /// </summary>
        private void SelectAllNotItemExecute()
        {
            foreach (var m in Tasks)
            {
                m.IsSelected = false;
            }
            this.IsAllSelected = false;

            this.SelectCount = Tasks.Count(i => i.IsSelected == true);
        }

        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged.
        /// </summary>
        public long SelectCount
        {
            get { return selectCount; }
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
        #endregion

        #region 下一页
        /// <summary>
        /// 设置一页显示的数据量
        /// </summary>
        public long PageCount
        {
            // A change reloads the list and returns to page 1.
            get { return pageCount; }
            set
            {
                if (pageCount != value)
                {
                    this.pageCount = value;
                    RaisePropertyChanged(() => PageCount);
                    this.GetPosts(MainView);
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
                    this.totalPage = value;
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
                    this.currentPage = value;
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
                    this.currentStart = value;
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
                    this.currentEnd = value;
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
                    this.taskCount = value;
                    RaisePropertyChanged(() => TaskCount);
                }
            }
        }

        /// <summary>
        /// Moves forward only when a later page exists. The new start follows the current page, and
        /// the end is capped at TaskCount: with 250 rows at 100 per page, going from page 2 gives
        /// rows 201 to 250.
        /// </summary>
        private void Next()
        {
            if (this.CurrentPage < this.TotalPage)
            {
                this.CurrentStart = (this.CurrentPage) * this.PageCount + 1;
                this.CurrentEnd = this.CurrentStart + this.PageCount - 1 > this.TaskCount ? this.TaskCount : this.CurrentStart + this.PageCount - 1;
                this.CurrentPage++;

                Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }

        /// <summary>
        /// Jumps to the last page; its end is TaskCount. With no rows TotalPage is 0, which gives
        /// start 1, end 0 and a fetch of 0 rows.
        /// </summary>
        private void Last()
        {
            this.CurrentPage = this.TotalPage;
            this.CurrentStart = this.TotalPage > 1 ? (this.CurrentPage - 1) * this.PageCount + 1 : 1;
            this.CurrentEnd = this.TaskCount;

            Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        /// <summary>
        /// The new end is one before the old start and the start is recomputed from the new page;
        /// from rows 201 to 250 this gives 101 to 200.
        /// </summary>
        private void Prev()
        {
            if (this.CurrentPage > 1)
            {
                this.CurrentPage--;

                this.CurrentEnd = this.CurrentStart - 1;
                this.CurrentStart = (this.CurrentPage - 1) * this.PageCount + 1;
                Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }

        }

        /// <summary>
        /// Same bounds as SetPosts, but without recounting rows or clearing the selection.
        /// </summary>
        private void First()
        {
            this.CurrentPage = 1;
            this.CurrentStart = 1;
            this.CurrentEnd = PageCount > this.TaskCount ? this.TaskCount : this.PageCount;

            Tasks = this.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        /// <summary>
        /// Setting PageCount reloads when the size changes, and the explicit GetPosts reloads
        /// again, so a changed size queries twice.
        /// </summary>
        private void CurrentCount(object quantity)
        {
            this.PageCount = Convert.ToInt32(quantity);

            this.GetPosts(MainView);
        }
        #endregion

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

        public ICommand NextCommand
        {
            get { return this.nextCommand; }
        }
        public ICommand LastCommand
        {
            get { return this.lastCommand; }
        }
        public ICommand FirstCommand
        {
            get { return this.firstCommand; }
        }
        public ICommand PrevCommand
        {
            get { return this.prevCommand; }
        }
        public ICommand PageCountCommand
        {
            get { return this.pageCountCommand; }
        }
        public ICommand PlusCommand { get; private set; }
        public ICommand ReduceCommand { get; private set; }
        #region 页头信息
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
        #endregion

        /// <summary>
        /// This key filters MainViewEvent in GetPosts and picks this view's menu entry in the
        /// constructor.
        /// </summary>
        public string MainView { get { return "SmaShuJuWeiHuView"; } }

        public ICommand ImportDetailsCommand
        {
            get { return importDetailsCommand; }
        }

        public ICommand PreviousDayCommand
        {
            get { return previousDayCommand; }
        }

        public ICommand NextDayCommand
        {
            get { return nextDayCommand; }
        }

        public ICommand TechnologyAnalyzeCommand
        {
            get { return technologyAnalyzeCommand; }
        }

        public ICommand BasicAnalyzeCommand
        {
            get { return basicAnalyzeCommand; }
        }

        public ICommand CheckCommand
        {
            get { return checkCommand; }
        }
    }
}
