/*
 * Wraps one detail contents view model inside a detail header. At construction it resolves a view
 * and view model through the service locator, using the names currently held in DetailInfo. It
 * forwards the commands, Cancel, IsEdit and TransactionInfo to that view model, and relays its
 * close request. Assigning TransactionInfo passes the info to the contents view model and binds
 * HeaderInfo to it. For the dispatch-sheet view it also sets the header suffix to the assigned
 * user's name and collapses the panel.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

using CommonServiceLocator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

using Model;
using Model.DatabaseObjects;
using Infrastructure;
using Infrastructure.Interfaces;

namespace ViewModel.DetailsRegion
{
    [Export(typeof(IDetailCompositeViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DetailCompositeViewModel : DependencyObject, IDetailCompositeViewModel, IHeaderInfoProvider<string>
    {
        private readonly IDetailContentsViewModel detailContentsViewModel;        

        [ImportingConstructor]
        public DetailCompositeViewModel()
        {    
            // DetailInfo must already hold the wanted view and view-model names when MEF creates
            // this object, because they are read only here.
            DetailResourceObj = ServiceLocator.Current.GetInstance<IDetailContentsView>(DetailInfo.detailViewName);     
            detailContentsViewModel = ServiceLocator.Current.GetInstance<IDetailContentsViewModel>(DetailInfo.detailViewModelName);
            if (this.detailContentsViewModel == null)
            {
                ShowMessageHeader.ShowMessage("this.detailContentsViewModel为空", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息");
            }
            this.IsExpanded = true;           
            // The close request is relayed with the original sender, so listeners see the contents
            // view model as the source.
            detailContentsViewModel.CloseViewRequested += new EventHandler(_detailPresenter_CloseViewRequested);
        }

        void _detailPresenter_CloseViewRequested(object sender, EventArgs e)
        {
            OnCloseViewRequested(sender, e);
        }        

        void OnCloseViewRequested(object sender, EventArgs e)
        {
            this.CloseViewRequested(sender, e);
        }

        public event EventHandler CloseViewRequested = delegate { };

        #region ICommand DetailCompositeViewModel

        public ICommand SaveCommand
        {
            get
            {
                // Reading this getter, which a binding does when it attaches, sets the
                // background-run flag. The flag is set on read, not when the command runs. The
                // Cancel, Plus and Reduce getters do not set it.
                WcfClient.BackgroundServer.isBackgroundRun = true;
                return this.detailContentsViewModel.SaveCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                WcfClient.BackgroundServer.isBackgroundRun = true;
                return this.detailContentsViewModel.DeleteCommand;
            }
        }

        

        public ICommand SubmitCommand
        {
            get
            {
                WcfClient.BackgroundServer.isBackgroundRun = true;
                return this.detailContentsViewModel.SubmitCommand;
            }
        }

        public ICommand PrintCommand
        {
            get
            {
                WcfClient.BackgroundServer.isBackgroundRun = true;
                return this.detailContentsViewModel.PrintCommand;
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                return this.detailContentsViewModel.CancelCommand;
            }

        }
        
        public ICommand ResetCommand
        {
            get
            {
                WcfClient.BackgroundServer.isBackgroundRun = true;
                return this.detailContentsViewModel.ResetCommand;
            }
        }

        public ICommand PlusCommand
        {
            get
            {
                return this.detailContentsViewModel.PlusCommand;
            }
        } 

        public ICommand ReduceCommand
        {
            get
            {
                return this.detailContentsViewModel.ReduceCommand;
            }
        }

        public void Cancel(object o)
        {
            // Always passes true as the parameter, whatever the caller supplied.
            this.detailContentsViewModel.Cancel(true);

        }

        public bool IsEdit()
        {
            return this.detailContentsViewModel.IsEdit();
        }
        #endregion

        #region TransactionInfo
        /// <summary>
        /// 初始化时，设置了TransactionInfo，该属性并非绑定
        /// </summary>
        public TransactionInfo TransactionInfo
        {
            get
            {
                // The info is stored only in the contents view model, so reading it here returns
                // that object.
                return this.detailContentsViewModel.TransactionInfo;
            }
            set
            {
                SetTransactionInfo(value);
            }
        }

        void SetTransactionInfo(TransactionInfo transactionInfo)
        {
            // The contents view model gets the info first, which loads its form before the header
            // and title are set.
            this.detailContentsViewModel.TransactionInfo = transactionInfo;
            //绑定表头信息
            MultiBinding multiBinding = new MultiBinding();
            // The bound values arrive in this order: TransactionType, Id, SelfMainView. The
            // converter picks SelfMainView, so the header shows the view name.
            multiBinding.Bindings.Add(new Binding("TransactionType") { Source = transactionInfo });
            multiBinding.Bindings.Add(new Binding("Id") { Source = transactionInfo });
            multiBinding.Bindings.Add(new Binding("SelfMainView") { Source = transactionInfo });

            multiBinding.Converter = new DetailHeaderConverter();
            // HeaderInfo is a dependency property bound on this object itself, so the header text
            // comes from the converter and not from direct assignment.
            BindingOperations.SetBinding(this, HeaderInfoProperty, multiBinding);

            //设置标题
            switch (transactionInfo.SelfMainView)
            {
                case "RiChangGongZuoPaiGongDanView":
                    {                       
                        DatabaseObject_TaskWorkplanPaiGongDan dbo = new DatabaseObject_TaskWorkplanPaiGongDan();
                        // If either the sheet or its user fails to load, HeaderSlash keeps its
                        // value, but the panel still collapses.
                        if (dbo.load(transactionInfo.Id))
                        {
                            DatabaseObject_Duser duser = new DatabaseObject_Duser();
                            if (duser.load(dbo.DuserId))
                            {
                                this.HeaderSlash = duser.Dusername;
                            }
                        }
                        this.IsExpanded = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Joins the bound values into header text, in one direction only.
        /// </summary>
        class DetailHeaderConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (values == null)
                {
                    throw new ArgumentNullException("values");
                }
                if (values.Length < 2)
                {
                    throw new InvalidOperationException();
                }

                // Index 2 is SelfMainView, the third binding added in SetTransactionInfo.
                string headerInfo = values[2].ToString();

                return headerInfo;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                // Converting back is refused, so the header binding works only from source to
                // target.
                throw new System.NotSupportedException();
            }
        }
        #endregion

        #region Properts

        public object DetailContents
        {
            get
            {
                // Exposes the wrapped contents view model itself.
                return this.detailContentsViewModel;
            }
        }
       

        #endregion

        #region IHeaderInfoProvider
        /// <summary>
        /// 自定义属性 HeaderInfo
        /// </summary>
        public static readonly DependencyProperty HeaderInfoProperty =
            DependencyProperty.Register("HeaderInfo", typeof(string),
            typeof(DetailCompositeViewModel), null);

        /// <summary>
        /// 设置和返回HeaderInfo值
        /// </summary>
        public string HeaderInfo
        {
            get
            {
                return (string)GetValue(HeaderInfoProperty);
            }
            set
            {
                SetValue(HeaderInfoProperty, value);
            }
        }

        /// <summary>
        /// Holds the view instance resolved in the constructor.
        /// </summary>
        public object DetailResourceObj
        {
            get;
            private set;
        }

        /// <summary>
        /// This property and the three below raise no change notification, so values set after a
        /// binding reads them do not reach the view.
        /// </summary>
        public string HeaderIndex
        {
            get;
            set;
        }

        public string HeaderTotal
        {
            get;
            set;
        }

        public string HeaderSlash
        {
            get;
            set;
        }
        public bool IsExpanded
        {
            get;
            set;
        }
        #endregion
    }
}
