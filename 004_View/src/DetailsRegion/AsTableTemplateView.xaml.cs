/*
 * Code-behind for a detail-region table view, exported to MEF as a NonShared IDetailContentsView,
 * that makes Enter in either of two toolkit data grids move to the next cell. Each grid has its
 * own handler with the same steps, reading the current cell from its own named grid and handing
 * the new position to DataGridHelper.SelectCellByIndex.
 */
namespace View.DetailsRegion
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using View;
    using ViewModel.DetailsRegion;
    using ChartControls;

    /// <summary>
    /// AsTableTemplateView.xaml 的交互逻辑
    /// </summary>
    [Export("AsTableTemplateView", typeof(IDetailContentsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AsTableTemplateView : UserControl, IDetailContentsView
    {
        public AsTableTemplateView()
        {
            InitializeComponent();
        }
        private void dataGrid_PreviewKeyDown1(object sender, KeyEventArgs e)
        {
            Microsoft.Windows.Controls.DataGrid datagrid = (Microsoft.Windows.Controls.DataGrid)sender;
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // Set before any early return, so even on the last cell the grid's default Enter
                // handling is suppressed.
                e.Handled = true;

                var selectColumn = datagrid.Columns.IndexOf(toolkitDataGrid1.CurrentColumn);
                var selectRow = datagrid.Items.IndexOf(toolkitDataGrid1.CurrentItem);
                // Example: with 4 columns and the current cell in column 3, the index becomes 4,
                // exceeds 3, and wraps to column 0 of the next row.
                selectColumn += 1;
                if (selectColumn > datagrid.Columns.Count - 1)
                {
                    selectRow += 1;
                    selectColumn = 0;
                    // Past the last row there is nowhere to go, so the selection stays put.
                    if (selectRow > datagrid.Items.Count - 1)
                    {
                        return;
                    }
                }

                // The move only happens while at least one cell is selected.
                if (datagrid.SelectedCells.Count != 0)
                {
                    DataGridHelper.SelectCellByIndex(toolkitDataGrid1, selectRow, selectColumn);
                }
            }
        }

        /// <summary>
        /// Same steps as the handler above, but for toolkitDataGrid2.
        /// </summary>
        private void dataGrid_PreviewKeyDown2(object sender, KeyEventArgs e)
        {
            Microsoft.Windows.Controls.DataGrid datagrid = (Microsoft.Windows.Controls.DataGrid)sender;
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                e.Handled = true;

                var selectColumn = datagrid.Columns.IndexOf(toolkitDataGrid2.CurrentColumn);
                var selectRow = datagrid.Items.IndexOf(toolkitDataGrid2.CurrentItem);
                selectColumn += 1;
                if (selectColumn > datagrid.Columns.Count - 1)
                {
                    selectRow += 1;
                    selectColumn = 0;
                    if (selectRow > datagrid.Items.Count - 1)
                    {
                        return;
                    }
                }

                if (datagrid.SelectedCells.Count != 0)
                {
                    DataGridHelper.SelectCellByIndex(toolkitDataGrid2, selectRow, selectColumn);
                }
            }
        }
    }
}
