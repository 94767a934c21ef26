/*
 * Turns toolbar clicks into actions. Each command is built once in the constructor and bound to a
 * private handler. A handler either closes the main window after confirmation, starts a new
 * process, or uses Prism region navigation. Help and the ShAnalysis command first fill a shared
 * detail view model with the region manager and event aggregator, then navigate RowDetailRegion to
 * that model's view. The analysis path reads DatabaseObject_ShAindex rows through GetPostForSql
 * and converts each into a DatabaseObject_StockCjdxDay. It hands the assembled
 * DatabaseObject_StockCjdx to the chart view model.
 */
using ViewModel.RowDetailRegion;
using ViewModel.ToolBarRegion;
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WcfClient;
using System.Diagnostics;

namespace ViewModel.ToolBarRegion
{
    ///<summary>
    /// 工具栏功能主控界面
    ///</summary>

    [Export(typeof(ToolBarViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ToolBarViewModel : CustomViewModelAction
    {
        /// <summary>
        /// Created once in the constructor and returned by the read-only properties below, so every
        /// binding gets the same command instance.
        /// </summary>
        private readonly ICommand showHelpViewCommand;
        private readonly ICommand exitCommand;
        private readonly ICommand aboutViewCommand;
        private readonly ICommand restartCommand;
        private readonly ICommand shAnalysisCommand;

        /// <summary>
        /// Imported by MEF and not null-checked; ShowHelp and CalculateSell call setters on them
        /// just before navigating.
        /// </summary>
        private readonly HelpDetailViewModel helpDetailViewModel;
        private readonly StockCjdxChartDetailViewModel stockChartDetailViewModel;

        /// <summary>
        /// Only regionManager and eventAggregator are checked; they are stored in _regionManager
        /// and _eventAggregator, which this class uses but does not declare.
        /// </summary>
        [ImportingConstructor]
        public ToolBarViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, HelpDetailViewModel helpDetailViewModel, StockCjdxChartDetailViewModel stockChartDetailViewModel)
        {
            if (regionManager == null) throw new ArgumentNullException("regionManager");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            this.helpDetailViewModel = helpDetailViewModel;
            this.stockChartDetailViewModel = stockChartDetailViewModel;
            // Only the help command is generic, so it receives the binding's CommandParameter as a
            // string.
            this.showHelpViewCommand = new DelegateCommand<string>(this.ShowHelp);
            this.exitCommand = new DelegateCommand(this.Exit);
            this.aboutViewCommand = new DelegateCommand(this.About);
            this.restartCommand = new DelegateCommand(this.Restart);
            // Exposed through ShAnalysisCommand, which is declared at the end of the class.
            this.shAnalysisCommand = new DelegateCommand(this.CalculateSell);
        }


        public ICommand ShowHelpCommand
        {
            get { return showHelpViewCommand; }
        }
        public ICommand ExitCommand
        {
            get { return exitCommand; }
        }
        public ICommand AboutViewCommand
        {
            get { return aboutViewCommand; }
        }
        public ICommand RestartCommand
        {
            get { return restartCommand; }
        }

        private void Exit()
        {
            // The window is closed only on OK; Cancel or dismissing the box leaves the application
            // running.
            if (ShowMessageHeader.ShowMessage("是否退出主程序?", MessageBoxButton.OKCancel, MessageBoxImage.Question, "提示信息", true) == MessageBoxResult.OK)
            {
                Application.Current.MainWindow.Close();
                return;
            }
        }
        private void About()
        {
            // Prism resolves the relative Uri against the view registered under the name
            // AboutView.
            _regionManager.RequestNavigate("SecondaryRegion", new Uri("/AboutView", UriKind.Relative));
        }


        private void CalculateSell()
        {
            // Builds the object in memory with a fixed code and name instead of loading a stock,
            // so the chart shows the index as if it were one stock.
            DatabaseObject_StockCjdx oDatabaseObject_StockCjdx = new DatabaseObject_StockCjdx();
            oDatabaseObject_StockCjdx.Code = "999999";
            oDatabaseObject_StockCjdx.Name = "上证指数";
            // Empty filter lists are passed; the values are taken in the dictionary's enumeration
            // order, and that order becomes the order of Days.
            List<DatabaseObject_ShAindex> list = DatabaseObject_ShAindex.GetPostForSql(new List<string>(), new List<string>()).Values.ToList();
            foreach (var shAindex in list)
            {
                DatabaseObject_StockCjdxDay oDatabaseObject_StockCjdxDay = new DatabaseObject_StockCjdxDay();
                oDatabaseObject_StockCjdxDay.RiQi = shAindex.RiQi;
                oDatabaseObject_StockCjdxDay.StockOpen = Convert.ToDecimal(shAindex.StockOpen);
                oDatabaseObject_StockCjdxDay.StockHigh = Convert.ToDecimal(shAindex.StockHigh);
                oDatabaseObject_StockCjdxDay.StockLow = Convert.ToDecimal(shAindex.StockLow);
                oDatabaseObject_StockCjdxDay.StockClose = Convert.ToDecimal(shAindex.StockClose);
                // The previous close is recovered from close and percent change: close * 100 /
                // (change + 100); e.g. close 3300 with change 10 gives 330000 / 110 = 3000. A
                // change of -100 divides by zero, giving a non-finite double that
                // Convert.ToDecimal rejects with OverflowException.
                oDatabaseObject_StockCjdxDay.StockBeforeClose = Convert.ToDecimal((shAindex.StockClose * 100d) / (shAindex.StockQuotesChange + 100d));
                oDatabaseObject_StockCjdxDay.StockVolume = shAindex.StockVolume;
                oDatabaseObject_StockCjdxDay.StockAmount = Convert.ToDecimal(shAindex.StockAmount);
                oDatabaseObject_StockCjdx.Days.Add(oDatabaseObject_StockCjdxDay);
            }
            // LastOrDefault returns null when there are no rows, so the currency is only set when rows exist.
            if (list.Count > 0)
                oDatabaseObject_StockCjdx.Currency = list.LastOrDefault().StockCurrency;
            // The chart view model is filled before navigation so the view has its data when it is
            // shown.
            stockChartDetailViewModel.SetSellInfo(_regionManager, _eventAggregator, oDatabaseObject_StockCjdx);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/StockCjdxChartDetailView", UriKind.Relative));
        }

        private void Restart()
        {

            // NetWork.Dispose(true) runs before a second copy of the same executable starts; the
            // main window is closed after that, so both processes exist for a moment.
            NetWork.Dispose(true);
            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.MainWindow.Close();
        }

        private void ShowHelp(String Address)
        {
            // The help view model gets the region manager and aggregator before RowDetailRegion
            // navigates to its view.
            helpDetailViewModel.SetFpInfo(_regionManager, _eventAggregator);
            _regionManager.RequestNavigate("RowDetailRegion", new Uri("/HelpDetailView", UriKind.Relative));
        }


        /// <summary>
        /// Always Visible, so the restart button bound to this is never hidden.
        /// </summary>
        public Visibility RestartButtonDisplay
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public ICommand ShAnalysisCommand
        {
            get { return shAnalysisCommand; }
        }

    }
}
