/*
 * A Shared MEF graph view bound to an imported view model. On Loaded it remembers the window that
 * hosts it and begins listening for keys; Escape then closes that window. Key handling relies on
 * parentWindow, which only Loaded assigns.
 */
using Infrastructure.Behaviors;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewModel.RowDetailRegion;

namespace View.RowDetailRegion
{
    /// <summary>
    /// ZedGraphDetailView.xaml 的交互逻辑
    /// </summary>
    [ViewExport("ZedGraphDetailView"), PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ZedGraphDetailView : UserControl
    {
        private Window parentWindow;
        public ZedGraphDetailView()
        {
            InitializeComponent();
            // This Loaded handler sets parentWindow and registers the Escape key handling.
            Loaded += WarningDetailView_Loaded;
        }

        #region 属性方法
        public string Title
        {
            get
            {
                return "数据分析";
            }
        }

        /// <summary>
        /// Property import; MEF calls the setter during composition, after construction, putting
        /// the view model into DataContext.
        /// </summary>
        [Import]
        private ZedGraphDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }
        #endregion
        #region 事件处理   
        private void WarningDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Get access to the parent window
            parentWindow = Window.GetWindow(this.Parent);

            // Registered after parentWindow is stored, so Escape always finds a window reference
            // from this load.
            PreviewKeyDown+= ZedGraphDetailView_PreviewKeyDown;
        }

        /// <summary>
        /// As a preview (tunnelling) event, this fires before focused descendants see the key.
        /// </summary>
        private void ZedGraphDetailView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the host window; other keys fall through, and nothing sets e.Handled.
            if (e.Key==Key.Escape)
            {
                parentWindow.Close();
            }
        }

        private void ParentWindow_Closed(object sender, System.EventArgs e)
        {
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion 事件处理
    }
}
