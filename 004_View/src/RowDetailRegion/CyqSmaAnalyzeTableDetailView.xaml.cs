/*
 * A MEF-exported WPF user control with a constant title. Its imported view model becomes the
 * DataContext, and on Loaded it stores the window that contains it. With a Shared creation policy,
 * one instance serves every request from the container.
 */
using Infrastructure.Behaviors;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using ViewModel.RowDetailRegion;

namespace View.RowDetailRegion
{
    /// <summary>
    /// CyqSmaAnalyzeTableDetailView.xaml 的交互逻辑
    /// </summary>
    [ViewExport("CyqSmaAnalyzeTableDetailView"), PartCreationPolicy(CreationPolicy.Shared)]
    public partial class CyqSmaAnalyzeTableDetailView : UserControl
    {
        private Window parentWindow;
        public CyqSmaAnalyzeTableDetailView()
        {
            InitializeComponent();
            Loaded += CyqSmaAnalyzeTableDetailView_Loaded;
        }

        #region 属性方法
        public string Title
        {
            get
            {
                return "筹码集中度分析表";
            }
        }

        /// <summary>
        /// The import has only a setter; composition pushes the view model straight into
        /// DataContext, and nothing reads it back.
        /// </summary>
        [Import]
        private CyqSmaAnalyzeTableDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }
        #endregion
        #region 事件处理   
        /// <summary>
        /// Called each time the control enters a loaded tree, so parentWindow tracks the current
        /// host; a null Parent makes GetWindow throw.
        /// </summary>
        private void CyqSmaAnalyzeTableDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Get access to the parent window
            parentWindow = Window.GetWindow(this.Parent);
        }
        #endregion 事件处理
    }
}
