/*
 * Backs a MEF-exported detail view that edits one table-template record through a form processor,
 * with save, delete, submit, reset, annex, print and close commands. Setting TransactionInfo calls
 * SetFormValue, which builds a new Fp from the transaction's Id and main view and refreshes the
 * attachment count; successful save, submit and reset reload the same way. Submit only moves a
 * task from S to L, stamping the current user and time. Delete is refused while ShiWuTaiZhang or
 * GongZuoTaiZhang records still reference the template, and Cancel publishes this view's own main
 * view before raising CloseViewRequested.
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
using ViewModel.RowDetailRegion;
using ViewModel.Handlers;

namespace ViewModel.DetailsRegion
{
    /// <summary>
    /// NonShared creation gives each import its own instance and its own form state.
    /// </summary>
    [Export("AsTableTemplateViewModel", typeof(IDetailContentsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AsTableTemplateViewModel : CustomViewModelAction, IDetailContentsViewModel
    {
        /// <summary>
        /// Supplies Id and SelfMainView to SetFormValue; Save and Submit store the processed task's
        /// Id back into it.
        /// </summary>
        private TransactionInfo transactionInfo;
        private FormProcessor_TaskTableTemplate fp;
        private IReprotsController _reportsController;
        private readonly TaskAnnexDetailViewModel taskAnnexDetailViewModel;

        #region
        public event EventHandler CloseViewRequested = delegate { };
        /// <summary>
        /// Backing value for AnnexCount, kept in step with annexButtonText by the AnnexCount
        /// setter.
        /// </summary>
        private int annexCount;
        string annexButtonText = "附件:0";
        #endregion

        [ImportingConstructor]
        public AsTableTemplateViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IReprotsController reportsController, TaskAnnexDetailViewModel taskAnnexDetailViewModel)
        {
            // Every dependency is required, so a null one fails at construction.
            if (regionManager == null) { throw new ArgumentNullException("regionManager"); }
            if (eventAggregator == null) { throw new ArgumentNullException("eventAggregator"); }
            if (reportsController == null) { throw new ArgumentNullException("reportsController"); }
            if (taskAnnexDetailViewModel == null) { throw new ArgumentNullException("taskAnnexDetailViewModel"); }

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._reportsController = reportsController;

            // Fp stays null until TransactionInfo is assigned; CanSubmit checks for that, while
            // the other command handlers read Fp directly.
            transactionInfo = new TransactionInfo();
            SaveCommand = new DelegateCommand<object>(Save);
            DeleteCommand = new DelegateCommand<object>(Delete);
            // Submit is the only command with a can-execute predicate; SetFormValue re-raises it
            // after each reload.
            SubmitCommand = new DelegateCommand<object>(Submit, CanSubmit);
            PrintCommand = reportsController.PrintCommand;
            CancelCommand = new DelegateCommand<object>(Cancel);
            AnnexCommand = new DelegateCommand<object>(Annex);
            this.taskAnnexDetailViewModel = taskAnnexDetailViewModel;

            // The zoom commands and DocumentPageInfo rely on members inherited from
            // CustomViewModelAction.
            PlusCommand = new DelegateCommand<object>(Plus);
            ReduceCommand = new DelegateCommand<object>(Reduce);
            ResetCommand = new DelegateCommand<object>(Reset);
            DocumentPageInfo = new DocumentPageInfo(ZoomPercent);
        }


        /// <summary>
        /// False with no Fp; otherwise the processor's own notError() result.
        /// </summary>
        private bool CanSubmit(object parameter)
        {
            if (Fp == null) { return false; }
            return Fp.notError();
        }

        private void Submit(object parameter)
        {
            // Direct calls while not executable throw instead of submitting.
            if (!CanSubmit(parameter))
            {
                throw new InvalidOperationException();
            }

            if (ShowMessageHeader.ShowMessage("是否提交？ 如果选“是”将无法修改表中本用户相关栏目。", MessageBoxButton.YesNo, MessageBoxImage.Information, "提示信息") != MessageBoxResult.Yes)
                return;

            if(ShowMessageHeader.ShowMessage("再次确认！ 如果选“是”将无法修改表中本用户相关栏目。", MessageBoxButton.YesNo, MessageBoxImage.Information, "提示信息") == MessageBoxResult.No)
                return;

            // Saved so the processor status can be put back if process() fails.
            var encode_1 = Fp.Status;

            // Only S is handled: the current user and Unix time are stamped and the task moves to
            // L. Any other status reaches process() unchanged, so submitting again only processes
            // the form again.
            switch (Fp.Status)
            {
                case Workflow.S:
                    Fp.Task.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                    Fp.Task.Submitdate = UnixTimeConverter.CurrentTimeStamp;
                    Fp.Task.Status = Workflow.L;
                    break;
                default:
                    break;
            }

            // On success the Id is recorded and Fp rebuilt before the message, so the new
            // processor is already in place when the box appears.
            if (Fp.process())
            {
                transactionInfo.Id = (Fp.Task as DatabaseObject).GetId;
                SetFormValue();

                ShowMessageHeader.ShowMessage("操作成功", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息");
            }
            else
            {
                // Only Fp.Status is restored; Task fields set in the switch remain until the next
                // reload replaces Fp.
                Fp.Status = encode_1;
                ShowMessageHeader.ShowMessage("操作有误", MessageBoxButton.OK, MessageBoxImage.Error, "提示信息");
            }
        }

        /// <summary>
        /// Processes the form without a status change; on failure an error box appears and the
        /// current Fp is kept.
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
            // Only saved templates at S or L can be deleted; otherwise nothing happens and no
            // message is shown.
            if ((Fp.Task as DatabaseObject).isSaved() && (Fp.Task.Status == Workflow.S || Fp.Task.Status == Workflow.L))
            {
                if (ShowMessageHeader.ShowMessage("是否删除当前记录？", MessageBoxButton.YesNo, MessageBoxImage.Warning, "提示信息") == MessageBoxResult.Yes)
                {
                    // The template's table type picks which records to count by template_id; a
                    // count above zero shows a message and stops. A template of the first type
                    // with two such records gives 2, so deletion is refused; other table types
                    // skip the check.
                    if (Fp.Task.TableType == TableType.实物台账.ToString())
                    {
                        if (Model.DatabaseObjects.DatabaseObject_ShiWuTaiZhang.GetPostsCount(
                            (new Dictionary<String, List<string>> { { "where", new List<string> { "shiwutaizhang.template_id=" + (Fp.Task as DatabaseObject).GetId } } }
                            )) > 0)
                        {
                            MessageBox.Show("模板中已存在实物台账，请删除后再进行操作", "提示信息");
                            return;
                        }
                    }
                    else if (Fp.Task.TableType == TableType.工作台账.ToString())
                    {
                        if (Model.DatabaseObjects.DatabaseObject_GongZuoTaiZhang.GetPostsCount(
                            (new Dictionary<String, List<string>> { { "where", new List<string> { "gongzuotaizhang.template_id=" + (Fp.Task as DatabaseObject).GetId } } }
                            )) > 0)
                        {
                            MessageBox.Show("模板中已存在工作台账，请删除后再进行操作", "提示信息");
                            return;
                        }
                    }

                    // After the delete succeeds the view closes through Cancel.
                    if ((Fp.Task as DatabaseObject).delete())
                    {
                        Cancel(true);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a saved task; the annex view gets an edit flag that is false when Fp.Errors holds
        /// either listed message.
        /// </summary>
        private void Annex(object parameter)
        {
            if ((Fp.Task as DatabaseObject).isSaved())
            {
                taskAnnexDetailViewModel.SetFpInfo(_regionManager, _eventAggregator, (Fp.Task as DatabaseObject).GetId, (Fp.SelfMenu as DatabaseObject).GetId, !(Fp.Errors.Contains("已完成") || Fp.Errors.Contains("角色校验未通过")));
                // Returned attachments replace Fp.Task.Annexs and refresh the count and button
                // text.
                taskAnnexDetailViewModel.UpdateViewRequested += (s, e) =>
                {
                    Fp.Task.Annexs = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_TaskAnnex>(e.Annexs);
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
        /// Publishes this form's SelfMainView on MainViewEvent, then raises CloseViewRequested; no
        /// region views are removed here.
        /// </summary>
        public void Cancel(object parameter)
        {
            var finishView = _eventAggregator.GetEvent<MainViewEvent>();
            finishView.Publish(transactionInfo.SelfMainView);
            this.CloseViewRequested(this, EventArgs.Empty);
        }


        /// <summary>
        /// Raises a change on every set, then rebuilds the label; 0 gives 附件:0, the same as the
        /// initial text.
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
        /// Assignment reloads the form through SetFormValue; the notice raised is for
        /// TransactionType.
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
        /// Reads and writes through transactionInfo, so it follows the TransactionInfo assigned
        /// last.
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
        /// Report view, report view model and RDLC names exposed by this form.
        /// </summary>
        public string ReportViewName { get { return "AsReportView"; } }
        public string ReportViewModelName { get { return "AsTableTemplateViewModel"; } }
        public string RdlcName { get { return "Report.TableTemplate.rdlc"; } }
        /// <summary>
        /// Compares references; each SetFormValue builds a new processor and so always notifies.
        /// </summary>
        public FormProcessor_TaskTableTemplate Fp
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
        /// Fp is replaced first so RaiseCanExecuteChanged and AnnexCount see the new processor;
        /// unsaved tasks get a count of 0.
        /// </summary>
        private void SetFormValue()
        {
            Fp = new FormProcessor_TaskTableTemplate(
                _eventAggregator, DeleteCommand, SubmitCommand, SaveCommand, PrintCommand, transactionInfo.Id, transactionInfo.SelfMainView);
            SubmitCommand.RaiseCanExecuteChanged();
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
        /// Requires a loaded Fp.
        /// </summary>
        public bool IsEdit()
        {
            return Fp.IsEdit;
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
        /// The &amp;&amp; short-circuits, so the prompt appears only for a saved task; after Yes
        /// the status returns to S, and the form reloads only if Save() succeeds.
        /// </summary>
        private void Reset(object obj)
        {
            if ((Fp.Task as DatabaseObject).isSaved() && ShowMessageHeader.ShowMessage("重置提交状态，经办人重新填写内容？", MessageBoxButton.YesNo, MessageBoxImage.Information, "提示信息") == MessageBoxResult.Yes)
            {
                Fp.Task.Status = "S";

                if ((Fp.Task as DatabaseObject).Save())
                {
                    SetFormValue();
                    MessageBox.Show("提示信息：操作成功");
                }
            }
        }
    }
}
