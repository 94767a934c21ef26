/*
 * Main borderless, maximized window exported for MEF, whose DataContext comes from the imported
 * ShellViewModel. It forwards tab changes to ContentSelectCommand and menu names to
 * MainViewSelectedEvent through the view model's event aggregator. Once loaded, it turns on the
 * background flags and swaps in the windowControlTemplate resource. Because the window has no
 * system chrome, it handles minimize, maximize and restore, confirmed close, dragging and edge
 * resizing itself.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Model;
using WcfClient;
using Infrastructure;

namespace EvdeNex_Desktop.Shell
{
    /// <summary>
    /// Shell.xaml 的交互逻辑
    /// </summary>
    [Export]
    public partial class Shell : Window
    {
        public GetAllAssembly GetAllAssembly
        {
            get
            {
                // Each read calls LoadAssembly again; nothing is cached.
                return GetAssemblyInfo.LoadAssembly();
            }
        }

        public Shell()
        {
            InitializeComponent();
            // Background flags and the custom template are applied on Loaded, after construction
            // finishes.
            Loaded += this.Window_Loaded;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;//设置打开程序时候占用的窗体大小和位置
            WindowState = WindowState.Maximized;//实现在载入界面时根据窗口大小自适应
            // Caps the maximized size to the work area, the screen minus the taskbar.
            MaxHeight = SystemParameters.WorkArea.Height;
            MaxWidth = SystemParameters.WorkArea.Width;
            MinWidth = 800;//最小化窗口大小
            MinHeight = 600;
            Top = 0;
            Left = 0;

            ShowInTaskbar = true;
            AllowsTransparency = true;//允许透明
            WindowStyle = WindowStyle.None;//样式为无

            // Built-in resizing is off; the onResize handlers below resize through drag thumbs
            // instead.
            ResizeMode = ResizeMode.CanMinimize;//只有最小化,无法调整大小
            Topmost = false;
        }

        public void MenusClick(string mainView)
        {
            ShellViewModel.EventAggregator.GetEvent<MainViewSelectedEvent>().Publish(mainView);
        }

        [Import]
        private ShellViewModel ViewModel
        {
            // MEF calls this setter during composition; it only assigns the DataContext and has no
            // getter.
            set { this.DataContext = value; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BackgroundServer.isBackgroundInit = false;//是否执行BackGroundWorker线程
            BackgroundServer.isBackgroundRun = true;
            BackgroundServer.isBackgroundGetPost = true;
            ShowInTaskbar = true;
            // The as cast yields null if the resource is missing or is not a ControlTemplate.
            Template = Resources["windowControlTemplate"] as ControlTemplate;
        }

        /// <summary>
        /// 切换选项卡时按当前视图填充 sidebar
        /// </summary>
        private void MainSellTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside tab content, so only events raised
            // by the tab control itself run the command.
            if (e.OriginalSource == MainSellTab)
            {
                ((ShellViewModel)DataContext).ContentSelectCommand.Execute(MainSellTab.SelectedItem);
            }
        }

        private void PART_MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            ChangeWindowState(WindowState.Minimized);
        }

        private void ChangeWindowState(WindowState state)
        {
            WindowState = state;
        }

        private bool IsLocationOnPrimaryScreen()
        {
            return Left < SystemParameters.PrimaryScreenWidth && Top < SystemParameters.PrimaryScreenHeight;
        }

        private void PART_RestoreButton_Checked(object sender, RoutedEventArgs e)
        {
            ChangeWindowState(WindowState.Maximized);
        }

        private void PART_RestoreButton_Unchecked(object sender, RoutedEventArgs e)
        {
            ChangeWindowState(WindowState.Normal);
        }

        private void PART_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only when the user confirms with OK.
            if (ShowMessageHeader.ShowMessage("是否退出主程序?", MessageBoxButton.OKCancel, MessageBoxImage.Question, "提示信息", true) == MessageBoxResult.OK)
            {
                Close();
            }
        }

        private void Logo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A single click drags the window; a double click toggles between maximized and
            // normal.
            if (e.ClickCount == 1)
            {
                this.DragMove();
            }
            else
            {
                ChangeWindowState(WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized);
            }
        }

        private void onResizeBottomLeft(object sender, DragDeltaEventArgs e)
        {
            // Corner handlers apply the two adjoining edge handlers in turn.
            onResizeLeft(sender, e);
            onResizeBottom(sender, e);
        }
        private void onResizeTopLeft(object sender, DragDeltaEventArgs e)
        {
            onResizeTop(sender, e);
            onResizeLeft(sender, e);
        }
        private void onResizeTopRight(object sender, DragDeltaEventArgs e)
        {
            onResizeRight(sender, e);
            onResizeTop(sender, e);
        }
        private void onResizeBottomRight(object sender, DragDeltaEventArgs e)
        {
            onResizeBottom(sender, e);
            onResizeRight(sender, e);
        }
        private void onResizeBottom(object sender, DragDeltaEventArgs e)
        {
            // Shrinking stops at MinHeight but growth is still allowed, e.g. ActualHeight 600 with
            // MinHeight 600 ignores -5 but accepts +5.
            if (this.ActualHeight <= this.MinHeight && e.VerticalChange < 0)
                return;

            // Height is NaN while the window sizes automatically, so it is seeded from
            // ActualHeight before the delta is added.
            if (double.IsNaN(this.Height))
                this.Height = this.ActualHeight;

            this.Height += e.VerticalChange;
        }
        private void onResizeRight(object sender, DragDeltaEventArgs e)
        {
            if (this.ActualWidth <= this.MinWidth && e.HorizontalChange < 0)
                return;

            if (double.IsNaN(this.Width))
                this.Width = this.ActualWidth;

            this.Width += e.HorizontalChange;
        }

        private void onResizeLeft(object sender, DragDeltaEventArgs e)
        {
            if (this.ActualWidth <= this.MinWidth && e.HorizontalChange > 0)
                return;

            if (double.IsNaN(this.Width))
                this.Width = this.ActualWidth;

            // Dragging the left edge right by 20 shrinks Width by 20 and moves Left by 20, so the
            // right edge stays put.
            this.Width -= e.HorizontalChange;
            Left += e.HorizontalChange;
        }
        private void onResizeTop(object sender, DragDeltaEventArgs e)
        {
            if (this.ActualHeight <= this.MinHeight && e.VerticalChange > 0)
                return;

            if (double.IsNaN(this.Height))
                this.Height = this.ActualHeight;

            // Like the left edge, this moves Top by the same delta it removes from Height, keeping
            // the bottom edge fixed.
            this.Height -= e.VerticalChange;
            Top += e.VerticalChange;
        }
    }
}
