/*
 * A Shared MEF view whose Loaded handler finds its hosting window and sets that window's height.
 * The imported view model is the DataContext for bindings. The control therefore resizes its
 * container rather than itself.
 */
using Infrastructure.Behaviors;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using ViewModel.RowDetailRegion;

namespace View.RowDetailRegion
{
    /// <summary>
    /// PublishSharedDetailView.xaml 的交互逻辑
    /// </summary>
    [ViewExport("PublishSharedDetailView"), PartCreationPolicy(CreationPolicy.Shared)]
    public partial class PublishSharedDetailView : UserControl
    {
        private Window parentWindow;
        public PublishSharedDetailView()
        {
            InitializeComponent();
            this.Loaded += PublishSharedDetailView_Loaded;
        }

        private void PublishSharedDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Get access to the parent window
            parentWindow = Window.GetWindow(this.Parent);
            // This sets the Height of the host window, not of this control, and it is reapplied on
            // every Loaded. GetWindow must have found a Window, or parentWindow is null at this
            // point.
            parentWindow.Height = 500;
        }

        #region 属性方法
        public string Title
        {
            get
            {
                return "共享的文档";
            }
        }

        /// <summary>
        /// Setter-only import; MEF assigns it after construction, and that assignment is the only
        /// place DataContext is set in this class.
        /// </summary>
        [Import]
        private PublishSharedDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }
        #endregion
    }
}
