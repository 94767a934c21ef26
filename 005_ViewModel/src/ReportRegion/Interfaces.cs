/*
 * Declares the report-side counterparts of the detail contracts, each limited to a print command
 * and the TransactionInfo from DetailsRegion.
 */
namespace ViewModel.ReportRegion
{
    using System;
    using System.Windows.Input;
    using Microsoft.Practices.Prism.Commands;
    using ViewModel.DetailsRegion;

    #region Interfaces
    public interface IReportCompositeViewModel
    {
        event EventHandler CloseViewRequested;
        ICommand PrintCommand { get; }

        TransactionInfo TransactionInfo { get; set; }
    }
    public interface IReportContentsViewModel
    {
        event EventHandler CloseViewRequested;

        TransactionInfo TransactionInfo { get; set; }

        TransactionType TransactionType { get; }

        DelegateCommand<object> PrintCommand { get; }

    }

    /// <summary>
    /// 打印视图
    /// </summary>
    public interface IReportsView
    {
    }

    /// <summary>
    /// 报表内容视图，按视图名导出和查找
    /// </summary>
    public interface IReportContentsView
    {
    }
    #endregion

    /// <summary>
    /// This is separate from the DetailsRegion enum of the same name. Inside this namespace,
    /// TransactionType means this one, which has 打印 as its only member.
    /// </summary>
    public enum TransactionType
    {
        打印 = 0,
    }
}
