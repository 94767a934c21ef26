/*
 * Runs a data grid view that is exported through MEF as a shared IMainsView, with the imported
 * view model as its DataContext. Grid events toggle the static
 * WcfClient.BackgroundServer.isBackgroundGetPostStart flag: it is cleared on selection change and
 * set on current-cell change. When the first row loads and the flag is clear,
 * StartBackgroundGetPost is called. Pressing Enter advances selection cell by cell and wraps to
 * the next row.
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
    [System.ComponentModel.Composition.Export("WenDangView", typeof(Infrastructure.Interfaces.IMainsView))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    /// <summary>
    /// WenDangView.xaml 的交互逻辑
    /// </summary>
    public partial class WenDangView : UserControl, Infrastructure.Interfaces.IMainsView
    {
        
        public WenDangView()
        {
            // dataGrid exists only after InitializeComponent has assigned the named XAML elements.
            InitializeComponent();
            dataGrid.ColumnWidth = DataGridLength.SizeToCells;
            dataGrid.LoadingRow += new EventHandler<DataGridRowEventArgs>(DataGrid_LoadingRow);
            dataGrid.CurrentCellChanged += new EventHandler<EventArgs>(DataGrid_CurrentCellChanged);
            dataGrid.SelectionChanged += DataGrid_SelectionChanged;
        }
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {           
            // Reopens the path in DataGrid_LoadingRow that can call StartBackgroundGetPost.
            WcfClient.BackgroundServer.isBackgroundGetPostStart = false;
        }
        
        private void DataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Marks a start as in progress, so row loads caused by moving between cells do not
            // start another one.
            WcfClient.BackgroundServer.isBackgroundGetPostStart = true;
        }
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // The check runs only when row 0 loads, isBackgroundGetPost is true and no start is
            // flagged.
            if (e.Row.GetIndex() == 0 && WcfClient.BackgroundServer.isBackgroundGetPost && !WcfClient.BackgroundServer.isBackgroundGetPostStart)
            {
                // A grid with at most two items never triggers a start. For example, 2 items
                // return here and 3 items continue.
                if (dataGrid.Items.Count <= 2)
                {
                    return;
                }
                // A row that is focused, editing, selected or sealed is left untouched.
                if (e.Row.IsFocused || e.Row.IsEditing || e.Row.IsSelected || e.Row.IsSealed)
                {
                    return;
                }
                // The flag is raised before the call, so nested LoadingRow events exit at the
                // first condition.
                WcfClient.BackgroundServer.isBackgroundGetPostStart = true;
                WcfClient.BackgroundServer.StartBackgroundGetPost();
                // The flag is cleared only once the dispatcher reaches idle priority, after the
                // pending row loads and other higher-priority work.
                this.dataGrid.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {

                    WcfClient.BackgroundServer.isBackgroundGetPostStart = false;
                }));
            }             
        }
        /// <summary>
        /// The MEF import only assigns DataContext, because the property has no getter.
        /// </summary>
        [System.ComponentModel.Composition.Import]
        private ViewModel.MainRegion.WenDangViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }      

        /// <summary>
        /// With 5 columns and the current cell at column 4 of row 0, the next cell is row 1, column
        /// 0. If row 1 does not exist, nothing moves. Setting Handled keeps the grid's default
        /// Enter behavior from running.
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
                // The selection moves only if some cell is already selected.
                if (grid.SelectedCells.Count != 0)
                {
                    DataGridHelper.SelectCellByIndex(grid, rowIndex, colindex);
                }
            }
        }
    }
}
