/*
 * Selects a DataGrid cell by row and column index and gives it keyboard focus, adapting to whether
 * the grid selects full rows or single cells.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartControls
{
    /// <summary>
    /// DataGrid 单元格操作
    /// </summary>
    public static class DataGridHelper
    {
        /// <summary>
        /// 选中并聚焦第 rowIndex 行、第 columnIndex 列的单元格
        /// </summary>
        /// <param name="dataGrid">表格</param>
        /// <param name="rowIndex">行号</param>
        /// <param name="columnIndex">列号</param>
        public static void SelectCellByIndex(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            // Indexes go straight into Items and Columns, so an out-of-range index throws before
            // any selection changes.
            object item = dataGrid.Items[rowIndex];
            DataGridColumn column = dataGrid.Columns[columnIndex];
            DataGridCellInfo cellInfo = new DataGridCellInfo(item, column);

            // In FullRow mode the whole row item is selected; otherwise the old cell selection is
            // cleared so only this cell remains.
            if (dataGrid.SelectionUnit == DataGridSelectionUnit.FullRow)
            {
                dataGrid.SelectedItem = item;
            }
            else
            {
                dataGrid.SelectedCells.Clear();
                dataGrid.SelectedCells.Add(cellInfo);
            }
            dataGrid.CurrentCell = cellInfo;
            dataGrid.ScrollIntoView(item, column);
            // UpdateLayout realises the scrolled row now; with virtualization ContainerFromIndex
            // returns null for rows not yet generated.
            dataGrid.UpdateLayout();

            // 滚动后行已生成，把键盘焦点放到单元格上
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            // If the row or cell container still cannot be found, focus is skipped and only the
            // selection is set.
            if (row != null)
            {
                FrameworkElement content = column.GetCellContent(row);
                DataGridCell cell = content == null ? null : content.Parent as DataGridCell;
                if (cell != null)
                {
                    cell.Focus();
                }
            }
        }
    }
}
