/*
 * Backs a MEF-exported detail view that edits one workplan order record through a form processor,
 * wiring save, delete, submit, reset, annex, print and close commands to it. Setting
 * TransactionInfo calls SetFormValue, which builds a new Fp from the transaction's Id and main
 * view and refreshes the attachment count; successful save, submit and reset reload the form the
 * same way. Submit moves the task one step along S, L, D, F, stamping the current user and time
 * for that step. On reaching F it may create a rework order and mark the logged-in workplan task
 * F. Cancel and Delete hand control back to an overview view through event-aggregator events and
 * region removal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System.Windows;
using WcfClient;
using Model;
using Model.FormProcessors;
using Model.DatabaseObjects;
using ViewModel._Controllers;
using System.Collections.ObjectModel;
using ViewModel.RowDetailRegion;
using ViewModel.Handlers;

namespace ViewModel.DetailsRegion
{
    /// <summary>
    /// NonShared creation gives every import its own instance, so each open form has its own Fp and
    /// transaction state.
    /// </summary>
    [Export("AsRiChangGongZuoPaiGongDanViewModel", typeof(IDetailContentsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AsRiChangGongZuoPaiGongDanViewModel : CustomViewModelAction, IDetailContentsViewModel
    {
        /// <summary>
        /// Supplies the Id and SelfMainView that SetFormValue uses to build Fp; Save and Submit
        /// write the processed task's Id back into it.
        /// </summary>
        private TransactionInfo transactionInfo;
        private FormProcessor_TaskWorkplanPaiGongDan fp;
        private IReprotsController _reportsController;
        private readonly TaskAnnexDetailViewModel taskAnnexDetailViewModel;
        /// <summary>
        /// Backing value for AnnexCount; it is 0 until a saved task with attachments is loaded.
        /// </summary>
        private int annexCount;

        public event EventHandler CloseViewRequested = delegate {};
        /// <summary>
        /// Starts in the same format the AnnexCount setter produces for a count of zero.
        /// </summary>
        string annexButtonText = "附件:0";

        [ImportingConstructor]
        public AsRiChangGongZuoPaiGongDanViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IReprotsController reportsController, TaskAnnexDetailViewModel taskAnnexDetailViewModel)
        {
            // All four dependencies are required, so a null one fails construction at once rather
            // than at the first command.
            if (regionManager == null) { throw new ArgumentNullException("regionManager"); }
            if (eventAggregator == null) { throw new ArgumentNullException("eventAggregator"); }
            if (reportsController == null) { throw new ArgumentNullException("reportsController"); }
            if (taskAnnexDetailViewModel == null) { throw new ArgumentNullException("taskAnnexDetailViewModel"); }

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._reportsController = reportsController;

            // An empty TransactionInfo lets TransactionType be read before the host assigns one,
            // but Fp stays null until the TransactionInfo setter runs SetFormValue; CanSubmit
            // allows for that, while Save, Delete, Annex and Reset read Fp directly.
            transactionInfo = new TransactionInfo();
            SaveCommand = new DelegateCommand<object>(Save);
            DeleteCommand = new DelegateCommand<object>(Delete);
            // Submit is the only command with a can-execute predicate; SetFormValue raises
            // RaiseCanExecuteChanged so the button re-evaluates against each new Fp.
            SubmitCommand = new DelegateCommand<object>(Submit, CanSubmit);
            // Print is the reports controller's own command instance, not a handler of this class.
            PrintCommand = reportsController.PrintCommand;
            CancelCommand = new DelegateCommand<object>(Cancel);
            AnnexCommand = new DelegateCommand<object>(Annex);
            this.taskAnnexDetailViewModel = taskAnnexDetailViewModel;

            // Plus, Reduce, ZoomPercent and DocumentPageInfo come from CustomViewModelAction, not
            // from this class.
            PlusCommand = new DelegateCommand<object>(Plus);
            ReduceCommand = new DelegateCommand<object>(Reduce);

            ResetCommand = new DelegateCommand<object>(Reset);

            DocumentPageInfo = new DocumentPageInfo(ZoomPercent);
        }

        public DelegateCommand<object> PlusCommand { get; private set; }
        public DelegateCommand<object> ReduceCommand { get; private set; }
        public DelegateCommand<object> SubmitCommand { get; private set; }
        public DelegateCommand<object> PrintCommand { get; private set; }
        public DelegateCommand<object> CancelCommand { get; private set; }
        public DelegateCommand<object> SaveCommand { get; private set; }
        public DelegateCommand<object> DeleteCommand { get; private set; }
        public DelegateCommand<object> AnnexCommand { get; private set; }

        public DelegateCommand<object> ResetCommand { get; private set; }

        /// <summary>
        /// Sends a saved task back to status S after a Yes answer; for an unsaved task it returns
        /// without any message.
        /// </summary>
        private void Reset(object obj)
        {
            if (!(Fp.Task as DatabaseObject).isSaved()) { return; }

            if (ShowMessageHeader.ShowMessage("重置提交状态，经办人重新填写内容？", MessageBoxButton.YesNo, MessageBoxImage.Information, "提示信息") != MessageBoxResult.Yes)
                return;

            Fp.Task.Status = "S";

            // The logged-in workplan task is touched only after this save succeeds: if it is saved
            // and at F it is moved back to L, so the plan is no longer finished once one of its
            // orders is reset.
            if ((Fp.Task as DatabaseObject).Save())
            {
                if ((_InitLoginDatabaseObjects.WorkplanTask as DatabaseObject).isSaved() && _InitLoginDatabaseObjects.WorkplanTask.Status == "F")
                {
                    _InitLoginDatabaseObjects.WorkplanTask.Status = "L";
                    (_InitLoginDatabaseObjects.WorkplanTask as DatabaseObject).Save();
                }

                // Reloads Fp by the unchanged transaction Id so the form shows the reset status.
                SetFormValue();
                MessageBox.Show("提示信息：操作成功");
            }
        }

        /// <summary>
        /// False while no Fp exists; otherwise the processor's own notError() result decides.
        /// </summary>
        private bool CanSubmit(object parameter)
        {
            if (Fp == null) { return false; }
            return Fp.notError();
        }

        /// <summary>
        /// A direct call while the command is not executable throws InvalidOperationException
        /// instead of submitting.
        /// </summary>
        private void Submit(object parameter)
        {
            if (!CanSubmit(parameter))
            {
                throw new InvalidOperationException();
            }

            if (ShowMessageHeader.ShowMessage("是否提交？ 如果选“是”将无法修改表中本用户相关栏目。", MessageBoxButton.YesNo, MessageBoxImage.Information, "提示信息") != MessageBoxResult.Yes)
                return;

            if (ShowMessageHeader.ShowMessage("再次确认！ 如果选“是”将无法修改表中本用户相关栏目。", MessageBoxButton.YesNo, MessageBoxImage.Information, "提示信息") == MessageBoxResult.No)
                return;

            // Keeps the processor status from before the switch so the failure branch can put it
            // back.
            var encode_1 = Fp.Status;

            // Each known status stamps the current user and Unix timestamp into that step's fields
            // and advances one state: S to L fills Duser_id and Submitdate, L to D the
            // WanChengFuZeRen pair, D to F the KaoPingRen pair. Any other status changes nothing
            // but still goes through process().
            switch (Fp.Status)
            {
                case Workflow.S:
                    Fp.Task.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                    Fp.Task.Submitdate = UnixTimeConverter.CurrentTimeStamp;
                    Fp.Task.Status = Workflow.L;
                    break;
                case Workflow.L:
                    Fp.Task.WanChengFuZeRen = _InitLoginDatabaseObjects.Duser.GetId;
                    Fp.Task.WanChengFuZeRenSubmitdate = UnixTimeConverter.CurrentTimeStamp;
                    Fp.Task.Status = Workflow.D;
                    break;
                case Workflow.D:
                    Fp.Task.KaoPingRen = _InitLoginDatabaseObjects.Duser.GetId;
                    Fp.Task.KaoPingRenSubmitdate = UnixTimeConverter.CurrentTimeStamp;
                    Fp.Task.Status = Workflow.F;
                    break;
                default:
                    break;
            }

            // process() decides success; only then is the Id recorded and the F follow-up run.
            if (Fp.process())
            {
                // Storing the task's Id makes SetFormValue below reload the record that was just
                // processed.
                transactionInfo.Id = (Fp.Task as DatabaseObject).GetId;

                if (Fp.Task.Status == Workflow.F)
                {
                    // A finished order whose ZhengGai is 是 spawns a rework order under the same
                    // plan. It keeps the handler and title suffix, and the same handler becomes
                    // its completion owner.
                    if (Fp.Task.ZhengGai == BoolType.是.ToString())
                    {
                        // Copies the plan link and both handler ids from the finished order; fp is
                        // the backing field of Fp, so both name the same processor.
                        var newPaiGongDan = new DatabaseObject_TaskWorkplanPaiGongDan()
                        {
                            Task_id = fp.Task.Task_id,
                            Duser_id = fp.Task.Duser_id,
                            DuserId = fp.Task.DuserId,
                        };
                        newPaiGongDan.WanChengFuZeRen = newPaiGongDan.DuserId;
                        newPaiGongDan.Title = fp.Task.Title + " (整改)";
                        // Content and date range carry over unchanged; every other field of the
                        // new order is left as the new object sets it.
                        newPaiGongDan.Content = fp.Task.Content;
                        newPaiGongDan.StartDate = fp.Task.StartDate;
                        newPaiGongDan.StopDate = fp.Task.StopDate;
                        (newPaiGongDan as DatabaseObject).Save();
                    }


                    // Counts orders of the same plan whose status is not F, with the conditions
                    // built as SQL text from Task_id. Zero means every order is finished and the
                    // logged-in workplan task is marked F; for example, three orders with this one
                    // just finished and the other two at F give 0, while a rework order saved
                    // above with a non-F status keeps the count at 1 or more.
                    if (DatabaseObject_TaskWorkplanPaiGongDan.GetPostForSql(new List<string> { "task_workplan_paigongdan.task_id =" + Fp.Task.Task_id.ToString(),"task_workplan_paigongdan.status !='F'"}).ToList().Count == 0)
                    {
                        _InitLoginDatabaseObjects.WorkplanTask.Status = Workflow.F;
                        (_InitLoginDatabaseObjects.WorkplanTask as DatabaseObject).Save();
                    }
                }

                // Only when a rework order was generated above. It publishes this view's main view
                // so the list refreshes and shows the generated rework order.
                if (Fp.Task.Status == Workflow.F && Fp.Task.ZhengGai == BoolType.是.ToString())
                {
                    MessageBox.Show("已按当前办事人自动生成‘日常工作派工单’- 整改");
                    var finishView = _eventAggregator.GetEvent<MainViewEvent>();
                    finishView.Publish(transactionInfo.SelfMainView);
                }
                else
                {
                    // Plain success path, which includes reaching F without a rework order.
                    ShowMessageHeader.ShowMessage("操作成功", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息");
                }

                // Runs after either message so status, commands and attachment count reflect the
                // saved task.
                SetFormValue();
            }
            else
            {
                // Only Fp.Status is restored; fields set on Fp.Task in the switch stay there until
                // the next SetFormValue replaces Fp.
                Fp.Status = encode_1;
                ShowMessageHeader.ShowMessage("操作有误", MessageBoxButton.OK, MessageBoxImage.Error, "提示信息");
            }
        }

        /// <summary>
        /// Processes the form without changing its status; on success the record is reloaded by Id,
        /// on failure an error box appears and Fp is kept.
        /// </summary>
        private void Save(object parameter)
        {
            if (Fp.process())
            {
                transactionInfo.Id = (Fp.Task as DatabaseObject).GetId;
                SetFormValue();
            }
            else
            {
                ShowMessageHeader.ShowMessage("操作有误", MessageBoxButton.OK, MessageBoxImage.Error, "提示信息");
            }
        }
        private void Delete(object parameter)
        {
            // Deletion is limited to saved tasks still at S or L; any other case does nothing and
            // shows no message.
            if ((Fp.Task as DatabaseObject).isSaved() && (Fp.Task.Status == Workflow.S || Fp.Task.Status == Workflow.L))
            {
                if (ShowMessageHeader.ShowMessage("是否删除当前记录？", MessageBoxButton.YesNo, MessageBoxImage.Warning, "提示信息") == MessageBoxResult.Yes)
                {
                    if ((Fp.Task as DatabaseObject).delete())
                    {
                        // Closes the view the same way CancelCommand does once the record is gone.
                        Cancel(true);
                    }
                }
            }
        }
        /// <summary>
        /// Opens the attachment editor in RowDetailRegion, but only for a task that already has an
        /// Id.
        /// </summary>
        private void Annex(object parameter)
        {
            if ((Fp.Task as DatabaseObject).isSaved())
            {
                // The last argument is the edit flag: false when Fp.Errors contains either of the
                // two listed messages, true otherwise.
                taskAnnexDetailViewModel.SetFpInfo(_regionManager, _eventAggregator, (Fp.Task as DatabaseObject).GetId, (Fp.SelfMenu as DatabaseObject).GetId, !(Fp.Errors.Contains("已完成") || Fp.Errors.Contains("角色校验未通过")));
                // When the annex view raises UpdateViewRequested, its list replaces Fp.Task.Annexs
                // and AnnexCount follows, which also refreshes the button text.
                taskAnnexDetailViewModel.UpdateViewRequested += (s, e) =>
                {
                    Fp.Task.Annexs = new ObservableCollection<DatabaseObject_TaskAnnex>(e.Annexs);
                    AnnexCount = Fp.Task.Annexs.Count;
                };
                _regionManager.RequestNavigate("RowDetailRegion", new Uri("/TaskAnnexDetailView", UriKind.Relative));
            }
            else
            {
                MessageBox.Show("请先保存当前文书!");
            }
        }
        /// <summary>
        /// Publishes a fixed overview view name and raises CloseViewRequested first, then decides
        /// whether this form's main item should also be removed.
        /// </summary>
        public void Cancel(object parameter)
        {
            var finishView = _eventAggregator.GetEvent<MainViewEvent>();
            finishView.Publish("RiChangGongZuoZongLanView");
            this.CloseViewRequested(this, EventArgs.Empty);

            var detailView = true;
            try
            {
                // Scans DetailsRegion for another view with the same SelfMainView; a match means
                // that main item still has a detail open and is kept. Any exception from the
                // lookup or the cast is swallowed, leaving detailView at the value reached so far.
                var detailRegionsViews = _regionManager.Regions["DetailsRegion"].Views;
                if (detailRegionsViews.Count() > 0)
                {
                    foreach (var detailRegionsView in detailRegionsViews)
                    {
                        if ((detailRegionsView as IDetailCompositeViewModel).TransactionInfo.SelfMainView == this.TransactionInfo.SelfMainView)
                        {
                            detailView = false;
                        }
                    }
                }
            }
            catch
            {

            }

            // With no match, the main item is removed and the menu entry with that name is
            // selected by publishing its MainView.
            if (detailView)
            {
                RemoveMainItemView(transactionInfo.SelfMainView, false);

                var view_2 = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == "日常工作总览")
                                                                  .ToList()
                                                                  .getOneMenu();
                var shebeiMainView = _eventAggregator.GetEvent<MainViewSelectedEvent>();
                shebeiMainView.Publish(view_2.MainView);
            }
        }
        /// <summary>
        /// Raises a change on every set, even for an equal value, then rebuilds the label; for
        /// example 3 gives 附件:3.
        /// </summary>
        public int AnnexCount
        {
            get { return annexCount; }
            set
            {
                annexCount = value;
                RaisePropertyChanged(() => AnnexCount);
                AnnexButtonText = "附件:" + annexCount;
            }
        }
        /// <summary>
        /// Notifies only when the text actually changes.
        /// </summary>
        public string AnnexButtonText
        {
            get { return annexButtonText; }
            set
            {
                if (annexButtonText != value)
                {
                    annexButtonText = value;
                    RaisePropertyChanged(() => AnnexButtonText);
                }
            }
        }

        #region implement IDetailViewModel of CompositeViewModel
        /// <summary>
        /// Assigning it reloads the whole form through SetFormValue; the change notice raised is
        /// for TransactionType, which reads from this object.
        /// </summary>
        public TransactionInfo TransactionInfo
        {
            get { return transactionInfo; }
            set
            {
                transactionInfo = value;
                RaisePropertyChanged(() => this.TransactionType);
                SetFormValue();
            }
        }
        #endregion
        #region implement IDetailViewModel of ActionViewModel
        /// <summary>
        /// Reads and writes through transactionInfo, so it follows whichever TransactionInfo was
        /// assigned last.
        /// </summary>
        public TransactionType TransactionType
        {
            get { return transactionInfo.TransactionType; }
            set
            {
                if (transactionInfo.TransactionType != value)
                {
                    transactionInfo.TransactionType = value;
                    RaisePropertyChanged(() => this.TransactionType);
                }
            }
        }
        #endregion

        /// <summary>
        /// Fixed names of the report view, report view model and RDLC file this form exposes.
        /// </summary>
        public string ReportViewName { get { return "AsReportView"; } }
        public string ReportViewModelName { get { return "AsWorkplanPaiGongDanViewModel"; } }

        public string RdlcName { get { return "Report.WorkplanPaiGongDan.rdlc"; } }

        /// <summary>
        /// Compares references, and SetFormValue always passes a new processor, so each reload
        /// notifies bindings.
        /// </summary>
        public FormProcessor_TaskWorkplanPaiGongDan Fp
        {
            get { return fp; }
            set
            {
                if (fp != value)
                {
                    fp = value;
                    RaisePropertyChanged(() => Fp);
                }
            }
        }


        /// <summary>
        /// Order matters: Fp is replaced before RaiseCanExecuteChanged so CanSubmit sees the new
        /// processor, and AnnexCount then reads that processor's task.
        /// </summary>
        private void SetFormValue()
        {
            Fp = new FormProcessor_TaskWorkplanPaiGongDan(
                _eventAggregator, DeleteCommand, SubmitCommand, SaveCommand, PrintCommand, transactionInfo.Id, transactionInfo.SelfMainView);
            SubmitCommand.RaiseCanExecuteChanged();
            // Unsaved tasks show 0 attachments without reading Annexs.
            if ((Fp.Task as DatabaseObject).isSaved())
            {
                AnnexCount = Fp.Task.Annexs.Count;
            }
            else
            {
                AnnexCount = 0;
            }
        }

        /// <summary>
        /// Delegates to Fp, so it expects the form to have been loaded.
        /// </summary>
        public bool IsEdit()
        {
            return Fp.IsEdit;
        }
    }
}
