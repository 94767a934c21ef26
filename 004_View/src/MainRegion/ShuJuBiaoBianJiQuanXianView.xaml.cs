/*
 * Hosts a data grid as a shared MEF-exported IMainsView whose DataContext is the imported view
 * model. The constructor wires three grid events that share the static isBackgroundGetPostStart
 * flag on WcfClient.BackgroundServer: a selection change clears it, a current-cell change sets it,
 * and loading the first row calls StartBackgroundGetPost only while it is clear. The Enter key
 * moves focus to the next cell and wraps to the next row.
 */
using ChartControls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace View.MainRegion
{
    [System.ComponentModel.Composition.Export("ShuJuBiaoBianJiQuanXianView", typeof(Infrastructure.Interfaces.IMainsView))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    /// <summary>
    /// ShuJuBiaoBianJiQuanXianView.xaml 的交互逻辑
    /// </summary>
    public partial class ShuJuBiaoBianJiQuanXianView : UserControl, Infrastructure.Interfaces.IMainsView
    {
        
        public ShuJuBiaoBianJiQuanXianView()
        {
            // The named dataGrid field is only assigned inside InitializeComponent, so the
            // handlers below must be attached after this call.
            InitializeComponent();
            dataGrid.ColumnWidth = DataGridLength.SizeToCells;
            dataGrid.LoadingRow += new EventHandler<DataGridRowEventArgs>(DataGrid_LoadingRow);
            dataGrid.CurrentCellChanged += new EventHandler<EventArgs>(DataGrid_CurrentCellChanged);
            dataGrid.SelectionChanged += DataGrid_SelectionChanged;
        }
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {           
            // Clearing the flag re-enables the StartBackgroundGetPost check in
            // DataGrid_LoadingRow.
            WcfClient.BackgroundServer.isBackgroundGetPostStart = false;
        }
        
        private void DataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // While the flag is set, row loads caused by cell navigation do not trigger
            // StartBackgroundGetPost.
            WcfClient.BackgroundServer.isBackgroundGetPostStart = true;
        }
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Only the load of row index 0 qualifies, and only when isBackgroundGetPost is on and
            // no start is marked.
            if (e.Row.GetIndex() == 0 && WcfClient.BackgroundServer.isBackgroundGetPost && !WcfClient.BackgroundServer.isBackgroundGetPostStart)
            {
                // A grid with two or fewer items is skipped: a Count of 2 returns here, while a
                // Count of 3 goes on.
                if (dataGrid.Items.Count <= 2)
                {
                    return;
                }
                if (e.Row.IsFocused || e.Row.IsEditing || e.Row.IsSelected || e.Row.IsSealed)
                {
                    return;
                }
                // The flag is set before the call, so any LoadingRow raised meanwhile fails the
                // first test.
                WcfClient.BackgroundServer.isBackgroundGetPostStart = true;
                WcfClient.BackgroundServer.StartBackgroundGetPost();
                // The reset is queued at ApplicationIdle priority, so the flag stays set until the
                // dispatcher has run its higher-priority pending work.
                this.dataGrid.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {

                    WcfClient.BackgroundServer.isBackgroundGetPostStart = false;
                }));
            }             
        }
        /// <summary>
        /// This property is a setter only, so the imported view model is reachable just through
        /// DataContext.
        /// </summary>
        [System.ComponentModel.Composition.Import]
        private ViewModel.MainRegion.ShuJuBiaoBianJiQuanXianViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Enter is marked handled so the grid's own Enter handling does not run. With 4 columns
        /// and the current cell at column 3 of row 1, colindex becomes 4 and wraps to row 2, column
        /// 0. When that row is past the last item, the method returns without moving.
        /// </summary>
        private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                e.Handled = true;
                int colindex = grid.Columns.IndexOf(dataGrid.CurrentColumn);
                int rowIndex = grid.Items.IndexOf(dataGrid.CurrentItem);
                colindex++;
                if (colindex > (grid.Columns.Count - 1))
                {
                    rowIndex++;
                    colindex = 0;
                    if (rowIndex > (grid.Items.Count - 1))
                    {
                        return;
                    }
                }
                // The move happens only while at least one cell is selected.
                if (grid.SelectedCells.Count != 0)
                {
                    DataGridHelper.SelectCellByIndex(grid, rowIndex, colindex);
                }
            }
        }
    }
}
