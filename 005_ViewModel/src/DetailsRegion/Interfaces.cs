/*
 * Defines the contracts between a detail host and the detail content view models, along with the
 * add-or-edit enum they share. Hosts see commands as ICommand, while content view models expose
 * DelegateCommand<object> so callers can re-evaluate a command's enabled state.
 */
namespace ViewModel.DetailsRegion
{
    using System;
    using System.Windows.Input;
    using Microsoft.Practices.Prism.Commands;
    #region Interfaces
    public interface IDetailCompositeViewModel
    {
        event EventHandler CloseViewRequested;
        ICommand SubmitCommand { get; }

        ICommand PrintCommand { get; }

        ICommand CancelCommand { get; }

        ICommand SaveCommand { get; }

        ICommand DeleteCommand { get; }
        ICommand PlusCommand { get; }

        ICommand ReduceCommand { get; }

        TransactionInfo TransactionInfo { get; set; }

        void Cancel(object parameter);

        bool IsEdit();
    }
    /// <summary>
    /// AsTongZhiViewModel and AsUserViewModel are exported under their own names with this
    /// contract. It adds ResetCommand and a read-only TransactionType to the host's set.
    /// </summary>
    public interface IDetailContentsViewModel
    {
        event EventHandler CloseViewRequested;

        TransactionInfo TransactionInfo { get; set; }

        TransactionType TransactionType { get; }

        DelegateCommand<object> SubmitCommand { get; }

        DelegateCommand<object> PrintCommand { get; }

        DelegateCommand<object> ResetCommand { get; }

        DelegateCommand<object> CancelCommand { get; }

        DelegateCommand<object> SaveCommand { get; }

        DelegateCommand<object> DeleteCommand { get; }
        DelegateCommand<object> PlusCommand { get; }

        DelegateCommand<object> ReduceCommand { get; }

        void Cancel(object parameter);

        bool IsEdit();
    }

    public interface IDetailsView
    {
        string MainView { get; set; }
    }

    /// <summary>
    /// 细单内容视图，按视图名导出和查找
    /// </summary>
    public interface IDetailContentsView
    {
    }
    #endregion

    /// <summary>
    /// 正在新增 is 0, so a default TransactionInfo is in this mode.
    /// </summary>
    public enum TransactionType
    {
        正在新增 = 0,
        正在修改 = 1,
    }
}
