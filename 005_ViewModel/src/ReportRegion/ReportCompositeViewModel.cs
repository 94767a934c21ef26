/*
 * Wraps a report content view model so a hosting region gets a header and a close signal. The
 * constructor resolves the content view and its view model by the names in ReportInfo's static
 * fields, so those names must be set before MEF creates an instance. A new instance is made for
 * each import. PrintCommand and TransactionInfo pass straight through to the content view model,
 * and close requests raised there are re-raised as this object's CloseViewRequested.
 */
using Infrastructure.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using CommonServiceLocator;
using Infrastructure;

namespace ViewModel.ReportRegion
{

    [Export(typeof(IReportCompositeViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReportCompositeViewModel : DependencyObject, IReportCompositeViewModel, IHeaderInfoProvider<string>
    {
        readonly IReportContentsViewModel reportlContentsViewModel;

        /// <summary>
        /// 关闭任务事件
        /// </summary>
        public event EventHandler CloseViewRequested = (e, s) => { };

        [ImportingConstructor]
        public ReportCompositeViewModel()
        {

                ReportResourceObj = ServiceLocator.Current.GetInstance<IReportContentsView>(ReportInfo.reprotViewName);
           
                reportlContentsViewModel = ServiceLocator.Current.GetInstance<IReportContentsViewModel>(ReportInfo.reprotViewModelName);

                if (reportlContentsViewModel == null)
                {
                    ShowMessageHeader.ShowMessage("this.reportlContentsViewModel为空", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                }

                reportlContentsViewModel.CloseViewRequested += _detailPresenter_CloseViewRequested;
        }

        /// <summary>
        /// The original sender is passed on, so listeners see the content view model as the source,
        /// not this wrapper.
        /// </summary>
        void _detailPresenter_CloseViewRequested(object sender, EventArgs e)
        {
            OnCloseViewRequested(sender, e);
        }

        private void OnCloseViewRequested(object sender, EventArgs e)
        {
            // The event starts with an empty handler, so invoking it needs no null check.
            this.CloseViewRequested(sender, e);
        }

        public ICommand PrintCommand
        {
            get
            {
                return this.reportlContentsViewModel.PrintCommand;
            }
        }

        #region IReportCompositeViewModel Members

        /// <summary>
        /// 创建列表或者详情时候需要调用
        /// </summary>
        public TransactionInfo TransactionInfo
        {
            get
            {
                // The value is read from the content view model, so this class keeps no separate
                // copy that could drift out of step.
                return this.reportlContentsViewModel.TransactionInfo;
            }
            set
            {
                this.SetTransactionInfo(value);
            }
        }

        private void SetTransactionInfo(TransactionInfo transactionInfo)
        {
            this.reportlContentsViewModel.TransactionInfo = transactionInfo;

            // The header binds to TransactionType and Id on the given object. Both setters raise
            // PropertyChanged, so later changes to either refresh HeaderInfo.
            MultiBinding headerBinding = new MultiBinding();

            headerBinding.Bindings.Add(new Binding("TransactionType") { Source = transactionInfo });
            headerBinding.Bindings.Add(new Binding("Id") { Source = transactionInfo });
            headerBinding.Converter = new DetailHeaderConverter();

            BindingOperations.SetBinding(this, ReportCompositeViewModel.HeaderInfoProperty, headerBinding);
        }

        public object ReportContents
        {
            get { return reportlContentsViewModel; }
        }

        public object ReportResourceObj { get; private set; }

        public string HeaderInfo
        {
            get { return (string)GetValue(HeaderInfoProperty); }
            set { this.SetValue(HeaderInfoProperty, value); }
        }

        public static readonly DependencyProperty HeaderInfoProperty =
            DependencyProperty.Register("HeaderInfo", typeof(string), typeof(ReportCompositeViewModel), null);



        #endregion

        private class DetailHeaderConverter : IMultiValueConverter
        {
            /// <summary>
            /// A TransactionType X with Id 12 yields "X ID:12". Fewer than two values throw an
            /// exception.
            /// </summary>
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (values == null) throw new ArgumentNullException("values");
                if (values.Length < 2) throw new InvalidOperationException();
                return values[0].ToString() + " ID:" + values[1].ToString();
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                // Converting back throws, so HeaderInfo never writes a value back into the
                // TransactionInfo.
                throw new NotSupportedException();
            }
        }


    }
}
