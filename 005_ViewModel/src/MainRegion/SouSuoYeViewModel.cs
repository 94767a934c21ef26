/*
 * Backs a searchable, paged data grid for one menu's table. The constructor finds the menu whose
 * MainView matches this view, builds the breadcrumb by walking parent menus, and calls SetFields
 * with the login search keyword. It then subscribes SetFields to MainSouSuoYeViewEvent on the UI
 * thread, so later events reload the grid for another menu name. SetFields builds a SearchQuery
 * for the matching table and calls GetPosts, which rebuilds the where list and counts the rows;
 * onSearch then works out the paging fields and loads page one. First, Prev, Next, Last and
 * CurrentCount move the 1-based row window and reload Fps through SearchQuery.GetListStu, while
 * the selection commands keep SelectCount and IsAllSelected in step with each row's IsSelected
 * flag.
 */
using ChartControls;
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using Model.Helpers;
using Model.Templater;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ViewModel.RowDetailRegion;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// 查询编辑视图
    /// </summary>
    [Export(typeof(SouSuoYeViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SouSuoYeViewModel : CustomViewModelAction, IMainsViewModel
    {
        /// <summary>
        /// 表格信息编辑视图
        /// </summary>
        private readonly SearchChartDetailViewModel searchChartDetailViewModel;

        /// <summary>
        /// 构造器：查询编辑视图
        /// </summary>
        /// <param name="regionManager">区域管理器</param>
        /// <param name="eventAggregator">事件管理器</param>
        /// <param name="searchChartDetailViewModel">表格信息编辑视图</param>
        [ImportingConstructor]
        public SouSuoYeViewModel(
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            SearchChartDetailViewModel searchChartDetailViewModel)
        {
            //验证区域管理器和事件管理器
            if (regionManager == null)
            {
                // Each dependency is checked before any field is set, so a failed check leaves
                // nothing half built.
                throw new ArgumentNullException(nameof(regionManager));
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }
            if (searchChartDetailViewModel == null)
            {
                throw new ArgumentNullException(nameof(searchChartDetailViewModel));
            }

            //初始化区域管理器和事件管理器
            _regionManager = regionManager;
            // OnChartLine hands both of these to the chart detail view model and uses the region
            // manager to navigate.
            _eventAggregator = eventAggregator;
            // OnChartLine fills this view model with the selected rows before navigating to its
            // view.
            this.searchChartDetailViewModel = searchChartDetailViewModel;

            //标签关闭命令
            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);

            //通用命令
            RefreshCommand = new DelegateCommand(OnOpen);
            // ExcelCommand and ChartLineCommand need a DataGrid as their parameter, with a
            // SortableObservableCollection of FormProcessor_SearchItem as its ItemsSource; any
            // other parameter makes their casts throw InvalidCastException.
            ExcelCommand = new DelegateCommand<object>(OnExcel);
            ChartLineCommand = new DelegateCommand<object>(OnChartLine);
            // GetPosts never reads its argument, so whatever the view passes as the search
            // parameter has no effect.
            SearchCommand = new DelegateCommand<object>(GetPosts);

            //选择项
            SelectItemCommand = new DelegateCommand(SelectItemExecute);
            //全选
            SelectAllItemCommand = new DelegateCommand(SelectAllItemExecute);
            //全不选
            SelectAllNotItemCommand = new DelegateCommand(SelectAllNotItemExecute);

            //首页
            firstCommand = new DelegateCommand(First);
            //上一页
            prevCommand = new DelegateCommand(Prev);
            //下一页
            nextCommand = new DelegateCommand(Next);
            //尾页
            lastCommand = new DelegateCommand(Last);

            //调整每页显示条数
            pageCountCommand = new DelegateCommand<object>(CurrentCount);

            //按菜单名称获取菜单
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());

            //如果菜单是返回存储数据库对象
            if (Menu.isSaved())
            {
                //查询标题
                HeaderInfo = Menu.Name;

                //尾部导航
                headerInfoNote = HeaderInfo;

                //递归查找菜单名称
                RecursiveMenu(Menu.Parent_id);
            }

            //设置字段参数
            SetFields(_InitLoginDatabaseObjects.SearchKeyWord);

            //订阅显示全视图内容
            eventAggregator.GetEvent<MainSouSuoYeViewEvent>().Subscribe(SetFields, ThreadOption.UIThread);
        }

        /// <summary>
        /// 表格信息数据
        /// </summary>
        private SortableObservableCollection<FormProcessor_SearchItem> fps;
        /// <summary>
        /// 表格信息数据
        /// </summary>
        public SortableObservableCollection<FormProcessor_SearchItem> Fps
        {
            get { return fps; }
            set
            {
                // Searches and page moves assign a new collection here rather than changing the
                // old one, so this notification is what makes the grid show the new rows.
                fps = value;
                RaisePropertyChanged(() => Fps);
            }
        }

        /// <summary>
        /// 设置查询表格数据视图是否显示
        /// </summary>
        private Visibility dataGridVisibility = Visibility.Hidden;
        /// <summary>
        /// 查询表格数据视图是否显示
        /// </summary>
        public Visibility DataGridVisibility
        {
            get { return dataGridVisibility; }
            set
            {
                dataGridVisibility = value;

                RaisePropertyChanged(() => DataGridVisibility);

                // DgVisibility is kept as the opposite of this value: Hidden here gives Visible
                // there, and Visible or Collapsed here gives Hidden there.
                if (dataGridVisibility == Visibility.Hidden)
                {
                    DgVisibility = Visibility.Visible;
                }
                else
                {
                    DgVisibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 设置非查询表格数据视图是否显示
        /// </summary>
        private Visibility dgVisibility;
        /// <summary>
        /// 非查询表格数据视图是否显示
        /// </summary>
        public Visibility DgVisibility
        {
            get { return dgVisibility; }
            set
            {
                dgVisibility = value;

                RaisePropertyChanged(() => DgVisibility);
            }
        }

        /// <summary>
        /// 查询对象
        /// </summary>
        private SearchQuery searchQuery;
        /// <summary>
        /// 查询对象
        /// </summary>
        public SearchQuery SearchQuery
        {
            get { return searchQuery; }
            set
            {
                searchQuery = value;
                RaisePropertyChanged(() => SearchQuery);
            }
        }

        /// <summary>
        /// 选中旧值记录查询表格数据实例的ID
        /// </summary>
        IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();

        /// <summary>
        /// 选择项
        /// </summary>
        private void SelectItemExecute()
        {
            // IsAllSelected becomes true only when at least one row exists and every row is
            // selected. For example, three rows with two ticked give SelectCount 2 and
            // IsAllSelected false, and an empty Fps gives 0 and false.
            SelectCount = Fps.Count(i => i.IsSelected);

            if (SelectCount == 0)
            {
                IsAllSelected = false;
                return;
            }

            foreach (FormProcessor_SearchItem item in Fps)
            {
                if (!item.IsSelected)
                {
                    IsAllSelected = false;
                    return;
                }
            }

            IsAllSelected = true;
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAllItemExecute()
        {
            //如果全选标志
            if (IsAllSelected == true)
            {
                //全选则先清空旧记录
                OldSelected.Clear();

                //遍历所有查询表格数据实例
                foreach (FormProcessor_SearchItem item in Fps)
                {
                    //获取非旧记录的选中项
                    if (item.IsSelected == true && !OldSelected.ContainsKey(item.Search_id))
                    {
                        //记录旧值
                        OldSelected.Add(item.Search_id, item.IsSelected);
                    }

                    //选中新值
                    item.IsSelected = true;
                }
            }
            else if (IsAllSelected == false)
            {
                //遍历所有查询表格数据实例
                foreach (FormProcessor_SearchItem item in Fps)
                {
                    //遍历选中的旧值并排除
                    if (!OldSelected.ContainsKey(item.Search_id))
                    {
                        // This reads IsAllSelected as the new state of the select-all box. Rows
                        // whose Search_id was recorded in OldSelected when the box was last
                        // checked stay selected, so unchecking restores the earlier picks. With
                        // rows A, B and C and only B ticked, checking records B and ticks all
                        // three, and unchecking then clears A and C but leaves B. A repeated
                        // Search_id is recorded once, which keeps Dictionary.Add from throwing.
                        item.IsSelected = false;
                    }
                }
            }

            //获取选中具有true的项个数
            SelectCount = Fps.Count(i => i.IsSelected);
        }

        /// <summary>
        /// 全不选
        /// </summary>
        private void SelectAllNotItemExecute()
        {
            // Clears every row and the flag but leaves OldSelected untouched, so that record
            // changes only when the select-all box is next checked. onSearch calls this after each
            // search so a new result starts with nothing ticked.
            foreach (FormProcessor_SearchItem item in Fps)
            {
                item.IsSelected = false;
            }

            IsAllSelected = false;

            // The count is zero after the loop, but it still goes through the setter so the view
            // is notified.
            SelectCount = Fps.Count(i => i.IsSelected);
        }

        /// <summary>
        /// 选中查询表格数据项的个数
        /// </summary>
        private long selectCount;
        /// <summary>
        /// 选中查询表格数据项的个数
        /// </summary>
        public long SelectCount
        {
            get { return selectCount; }
            set
            {
                selectCount = value;
                RaisePropertyChanged(() => SelectCount);
            }
        }

        /// <summary>
        /// 全选/全不选标志，默认false全不选
        /// </summary>
        private bool isAllSelected;
        /// <summary>
        /// 全选/全不选标志，默认false全不选
        /// </summary>
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                isAllSelected = value;
                RaisePropertyChanged(() => IsAllSelected);
            }
        }

        /// <summary>
        /// 每页显示数量
        /// </summary>
        private long pageCount = 25;
        /// <summary>
        /// 每页显示数量
        /// </summary>
        public long PageCount
        {
            get { return pageCount; }
            set
            {
                // Notification fires only on an actual change, and the paging and header
                // properties below follow the same guard.
                if (pageCount != value)
                {
                    pageCount = value;
                    RaisePropertyChanged(() => PageCount);
                }
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        private long totalPage;
        /// <summary>
        /// 总页数
        /// </summary>
        public long TotalPage
        {
            get { return totalPage; }
            set
            {
                if (totalPage != value)
                {
                    totalPage = value;
                    RaisePropertyChanged(() => TotalPage);
                }
            }
        }

        /// <summary>
        /// 当前页
        /// </summary>
        private long currentPage;
        /// <summary>
        /// 当前页
        /// </summary>
        public long CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage != value)
                {
                    currentPage = value;
                    RaisePropertyChanged(() => CurrentPage);
                }
            }
        }

        /// <summary>
        /// 当前开始数据位置
        /// </summary>
        private long currentStart;
        /// <summary>
        /// 当前开始数据位置
        /// </summary>
        public long CurrentStart
        {
            get { return currentStart; }
            set
            {
                // CurrentStart and CurrentEnd are 1-based, inclusive row positions. Callers turn
                // them into an offset of currentStart - 1 and a count of currentEnd - currentStart
                // + 1 for GetListStu, so rows 26 to 50 become offset 25 and count 25.
                if (currentStart != value)
                {
                    currentStart = value;
                    RaisePropertyChanged(() => CurrentStart);
                }
            }
        }

        /// <summary>
        /// 当前结束数据位置
        /// </summary>
        private long currentEnd;
        /// <summary>
        /// 当前结束数据位置
        /// </summary>
        public long CurrentEnd
        {
            get { return currentEnd; }
            set
            {
                if (currentEnd != value)
                {
                    currentEnd = value;
                    RaisePropertyChanged(() => CurrentEnd);
                }
            }
        }

        /// <summary>
        /// 总记录数
        /// </summary>
        private long taskCount;
        /// <summary>
        /// 总记录数
        /// </summary>
        public long TaskCount
        {
            get { return taskCount; }
            set
            {
                if (taskCount != value)
                {
                    taskCount = value;
                    RaisePropertyChanged(() => TaskCount);
                }
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        private string headerInfo;
        /// <summary>
        /// 标题
        /// </summary>
        public string HeaderInfo
        {
            get { return headerInfo; }
            set
            {
                if (headerInfo != value)
                {
                    headerInfo = value;
                    RaisePropertyChanged(() => HeaderInfo);
                }
            }
        }

        /// <summary>
        /// 尾部导航
        /// </summary>
        private string headerInfoNote = "";
        /// <summary>
        /// 尾部导航
        /// </summary>
        public string HeaderInfoNote
        {
            get { return headerInfoNote; }
            set
            {
                if (headerInfoNote != value)
                {
                    // The constructor and RecursiveMenu write the headerInfoNote field directly,
                    // so the breadcrumb they build raises no notification through this setter.
                    headerInfoNote = value;
                    RaisePropertyChanged(() => HeaderInfoNote);
                }
            }
        }

        /// <summary>
        /// 当前查询表格的视图表单名称
        /// </summary>
        public string MainView
        {
            get
        {
                // The constructor uses this fixed name to find this view's menu. OnOpen and
                // CurrentCount also pass it to GetPosts, which ignores its argument.
                return "SouSuoYeView";
            }
        }

        /// <summary>
        /// 菜单标签名称关闭命令
        /// </summary>
        public ICommand MainItemCloseCommand { get; private set; }

        /// <summary>
        /// 界面按钮事件之刷新
        /// </summary>
        public ICommand RefreshCommand { get; private set; }

        /// <summary>
        /// 界面按钮事件之增加
        /// </summary>
        public ICommand AddCommand { get; private set; }

        /// <summary>
        /// 界面按钮事件之修改
        /// </summary>
        public ICommand EditCommand { get; private set; }

        /// <summary>
        /// 界面按钮事件之保存
        /// </summary>
        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// 界面按钮事件之附件
        /// </summary>
        public ICommand AnnexCommand { get; private set; }

        /// <summary>
        /// 界面按钮事件之打印
        /// </summary>
        public ICommand PrintCommand { get; private set; }

        /// <summary>
        /// 界面按钮事件之删除
        /// </summary>
        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// 界面按钮事件之详细
        /// </summary>
        public ICommand DetailedCommand { get; private set; }

        /// <summary>
        /// 选择查询表格数据项目视图事件
        /// </summary>
        public ICommand SelectItemCommand { get; private set; }

        /// <summary>
        /// 全部选择查询表格数据项目视图事件
        /// </summary>
        public ICommand SelectAllItemCommand { get; private set; }

        /// <summary>
        /// 全部不选择查询表格数据项目视图事件
        /// </summary>
        public ICommand SelectAllNotItemCommand { get; private set; }

        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand<object> SearchCommand { get; private set; }

        /// <summary>
        /// 下一页命令
        /// </summary>
        private readonly ICommand nextCommand;
        /// <summary>
        /// 下一页命令
        /// </summary>
        public ICommand NextCommand
        {
            get { return nextCommand; }
        }

        /// <summary>
        /// 尾页命令
        /// </summary>
        private readonly ICommand lastCommand;
        /// <summary>
        /// 尾页命令
        /// </summary>
        public ICommand LastCommand
        {
            get { return lastCommand; }
        }

        /// <summary>
        /// 首页命令
        /// </summary>
        private readonly ICommand firstCommand;
        /// <summary>
        /// 首页命令
        /// </summary>
        public ICommand FirstCommand
        {
            get { return firstCommand; }
        }

        /// <summary>
        /// 上一页命令
        /// </summary>
        private readonly ICommand prevCommand;
        /// <summary>
        /// 上一页命令
        /// </summary>
        public ICommand PrevCommand
        {
            get { return prevCommand; }
        }

        /// <summary>
        /// 每页显示条数命令
        /// </summary>
        private readonly ICommand pageCountCommand;
        /// <summary>
        /// 每页显示条数命令
        /// </summary>
        public ICommand PageCountCommand
        {
            get { return pageCountCommand; }
        }

        /// <summary>
        /// 加法命令
        /// </summary>
        public ICommand PlusCommand { get; private set; }

        /// <summary>
        /// 减法命令
        /// </summary>
        public ICommand ReduceCommand { get; private set; }

        /// <summary>
        /// 导出表格命令
        /// </summary>
        public ICommand ExcelCommand { get; private set; }

        /// <summary>
        /// 折线统计图命令
        /// </summary>
        public ICommand ChartLineCommand { get; private set; }

        /// <summary>
        /// 表单字段可用的属性类型
        /// </summary>
        private static readonly Type[] ColumnTypes =
        {
            typeof(int), typeof(int?),
            typeof(long), typeof(long?),
            typeof(float), typeof(float?),
            typeof(double), typeof(double?),
            typeof(decimal), typeof(decimal?),
            typeof(string),
            typeof(DateTime)
        };

        /// <summary>
        /// 通用命令刷新数据
        /// </summary>
        private void OnOpen()
        {
            // Refresh reruns the whole search: the where list is rebuilt, the rows are recounted
            // and the grid goes back to page one with nothing selected.
            GetPosts(MainView);
        }

        /// <summary>
        /// 导出表格
        /// </summary>
        /// <param name="dataGrid">表格对象</param>
        private void OnExcel(object dataGrid)
        {
            //获取表格
            List<FormProcessor_SearchItem> list = ((SortableObservableCollection<FormProcessor_SearchItem>)((System.Windows.Controls.DataGrid)dataGrid).ItemsSource).ToList();

            //初始化查询条件容器
            Dictionary<string, List<string>> res = new Dictionary<string, List<string>>();

            //如果表格有数据
            if (list.Count > 0)
            {
                //定义并添加列
                foreach (var column in SearchQuery.MultiSelects.Values.ToList())
                {
                    // One entry is made for each displayed column, keyed by its comment, which is
                    // how SetFields stores MultiSelects values and how row Profile values are
                    // looked up. Two columns with the same comment would make this Add throw. Only
                    // the rows held by the grid's ItemsSource are exported; nothing is queried
                    // again here.
                    res.Add(column, new List<string>());

                    // The values are gathered in v, and v replaces the empty list at the end of
                    // the column, so the list added above only reserves the key.
                    List<string> v = new List<string>();

                    foreach (FormProcessor_SearchItem item in list)
                    {
                        //取值
                        string p = item.Profile[column];

                        //处理null
                        p = p.IsNullOrWhiteSpace() ? "" : p.ToString();

                        //处理日期时间格式和传染病日期格式
                        p = new ColumnLinkIdMultiConverter().Convert(new object[] { p, column }, null, null, null).ToString();

                        // p here is the converter's output for the value and its column, turned to
                        // text. Only text that parses as a date is changed further below.
                        DateTime dt;
                        //如果是日期格式
                        if (DateTime.TryParse(p, out dt))
                        {
                            //如果日期是最小日期则清空
                            if (dt == DateHelper.MinValue)
                            {
                                // A date equal to DateHelper.MinValue is exported as an empty
                                // cell. The emptied text then fails the midnight check below, so
                                // it stays empty.
                                p = "";
                            }

                            //如果日期格式包含时分秒则去掉
                            if (p.Contains("00:00:00") || p.Contains("0:00:00"))
                            {
                                // A date whose text carries a midnight time is rewritten as
                                // date-only text in the pattern shown. Dates with any other time
                                // keep the converter's text.
                                p = DateTime.Parse(p).ToString("yyyy年MM月dd日");
                            }
                        }

                        //添加值
                        v.Add(p);
                    }

                    // The filled list replaces the placeholder, so each column list has one entry
                    // per exported row, in row order.
                    res[column] = v;
                }
            }

            //如果结果大于0则导出
            if (res.Count > 0)
            {
                //获取Excel实例
                EPPlusToExcel excel = new EPPlusToExcel();

                // The table menu's name is used as the name passed to ExportToExcel and, with
                // .xlsx appended, as the file name given to Save. When the grid holds no rows, res
                // stays empty and nothing is written.
                string path = searchQuery.TableMenu.Name;

                //导出Excel
                excel.ExportToExcel(path, res);

                //保存工作簿
                excel.Save(path + ".xlsx");
            }
        }

        /// <summary>
        /// 折线统计图
        /// </summary>
        /// <param name="dataGrid">表格对象</param>
        private void OnChartLine(object dataGrid)
        {
            //已知分组字段
            List<DatabaseObject_TableColumnInfo> columns = SearchQuery.tableInfo.TableColumnInfos.Where(w => searchQuery.MultiSelects.Values.Contains(w.ColumnComment)).ToList();

            //获取日期和数值类型分组字段
            columns = columns.Where(
                w => w.DataType == "datetime" ||
                     w.DataType == "float" ||
                     w.DataType == "double" ||
                     w.DataType == "decimal" ||
                     //排除ID及分组字段
                     ((w.DataType == "long") &&
                     (!w.ColumnComment.Contains("ID")) &&
                     (!w.ColumnComment.Contains("年")) &&
                     (!w.ColumnComment.Contains("月")) &&
                     (!w.ColumnComment.Contains("日")))
                     ).ToList();

            // columns keeps the displayed columns (matched by comment) typed datetime, float,
            // double or decimal, plus long columns whose comment contains none of the listed
            // markers. Other types, int among them, are left out. If none qualify, the user gets a
            // message and nothing is charted.
            if (columns.Count > 0)
            {
                //获取表格数据
                List<FormProcessor_SearchItem> list = ((SortableObservableCollection<FormProcessor_SearchItem>)((System.Windows.Controls.DataGrid)dataGrid).ItemsSource).ToList();

                // Only ticked rows are charted, so the user must select rows through the selection
                // commands first.
                list = list.Where(w => w.IsSelected == true).ToList();

                // The chart view model gets the table info, the qualifying columns and the
                // selected rows before navigation, so it already holds the data when
                // RowDetailRegion shows /SearchChartDetailView.
                if (list.Count > 0)
                {
                    //查询数据
                    searchChartDetailViewModel.SetFpInfo(_regionManager, _eventAggregator, SearchQuery.tableInfo, columns, list);

                    //导航图表详细视图
                    _regionManager.RequestNavigate("RowDetailRegion", new Uri("/SearchChartDetailView", UriKind.Relative));
                }
                else
                {
                    // Reached when qualifying columns exist but no row is ticked.
                    MessageBox.Show("请选择要分析的数据记录");
                }
            }
            else
            {
                // Reached when none of the displayed columns has a date or numeric type that
                // passes the filter above.
                MessageBox.Show("所选列必须是包含日期和数值类型的字段");
            }
        }

        /// <summary>
        /// 获取上级菜单名称
        /// </summary>
        /// <param name="parent_id">上级菜单ID</param>
        private void RecursiveMenu(long parent_id)
        {
            // The parent is found by matching GetId against parent_id across all login menus.
            DatabaseObject_Menu menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());

            // The parent's name is put in front before the stop test, so the menu that ends the
            // walk is still shown. Starting from C, whose parent B has no MainView and whose
            // grandparent A has one, the note goes from C to B » C to A » B » C, and then the walk
            // stops.
            headerInfoNote = menu.Name + " » " + headerInfoNote;

            // The walk goes on only while the parent is a saved menu with no MainView of its own.
            if (menu.isSaved() && menu.MainView.IsNullOrWhiteSpace())
            {
                RecursiveMenu(menu.Parent_id);
            }
        }

        /// <summary>
        /// 设置字段参数
        /// </summary>
        /// <param name="menuName">菜单名称</param>
        private void SetFields(string menuName)
        {
            //隐藏
            DataGridVisibility = Visibility.Hidden;

            //获取菜单信息
            DatabaseObject_Menu tableMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == menuName).ToList());

            //如果表信息有数据
            if (_InitLoginDatabaseObjects.TableInfos.Count > 0)
            {
                //获取菜单对应表信息
                List<DatabaseObject_TableInfo> tableInfos = _InitLoginDatabaseObjects.TableInfos.Where(w => (w.TableComment == tableMenu.TableComment)).ToList();

                // Only the first table info whose TableComment equals the menu's is used. If none
                // matches, or no column infos come back, SearchQuery keeps its earlier value and
                // the grid stays hidden from the first step of this method.
                if (tableInfos.Count > 0)
                {
                    //获取表信息
                    DatabaseObject_TableInfo tableInfo = tableInfos.FirstOrDefault();

                    // Column infos are loaded fresh on every call and set on the table info object
                    // held in _InitLoginDatabaseObjects.TableInfos. This replaces whatever list an
                    // earlier call left there, including a narrowed one.
                    tableInfo.TableColumnInfos = DatabaseObject_TableColumnInfo.GetTableFieldInfo(tableInfo.TableSchema, tableInfo.TableName);

                    if (tableInfo.TableColumnInfos.Count > 0)
                    {
                        //实例化查询对象
                        SearchQuery = new SearchQuery(tableMenu, tableInfo);

                        //如果存在表单
                        if (SearchQuery.IsExistMainView)
                        {
                            //如果是用户台账
                            if (tableInfo.TableName == "desktops_taizhang" || tableInfo.TableName == "desktops_shiwujilu" || tableInfo.TableName == "data_ZhuangZaiJiBaoYangTaiZhang")
                            {
                                // For the three listed tables, the columns are narrowed to those
                                // that are writable properties of the form class named after the
                                // menu's MainView. With desktops_taizhang, a MainView of
                                // FooTaiZhangView leads to Model.FormProcessors.FormProcessor_Foo;
                                // with the other two tables, FooView leads to the same class.
                                // Replace removes every occurrence of the suffix, not just the
                                // last one.
                                List<string> columnNames = new List<string>();

                                if (tableInfo.TableName == "desktops_taizhang")
                                {
                                    //获取菜单表单使用类对象的字段
                                    columnNames = FormProcessorColumnNames("Model.FormProcessors.FormProcessor_" + SearchQuery.TableMenu.MainView.Replace("TaiZhangView", ""));
                                }
                                else
                                {
                                    //获取菜单表单使用类对象的字段
                                    columnNames = FormProcessorColumnNames("Model.FormProcessors.FormProcessor_" + SearchQuery.TableMenu.MainView.Replace("View", ""));
                                }

                                // A column also stays if its comment is a key of MenuComments.
                                // When the class is missing or yields no names, no narrowing is
                                // done and every column is kept.
                                if (columnNames.Count > 0)
                                {
                                    //获取菜单表单使用类对象的字段
                                    tableInfo.TableColumnInfos = tableInfo.TableColumnInfos.Where(w => (columnNames.Contains(w.ColumnName) || SearchQuery.MenuComments.Keys.Contains(w.ColumnComment))).ToList();
                                }
                            }
                        }

                        //初始化查询列字段名称，方类型是：ColumnName字段名，ColumnComment中文注释
                        Dictionary<string, string> tempColumnNames = new Dictionary<string, string>();

                        //初始化查询列字段名称，方类型是：ColumnName=>ColumnComment
                        Dictionary<string, string> tempMultiSelects = new Dictionary<string, string>();

                        //添加字段
                        foreach (var item in tableInfo.TableColumnInfos)
                        {
                            // Columns whose comment is in RemoveComments are left out of both maps
                            // and the where items. Each kept column adds a QueryWhereItem, which
                            // GetPosts later turns into conditions.
                            if (!SearchQuery.RemoveComments.Contains(item.ColumnComment))
                            {
                                // ProfileFields and MultiSelects start out as the same column name
                                // to comment map. GetPosts selects by the keys, while the Excel
                                // and chart commands match columns by the values. A repeated
                                // ColumnName would make these Add calls throw.
                                tempColumnNames.Add(item.ColumnName, item.ColumnComment);
                                tempMultiSelects.Add(item.ColumnName, item.ColumnComment);
                                //添加对象查询条件
                                SearchQuery.QueryWhereItems.Add(new QueryWhereItem(item));
                            }
                        }

                        //按列名注释字段获取列名
                        SearchQuery.ProfileFields = tempColumnNames;

                        //选择中字段数据
                        SearchQuery.MultiSelects = tempMultiSelects;
                        //获取表格数据
                        GetPosts(null);
                    }
                }
            }
        }

        /// <summary>
        /// 查询表格数据
        /// </summary>
        /// <param name="o">查询条件参数</param>
        private void GetPosts(object o)
        {
            //判断查询对象存在
            if (searchQuery != null && searchQuery.tableInfo.IsLoad())
            {
                // With no query, an unloaded table info or no displayed columns, nothing happens:
                // Fps and the paging fields keep their previous values.
                if (searchQuery.MultiSelects.Count > 0)
                {
                    // The where list is replaced on every call, so conditions from earlier
                    // searches do not pile up.
                    searchQuery.options["where"] = new List<string>();

                    //如果存在表单
                    if (searchQuery.IsExistMainView)
                    {
                        // When the menu has a main view, rows are limited to those whose mainview
                        // column matches it. Single quotes are doubled so a name like A'B is
                        // written as 'A''B' inside the literal.
                        searchQuery.options["where"].Add(searchQuery.tableInfo.TableName + ".mainview = '" + searchQuery.TableMenu.MainView.Replace("'", "''") + "'");
                    }

                    if (searchQuery.QueryWhereItems.Count > 0)
                    {
                        foreach (var item in searchQuery.QueryWhereItems)
                        {
                            // Items whose GetWhereQuery returns null or whitespace add nothing.
                            // The method is called twice per item, once to test and once to add.
                            if (!item.GetWhereQuery().IsNullOrWhiteSpace())
                            {
                                searchQuery.options["where"].Add(item.GetWhereQuery());
                            }
                        }
                    }

                    // The count uses the same options, where list included, so TaskCount matches
                    // the rows the pages will later fetch. firstColumnInfo supplies the column
                    // name passed with them.
                    TaskCount = DatabaseObject._GetCount(searchQuery.tableInfo.TableSchema, searchQuery.options, searchQuery.tableInfo.TableName, SearchQuery.firstColumnInfo.ColumnName);

                    // onSearch always starts from page one, so any new search or refresh resets
                    // the paging.
                    onSearch();
                }
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void onSearch()
        {
            //获取总页数
            TotalPage = (TaskCount / PageCount) * PageCount < TaskCount ? (TaskCount / PageCount) + 1 : TaskCount / PageCount;
            //设置当前页
            CurrentPage = 1;
            //设置开始数据位置
            CurrentStart = 1;
            //设置结束数据位置
            CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;

            //设置查询字段
            searchQuery.options["select"] = searchQuery.MultiSelects.Keys.ToList();

            // TotalPage above is a rounded-up division. With TaskCount 53 and PageCount 25, 53 /
            // 25 gives 2 and 2 * 25 = 50 is below 53, so there are 3 pages. With 50 rows there are
            // exactly 2 pages, and with 0 rows TotalPage and CurrentEnd are 0. The select option
            // holds the column names in MultiSelects keys.
            if (TaskCount > 0)
            {
                DataGridVisibility = Visibility.Visible;
                // For the first page this asks for offset 0 and count CurrentEnd, for example 25
                // rows out of 53.
                Fps = SearchQuery.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
            else
            {
                // An empty result hides the grid, binds an empty collection and tells the user
                // nothing was found; CurrentPage stays at 1 while TotalPage is 0.
                DataGridVisibility = Visibility.Hidden;
                Fps = new SortableObservableCollection<FormProcessor_SearchItem>();
                MessageBox.Show("提示信息:没有查询至指定内容!");
            }

            //全不选
            SelectAllNotItemExecute();
        }

        /// <summary>
        /// 获取表单类对象的字段名称
        /// </summary>
        /// <param name="formProcessorClass">表单类全名</param>
        /// <returns>字段名称集合</returns>
        public static List<string> FormProcessorColumnNames(string formProcessorClass)
        {
            // Returns the names of the properties of the form class that can be written and map to
            // simple column types. SetFields uses them to narrow a table's columns.
            List<string> names = new List<string>();

            //按名称获取表单类型
            Type formType = Type.GetType(formProcessorClass + ", Model");

            // The name is looked up in the Model assembly. When no such type is found, GetType
            // returns null, the user gets a message and an empty list comes back.
            if (formType != null)
            {
                foreach (PropertyInfo property in formType.GetProperties())
                {
                    // Any exception while checking a single property is swallowed, and that
                    // property is skipped.
                    try
                    {
                        //只取可写的数值、字符串和日期类型属性，排除索引器
                        if (property.CanWrite && ColumnTypes.Contains(property.PropertyType) && property.Name != "Item")
                        {
                            // A property is kept only if it has a setter, its type is exactly one
                            // of ColumnTypes and it is not named Item. A DateTime? or bool
                            // property is therefore left out, while int and int? are kept.
                            names.Add(property.Name);
                        }
                    }
                    catch
                    {
                        //忽略无法读取的属性
                    }
                }
            }
            else
            {
                MessageBox.Show("无此类型的表单");
            }

            // An empty list makes SetFields keep all of the table's columns.
            return names;
        }

        /// <summary>
        /// 下一页
        /// </summary>
        private void Next()
        {
            // Nothing happens on the last page. The new start is worked out from the page number
            // before it is raised, so the order of these steps matters.
            if (CurrentPage < TotalPage)
            {
                // With PageCount 25 and TaskCount 53, moving from page 1 gives start 26 and end
                // min(50, 53) = 50. Moving from page 2 gives start 51 and end min(75, 53) = 53.
                CurrentStart = CurrentPage * PageCount + 1;
                CurrentEnd = (CurrentStart + PageCount - 1) > TaskCount ? TaskCount : CurrentStart + PageCount - 1;
                CurrentPage += 1;
                Fps = SearchQuery.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }

        /// <summary>
        /// 尾页
        /// </summary>
        private void Last()
        {
            CurrentPage = TotalPage;
            // With 53 rows in 3 pages, the last page starts at (3 - 1) * 25 + 1 = 51 and ends at
            // TaskCount 53; with one page or fewer it starts at 1.
            CurrentStart = TotalPage > 1 ? (CurrentPage - 1) * PageCount + 1 : 1;
            CurrentEnd = TaskCount;
            Fps = SearchQuery.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        /// <summary>
        /// 上一页
        /// </summary>
        private void Prev()
        {
            // Nothing happens on page one.
            if (CurrentPage > 1)
            {
                CurrentPage -= 1;
                // The new end is taken from the old start before that start is overwritten. Going
                // back from page 3 (rows 51 to 53) gives end 50 and then start (2 - 1) * 25 + 1 =
                // 26.
                CurrentEnd = CurrentStart - 1;
                CurrentStart = (CurrentPage - 1) * PageCount + 1;
                Fps = SearchQuery.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
            }
        }

        /// <summary>
        /// 首页
        /// </summary>
        private void First()
        {
            //设置当前页
            CurrentPage = 1;
            //设置当前开始数据位置
            CurrentStart = 1;
            //设置当前结束数据位置
            CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
            // Unlike onSearch, this neither recounts the rows nor clears the selection; it only
            // reloads rows 1 to min(PageCount, TaskCount).
            Fps = SearchQuery.GetListStu(currentStart - 1, currentEnd - currentStart + 1);
        }

        /// <summary>
        /// 当前展示数量
        /// </summary>
        /// <param name="quantity">数量</param>
        private void CurrentCount(object quantity)
        {
            // Convert.ToInt32 accepts a boxed number or numeric text such as "50"; text that is
            // not a number throws FormatException.
            PageCount = Convert.ToInt32(quantity);
            // The search is rerun, so the pages are worked out again with the new size from page
            // one. With 53 rows and a size of 50, that gives 2 pages, and page one shows rows 1 to
            // 50.
            GetPosts(MainView);
        }
    }
}
