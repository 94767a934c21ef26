/*
 * The toolbar view is exported as "ToolBarView" with RegionName ToolBarRegion, so it is added when
 * that region is created. It has one shared instance whose DataContext is the imported view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Behaviors;
using ViewModel.ToolBarRegion;

namespace View.ToolBarRegion
{
    /// <summary>
    /// 工具栏：工具栏区域建立时加入
    /// </summary>
    [ViewExport("ToolBarView", RegionName = "ToolBarRegion")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ToolBarView : UserControl
    {
        public ToolBarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set-only import used only to assign DataContext.
        /// </summary>
        [Import]
        public ToolBarViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
