/*
 * Shows a popup whose way of closing decides whether the application keeps running. Loaded hooks
 * the host window's Closed event, and that handler closes the main window. btnLogin_Click is the
 * one handler here that detaches the hook before closing, which leaves the main window open.
 * Cancel, and any other way of closing the popup, shuts the main window too.
 */
using Infrastructure.Behaviors;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using ViewModel.RowDetailRegion;

namespace View.RowDetailRegion
{
    /// <summary>
    /// WarningDetailView.xaml 的交互逻辑
    /// </summary>
    [ViewExport("WarningDetailView"), PartCreationPolicy(CreationPolicy.Shared)]
    public partial class WarningDetailView : UserControl
    {
        private Window parentWindow;
        public WarningDetailView()
        {
            InitializeComponent();
            Loaded += WarningDetailView_Loaded;
        }

        #region 属性方法
        public string Title
        {
            get
            {
                return "声明";
            }
        }

        [Import]
        private WarningDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }
        #endregion
        #region 事件处理   
        /// <summary>
        /// Runs on each Loaded; parentWindow must resolve to a Window, because the next lines
        /// dereference it.
        /// </summary>
        private void WarningDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Get access to the parent window
            parentWindow = Window.GetWindow(this.Parent);

            // Removing before adding keeps exactly one subscription on this window even when
            // Loaded fires repeatedly, so Closed triggers one MainWindow.Close.
            parentWindow.Closed -= ParentWindow_Closed;
            parentWindow.Closed+= ParentWindow_Closed;        
        }

        /// <summary>
        /// Fires after the popup has closed, so the application's main window closes second.
        /// </summary>
        private void ParentWindow_Closed(object sender, System.EventArgs e)
        {
            Application.Current.MainWindow.Close();
        }


        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {


            // Loaded keeps a single subscription on the window, and this line removes it.
            parentWindow.Closed -= ParentWindow_Closed;
            // Closed still fires, but with no handler attached the main window stays open.
            parentWindow.Close();

        }

        /// <summary>
        /// 取消：不接受声明而关闭弹窗，Closed 处理随之关闭主窗口
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The handler stays attached, so this close also closes the main window.
            parentWindow.Close();
        }

        #endregion 事件处理
    }
}
