/*
 * The side menu view is exported as "SidebarMenuView" with RegionName SidebarRegion, so it is
 * added when that region is created. It has one shared instance whose DataContext is the imported
 * view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Behaviors;
using ViewModel.SidebarRegion;

namespace View.SidebarRegion
{
    /// <summary>
    /// 左侧菜单：侧栏区域建立时加入
    /// </summary>
    [ViewExport("SidebarMenuView", RegionName = "SidebarRegion")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SidebarMenuView : UserControl
    {
        public SidebarMenuView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set-only import used only to assign DataContext.
        /// </summary>
        [Import]
        public SidebarMenuViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
