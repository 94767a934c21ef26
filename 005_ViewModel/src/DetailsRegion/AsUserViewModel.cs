/*
 * Drives the form for a user's details. Assigning TransactionInfo builds a
 * FormProcessor_DuserDetails for the logged-in user and the transaction's Id, and the commands act
 * on that processor. Save and Submit run the same path, both gated by CanSubmit. process() stores
 * the form, then the user is reloaded from storage, and its authority values go with the
 * processor's Menus to SelectItemSave before the view closes. Delete removes a saved user after
 * confirmation and also closes the view.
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

    /// <summary>
    /// Exported under the contract name "AsUserViewModel", and each import gets its own instance.
    /// </summary>
    [Export("AsUserViewModel", typeof(IDetailContentsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AsUserViewModel : CustomViewModelAction, IDetailContentsViewModel
    {
        private TransactionInfo transactionInfo;
        /// <summary>
        /// Null until TransactionInfo is assigned, and Delete and IsEdit need it set.
        /// </summary>
        private FormProcessor_DuserDetails fp;

        public event EventHandler CloseViewRequested = delegate { };

        #region 构造
        /// <summary>
        /// Both dependencies are required. A default TransactionInfo is created so TransactionType
        /// can be read before a real one is assigned. Save shares CanSubmit with Submit, so both
        /// are disabled while no processor exists or while it reports errors.
        /// </summary>
        [ImportingConstructor]
        public AsUserViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            if (regionManager == null) { throw new ArgumentNullException("regionManager"); }
            if (eventAggregator == null) { throw new ArgumentNullException("eventAggregator"); }

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this.transactionInfo = new TransactionInfo();

            this.SaveCommand = new DelegateCommand<object>(this.Save, this.CanSubmit);
            this.DeleteCommand = new DelegateCommand<object>(this.Delete);
            this.SubmitCommand = new DelegateCommand<object>(this.Submit, this.CanSubmit);
            this.CancelCommand = new DelegateCommand<object>(this.Cancel);
            this.PrintCommand = new DelegateCommand<object>(this.Cancel);
            this.PlusCommand = new DelegateCommand<object>(this.Plus);
            this.ReduceCommand = new DelegateCommand<object>(this.Reduce);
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

        public DelegateCommand<object> ResetCommand { get; private set; }

        /// <summary>
        /// False without a processor, otherwise Fp.notError().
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
        /// Save has no behaviour of its own. It runs the full submit path, including closing the
        /// view on success.
        /// </summary>
        private void Save(object parameter)
        {
            this.Submit(parameter);
        }

        /// <summary>
        /// Throws if invoked while CanSubmit is false.
        /// </summary>
        private void Submit(object parameter)
        {
            if (!this.CanSubmit(parameter))
            {
                throw new InvalidOperationException();
            }

            if (this.Fp.process())
            {
                // A fresh DatabaseObject_Duser is loaded by the saved user's id, so the authority
                // list comes from storage after process(). If the load fails, no message appears
                // and the view stays open.
                DatabaseObject_Duser db = new DatabaseObject_Duser();
                if (db.load(this.Fp.Duser.GetId, null))
                {
                    // The user's current Authority values and the processor's Menus are handed to
                    // SelectItemSave.
                    List<long> longs = (from s in db.Auths select s.Authority).ToList();
                    FormProcessor_DuserDetails.SelectItemSave(db, this.Fp.Menus, longs);
                    ShowMessageHeader.ShowMessage("操作成功", MessageBoxButton.OK, MessageBoxImage.Information, "提示信息", true);
                    this.Cancel(true);
                }
            }
            else
            {
                ShowMessageHeader.ShowMessage("操作有误", MessageBoxButton.OK, MessageBoxImage.Error, "提示信息", true);
            }
        }

        /// <summary>
        /// The parameter is unused. Submit and Delete call this to close the view after success.
        /// </summary>
        public void Cancel(object parameter)
        {
            this._eventAggregator.GetEvent<Model.MainViewEvent>().Publish(this.transactionInfo.SelfMainView);
            this.CloseViewRequested(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only a saved user can be deleted. An unsaved user, a No answer or a failed delete leaves
        /// the view open without a message.
        /// </summary>
        private void Delete(object parameter)
        {
            if (this.Fp.Duser.isSaved())
            {
                if (ShowMessageHeader.ShowMessage("是否删除当前用户？", MessageBoxButton.YesNo, MessageBoxImage.Warning, "提示信息", true) == MessageBoxResult.Yes)
                {
                    if (this.Fp.Duser.delete(true))
                    {
                        this.Cancel(true);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The setter replaces the object, raises a change for TransactionType and rebuilds Fp
        /// every time, even for the same instance.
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

        public FormProcessor_DuserDetails Fp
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
        /// The processor is built for the logged-in user and the record id, and SubmitCommand is
        /// then re-evaluated against it.
        /// </summary>
        private void SetFormValue()
        {
            this.Fp = new FormProcessor_DuserDetails(this._eventAggregator, this.SubmitCommand, this.SaveCommand, this.PrintCommand, Model._InitLoginDatabaseObjects.User, this.transactionInfo.Id);
            this.SubmitCommand.RaiseCanExecuteChanged();
        }

        public bool IsEdit()
        {
            return this.Fp.IsEdit;
        }
        #endregion
    }
}
