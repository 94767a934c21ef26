/*
 * A report preview view exported under the name "AsReportView" with contract type
 * IReportContentsView, so it is found by that name. The NonShared policy gives each import a fresh
 * instance.
 */
namespace View.ReportRegion
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using ViewModel.ReportRegion;

    /// <summary>
    /// AsReportView.xaml 的交互逻辑：报表预览，显示报表视图模型填好的 WindowsFormsHost（Wfh）
    /// </summary>
    [Export("AsReportView", typeof(IReportContentsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AsReportView : UserControl, IReportContentsView
    {
        /// <summary>
        /// NonShared：每个报表各有一个预览视图，宿主控件只能放在一个父元素中
        /// </summary>
        public AsReportView()
        {
            InitializeComponent();
        }
    }
}
