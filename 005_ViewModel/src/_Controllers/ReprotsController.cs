/*
 * Manages print previews. PrintCommand takes an id, a report definition name and the report view
 * and view-model names, stores the names in ReportInfo and calls StartDetail. StartDetail ensures
 * the ReportsView host in PrintRegion and clears ReportRegion of every existing view, so only one
 * report composite stays open. It then adds and activates a new composite whose print command
 * joins the CommandProxy print composites. Closing that composite unregisters its commands and
 * removes the host once ReportRegion is empty.
 */
using ViewModel.ReportRegion;
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

namespace ViewModel._Controllers
{
    ///<summary>
    /// 报表详细视图的调度
    ///</summary>
    [Export(typeof(IReprotsController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ReprotsController : IReprotsController
    {
        private IRegionManager _regionManager;
        private readonly CommandProxy commandProxy;

        [ImportingConstructor]
        public ReprotsController(IRegionManager regionManager, CommandProxy commandProxy)
        {
            if (commandProxy == null) throw new ArgumentNullException("commandProxy");
            _regionManager = regionManager;
            this.commandProxy = commandProxy;
            PrintCommand = new DelegateCommand<Object>(OnPrintExecuted);
            // The vote-only command does nothing when run; it only adds a true CanExecute vote to
            // PrintAllDetailsCommand.
            PrintAllVoteOnlyCommand = new DelegateCommand(() => { }, PrintAllCanExecute);//点击完成所有细单
            // Kept in step with ReportRegion: a composite is added here when it is registered and
            // removed when it is closed or replaced.
            ReportModels = new List<IReportCompositeViewModel>();
            commandProxy.PrintAllDetailsCommand.RegisterCommand(PrintAllVoteOnlyCommand);
        }

        #region 打印和预览

        /// <summary>
        /// Expects id, report definition name, report view name and report view model name; the
        /// definition name travels as the TransactionInfo's view name. E.g. {"5", r, v, m} prints
        /// id 5.
        /// </summary>
        public void OnPrintExecuted(Object Id_HeaderInfoIsSelfViewName_DetailViewName)
        {
            IList<string> list = ( IList<string>)Id_HeaderInfoIsSelfViewName_DetailViewName;
            int Id = int.Parse(list[0]);
            string RdlcName = list[1];
            ReportInfo.reprotViewName = list[2];
            ReportInfo.reprotViewModelName = list[3];
            StartDetail(TransactionType.打印, RdlcName, Id);
        }

        protected virtual bool PrintAllCanExecute()
        {
            return true;
        }

        /// <summary>
        /// A new composite is built on every call, even for an id that is already shown, because
        /// the old views are cleared below.
        /// </summary>
        protected virtual void StartDetail(TransactionType transactionType, string RdlcName, int id = 0)
        {
            ShowDetailsView();
            IRegion reportsRegion = _regionManager.Regions["ReportRegion"];
            IReportCompositeViewModel reportCompositeViewModel = ServiceLocator.Current.GetInstance<IReportCompositeViewModel>();
            reportCompositeViewModel.TransactionInfo = new TransactionInfo(id, transactionType, RdlcName);
            // Runs only for the composite built in this call; it unregisters both print
            // registrations and removes the host when no report is left.
            reportCompositeViewModel.CloseViewRequested += (e, ex) =>
            {
                ReportModels.Remove(reportCompositeViewModel);
                commandProxy.PrintAllDetailsCommand.UnregisterCommand(reportCompositeViewModel.PrintCommand);
                commandProxy.PrintDetailCommand.UnregisterCommand(reportCompositeViewModel.PrintCommand);
                reportsRegion.Remove(reportCompositeViewModel);
                if (reportsRegion.Views.Count() == 0)
                {
                    RemoveDetailsView();
                }

            };
            // The close handler of the views removed here never runs, so their print commands
            // are unregistered from the print composites here.
            foreach (var item in reportsRegion.Views.ToList())
            {
                if (item != null)
                {
                    var oldModel = item as IReportCompositeViewModel;
                    if (oldModel != null)
                    {
                        ReportModels.Remove(oldModel);
                        commandProxy.PrintAllDetailsCommand.UnregisterCommand(oldModel.PrintCommand);
                        commandProxy.PrintDetailCommand.UnregisterCommand(oldModel.PrintCommand);
                    }
                    // Views that are not report composites are removed as well, with nothing to
                    // unregister.
                    reportsRegion.Remove(item);
                }
            }
            // Added and registered only after the clear, so the loop never unregisters the new
            // composite's own print command.
            reportsRegion.Add(reportCompositeViewModel);
            ReportModels.Add(reportCompositeViewModel);
            commandProxy.PrintAllDetailsCommand.RegisterCommand(reportCompositeViewModel.PrintCommand);
            commandProxy.PrintDetailCommand.RegisterCommand(reportCompositeViewModel.PrintCommand);
            reportsRegion.Activate(reportCompositeViewModel);
        }

        /// <summary>
        /// Removes the ReportsView host from PrintRegion, skipping the case where it is already
        /// gone.
        /// </summary>
        private void RemoveDetailsView()
        {
            IRegion reportsRegion = _regionManager.Regions["PrintRegion"];
            var detailsView = reportsRegion.GetView("ReportsView");
            if (detailsView != null)
            {
                reportsRegion.Remove(detailsView);
            }
        }

        /// <summary>
        /// The host is created on first use and reused afterwards; Activate brings it forward on
        /// each call.
        /// </summary>
        private void ShowDetailsView()
        {
            IRegion reportsRegion = _regionManager.Regions["PrintRegion"];
            var detailsView = reportsRegion.GetView("ReportsView");
            if (detailsView == null)
            {
                detailsView = ServiceLocator.Current.GetInstance<ViewModel.ReportRegion.IReportsView>();
                reportsRegion.Add(detailsView, "ReportsView");
            }
            reportsRegion.Activate(detailsView);
        }
        #endregion

        #region Properties
        public DelegateCommand<Object> PrintCommand { get; private set; }
        public DelegateCommand PrintAllVoteOnlyCommand { get; private set; }
        private List<IReportCompositeViewModel> ReportModels { get; set; }
        #endregion
    }

}
