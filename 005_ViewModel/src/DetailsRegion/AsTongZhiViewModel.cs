/*
 * Drives the detail form for a TongZhi task document. Assigning TransactionInfo rebuilds a
 * FormProcessor_TaskTongZhi from the transaction's Id and SelfMainView, and the save, submit,
 * delete, reset and annex commands all act on that processor's Task. Save and Submit call
 * Fp.process(); on success they copy the stored task's id back into TransactionInfo and rebuild
 * the form, so the view reflects the stored record. Submitting a task in status "S" numbers it,
 * stamps the submitting user and time, and moves it to "L". Cancel publishes the transaction's
 * SelfMainView on MainViewEvent and raises CloseViewRequested.
 */
namespace ViewModel.DetailsRegion
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using Infrastructure;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Model;
    using Model.DatabaseObjects;
    using Model.FormProcessors;
    using ViewModel._Controllers;
    using ViewModel.RowDetailRegion;

    /// <summary>
    /// Exported under the contract name "AsTongZhiViewModel" as IDetailContentsViewModel. NonShared
    /// gives each import a fresh instance with its own form state.
    /// </summary>
    [Export("AsTongZhiViewModel", typeof(IDetailContentsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AsTongZhiViewModel : CustomViewModelAction, IDetailContentsViewModel
    {
        /// <summary>
        /// Identifies the record being edited. It is replaced through the TransactionInfo property,
        /// and its Id is updated after each successful save or submit.
        /// </summary>
        private TransactionInfo transactionInfo;
        /// <summary>
        /// Null until TransactionInfo is first assigned. Save, Delete, Reset and Annex dereference
        /// it without a null check, so TransactionInfo must be set before they run.
        /// </summary>
        private FormProcessor_TaskTongZhi fp;

        private readonly IReprotsController _reportsController;
        private readonly TaskAnnexDetailViewModel taskAnnexDetailViewModel;
        /// <summary>
        /// Backs AnnexCount, and is kept in step with the annex button text.
        /// </summary>
        private int annexCount;

        /// <summary>
        /// Starts with an empty delegate so raising it needs no null check, even when nobody has
        /// subscribed.
        /// </summary>
        public event EventHandler CloseViewRequested = delegate { };

        /// <summary>
        /// The initial text matches an AnnexCount of 0. The AnnexCount setter rewrites it.
        /// </summary>
        private string annexButtonText = "附件:0";

        #region 构造
        /// <summary>
        /// MEF supplies all four dependencies, and a null for any of them is rejected before a
        /// field is set. TransactionInfo starts as a default instance so TransactionType can be
        /// read before a real transaction is assigned. Only SubmitCommand gets a can-execute guard
        /// (CanSubmit).
        /// </summary>
        [ImportingConstructor]
        public AsTongZhiViewModel(IRegionManager regionManager, IEventAggregator eventAggregator,
            IReprotsController reportsController, TaskAnnexDetailViewModel taskAnnexDetailViewModel)
        {
            if (regionManager == null) { throw new ArgumentNullException("regionManager"); }
            if (eventAggregator == null) { throw new ArgumentNullException("eventAggregator"); }
            if (reportsController == null) { throw new ArgumentNullException("reportsController"); }
            if (taskAnnexDetailViewModel == null) { throw new ArgumentNullException("taskAnnexDetailViewModel"); }

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._reportsController = reportsController;
            this.transactionInfo = new TransactionInfo();

            this.SaveCommand = new DelegateCommand<object>(this.Save);
            this.DeleteCommand = new DelegateCommand<object>(this.Delete);
            this.SubmitCommand = new DelegateCommand<object>(this.Submit, this.CanSubmit);
            // Print reuses the reports controller's command instance instead of a local handler,
            // and that instance is passed into each form processor.
            this.PrintCommand = reportsController.PrintCommand;
            this.CancelCommand = new DelegateCommand<object>(this.Cancel);
            this.AnnexCommand = new DelegateCommand<object>(this.Annex);
            this.taskAnnexDetailViewModel = taskAnnexDetailViewModel;
            this.PlusCommand = new DelegateCommand<object>(this.Plus);
            this.ReduceCommand = new DelegateCommand<object>(this.Reduce);
            this.ResetCommand = new DelegateCommand<object>(this.Reset);

            // Page settings are built from the current ZoomPercent once, at construction.
            this.DocumentPageInfo = new DocumentPageInfo(this.ZoomPercent);
        }
        #endregion

        #region 命令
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
        /// Works only for a task that is already saved. After a Yes, it sets Status back to "S" and
        /// saves with true. The form is rebuilt from storage and success is shown only if that save
        /// returns true. An unsaved task or a No answer does nothing.
        /// </summary>
        private void Reset(object obj)
        {
            if (this.Fp.Task.isSaved())
            {
                if (ShowMessageHeader.ShowMessage("重置提交状态，经办人重新填写内容？", MessageBoxButton.YesNo, MessageBoxImage.Information, "提示信息", true) == MessageBoxResult.Yes)
                {
                    this.Fp.Task.Status = "S";
                    if(this.Fp.Task.Save(true))
                    {
                        this.SetFormValue();
                        MessageBox.Show("提示信息：操作成功");
                    }
                }
            }
        }

        /// <summary>
        /// False while no form processor exists, otherwise whatever Fp.notError() reports.
        /// SetFormValue re-evaluates it after each rebuild.
        /// </summary>
        private bool CanSubmit(object parameter)
        {
            if (this.Fp == null)
            {
                return false;
            }
            return this.Fp.notError();
        }

        /// <summary>
        /// Throws if called directly while CanSubmit is false. The user has to answer Yes to two
        /// prompts, and No at either prompt returns with nothing changed.
        /// </summary>
        private void Submit(object parameter)
        {
            if (!this.CanSubmit(parameter))
            {
                throw new InvalidOperationException();
            }

            if (ShowMessageHeader.ShowMessage("是否提交？ 如果选“是”将无法修改表中本用户相关栏目。", MessageBoxButton.YesNo, MessageBoxImage.Information, "提示信息", true) == MessageBoxResult.Yes)
            {
                if (ShowMessageHeader.ShowMessage("再次确认！ 如果选“是”将无法修改表中本用户相关栏目。", MessageBoxButton.YesNo, MessageBoxImage.Information, "提示信息", true) == MessageBoxResult.No)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // The old status is kept so a failed process() can put it back.
            string oldStatus = this.Fp.Status;
            switch (oldStatus)
            {
                // Only status "S" triggers numbering and stamping. Any other status goes straight
                // to process() unchanged.
                case "S":
                    // A BianHao of 0 means no number has been given yet. An existing number is
                    // kept on a later submit.
                    if (this.Fp.Task.BianHao == 0)
                    {
                        // For year Y the candidate is Y*1000+1. If that value is already among the
                        // BianHao values of the posts returned by GetPosts for an empty
                        // dictionary, the highest of them plus one is used instead; for example,
                        // Y001 and Y004 present gives Y005. Otherwise Y001 itself is used.
                        int code = (int)WcfClient.UnixTimeConverter.CurrentTimeStamp.Year * 1000 + 1;
                        List<int> bianhaos = (from s in DatabaseObject_TaskTongZhi.GetPosts(new Dictionary<string, List<string>>()).Values select s.BianHao).ToList();
                        if (bianhaos.Contains(code))
                        {
                            this.Fp.Task.BianHao = bianhaos.Max() + 1;
                        }
                        else
                        {
                            this.Fp.Task.BianHao = code;
                        }
                    }
                    // Records who submitted and when before the status moves to "L".
                    this.Fp.Task.Duser_id = Model._InitLoginDatabaseObjects.Duser.GetId;
                    this.Fp.Task.Submitdate = WcfClient.UnixTimeConverter.CurrentTimeStamp;
                    this.Fp.Task.Status = "L";
                    break;
                default:
                    break;
            }

            // On success, the stored task's id is written back and the form is rebuilt from it. On
            // failure, the in-memory status is restored, and if it was "S" the form's BianHao is
            // reset to 0 before the error is shown.
            if (this.Fp.process())
            {
                this.transactionInfo.Id = this.Fp.Task.GetId;
                this.SetFormValue();
                ShowMessageHeader.ShowMessage("操作成功", MessageBoxButton.OK, MessageBoxImage.Information, "提示信息", true);
            }
            else
            {
                this.Fp.Status = oldStatus;
                if (this.Fp.Status == "S")
                {
                    this.Fp.BianHao = 0;
                }
                ShowMessageHeader.ShowMessage("操作有误", MessageBoxButton.OK, MessageBoxImage.Error, "提示信息", true);
            }
        }

        /// <summary>
        /// Unlike Submit, this runs without confirmation or a CanSubmit check and leaves the status
        /// alone. Success refreshes the id and the form without a message, and failure shows an
        /// error.
        /// </summary>
        private void Save(object parameter)
        {
            if (this.Fp.process())
            {
                this.transactionInfo.Id = this.Fp.Task.GetId;
                this.SetFormValue();
            }
            else
            {
                ShowMessageHeader.ShowMessage("操作有误", MessageBoxButton.OK, MessageBoxImage.Error, "提示信息", true);
            }
        }

        /// <summary>
        /// Only a saved task in status "S" or "L" can be deleted, after a Yes answer. A successful
        /// delete closes the view through Cancel. Every other case does nothing and shows no
        /// message.
        /// </summary>
        private void Delete(object parameter)
        {
            if (this.Fp.Task.isSaved())
            {
                if (this.Fp.Task.Status == "S" || this.Fp.Task.Status == "L")
                {
                    if (ShowMessageHeader.ShowMessage("是否删除当前记录？", MessageBoxButton.YesNo, MessageBoxImage.Warning, "提示信息", true) == MessageBoxResult.Yes)
                    {
                        if (this.Fp.Task.delete(true))
                        {
                            this.Cancel(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attachments need a stored task id, so an unsaved document only gets a prompt.
        /// </summary>
        private void Annex(object parameter)
        {
            if (this.Fp.Task.isSaved())
            {
                // The last argument is false, blocking attachment edits, when the processor's
                // Errors contain "已完成" or "角色校验未通过".
                this.taskAnnexDetailViewModel.SetFpInfo(
                    this._regionManager,
                    this._eventAggregator,
                    this.Fp.Task.GetId,
                    this.Fp.SelfMenu.GetId,
                    !(this.Fp.Errors.Contains("已完成") || this.Fp.Errors.Contains("角色校验未通过")));
                // SetFpInfo drops the handlers of earlier openings, so only this notice is updated.
                this.taskAnnexDetailViewModel.UpdateViewRequested += (s, e) =>
                {
                    // The annex view reports its current list. The task's Annexs collection is
                    // replaced with a new one rather than edited, and AnnexCount follows it, which
                    // also updates the button text.
                    this.Fp.Task.Annexs = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_TaskAnnex>(e.Annexs);
                    this.AnnexCount = this.Fp.Task.Annexs.Count;
                };
                // Navigation comes after the handler is attached, so updates from the annex view
                // reach this form.
                this._regionManager.RequestNavigate("RowDetailRegion", new Uri("/TaskAnnexDetailView", UriKind.Relative));
            }
            else
            {
                MessageBox.Show("请先保存当前文书!");
            }
        }

        /// <summary>
        /// The parameter is unused, and Delete calls this after a successful delete. Publishing
        /// comes before CloseViewRequested is raised, so subscribers get the view name while this
        /// view is still open.
        /// </summary>
        public void Cancel(object parameter)
        {
            this._eventAggregator.GetEvent<Model.MainViewEvent>().Publish(this.transactionInfo.SelfMainView);
            this.CloseViewRequested(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// The setter always raises a change, even for the same value, and rewrites
        /// AnnexButtonText; for example, 3 gives "附件:3".
        /// </summary>
        public int AnnexCount
        {
            get
            {
                return this.annexCount;
            }
            set
            {
                this.annexCount = value;
                this.RaisePropertyChanged(() => this.AnnexCount);
                this.AnnexButtonText = "附件:" + this.annexCount.ToString();
            }
        }
        /// <summary>
        /// Raises a change only when the text actually differs.
        /// </summary>
        public string AnnexButtonText
        {
            get { return this.annexButtonText; }
            set
            {
                if (this.annexButtonText != value)
                {
                    this.annexButtonText = value;
                    this.RaisePropertyChanged(() => this.AnnexButtonText);
                }
            }
        }
        /// <summary>
        /// Assigning this is what loads the form. The setter replaces the whole object, raises a
        /// change for TransactionType (not for TransactionInfo itself) and rebuilds Fp through
        /// SetFormValue, even when the same instance is assigned again.
        /// </summary>
        public TransactionInfo TransactionInfo 
        {
            get
            {
                return this.transactionInfo;
            }
            set
            {
                this.transactionInfo = value;
                this.RaisePropertyChanged(() => this.TransactionType);
                this.SetFormValue();
            }
        }

        /// <summary>
        /// Reads and writes through to the current TransactionInfo, so replacing that object
        /// changes what this returns.
        /// </summary>
        public TransactionType TransactionType
        {
            get
            {
                return this.transactionInfo.TransactionType;
            }
            set
            {
                if (this.transactionInfo.TransactionType != value)
                {
                    this.transactionInfo.TransactionType = value;
                    this.RaisePropertyChanged(() => this.TransactionType);
                }
            }
        }

        /// <summary>
        /// Fixed names for the report view, this view model and the rdlc report definition of this
        /// document type.
        /// </summary>
        public string ReportViewName 
        { 
            get 
            { 
                return "AsReportView"; 
            } 
        }

        public string ReportViewModelName 
        { 
            get 
            { 
                return "AsTongZhiViewModel"; 
            } 
        }
        public string RdlcName 
        { 
            get 
            { 
                return "Report.TongZhi.rdlc"; 
            } 
        }

        /// <summary>
        /// Raises a change only for a different instance, and SetFormValue always supplies a new
        /// one.
        /// </summary>
        public FormProcessor_TaskTongZhi Fp
        {
            get
            {
                return this.fp;
            }

            set
            {
                if (this.fp != value)
                {
                    this.fp = value;
                    this.RaisePropertyChanged(() => this.Fp);
                }
            }
        }

        #region 私有方法
        /// <summary>
        /// Builds a new processor for transactionInfo.Id and hands it the same command instances.
        /// It then re-evaluates SubmitCommand and sets AnnexCount from the stored task's
        /// attachments, or to 0 for an unsaved task.
        /// </summary>
        private void SetFormValue()
        {
            this.Fp = new FormProcessor_TaskTongZhi(this._eventAggregator, this.DeleteCommand, this.SubmitCommand, this.SaveCommand, this.PrintCommand, this.transactionInfo.Id, this.transactionInfo.SelfMainView);
            this.SubmitCommand.RaiseCanExecuteChanged();
            if (this.Fp.Task.isSaved())
            {
                this.AnnexCount = this.Fp.Task.Annexs.Count;
            }
            else
            {
                this.AnnexCount = 0;
            }
        }

        /// <summary>
        /// Needs Fp, so it only works after TransactionInfo has been assigned.
        /// </summary>
        public bool IsEdit()
        {
            return this.Fp.IsEdit;
        }
        #endregion
    }
}
