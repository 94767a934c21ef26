/*
 * The menu view is added to MenuRegion under the name "XiTongCaiDanView" when that region is
 * created. Shared creation keeps one instance per container, and its DataContext comes from the
 * imported view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Behaviors;
using ViewModel.MenuRegion;

namespace View.MenuRegion
{
    /// <summary>
    /// 系统菜单：菜单区域建立时加入，按菜单的 MainView 名称 "XiTongCaiDanView" 查找
    /// </summary>
    [ViewExport("XiTongCaiDanView", RegionName = "MenuRegion")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class XiTongCaiDanView : UserControl
    {
        public XiTongCaiDanView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set-only import: composition assigns the view model straight into DataContext.
        /// </summary>
        [Import]
        public XiTongCaiDanViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
