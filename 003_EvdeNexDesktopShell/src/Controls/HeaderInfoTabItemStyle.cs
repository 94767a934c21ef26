/*
 * Builds in code the TabItem style used by the region tab controls. The header binds to HeaderInfo
 * on the DataContext of the tab's content. On request, a header template adds a text block and a
 * close button wired to the same view model. Each call returns a new Style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace EvdeNex_Desktop.Controls
{
    /// <summary>
    /// 区域选项卡的页样式：页头取页内视图的视图模型的 HeaderInfo
    /// </summary>
    internal static class HeaderInfoTabItemStyle
    {
        /// <param name="closeButton">页头后加关闭按钮：执行页内视图模型的 MainItemCloseCommand，参数为其 MainView</param>
        public static Style Create(bool closeButton)
        {
            var style = new Style(typeof(TabItem));
            // RelativeSource.Self starts the path at the TabItem, so Content is the hosted view.
            style.Setters.Add(new Setter(HeaderedContentControl.HeaderProperty,
                new Binding("Content.DataContext.HeaderInfo") { RelativeSource = RelativeSource.Self }));
            if (closeButton)
            {
                // Inside the header template the DataContext is the header value, so the button
                // reaches the view model through the ancestor TabItem instead.
                var tabItem = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(TabItem), 1);
                var header = new FrameworkElementFactory(typeof(StackPanel));
                header.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                var text = new FrameworkElementFactory(typeof(TextBlock));
                // An empty Binding shows the header value itself, which the setter above takes
                // from HeaderInfo.
                text.SetBinding(TextBlock.TextProperty, new Binding());
                header.AppendChild(text);
                var close = new FrameworkElementFactory(typeof(Button));
                close.SetValue(ContentControl.ContentProperty, "×");
                close.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 0, 0));
                close.SetBinding(ButtonBase.CommandProperty, new Binding("Content.DataContext.MainItemCloseCommand") { RelativeSource = tabItem });
                close.SetBinding(ButtonBase.CommandParameterProperty, new Binding("Content.DataContext.MainView") { RelativeSource = tabItem });
                header.AppendChild(close);
                style.Setters.Add(new Setter(HeaderedContentControl.HeaderTemplateProperty, new DataTemplate { VisualTree = header }));
            }
            return style;
        }
    }
}
