/*
 * A TabControl whose tabs show HeaderInfo from the hosted view's DataContext and carry a close
 * button.
 */
using System.Windows.Controls;

namespace EvdeNex_Desktop.Controls
{
    /// <summary>
    /// 主视图选项卡（MainRegion 的宿主）：每个打开的主视图一页，选中页为激活视图
    /// </summary>
    public class AnimatedTabControl : TabControl
    {
        public AnimatedTabControl()
        {
            ItemContainerStyle = HeaderInfoTabItemStyle.Create(true);
        }
    }
}
