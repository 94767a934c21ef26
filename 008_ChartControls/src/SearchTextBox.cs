/*
 * Text box that raises a bubbling OnSearch routed event on Enter, passing its text and the checked
 * context-menu sections. Setting SectionsList rebuilds the context menu with one checkable item
 * per section, and SectionsStyle decides whether checking one item unchecks the others. Sections
 * are read back from the menu items at search time, not from SectionsList.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ChartControls
{
    /// <summary>
    /// 搜索框：按回车发出 OnSearch，带关键字和选中的搜索范围；搜索范围在右键菜单中选择
    /// </summary>
    public class SearchTextBox : TextBox
    {
        /// <summary>
        /// 搜索范围的选择方式
        /// </summary>
        public enum SectionsStyles
        {
            /// <summary>
            /// 复选：可选多个范围
            /// </summary>
            UseCheckBox,

            /// <summary>
            /// 单选：只选一个范围
            /// </summary>
            UseRadioButton
        }

        /// <summary>
        /// 搜索事件
        /// </summary>
        public static readonly RoutedEvent OnSearchEvent = EventManager.RegisterRoutedEvent("OnSearch", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        private List<string> sectionsList;

        /// <summary>
        /// 按回车时发出，参数为 SearchEventArgs
        /// </summary>
        public event RoutedEventHandler OnSearch
        {
            add { AddHandler(OnSearchEvent, value); }
            remove { RemoveHandler(OnSearchEvent, value); }
        }

        /// <summary>
        /// 搜索范围，逐项列在右键菜单中
        /// </summary>
        public List<string> SectionsList
        {
            get { return sectionsList; }
            set
            {
                // Every assignment replaces the whole menu, so earlier check states are lost; a
                // null list throws in the loop after the field is already stored.
                sectionsList = value;
                ContextMenu menu = new ContextMenu();
                foreach (string section in sectionsList)
                {
                    // Items are checkable in both styles; single-choice behaviour is added
                    // afterwards by Section_Checked.
                    MenuItem item = new MenuItem { Header = section, IsCheckable = true };
                    item.Checked += Section_Checked;
                    menu.Items.Add(item);
                }
                ContextMenu = menu;
            }
        }

        /// <summary>
        /// 搜索范围的选择方式
        /// </summary>
        public SectionsStyles SectionsStyle { get; set; }

        /// <summary>
        /// 单选时，选中一个范围就取消其他范围
        /// </summary>
        private void Section_Checked(object sender, RoutedEventArgs e)
        {
            // In checkbox mode any combination, including none, may stay checked.
            if (SectionsStyle != SectionsStyles.UseRadioButton)
            {
                return;
            }
            // Clearing the other items raises only their Unchecked events, so this handler is not
            // re-entered.
            foreach (MenuItem item in ContextMenu.Items)
            {
                if (item != sender)
                {
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 回车：以当前文字和选中的范围发出搜索事件
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SearchEventArgs args = new SearchEventArgs(OnSearchEvent, this);
                args.Keyword = Text;
                // Headers of checked items become the sections; with no context menu the list is
                // empty, not null. E.g. sections A, B, C with B checked give ["B"].
                args.Sections = ContextMenu == null ? new List<string>() : ContextMenu.Items.OfType<MenuItem>().Where(w => w.IsChecked).Select(s => (string)s.Header).ToList();
                RaiseEvent(args);
                // Marked handled and the base handler is skipped, so normal KeyDown handlers
                // further up do not see this Enter.
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
