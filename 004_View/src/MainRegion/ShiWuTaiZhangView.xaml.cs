/*
 * Code-behind for a WPF user control exported through MEF as a shared IMainsView, whose imported
 * view model becomes its DataContext. Its DataGrid handlers coordinate the static
 * BackgroundServer.isBackgroundGetPostStart flag. Loading row 0 may start the background sync and
 * set the flag, and an ApplicationIdle callback clears it again. Current-cell changes set the flag
 * and selection changes clear it. Return moves to the next cell, wrapping rows, and a hyperlink
 * click selects the ListBoxItem containing it.
 */
using Infrastructure.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewModel.MainRegion;
using ChartControls;
using System.Windows.Threading;
using WcfClient;

namespace View.MainRegion
{
    /// <summary>
    /// ShiWuTaiZhangView.xaml 的交互逻辑
    /// </summary>
    [Export("ShiWuTaiZhangView", typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ShiWuTaiZhangView : UserControl, IMainsView
    {
        /// <summary>
        /// MEF assigns this write-only property on composition; it only becomes the DataContext so
        /// XAML bindings resolve against it.
        /// </summary>
        [Import]
        private ShiWuTaiZhangViewModel ViewModel
        {
            set { this.DataContext = value; }
        }

        public ShiWuTaiZhangView()
        {
            InitializeComponent();
            this.dataGrid.ColumnWidth = DataGridLength.SizeToCells;
            this.dataGrid.LoadingRow += DataGrid_LoadingRow;
            this.dataGrid.CurrentCellChanged += DataGrid_CurrentCellChanged;
            this.dataGrid.SelectionChanged += DataGrid_SelectionChanged;
        }
        /// <summary>
        /// 选择改变时重置后台同步启动标记
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BackgroundServer.isBackgroundGetPostStart = false;
        }
        /// <summary>
        /// 当前单元格改变时标记后台同步已启动，加载行时不再启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            BackgroundServer.isBackgroundGetPostStart = true;
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row index 0 alone can trigger the start, and only when isBackgroundGetPost is on and
            // isBackgroundGetPostStart is false.
            if (e.Row.GetIndex() == 0 && BackgroundServer.isBackgroundGetPost && !BackgroundServer.isBackgroundGetPostStart)
            {
                //行数不足或行正在交互时不启动
                   if (this.dataGrid.Items.Count <= 2
                    || e.Row.IsFocused
                    || e.Row.IsEditing
                    || e.Row.IsSelected
                    || e.Row.IsSealed)
                {
                    // The flag stays false here, so a later load of row 0 can retry; for example,
                    // a grid with 2 items never starts the sync.
                    return;
                }
                // Flagged before starting so other row-0 loads skip until it is cleared.
                BackgroundServer.isBackgroundGetPostStart = true;
                //启动后台从服务器获取修改内容并同步数据
                BackgroundServer.StartBackgroundGetPost();
                // The reset waits for ApplicationIdle, after layout and row generation finish, so
                // rows loaded in between cannot start the sync a second time.
                this.dataGrid.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { BackgroundServer.isBackgroundGetPostStart = false; }));
            }
        }
        /// <summary>
        /// DataGrid回车切换下一个单元格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;

            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                e.Handled = true;
                // IndexOf returns -1 when nothing is current, which the increment below turns into
                // column 0.
                int columnIndex = dataGrid.Columns.IndexOf(this.dataGrid.CurrentColumn);
                int rowIndex = dataGrid.Items.IndexOf(this.dataGrid.CurrentItem);

                // Example with 4 columns: column 3 becomes 4, over the limit 3, so it wraps to
                // column 0 of the next row; beyond the last row it returns with Return already
                // marked handled.
                columnIndex++;
                if (columnIndex > dataGrid.Columns.Count - 1)
                {
                    rowIndex++;
                    columnIndex = 0;
                    if (rowIndex > dataGrid.Items.Count - 1)
                    {
                        return;
                    }
                }
                // Without a selected cell, Return is consumed and nothing moves.
                if (dataGrid.SelectedCells.Count != 0)
                {
                    DataGridHelper.SelectCellByIndex(dataGrid, rowIndex, columnIndex);
                }
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The ListBox is part of the expander's template, so it is looked up by name in that
            // template.
            if (this.expander.Template.FindName("listBox", this.expander) is ListBox box)
            {
                // ContainerFromElement climbs from the clicked element to its ListBoxItem, and
                // that item is then selected.
                if ((ItemsControl.ContainerFromElement(box, e.OriginalSource as DependencyObject) is ListBoxItem listBoxItem))
                {
                    listBoxItem.IsSelected = true;
                }
            }
        }
    }
}
