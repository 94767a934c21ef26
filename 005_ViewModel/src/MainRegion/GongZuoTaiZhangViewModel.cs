/*
 * Drives a paged worksheet of ledger records in WPF. Picking a template fills the division list,
 * and picking a division loads record rows one page at a time from the database. Prism events from
 * other views pick the template list, jump straight to a template, or report a row checkbox
 * change; each handler ignores events whose view name differs from MainView. GetPosts builds the
 * shared where-list in options and counts the matching rows, and SetPosts and the First, Prev,
 * Next and Last methods then fetch each page through GetListStu with that same list. Row commands
 * (add, insert above or below, delete, import, Excel export) write through the database objects
 * and then usually reload the first page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;

using Model;
using Model.FormProcessors;
using Model.DatabaseObjects;
using Model.Helpers;

using Infrastructure;
using Infrastructure.Interfaces;

using ViewModel._Controllers;

using WcfClient;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// MEF creates one shared instance for all importers, so this state (selected template,
    /// division, page, selection) is common to every view that imports this view model.
    /// </summary>
    [Export(typeof(GongZuoTaiZhangViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GongZuoTaiZhangViewModel : CustomViewModelAction, IMainsViewModel
    {
        /// <summary>
        /// Paging commands are built once in the constructor and exposed through read-only
        /// properties; each one moves the page window and refetches the rows.
        /// </summary>
        private readonly ICommand firstCommand;
        private readonly ICommand prevCommand;
        private readonly ICommand nextCommand;
        private readonly ICommand lastCommand;
        private readonly ICommand pageCountCommand;

        /// <summary>
        /// Rows of the current page only; GetListStu replaces this collection on each page change
        /// rather than appending to it.
        /// </summary>
        private ObservableCollection<FormProcessor_GongZuoTaiZhang> fps;
        private List<DatabaseObject_TaskTableTemplate> templates;
        private DatabaseObject_TaskTableTemplate template;
        private List<DatabaseObject_Menu> divisions;
        private DatabaseObject_Menu division;
        private string inputFilename;
        private bool isSetDuserRole;
        /// <summary>
        /// Where-clauses of the last GetPosts call. GetListStu reuses them for every page, so the
        /// page fetches and TaskCount always use the same filter.
        /// </summary>
        private List<string> options = new List<string>();
        /// <summary>
        /// Where-clauses and order-by for the template query. The constructor seeds them, and
        /// GetTemplates may replace the where-list with an extended one.
        /// </summary>
        private List<string> template_option_w = new List<string>();
        private List<string> template_option_o = new List<string>();
        private long selectCount;
        private bool isAllSelected;
        /// <summary>
        /// Ids of rows that were already checked when select-all was switched on; switching it off
        /// again leaves these rows checked.
        /// </summary>
        private IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();
        /// <summary>
        /// Default page size; CurrentCount replaces it and reloads from page 1.
        /// </summary>
        private long pageCount = 25;
        private long totalPage;
        private long currentPage;
        private long currentStart;
        private long currentEnd;
        private long taskCount;
        private string headerInfo;
        /// <summary>
        /// Breadcrumb text built by RecursiveMenu. It is written to the field directly in the
        /// constructor, so no change notification is raised for that first value.
        /// </summary>
        private string headerInfoNote = "";

        public ICommand MainItemCloseCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand AnnexCommand { get; private set; }
        public ICommand PrintCommand { get; private set; }
        public ICommand DetailedCommand { get; private set; }
        public ICommand NextCommand { get { return nextCommand; } }
        public ICommand LastCommand { get { return lastCommand; } }
        public ICommand FirstCommand { get { return firstCommand; } }
        public ICommand PrevCommand { get { return prevCommand; } }
        public ICommand PageCountCommand { get { return pageCountCommand; } }
        public ICommand SelectItemCommand { get; private set; }
        public ICommand SelectAllItemCommand { get; private set; }
        public ICommand SelectAllNotItemCommand { get; private set; }
        public ICommand PlusCommand { get; private set; }
        public ICommand ReduceCommand { get; private set; }

        public string HeaderInfo
        {
            get { return this.headerInfo; }
            set
            {
                if (this.headerInfo != value)
                {
                    this.headerInfo = value;
                    RaisePropertyChanged(() => this.HeaderInfo);
                }
            }
        }

        public string HeaderInfoNote
        {
            get { return this.headerInfoNote; }
            set
            {
                if (this.headerInfoNote != value)
                {
                    this.headerInfoNote = value;
                    RaisePropertyChanged(() => this.HeaderInfoNote);
                }
            }
        }

        public ICommand ExcelCommand { get; private set; }
        public ICommand ShowTableCommand { get; private set; }
        public ICommand UpInsertCommand { get; private set; }
        public ICommand DownInsertCommand { get; private set; }
        public ICommand OpenFileDialogCommand { get; private set; }
        public ICommand ImportFileCommand { get; private set; }

        [ImportingConstructor]
        public GongZuoTaiZhangViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IReprotsController reportsController)
        {
            // init runs before the null checks, so it must not rely on the region manager or event
            // aggregator.
            init();

            if (regionManager == null) { throw new ArgumentNullException("regionManager"); }
            if (eventAggregator == null) { throw new ArgumentNullException("eventAggregator"); }
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);
            RefreshCommand = new DelegateCommand(OnOpen);
            // The menu entry is found by matching its MainView to this view's fixed name; its Name
            // also sets the template TableType filter below.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());
            // Only a saved menu sets the header and the breadcrumb; otherwise both keep their
            // initial values.
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                headerInfoNote = HeaderInfo;
                RecursiveMenu(Menu.Parent_id);
            }

            this.template_option_w = new List<string>();
            // Single quotes in the menu name are doubled, as SQL string literals need, so a name
            // such as O'Neil stays one literal inside the where-clause.
            this.template_option_w.Add("task_tabletemplate.TableType='" + (Menu.Name ?? "").Replace("'", "''") + "'");
            this.template_option_w.Add("task_tabletemplate.status = 'L'");

            this.template_option_o = new List<string>();
            // Templates come back sorted by division id ascending.
            this.template_option_o.Add("task_tabletemplate.division_id ASC");
            fps = new ObservableCollection<FormProcessor_GongZuoTaiZhang>();
            DeleteCommand = new DelegateCommand(OnDelete);
            AddCommand = new DelegateCommand(OnAdd);
            ExcelCommand = new DelegateCommand<object>(OnExcel);
            ShowTableCommand = new DelegateCommand<object>(OnShowTable);
            UpInsertCommand = new DelegateCommand<object>(UpInsert);
            DownInsertCommand = new DelegateCommand<object>(DownInsert);
            OpenFileDialogCommand = new DelegateCommand(OnOpenFileDialog);
            ImportFileCommand = new DelegateCommand(OnImportFile);
            SelectAllItemCommand = new DelegateCommand(SelectAllItemExecute);
            SelectAllNotItemCommand = new DelegateCommand(SelectAllNotItemExecute);

            firstCommand = new DelegateCommand(() => First());
            prevCommand = new DelegateCommand(() => Prev());
            nextCommand = new DelegateCommand(() => Next());
            lastCommand = new DelegateCommand(() => Last());
            pageCountCommand = new DelegateCommand<object>((quantity) => CurrentCount(quantity));

            // All three handlers run on the UI thread because they update bound properties and
            // collections.
            this._eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetTemplates, ThreadOption.UIThread);
            this._eventAggregator.GetEvent<WaitViewSelectedEvent>().Subscribe(SetWaitId, ThreadOption.UIThread);
            this._eventAggregator.GetEvent<DataSelectedEvent>().Subscribe(SelectItemExecute, ThreadOption.UIThread);
        }

        /// <summary>
        /// Fills Templates when MainViewEvent names this view. Logins whose division name contains
        /// 供汽站 get the base template query, cut down to templates that list their own division id.
        /// Other logins get the query with the clauses from OptionLevel for their level.
        /// </summary>
        private void GetTemplates(string mainItemView)
        {
            if (this.MainView != mainItemView) { return; }
            if (_InitLoginDatabaseObjects.Division.Name.Contains("供汽站"))
            {
                Templates = DatabaseObject_TaskTableTemplate.GetPostsForSql(this.template_option_w, this.template_option_o).Values.ToList().Where(w => w.Divisions.ToList().Select(s => s.DivisionId).ToList().Contains(_InitLoginDatabaseObjects.Division.GetId)).ToList();
            }
            else
            {
                // The returned list replaces the stored where-list, so each later call passes the
                // already extended list back into OptionLevel.
                this.template_option_w = OptionLevel.getLevelOptionForTaiZhangs(this.template_option_w, "task_tabletemplate", _InitLoginDatabaseObjects.Level.Name);
                Templates = DatabaseObject_TaskTableTemplate.GetPostsForSql(this.template_option_w, this.template_option_o).Values.ToList();
            }
        }

        /// <summary>
        /// Expects a List&lt;string&gt; of two items: the template id as text at index 0 and the
        /// target view name at index 1.
        /// </summary>
        private void SetWaitId(object templateId_mainView)
        {
            List<string> templateId_mainViews = (List<string>)templateId_mainView;
            // The id is parsed before the view name is checked, so a non-numeric id throws even
            // when the event is meant for another view.
            long template_id = long.Parse(templateId_mainViews[0]);
            if (templateId_mainViews[1] == MainView)
            {
                OnShowTable(template_id);
            }
        }

        /// <summary>
        /// Selects the template whose id equals the given value, parsed from its text form. When no
        /// template matches, the current selection stays as it is.
        /// </summary>
        private void OnShowTable(object template_id)
        {
            List<DatabaseObject_TaskTableTemplate> templates = this.Templates.ToList().Where(w => w.GetId == long.Parse(template_id.ToString())).ToList();
            if (templates.Count > 0)
            {
                // Going through the Template setter rebuilds the division list and reloads the
                // rows.
                this.Template = templates.FirstOrDefault();
            }
        }

        /// <summary>
        /// Reload entry point used after most edits; it always ends on page 1 with all checkboxes
        /// cleared.
        /// </summary>
        private void OnOpen()
        {
            GetPosts(this.MainView);
        }

        /// <summary>
        /// Exports the rows held by the given DataGrid to an .xlsx file named after the template.
        /// The fixed columns come first, then one column for each template field, read from each
        /// record's Profile. If the grid has no rows, no file is written.
        /// </summary>
        private void OnExcel(object dataGrid)
        {
            List<FormProcessor_GongZuoTaiZhang> fps = ((System.Windows.Controls.DataGrid)dataGrid).ItemsSource.Cast<FormProcessor_GongZuoTaiZhang>().ToList();

            Dictionary<string, List<string>> expdic = new Dictionary<string, List<string>>();

            if (fps.Count > 0)
            {
                // Only these five Chinese headings are exported among the record's own properties.
                // A heading that no property's Chinese name matches stays as an empty column.
                expdic.Add("序号", new List<string>());
                expdic.Add("台账名称", new List<string>());
                expdic.Add("一级部门", new List<string>());
                expdic.Add("用户", new List<string>());
                expdic.Add("更新时间", new List<string>());
                // For each property column, the Chinese name decides whether it fills one of the
                // five headings; every other property is skipped.
                foreach (string column in EPPlusToExcel.CreateHeader(typeof(DatabaseObject_GongZuoTaiZhang)))
                {
                    string cnColumn = DatabaseObject.GetCnColumnName(typeof(DatabaseObject_GongZuoTaiZhang), column);
                    if (!cnColumn.IsNullOrWhiteSpace() && expdic.Keys.Contains(cnColumn))
                    {
                        List<string> values_1 = new List<string>();
                        foreach (FormProcessor_GongZuoTaiZhang fp in fps)
                        {
                            long testInt;
                            // The property value is read by reflection using the column name, and
                            // a blank value is written as an empty string.
                            object obj = fp.GongZuoTaiZhang.GetType().InvokeMember(column, System.Reflection.BindingFlags.GetProperty, null, fp.GongZuoTaiZhang, null);
                            string value = obj.ToString().IsNullOrWhiteSpace() ? "" : obj.ToString();
                            // For the department column, a numeric id is replaced by the name of
                            // the menu entry that has that id.
                            if (cnColumn == "一级部门" && long.TryParse(value, out testInt))
                            {
                                value = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.ToList().Where(w => w.GetId == testInt).ToList()).Name;
                            }
                            // For the user column, a numeric id is replaced by the user name. If
                            // the user fails to load, the id text is kept.
                            if (cnColumn == "用户" && long.TryParse(value, out testInt))
                            {
                                DatabaseObject_Duser duser = new DatabaseObject_Duser();
                                if (duser.load(testInt, null))
                                {
                                    value = duser.Dusername;
                                }
                            }
                            values_1.Add(value);
                        }

                        expdic[cnColumn] = values_1;
                    }
                }

                // Template field columns are appended after the fixed ones, and a missing or blank
                // Profile value becomes an empty string.
                if (template.ZiDuans.Count > 0)
                {
                    foreach (DatabaseObject_TaskTableTemplateZiDuan ziduan in template.ZiDuans)
                    {
                        List<string> values_2 = new List<string>();
                        foreach (FormProcessor_GongZuoTaiZhang fp in fps)
                        {
                            string value = fp.GongZuoTaiZhang.Profile[ziduan.Name];
                            values_2.Add(value.IsNullOrWhiteSpace() ? "" : value);
                        }
                        // Dictionary.Add throws if a field name equals one of the five fixed
                        // headings or another field name.
                        expdic.Add(ziduan.Name, values_2);
                    }
                }
            }

            // expdic is filled only when the grid had rows, so an empty grid writes no file.
            if (expdic.Count > 0)
            {
                EPPlusToExcel ep = new EPPlusToExcel();
                string filename = this.template.Name;
                ep.ExportToExcel(filename, expdic);
                // The file name is the template name plus .xlsx; the full path depends on how
                // EPPlusToExcel resolves a bare name.
                ep.Save(filename + ".xlsx");
            }
        }

        /// <summary>
        /// The file chooser opens only when the selected division is the logged-in user's own
        /// division; otherwise an error box is shown and InputFilename is unchanged.
        /// </summary>
        private void OnOpenFileDialog()
        {
            if (this.division.GetId == _InitLoginDatabaseObjects.Duser.Division_id)
            {
                this.InputFilename = FileHeader.OpenDocument();
            }
            else
            {
                MessageBox.Show("操作失败,无法导入非本部门数据", "提示信息", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Imports the chosen Excel file into the current template. A blank filename does nothing,
        /// and a file that fails the Excel check only shows a message. After an import attempt,
        /// successful or not, the first page is reloaded.
        /// </summary>
        private void OnImportFile()
        {
            if (this.InputFilename.IsNullOrWhiteSpace()) { return; }
            if (!FileHeader.IsExcel(this.InputFilename))
            {
                MessageBox.Show("操作失败, 文件格式有误", "提示信息", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                FileInfo fileInfo = new FileInfo(this.InputFilename);
                EPPlusFormExcel ep = new EPPlusFormExcel(fileInfo);
                if (ep.ExcelToGongZuoTaiZhang(this.template))
                {
                    MessageBox.Show("操作成功", "提示信息", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("操作失败", "提示信息", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // The reload runs after both success and failure, so the grid shows whatever rows
                // were written before an error.
                OnOpen();
            }
        }

        /// <summary>
        /// Deletes the checked rows on the current page after a confirmation that shows how many
        /// are checked.
        /// </summary>
        private void OnDelete()
        {
            if (this.Fps.Count > 0)
            {
                List<FormProcessor_GongZuoTaiZhang> fps = this.Fps.ToList().Where(w => w.IsSelected == true).ToList();
                if (ShowMessageHeader.ShowMessage("是否删除 " + fps.Count + " 条记录 ?", MessageBoxButton.OKCancel, MessageBoxImage.Information, "提示信息", true) == MessageBoxResult.OK)
                {
                    foreach (FormProcessor_GongZuoTaiZhang fp in fps)
                    {
                        // Only saved records that belong to the user's own division are deleted.
                        // Others are skipped, although the prompt counted them.
                        if (fp.GongZuoTaiZhang.isSaved() && fp.IsSelected && fp.GongZuoTaiZhang.Division_id == _InitLoginDatabaseObjects.Duser.Division_id)
                        {
                            fp.GongZuoTaiZhang.delete(true);
                        }
                    }
                    // Reloading returns to page 1 and clears every checkbox.
                    OnOpen();
                }
            }
        }

        /// <summary>
        /// Adds one blank record for the selected template. The user's division must be among the
        /// template's divisions, or an error box names the login division.
        /// </summary>
        private void OnAdd()
        {
            if (this.template == null)
            {
                MessageBox.Show("请选择台账", "错误信息");
                return;
            }
            else if (this.divisions.Select(s => s.GetId).ToList().Contains(_InitLoginDatabaseObjects.Duser.Division_id))
            {
                // Ownership ids come from the login (agency, division, user), so the new record
                // always belongs to the user's own division, not to the selected Division.
                DatabaseObject_GongZuoTaiZhang gongZuoTaiZhang = new DatabaseObject_GongZuoTaiZhang();
                gongZuoTaiZhang.Template_id = this.template.GetId;
                gongZuoTaiZhang.Agency_id = _InitLoginDatabaseObjects.Agency.GetId;
                gongZuoTaiZhang.Division_id = _InitLoginDatabaseObjects.Division.GetId;
                gongZuoTaiZhang.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                gongZuoTaiZhang.Ts_update = UnixTimeConverter.CurrentTimeStamp;
                gongZuoTaiZhang.TableName = this.template.Name;
                // Templates flagged with "是" get an expiry date seeded from DateHelper.MinValue
                // and a reminder lead of "0" days in the Profile.
                if (this.template.IsValidation == "是")
                {
                    gongZuoTaiZhang.Profile["有效期"] = DateHelper.MinValue.ToString("yyyy-MM-dd");
                    gongZuoTaiZhang.Profile["提前提醒天数"] = "0";
                }
                if (gongZuoTaiZhang.Save(true))
                {
                    // The record is loaded again by its new id so the row shows the values as
                    // stored.
                    gongZuoTaiZhang.load(gongZuoTaiZhang.GetId, null);
                    // The row number continues after the current page, e.g. a page holding 25 rows
                    // gives the new row number 26, and it is appended without a reload.
                    gongZuoTaiZhang.IsIndex = this.Fps.Count + 1;
                    FormProcessor_GongZuoTaiZhang fp = new FormProcessor_GongZuoTaiZhang(this._eventAggregator, gongZuoTaiZhang, Menu, this.template);
                    this.Fps.Add(fp);
                    // Selects the record's division. If that differs from the current Division,
                    // the setter reloads page 1 and the appended row gives way to the fetched
                    // page.
                    this.Division = DatabaseObject_Menu.getOneMenu(this.divisions.Where(w => w.GetId == gongZuoTaiZhang.Division_id).ToList());
                }
                else
                {
                    MessageBox.Show("错误信息：添加有误 !");
                }
            }
            else
            {
                MessageBox.Show("台账模版不包含部门:" + _InitLoginDatabaseObjects.Division.Name, "错误信息");
            }
        }

        /// <summary>
        /// Creates a record like OnAdd and inserts it above the row whose id is given. Nothing
        /// happens if the user's division is not among the template's divisions.
        /// </summary>
        private void UpInsert(object parameter)
        {
            if (parameter == null) { return; }
            // The id is parsed as int and matched against each row's id; the row's index in Fps is
            // the insert position.
            FormProcessor_GongZuoTaiZhang fp = this.Fps.Where(w => w.GongZuoTaiZhang.GetId == int.Parse(parameter.ToString())).FirstOrDefault();
            int index = this.Fps.IndexOf(fp);
            if (this.divisions.Select(s => s.GetId).ToList().Contains(_InitLoginDatabaseObjects.Duser.Division_id))
            {
                DatabaseObject_GongZuoTaiZhang gongZuoTaiZhang = new DatabaseObject_GongZuoTaiZhang();
                gongZuoTaiZhang.Template_id = this.template.GetId;
                gongZuoTaiZhang.Agency_id = _InitLoginDatabaseObjects.Agency.GetId;
                gongZuoTaiZhang.Division_id = _InitLoginDatabaseObjects.Division.GetId;
                gongZuoTaiZhang.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                gongZuoTaiZhang.Ts_update = UnixTimeConverter.CurrentTimeStamp;
                gongZuoTaiZhang.TableName = this.template.Name;
                if (this.template.IsValidation == "是")
                {
                    gongZuoTaiZhang.Profile["有效期"] = DateHelper.MinValue.ToString("yyyy-MM-dd");
                    gongZuoTaiZhang.Profile["提前提醒天数"] = "0";
                }
                if (gongZuoTaiZhang.Save(true))
                {
                    gongZuoTaiZhang.load(gongZuoTaiZhang.GetId, null);
                    FormProcessor_GongZuoTaiZhang insertFp = new FormProcessor_GongZuoTaiZhang(this._eventAggregator, gongZuoTaiZhang, Menu, this.template);
                    // This position holds only until the OnOpen call below replaces Fps with a
                    // fresh page 1 from the database.
                    this.Fps.Insert(index, insertFp);
                    this.Division = DatabaseObject_Menu.getOneMenu(this.divisions.Where(w => w.GetId == gongZuoTaiZhang.Division_id).ToList());
                    // Unlike OnAdd, the list is reloaded here even when Division does not change.
                    OnOpen();
                }
                else
                {
                    MessageBox.Show("错误信息：添加有误 !");
                }
            }
        }

        /// <summary>
        /// Same as UpInsert except that the new record is inserted one position below the given
        /// row.
        /// </summary>
        private void DownInsert(object parameter)
        {
            if (parameter == null) { return; }
            FormProcessor_GongZuoTaiZhang fp = this.Fps.Where(w => w.GongZuoTaiZhang.GetId == int.Parse(parameter.ToString())).FirstOrDefault();
            int index = this.Fps.IndexOf(fp);
            if (this.divisions.Select(s => s.GetId).ToList().Contains(_InitLoginDatabaseObjects.Duser.Division_id))
            {
                DatabaseObject_GongZuoTaiZhang gongZuoTaiZhang = new DatabaseObject_GongZuoTaiZhang();
                gongZuoTaiZhang.Template_id = this.template.GetId;
                gongZuoTaiZhang.Agency_id = _InitLoginDatabaseObjects.Agency.GetId;
                gongZuoTaiZhang.Division_id = _InitLoginDatabaseObjects.Division.GetId;
                gongZuoTaiZhang.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                gongZuoTaiZhang.Ts_update = UnixTimeConverter.CurrentTimeStamp;
                gongZuoTaiZhang.TableName = this.template.Name;
                if (this.template.IsValidation == "是")
                {
                    gongZuoTaiZhang.Profile["有效期"] = DateHelper.MinValue.ToString("yyyy-MM-dd");
                    gongZuoTaiZhang.Profile["提前提醒天数"] = "0";
                }
                if (gongZuoTaiZhang.Save(true))
                {
                    gongZuoTaiZhang.load(gongZuoTaiZhang.GetId, null);
                    FormProcessor_GongZuoTaiZhang insertFp = new FormProcessor_GongZuoTaiZhang(this._eventAggregator, gongZuoTaiZhang, Menu, this.template);
                    // index + 1 places the row after the target; the reload below replaces this
                    // collection as well.
                    this.Fps.Insert(index + 1, insertFp);
                    this.Division = DatabaseObject_Menu.getOneMenu(this.divisions.Where(w => w.GetId == gongZuoTaiZhang.Division_id).ToList());
                    OnOpen();
                }
                else
                {
                    MessageBox.Show("错误信息：添加有误 !");
                }
            }
        }

        /// <summary>
        /// Loads page 1 for this view. With no template it shows an error; with no division it
        /// empties the grid and sets TaskCount to 0. Otherwise it rebuilds options and counts the
        /// matching rows.
        /// </summary>
        private void GetPosts(string mainItemView)
        {
            if (this.MainView != mainItemView) { return; }
            if (this.Template == null)
            {
                MessageBox.Show("请选择台账", "错误信息");
            }
            else if (this.division == null)
            {
                // With no division selected, nothing is queried; the grid is emptied and TaskCount
                // becomes 0.
                TaskCount = 0;
                Fps = new ObservableCollection<FormProcessor_GongZuoTaiZhang>();
            }
            else
            {
                // The options list is rebuilt from scratch on each reload: the level clauses
                // first, then the template and division filters.
                this.options = new List<string>();
                this.options = OptionLevel.getLevelOptionForTaiZhangs(this.options, "gongzuotaizhang", _InitLoginDatabaseObjects.Level.Name);
                this.options.Add("gongzuotaizhang.template_id=" + this.template.GetId.ToString());
                this.options.Add("gongzuotaizhang.division_id=" + this.division.GetId.ToString());

                // The count query gets the same where-list that the page queries will use, so
                // TaskCount matches the rows that can be paged.
                TaskCount = DatabaseObject_GongZuoTaiZhang.GetPostsCount(new Dictionary<string, List<string>> { { "where", options } });

                SetPosts();

            }
        }

        /// <summary>
        /// Resets paging to page 1 for the current TaskCount and PageCount, fetches that page and
        /// clears all selection.
        /// </summary>
        private void SetPosts()
        {
            // Ceiling division: TaskCount 53 and PageCount 25 give 53/25 = 2 and 2*25 = 50 < 53,
            // so TotalPage is 3; TaskCount 50 gives exactly 2, and TaskCount 0 gives 0.
            TotalPage = TaskCount / PageCount * PageCount < TaskCount ? TaskCount / PageCount + 1 : TaskCount / PageCount;
            CurrentPage = 1;
            CurrentStart = 1;
            // The first page ends at PageCount or TaskCount, whichever is smaller; with 0 rows the
            // window runs from 1 to 0.
            CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
            // Converts the 1-based window into a 0-based offset and a row count, e.g. rows 1–25
            // become offset 0 and count 25, and 1–0 becomes count 0.
            Fps = GetListStu(this.currentStart - 1, this.currentEnd - this.currentStart + 1);
            // Clears every checkbox on the new page; OldSelected is left as it is.
            SelectAllNotItemExecute();
        }

        /// <summary>
        /// Fetches count records starting at the 0-based startNum, using the where-list in options,
        /// and wraps each record in a read-only form processor. Fps is replaced with a new
        /// collection and then returned.
        /// </summary>
        public ObservableCollection<FormProcessor_GongZuoTaiZhang> GetListStu(long startNum, long count)
        {
            // The offset and count are passed as two text values after the where-list.
            List<string> optoins_1 = new List<string>() { startNum.ToString(), count.ToString() };
            ICollection<DatabaseObject_GongZuoTaiZhang> pds = DatabaseObject_GongZuoTaiZhang.GetPostsForSql(this.options, optoins_1);
            // The setter stores this collection in the fps field, so the adds below go into the
            // bound collection.
            Fps = new ObservableCollection<FormProcessor_GongZuoTaiZhang>();
            if (pds.Count > 0)
            {
                // Row numbers are 1-based and continue across pages, e.g. offset 25 numbers the
                // rows 26, 27, and so on.
                startNum = startNum + 1;
                foreach (DatabaseObject_GongZuoTaiZhang ps in pds)
                {
                    ps.IsIndex = startNum;
                    startNum++;
                    // The TableName shown on each row is forced to the current template's name.
                    if (ps.TableName != this.template.Name)
                    {
                        ps.TableName = this.template.Name;
                    }
                    FormProcessor_GongZuoTaiZhang formProcessor = new FormProcessor_GongZuoTaiZhang(this._eventAggregator, ps, Menu, template)
                    {
                        IsEdit = false
                    };
                    this.fps.Add(formProcessor);
                }
            }

            return Fps;
        }

        /// <summary>
        /// Builds the division list for the selected template and picks a default division. Logins
        /// whose division name contains 供汽站 and whose division the template lists get only their
        /// own division. Other logins get every division the template lists, each id once.
        /// </summary>
        private void AddDivision()
        {
            List<DatabaseObject_Menu> divisions = new List<DatabaseObject_Menu>();

            if (this.template.Divisions.Count > 0)
            {
                //供汽站只能看到自己单位的任务
                if (_InitLoginDatabaseObjects.Division.Name.Contains("供汽站")
                    && this.template.Divisions.Select(s => s.DivisionId).ToList().Contains(_InitLoginDatabaseObjects.Division.GetId))
                {
                    divisions.Add(_InitLoginDatabaseObjects.Division);
                }
                else
                {
                    // Ids already added are skipped, so a division listed twice in the template
                    // appears once.
                    foreach (DatabaseObject_TaskTableTemplateDivision templateDivision in this.template.Divisions)
                    {
                        if (!divisions.Select(s => s.GetId).ToList().Contains(templateDivision.DivisionId))
                        {
                            divisions.Add(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == templateDivision.DivisionId).FirstOrDefault());
                        }
                    }
                }
            }
            // A template with no divisions leaves an empty list, and Division then becomes null.
            this.Divisions = divisions;

            // The login division is chosen when it is in the list, otherwise the first entry.
            // Through the Division setter this can already reload the rows.
            if (this.Divisions.Select(s => s.GetId).ToList().Contains(_InitLoginDatabaseObjects.Division.GetId))
            {
                this.Division = this.Divisions.Where(w => w.GetId == _InitLoginDatabaseObjects.Division.GetId).FirstOrDefault();
            }
            else
            {
                this.Division = this.Divisions.FirstOrDefault();
            }

            // Edit rights hold only while the chosen division is the user's own division; the
            // Division setter applies the same rule.
            if (this.IsDuserRole)
            {
                this.IsSetDuserRole = division != null && division.GetId == _InitLoginDatabaseObjects.Duser.Division_id;
            }
        }

        /// <summary>
        /// Prepends ancestor menu names to the breadcrumb, walking up the parent chain. Each
        /// ancestor's name is added before the stop check, so the first saved ancestor with a
        /// MainView, or the first unsaved one, is the last one included; e.g. menu A under B under
        /// C gives "C » B » A" when B has no MainView.
        /// </summary>
        private void RecursiveMenu(long parent_id)
        {
            DatabaseObject_Menu obj = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.ToList().Where(w => w.GetId == parent_id).ToList());
            headerInfoNote = obj.Name + " » " + headerInfoNote;

            if (obj.isSaved() && obj.MainView.IsNullOrWhiteSpace())
            {
                RecursiveMenu(obj.Parent_id);
            }
        }

        public ObservableCollection<FormProcessor_GongZuoTaiZhang> Fps
        {
            get { return this.fps; }
            set
            {
                if (this.fps != value)
                {
                    this.fps = value;
                    RaisePropertyChanged(() => this.Fps);
                }
            }
        }

        public List<DatabaseObject_TaskTableTemplate> Templates
        {
            get { return this.templates; }
            set
            {
                if (this.templates != value)
                {
                    this.templates = value;
                    RaisePropertyChanged(() => this.Templates);
                }
            }
        }
        public DatabaseObject_TaskTableTemplate Template
        {
            get { return this.template; }
            set
            {
                if (this.template != value)
                {
                    this.template = value;
                    RaisePropertyChanged(() => this.Template);
                    // AddDivision may reload through the Division setter, and OnOpen then reloads
                    // again, so changing the template can query twice.
                    AddDivision();
                    OnOpen();
                }
            }
        }

        public List<DatabaseObject_Menu> Divisions
        {
            get { return this.divisions; }
            set
            {
                if (this.divisions != value)
                {
                    this.divisions = value;
                    RaisePropertyChanged(() => this.Divisions);
                }
            }
        }
        public DatabaseObject_Menu Division
        {
            get { return this.division; }
            set
            {
                if (this.division != value)
                {
                    this.division = value;
                    RaisePropertyChanged(() => this.Division);
                    if (this.IsDuserRole)
                    {
                        this.IsSetDuserRole = value != null && value.GetId == _InitLoginDatabaseObjects.Duser.Division_id;
                    }
                    // Every change of division reloads from page 1, which also clears the
                    // selection.
                    OnOpen();
                }
            }
        }

        public string InputFilename
        {
            get { return this.inputFilename; }
            set
            {
                if (this.inputFilename != value)
                {
                    this.inputFilename = value;
                    RaisePropertyChanged(() => this.InputFilename);
                }
            }
        }

        public bool IsSetDuserRole
        {
            get { return this.isSetDuserRole; }
            set
            {
                if (this.isSetDuserRole != value)
                {
                    this.isSetDuserRole = value;
                    RaisePropertyChanged(() => this.IsSetDuserRole);
                }
                // IsReadOnly is set on every assignment, even when the value is unchanged, so it
                // always mirrors the latest call.
                this.IsReadOnly = !this.IsSetDuserRole;
            }
        }

        /// <summary>
        /// The first six grid columns stay fixed while scrolling sideways.
        /// </summary>
        public override int FrozenColumnCount { get { return 6; } }

        /// <summary>
        /// This name is the key that event handlers compare against, and it is also used in the
        /// constructor to find this view's menu entry.
        /// </summary>
        public string MainView { get { return "GongZuoTaiZhangView"; } }
        public string FormProcessorType { get { return typeof(FormProcessor_GongZuoTaiZhang).ToString(); } }

        /// <summary>
        /// Recounts the checked rows on the current page after a checkbox change. IsAllSelected
        /// becomes true only when there is at least one row and every row is checked.
        /// </summary>
        private void SelectItemExecute(string mainItemView)
        {
            if (this.MainView != mainItemView) { return; }
            SelectCount = Fps.Count(i => i.IsSelected);
            if (SelectCount == 0)
            {
                IsAllSelected = false;
            }
            else
            {
                foreach (FormProcessor_GongZuoTaiZhang fp in Fps)
                {
                    if (!fp.IsSelected)
                    {
                        IsAllSelected = false;
                        return;
                    }
                }
                IsAllSelected = true;
            }
        }

        /// <summary>
        /// Works from the current IsAllSelected value. When it is true, the rows already checked
        /// are recorded in OldSelected and then every row is checked. When it is false, only rows
        /// not recorded are unchecked. For example, with rows 1, 2 and 3 and row 2 checked, turning
        /// it on records {2}, and turning it off clears rows 1 and 3 but keeps row 2.
        /// </summary>
        private void SelectAllItemExecute()
        {
            if (IsAllSelected)
            {
                OldSelected.Clear();
                foreach (FormProcessor_GongZuoTaiZhang fp in Fps)
                {
                    if (fp.IsSelected && !OldSelected.ContainsKey(fp.GongZuoTaiZhang.GetId))
                    {
                        OldSelected.Add(fp.GongZuoTaiZhang.GetId, fp.IsSelected);
                    }
                    fp.IsSelected = true;
                }
            }
            else if (!IsAllSelected)
            {
                foreach (FormProcessor_GongZuoTaiZhang fp in Fps)
                {
                    if (!OldSelected.ContainsKey(fp.GongZuoTaiZhang.GetId))
                    {
                        fp.IsSelected = false;
                    }
                }
            }
            SelectCount = Fps.Count(i => i.IsSelected);
        }

        /// <summary>
        /// Unchecks every row on the page and resets the select-all state; it does not touch
        /// OldSelected.
        /// </summary>
        private void SelectAllNotItemExecute()
        {
            foreach (FormProcessor_GongZuoTaiZhang fp in Fps)
            {
                fp.IsSelected = false;
            }
            IsAllSelected = false;
            SelectCount = Fps.Count(i => i.IsSelected);
        }

        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged, so bindings
        /// refresh after each recount.
        /// </summary>
        public long SelectCount
        {
            get { return this.selectCount; }
            set
            {
                this.selectCount = value;
                RaisePropertyChanged(() => this.SelectCount);
            }
        }

        public bool IsAllSelected
        {
            get { return this.isAllSelected; }
            set
            {
                this.isAllSelected = value;
                RaisePropertyChanged(() => this.IsAllSelected);
            }
        }

        public long PageCount
        {
            get { return this.pageCount; }
            set
            {
                if (this.pageCount != value)
                {
                    this.pageCount = value;
                    RaisePropertyChanged(() => this.PageCount);
                }
            }
        }
        public long TotalPage
        {
            get { return this.totalPage; }
            set
            {
                if (this.totalPage != value)
                {
                    this.totalPage = value;
                    RaisePropertyChanged(() => this.TotalPage);
                }
            }
        }
        public long CurrentPage
        {
            get { return this.currentPage; }
            set
            {
                if (this.currentPage != value)
                {
                    this.currentPage = value;
                    RaisePropertyChanged(() => this.CurrentPage);
                }
            }
        }
        public long CurrentStart
        {
            get { return this.currentStart; }
            set
            {
                if (this.currentStart != value)
                {
                    this.currentStart = value;
                    RaisePropertyChanged(() => this.CurrentStart);
                }
            }
        }
        public long CurrentEnd
        {
            get { return this.currentEnd; }
            set
            {
                if (this.currentEnd != value)
                {
                    this.currentEnd = value;
                    RaisePropertyChanged(() => this.CurrentEnd);
                }
            }
        }
        public long TaskCount
        {
            get { return this.taskCount; }
            set
            {
                if (this.taskCount != value)
                {
                    this.taskCount = value;
                    RaisePropertyChanged(() => this.TaskCount);
                }
            }
        }

        /// <summary>
        /// Moves to the following page when one exists. With 53 rows and 25 per page, page 1 goes
        /// to rows 26–50, and page 2 goes to rows 51–53 because the end is capped at TaskCount.
        /// </summary>
        void Next()
        {
            if (CurrentPage < TotalPage)
            {
                // The new start is computed from the old page number, so CurrentPage must be
                // increased only after this line and the next.
                this.CurrentStart = CurrentPage * PageCount + 1;
                this.CurrentEnd = CurrentStart + PageCount - 1 > TaskCount ? TaskCount : CurrentStart + PageCount - 1;
                this.CurrentPage = CurrentPage + 1;
                Fps = GetListStu(this.currentStart - 1, this.currentEnd - this.currentStart + 1);
            }
        }
        /// <summary>
        /// Jumps to the final page, e.g. TotalPage 3 with 25 per page and 53 rows gives rows 51–53.
        /// A single page starts at row 1.
        /// </summary>
        void Last()
        {
            this.CurrentPage = TotalPage;
            this.CurrentStart = TotalPage > 1 ? (CurrentPage - 1) * PageCount + 1 : 1;
            this.CurrentEnd = TaskCount;
            Fps = GetListStu(this.currentStart - 1, this.currentEnd - this.currentStart + 1);
        }
        /// <summary>
        /// Moves back one page, e.g. from rows 51–53 on page 3 to rows 26–50 on page 2.
        /// </summary>
        void Prev()
        {
            if (CurrentPage > 1)
            {
                this.CurrentPage = CurrentPage - 1;
                // The order matters: the page number is reduced first, the end is taken from the
                // old start minus one, and the new start is then computed from the reduced page
                // number.
                this.CurrentEnd = CurrentStart - 1;
                this.CurrentStart = (CurrentPage - 1) * PageCount + 1;
                Fps = GetListStu(this.currentStart - 1, this.currentEnd - this.currentStart + 1);
            }
        }
        /// <summary>
        /// Goes back to rows 1 to min(PageCount, TaskCount) without recounting or clearing the
        /// selection.
        /// </summary>
        void First()
        {
            this.CurrentPage = 1;
            this.CurrentStart = 1;
            this.CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
            Fps = GetListStu(this.currentStart - 1, this.currentEnd - this.currentStart + 1);
        }
        /// <summary>
        /// Sets a new page size from the command parameter and reloads from page 1 with a fresh
        /// count.
        /// </summary>
        void CurrentCount(object quantity)
        {
            // Convert.ToInt32 throws for text that is not a number, and a null parameter gives 0.
            this.PageCount = Convert.ToInt32(quantity);
            GetPosts(this.MainView);
        }
    }
}
