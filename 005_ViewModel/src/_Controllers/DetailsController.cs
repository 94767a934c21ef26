/*
 * Manages the detail editing area. The Add and Edit commands take a string list from the view,
 * store the detail view and view-model names in DetailInfo, and call StartDetail. StartDetail
 * makes sure the DetailsView host exists in ActionRegion. It then adds one
 * DetailCompositeViewModel to DetailsRegion for each distinct transaction. Each new composite's
 * submit, save, delete and cancel commands are registered with the CommandProxy composite
 * commands. A close request undoes this and drops the host when DetailsRegion becomes empty. The
 * controller also registers its own vote-only commands in the submit-, save- and delete-all
 * composites.
 */
using ViewModel.DetailsRegion;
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
    /// 详细视图的调度
    ///</summary>
    [Export(typeof(IDetailsController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DetailsController : IDetailsController
    {
        /// <summary>
        /// Not null-checked; a null manager fails only when StartDetail or a view helper first
        /// reads Regions.
        /// </summary>
        private IRegionManager _regionManager;
        private readonly CommandProxy commandProxy;

        [ImportingConstructor]
        public DetailsController(IRegionManager regionManager, CommandProxy commandProxy)
        {
            if (commandProxy == null) throw new ArgumentNullException("commandProxy");
            _regionManager = regionManager;
            this.commandProxy = commandProxy;
            AddCommand = new DelegateCommand<Object>(OnAddExecuted);
            EditCommand = new DelegateCommand<Object>(OnEditExecuted);
            // The vote-only commands do nothing when executed. They add a CanExecute vote to the
            // composite, which can execute only if every registered command can, so overriding the
            // CanExecute methods below blocks the all-details command.
            SubmitAllVoteOnlyCommand = new DelegateCommand(() => { }, SubmitAllCanExecute);//待审核的单据，点击完成所有细单
            commandProxy.SubmitAllDetailsCommand.RegisterCommand(SubmitAllVoteOnlyCommand);
            SaveAllVoteOnlyCommand = new DelegateCommand(() => { }, SaveAllCanExecute);//点击完成所有细单
            commandProxy.SaveAllDetailsCommand.RegisterCommand(SaveAllVoteOnlyCommand);
            DeleteAllVoteOnlyCommand = new DelegateCommand(() => { }, DeleteAllCanExecute);//点击完成所有细单
            commandProxy.DeleteAllDetailsCommand.RegisterCommand(DeleteAllVoteOnlyCommand);
        }

        #region 新增和修改大单据（有细单）
        /// <summary>
        /// Expects a list of at least three strings: header view, detail view name, detail view
        /// model name. Another argument type throws InvalidCastException, and too few items throw
        /// an index exception. DetailInfo's static values are overwritten on every call.
        /// </summary>
        public void OnAddExecuted(Object HeaderInfoIsSelfMainView_DetailViewName)
        {
            IList<string> list = (IList<string>)HeaderInfoIsSelfMainView_DetailViewName;
            string HeaderInfoIsSelfMainView = list[0];
            DetailInfo.detailViewName = list[1];
            DetailInfo.detailViewModelName = list[2];
            StartDetail(TransactionType.正在新增, HeaderInfoIsSelfMainView);

        }
        /// <summary>
        /// Expects id, header view, detail view name and detail view model name, plus an optional
        /// second id. Non-numeric ids make int.Parse throw FormatException. E.g. {"12", h, v, m,
        /// "3"} edits id 12 with otherId 3, and without the fifth item otherId stays 0.
        /// </summary>
        public void OnEditExecuted(Object Id_HeaderInfoIsSelfMainView_DetailViewName)
        {
            IList<string> list = (IList<string>)Id_HeaderInfoIsSelfMainView_DetailViewName;
            int Id = int.Parse(list[0]);
            string HeaderInfoIsSelfMainView = list[1];
            DetailInfo.detailViewName = list[2];
            DetailInfo.detailViewModelName = list[3];
            int otherId = 0;
            if (list.Count > 4)
            {
                otherId = int.Parse(list[4]);
            }
            StartDetail(TransactionType.正在修改, HeaderInfoIsSelfMainView, Id, otherId);

        }

        /// <summary>
        /// Virtual hooks for the vote-only commands; each returns true here, so the controller
        /// never blocks the composites.
        /// </summary>
        protected virtual bool SubmitAllCanExecute()
        {
            return true;
        }
        protected virtual bool SaveAllCanExecute()
        {
            return true;
        }
        protected virtual bool DeleteAllCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Open details are identified by the key Id-SelfMainView-TransactionType-OtherId. E.g. id
        /// 12 from view M with otherId 3 gives "12-M-&lt;type&gt;-3". For a new record, id and
        /// otherId default to 0.
        /// </summary>
        protected virtual void StartDetail(TransactionType transactionType, string SelfMainView, int id = 0, int otherId = 0)
        {
            // The host in ActionRegion is shown and activated on every call, even when the
            // requested detail is already open.
            ShowDetailsView(SelfMainView);
            IRegion detailsRegion = _regionManager.Regions["DetailsRegion"];
            // Rebuilt from the region's current views on each call. It is captured by the close
            // handler of any composite created in this call.
            Dictionary<String, IDetailCompositeViewModel> DetailModels = new Dictionary<String, IDetailCompositeViewModel>();
            // Every view is cast to DetailCompositeViewModel, so any other view type in
            // DetailsRegion throws InvalidCastException. Two views with the same key make Add
            // throw ArgumentException.
            foreach (DetailCompositeViewModel item in detailsRegion.Views)
            {
                DetailModels.Add(item.TransactionInfo.Id + "-" + item.TransactionInfo.SelfMainView + "-" + item.TransactionInfo.TransactionType + "-" + item.TransactionInfo.OtherId, item);
            }
            TransactionInfo oTransactionInfo = new TransactionInfo(id, transactionType, SelfMainView, otherId);
            // Requesting a transaction that is already open changes nothing beyond activating the
            // host.
            if (!DetailModels.ContainsKey(oTransactionInfo.Id + "-" + oTransactionInfo.SelfMainView + "-" + oTransactionInfo.TransactionType + "-" + oTransactionInfo.OtherId))
            {
                var detailCompositeViewModel = ServiceLocator.Current.GetInstance<IDetailCompositeViewModel>();
                detailCompositeViewModel.TransactionInfo = oTransactionInfo;
                // Closing reverses everything done below: the dictionary entry, all eight command
                // registrations and the region entry. When the last composite leaves, the host
                // view is removed from ActionRegion too.
                detailCompositeViewModel.CloseViewRequested += (e, ex) =>
                {
                    if (DetailModels.ContainsKey(detailCompositeViewModel.TransactionInfo.Id + "-" + detailCompositeViewModel.TransactionInfo.SelfMainView + "-" + detailCompositeViewModel.TransactionInfo.TransactionType + "-" + detailCompositeViewModel.TransactionInfo.OtherId))
                    {
                        DetailModels.Remove(detailCompositeViewModel.TransactionInfo.Id + "-" + detailCompositeViewModel.TransactionInfo.SelfMainView + "-" + detailCompositeViewModel.TransactionInfo.TransactionType + "-" + detailCompositeViewModel.TransactionInfo.OtherId);
                    }
                    commandProxy.SubmitAllDetailsCommand.UnregisterCommand(detailCompositeViewModel.SubmitCommand);
                    commandProxy.SaveAllDetailsCommand.UnregisterCommand(detailCompositeViewModel.SaveCommand);
                    commandProxy.DeleteAllDetailsCommand.UnregisterCommand(detailCompositeViewModel.DeleteCommand);
                    commandProxy.CancelAllDetailsCommand.UnregisterCommand(detailCompositeViewModel.CancelCommand);
                    commandProxy.SubmitDetailCommand.UnregisterCommand(detailCompositeViewModel.SubmitCommand);
                    commandProxy.CancelDetailCommand.UnregisterCommand(detailCompositeViewModel.CancelCommand);
                    commandProxy.SaveDetailCommand.UnregisterCommand(detailCompositeViewModel.SaveCommand);
                    commandProxy.DeleteDetailCommand.UnregisterCommand(detailCompositeViewModel.DeleteCommand);
                    detailsRegion.Remove(detailCompositeViewModel);
                    if (detailsRegion.Views.Count() == 0)
                    {
                        RemoveDetailsView();
                    }

                };
                // Each command joins both an all-details composite and a single-detail composite.
                // The close handler must unregister the same eight, or the composites keep voting
                // with a closed view's commands.
                commandProxy.SubmitAllDetailsCommand.RegisterCommand(detailCompositeViewModel.SubmitCommand);
                commandProxy.SaveAllDetailsCommand.RegisterCommand(detailCompositeViewModel.SaveCommand);
                commandProxy.DeleteAllDetailsCommand.RegisterCommand(detailCompositeViewModel.DeleteCommand);
                commandProxy.CancelAllDetailsCommand.RegisterCommand(detailCompositeViewModel.CancelCommand);
                commandProxy.SubmitDetailCommand.RegisterCommand(detailCompositeViewModel.SubmitCommand);
                commandProxy.SaveDetailCommand.RegisterCommand(detailCompositeViewModel.SaveCommand);
                commandProxy.DeleteDetailCommand.RegisterCommand(detailCompositeViewModel.DeleteCommand);
                commandProxy.CancelDetailCommand.RegisterCommand(detailCompositeViewModel.CancelCommand);
                DetailModels.Add(detailCompositeViewModel.TransactionInfo.Id + "-" + detailCompositeViewModel.TransactionInfo.SelfMainView + "-" + detailCompositeViewModel.TransactionInfo.TransactionType + "-" + detailCompositeViewModel.TransactionInfo.OtherId, detailCompositeViewModel);
                detailsRegion.Add(detailCompositeViewModel);
                // Re-adding every composite in Id order rebuilds the region's order, e.g. ids 7,
                // 3, 12 end up as 3, 7, 12. OrderBy is stable, so equal ids keep dictionary order.
                foreach (var item in DetailModels.Values.OrderBy(group => group.TransactionInfo.Id))
                {
                    detailsRegion.Remove(item);
                    detailsRegion.Add(item);
                }

            }
        }

        /// <summary>
        /// Removes the DetailsView host from ActionRegion; GetView returns null when the host is
        /// absent, and that case is simply skipped.
        /// </summary>
        private void RemoveDetailsView()
        {
            IRegion detailsRegion = _regionManager.Regions["ActionRegion"];
            var detailsView = detailsRegion.GetView("DetailsView");
            if (detailsView != null)
            {
                detailsRegion.Remove(detailsView);
            }
        }



        /// <summary>
        /// MainView is set only when the host is created. Later calls with another SelfMainView
        /// keep the first value until the host is removed.
        /// </summary>
        private void ShowDetailsView(string SelfMainView)
        {
            IRegion detailsRegion = _regionManager.Regions["ActionRegion"];
            IDetailsView detailsView = detailsRegion.GetView("DetailsView") as IDetailsView;
            if (detailsView == null)
            {
                detailsView = ServiceLocator.Current.GetInstance<IDetailsView>();
                detailsView.MainView = SelfMainView;
                detailsRegion.Add(detailsView, "DetailsView");
            }
            detailsRegion.Activate(detailsView);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Created in the constructor; the private setters keep the bound instances fixed.
        /// </summary>
        public DelegateCommand<Object> AddCommand { get; private set; }
        public DelegateCommand<Object> EditCommand { get; private set; }
        public DelegateCommand SubmitAllVoteOnlyCommand { get; private set; }
        public DelegateCommand SaveAllVoteOnlyCommand { get; private set; }
        public DelegateCommand DeleteAllVoteOnlyCommand { get; private set; }


        #endregion
    }
}
