using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace EvdeNex_Desktop.Controls
{
    /// <summary>
    /// 区域选项卡的页样式：页头取页内视图的视图模型的 HeaderInfo
    /// </summary>
    internal static class HeaderInfoTabItemStyle
    {
        public static Style Create()
        {
            var style = new Style(typeof(TabItem));
            style.Setters.Add(new Setter(HeaderedContentControl.HeaderProperty,
                new Binding("Content.DataContext.HeaderInfo") { RelativeSource = RelativeSource.Self }));
            return style;
        }
    }
}
