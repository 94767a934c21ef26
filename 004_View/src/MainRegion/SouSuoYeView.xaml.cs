/*
 * Shows the search page, whose two grids are set up in the constructor: dataGrid1 starts with one
 * placeholder row, and dataGrid's row-loading and cell/selection events drive the shared
 * BackgroundServer flags. The flags let a background fetch start only when the grid is idle and
 * nothing is selected. Double-clicking a read-only condition box opens a picker chosen by the
 * box's ToolTip. Its first word, when it is a SearchQuery.MenuComments key containing "ID", gives
 * a multi-select of menu ids; otherwise a date dialog opens. Each picker writes its choice back
 * into the box as comma-separated text.
 */
using ChartControls;
using Infrastructure;
using Infrastructure.Interfaces;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ViewModel.MainRegion;
using WcfClient;

namespace View.MainRegion
{
    [Export("SouSuoYeView", typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SouSuoYeView : UserControl, IMainsView
    {
        /// <summary>
        /// DbSelectIdDialog查询根据菜单id查询相应的选项
        /// </summary>
        public static SelectIdDialog selectIdDialog;
        /// <summary>
        /// DbSelectDatetimeDialog日期控件
        /// </summary>
        public static SelectDatetimeDialog selectDatetimeDialog;
        /// <summary>
        /// Exported as a shared MEF part, so one instance of this view is reused; the constructor
        /// runs once per instance.
        /// </summary>
        public SouSuoYeView()
        {
            InitializeComponent();

            // dataGrid1 starts with one dummy row whose menu name is the "no records yet, run a
            // query" hint, so the grid is not empty before the first search.
            var dataGridItems = new SortableObservableCollection<FormProcessor_SearchItem>();
            var model = new FormProcessor_SearchItem(new DatabaseObject_Menu(), 1, new List<string>());
            model.TableMenu = new DatabaseObject_Menu();
            model.TableMenu.Name = "当前0条记录，请执行条件查询";
            dataGridItems.Add(model);
            dataGrid1.ItemsSource = dataGridItems;

            // Columns size to their cell content; each loaded row goes through
            // DataGrid_LoadingRow, which may start a background fetch.
            dataGrid.ColumnWidth = DataGridLength.SizeToCells;
            dataGrid.LoadingRow += new EventHandler<DataGridRowEventArgs>(DataGrid_LoadingRow);

            //定位行获取开始
            dataGrid.CurrentCellChanged += DataGrid_CurrentCellChanged;

            // Selection and current-cell changes toggle BackgroundServer.isBackgroundGetPostStart,
            // which DataGrid_LoadingRow reads before starting a fetch.
            dataGrid.SelectionChanged += DataGrid_SelectionChanged;

        }

        /// <summary>
        /// Clearing the flag after a selection change lets the next load of row 0 start a
        /// background fetch again.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BackgroundServer.isBackgroundGetPostStart = false;
        }

        /// <summary>
        /// Setting the flag when the current cell moves blocks DataGrid_LoadingRow from starting a
        /// fetch while the user is working in the grid.
        /// </summary>
        private void DataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            BackgroundServer.isBackgroundGetPostStart = true;
        }

        /// <summary>
        /// Acts only when row 0 loads, background fetching is enabled and no fetch is already
        /// marked as started; any other row or state does nothing.
        /// </summary>
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (e.Row.GetIndex() == 0 && BackgroundServer.isBackgroundGetPost && !BackgroundServer.isBackgroundGetPostStart)
            {
                //在后台任务
                if (dataGrid.Items.Count <= 2 || e.Row.IsFocused || e.Row.IsEditing || e.Row.IsSelected || e.Row.IsSealed)
                {
                    //当前有选择,不加载
                    return;
                }
                // The flag is raised before the call so that rows loading during the fetch do not
                // start it again.
                BackgroundServer.isBackgroundGetPostStart = true;
                BackgroundServer.StartBackgroundGetPost();//执行获取post，下一次直到查询结束
                // The reset is queued at ApplicationIdle, so it runs only after the dispatcher has
                // finished pending work such as loading the new rows; the next row-0 load can then
                // trigger another fetch.
                dataGrid.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    //必需这1说明加载完成
                    BackgroundServer.isBackgroundGetPostStart = false;
                }));
            }
        }

        /// <summary>
        /// MEF injects the view model here; the setter only assigns it as DataContext, so bindings
        /// resolve against it.
        /// </summary>
        [Import]
        private SouSuoYeViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// 根据菜单ID名称选择将DbSelectIdDialog打开加载菜单选项
        /// 日期控件显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only read-only boxes open a picker; editable boxes keep normal double-click
            // behaviour.
            TextBox box = sender as TextBox;
            if (box.IsReadOnly)
            {
                //判断是否为菜单
                var tooltip = box.ToolTip.ToString().Split(' ');
                // The first space-separated word of the ToolTip picks the mode. It must be a
                // MenuComments key and contain "ID" for the id picker; every other read-only box
                // gets the date dialog.
                if (SearchQuery.MenuComments.Keys.Contains(tooltip[0]) && tooltip[0].Contains("ID"))
                {

                    // The dialog is stored in a static field while open and set back to null after
                    // it closes.
                    selectIdDialog = new SelectIdDialog();
                    selectIdDialog.DbSelectIdItems = new System.Collections.ObjectModel.ObservableCollection<DbSelectIdItem>();
                    // Pre-checks menus whose id appears in the box text: with text "3,7", the
                    // entries with id 3 and 7 start selected and all others are unselected.
                    foreach (var table in SearchQuery.MenuComments[tooltip[0]])
                    {
                        //加载选择的菜单
                        if (!StringHelper.IsNullOrWhiteSpace(box.Text) && box.Text.Split(',').ToList().Contains(table.GetId.ToString()))
                        {
                            // IsSelected is written onto the shared MenuComments entries
                            // themselves, so the marks stay on them after the dialog closes.
                            table.IsSelected = true;
                        }
                        else
                        {
                            table.IsSelected = false;
                        }
                        // Each entry is copied into a DbSelectIdItem with its id, name and current
                        // selection, which is what the dialog lists.
                        var dbSelectIdItem = new DbSelectIdItem(table.GetId, table.Name, table.IsSelected);
                        selectIdDialog.DbSelectIdItems.Add(dbSelectIdItem);
                    }

                    //获取Windows
                    selectIdDialog.Owner = DialogHelper.GetTopWindow();
                    // ShowDialog blocks until the user closes the dialog; the text is changed only
                    // when DialogResult is true.
                    selectIdDialog.ShowDialog();
                    if (selectIdDialog.DialogResult != null)
                    {
                        if ((bool)selectIdDialog.DialogResult == true)
                        {
                            if (selectIdDialog.SelectItems.Count > 0)
                            {
                                // Chosen ids go back as comma-separated text, the same form the
                                // pre-check loop above parses.
                                box.Text = string.Join(",", selectIdDialog.SelectItems);

                            }
                            else
                            {
                                //清除输入
                                box.Text = "";
                                //清除选中
                                foreach (var table in SearchQuery.MenuComments[tooltip[0]])
                                {
                                    // Confirming with nothing chosen empties the box and clears
                                    // every shared selection mark for this menu.
                                    table.IsSelected = false;
                                }
                            }
                        }
                    }
                    //卸载
                    selectIdDialog = null;
                }
                else
                {
                    // The box text is parsed back into the dialog. One value fills the single
                    // date; two or more fill start and stop from the first two. Text that is not a
                    // date makes Convert.ToDateTime throw.
                    selectDatetimeDialog = new SelectDatetimeDialog();
                    //加载选择日期
                    if (!StringHelper.IsNullOrWhiteSpace(box.Text))
                    {
                        var times = box.Text.Split(',').ToList();
                        if (times.Count > 0)
                        {
                            if (times.Count == 1)//单个日期
                            {
                                selectDatetimeDialog.CurrentDateTime = Convert.ToDateTime(times[0]);
                            }
                            else//两个日期
                            {
                                selectDatetimeDialog.StartDateTime = Convert.ToDateTime(times[0]);
                                selectDatetimeDialog.StopDateTime = Convert.ToDateTime(times[1]);
                            }
                        }
                    }

                    // The ToolTip, not the box text, decides the mode. A "最大值-最小值" ToolTip makes a
                    // BETWEEN range and drops any single date; otherwise the range is dropped.
                    if (box.ToolTip.ToString().Contains("最大值-最小值"))
                    {
                        selectDatetimeDialog.Symbol = "BETWEEN";
                        selectDatetimeDialog.CurrentDateTime = null;
                    }
                    else
                    {
                        selectDatetimeDialog.Symbol = "";
                        selectDatetimeDialog.StartDateTime = null;
                        selectDatetimeDialog.StopDateTime = null;
                    }
                    //获取Windows
                    selectDatetimeDialog.Owner = DialogHelper.GetTopWindow();
                    selectDatetimeDialog.ShowDialog();
                    if (selectDatetimeDialog.DialogResult != null)
                    {
                        if ((bool)selectDatetimeDialog.DialogResult == true)
                        {
                            List<string> strings = new List<string>();
                            if (selectDatetimeDialog.CurrentDateTime != null)
                            {
                                // Dates are written as yyyy-MM-dd: one value for a single date, or
                                // start then stop joined by a comma for a range. This is the same
                                // form the parsing above reads back.
                                strings.Add(((DateTime)selectDatetimeDialog.CurrentDateTime).ToString("yyyy-MM-dd"));
                            }

                            if (selectDatetimeDialog.StartDateTime != null && selectDatetimeDialog.StopDateTime != null)
                            {
                                strings.Add(((DateTime)selectDatetimeDialog.StartDateTime).ToString("yyyy-MM-dd"));
                                strings.Add(((DateTime)selectDatetimeDialog.StopDateTime).ToString("yyyy-MM-dd"));
                            }
                            // If neither a single date nor a full start/stop pair is set, the list
                            // is empty and the box is cleared.
                            box.Text = string.Join(",", strings);
                        }
                    }
                    //卸载
                    selectDatetimeDialog = null;
                }
            }
        }
    }
}
