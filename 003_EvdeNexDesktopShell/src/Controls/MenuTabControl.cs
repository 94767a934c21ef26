/*
 * A TabControl for menu views whose tab headers show the view model's HeaderInfo, with no close
 * button.
 */
using System.Windows.Controls;

namespace EvdeNex_Desktop.Controls
{
    /// <summary>
    /// 菜单选项卡（MenuRegion 的宿主）：每个菜单视图一页，选中页为激活视图
    /// </summary>
    public class MenuTabControl : TabControl
    {
        public MenuTabControl()
        {
            ItemContainerStyle = HeaderInfoTabItemStyle.Create(false);
        }
    }
}
