/*
 * Routed-event arguments carrying the typed keyword and the section names checked when
 * SearchTextBox raised the search.
 */
using System.Collections.Generic;
using System.Windows;

namespace ChartControls
{
    /// <summary>
    /// 搜索事件参数：关键字和选中的搜索范围
    /// </summary>
    public class SearchEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Both properties start null; SearchTextBox fills them before raising.
        /// </summary>
        public SearchEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword { get; set; }

        /// <summary>
        /// 选中的搜索范围
        /// </summary>
        public List<string> Sections { get; set; }
    }
}
