/*
 * Backs a WPF edit form for a task table template (台账) record, together with its filling divisions
 * and its list of fields. The full constructor loads the record by id and loads every template for
 * the name check. It then copies the record's divisions and fields into observable collections,
 * which the row commands edit in memory. Field commands keep each Ranking equal to the field's
 * 1-based position. process checks for duplicates, saves the record and its child rows, then
 * reloads all of it. The Status setter always calls setValidate, which picks FaQiRenItem; whether
 * that menu is enabled decides if property edits are validated and mark the form as edited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Model.DatabaseObjects;

namespace Model.FormProcessors
{
    /// <summary>
    /// 台账创建
    /// </summary>
    public class FormProcessor_TaskTableTemplate : FormProcessor
    {
        /// <summary>
        /// Every template as loaded by the full constructor. process searches this list for another
        /// record with the same name, so it reflects the data at construction time rather than at
        /// save time.
        /// </summary>
        private ICollection<DatabaseObject_TaskTableTemplate> tasks;//台账信息
        /// <summary>
        /// The record being edited. The Task property wraps this field, and Name, TableType,
        /// IsValidation, Content and Status read and write through it.
        /// </summary>
        private DatabaseObject_TaskTableTemplate task;//台账信息
        /// <summary>
        /// Working copy of the record's divisions. Unsaved rows reach the database only through
        /// process; saved rows can also be deleted directly by DeleteDivision.
        /// </summary>
        private ObservableCollection<DatabaseObject_TaskTableTemplateDivision> divisions;//填制部门信息
        /// <summary>
        /// Working copy of the record's fields. Each Ranking is kept equal to the field's 1-based
        /// position in this list.
        /// </summary>
        private ObservableCollection<DatabaseObject_TaskTableTemplateZiDuan> ziDuans;//字段信息

        /// <summary>
        /// 自身节点菜单
        /// </summary>
        public DatabaseObject_Menu SelfMenu { get; set; }

        /// <summary>
        /// Starts as an empty menu so that the property setters can read IsEnabled before
        /// setValidate assigns the real secondary menu.
        /// </summary>
        private DatabaseObject_Menu faQiRenItem = new DatabaseObject_Menu();//发起人菜单

        /// <summary>
        /// Lighter constructor: it stores the given record and resolves the menus, but creates no
        /// commands or collections and does not call setValidate.
        /// </summary>
        public FormProcessor_TaskTableTemplate(DatabaseObject_TaskTableTemplate task, string mainView)
        {
            this.task = task;
            // Takes the menu whose MainView equals mainView through getOneMenu, then attaches the
            // menus whose Parent_id is that menu's id as its secondary menus. setValidate later
            // walks these secondary menus.
            SelfMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            SelfMenu.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id.Equals(SelfMenu.GetId)).ToList();
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="eventAggregator">事件聚合器</param>
        /// <param name="DeleteCommand">调用的删除命令</param>
        /// <param name="SubmitCommand">调用的提交命令</param>
        /// <param name="SaveCommand">调用的保存命令</param>
        /// <param name="PrintCommand">调用的打印命令</param>
        /// <param name="id">业务数据ID</param>
        /// <param name="mainView">当前菜单的视图,用来确定唯一的权限信息</param>
        public FormProcessor_TaskTableTemplate(IEventAggregator eventAggregator, DelegateCommand<object> DeleteCommand, DelegateCommand<object> SubmitCommand, DelegateCommand<object> SaveCommand, DelegateCommand<object> PrintCommand, long id, string mainView)
        {
            // Checks the argument before anything else, so a null aggregator fails here with the
            // parameter name.
            if (eventAggregator == null)
            {
                throw new System.ArgumentNullException("eventAggregator");
            }
            this._eventAggregator = eventAggregator;
            __construct(SubmitCommand);

            // Same menu lookup as the lighter constructor. It must run before Status is assigned
            // at the end, because setValidate iterates SelfMenu.SecondaryMenus.
            SelfMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            SelfMenu.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id.Equals(SelfMenu.GetId)).ToList();

            // Each handler returns early on a null parameter. The row handlers parse the parameter
            // as a division IsIndex or a field Ranking.
            DeleteDivisionCommand = new DelegateCommand<object>(DeleteDivision);
            DeleteZiDuanCommand = new DelegateCommand<object>(DeleteZiDuan);
            AddDivisionCommand = new DelegateCommand<object>(AddDivision);
            AddZiDuanCommand = new DelegateCommand<object>(AddZiDuan);
            UpInsertZiDuanCommand = new DelegateCommand<object>(UpInsertZiDuan);
            DownInsertZiDuanCommand = new DelegateCommand<object>(DownInsertZiDuan);

            task = new DatabaseObject_TaskTableTemplate();
            // Loads the record for the given id into a new object. Whether the result counts as
            // saved decides the edit or new branch below.
            task.load(id, null);
            // An empty condition list is passed, and the template is read from every returned
            // entry; only the dictionary values are kept.
            IDictionary<long, DatabaseObject_TaskTableTemplate> _tasks = DatabaseObject_TaskTableTemplate.GetPostsForSql(new System.Collections.Generic.List<string>(), null);
            tasks = _tasks.Values;

            divisions = new ObservableCollection<DatabaseObject_TaskTableTemplateDivision>();
            ziDuans = new ObservableCollection<DatabaseObject_TaskTableTemplateZiDuan>();
            // A saved record has its child rows copied into the working collections. A new record
            // instead gets defaults taken from the logged-in user.
            if (Task.isSaved())
            {
                EditStatus = "正在修改";
                foreach (var _division in Task.Divisions)
                {
                    Divisions.Add(_division);
                }

                foreach (var _ziDuan in Task.ZiDuans)
                {
                    ZiDuans.Add(_ziDuan);
                }
            }
            else
            {
                EditStatus = "正在新增";
                // A new record is owned by the logged-in user, their agency and their division.
                // Task.Division_id is later passed to IsAdmin in setValidate.
                Task.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                Task.Agency_id = _InitLoginDatabaseObjects.Duser.Agency_id;
                Task.Division_id = _InitLoginDatabaseObjects.Duser.Division_id;
                // These defaults are written straight to Task, so the property setters do not run:
                // IsEdit stays unset and no validity fields are added for "否".
                Task.TableType = "实物台账";
                Task.IsValidation = "否";
            }

            // Task.Status already equals this value, so no change event fires. The setter still
            // calls setValidate, which sets the buttons and replaces the placeholder FaQiRenItem.
            this.Status = Task.Status;
        }

        /// <summary>
        /// 台账状态
        /// </summary>
        public string Status
        {
            get
            {
                return Task.Status;
            }
            set
            {
                // The change event fires only for a different value, but setValidate runs on every
                // assignment, including an unchanged one.
                if (Task.Status != value)
                {
                    Task.Status = value;
                    this.RaisePropertyChanged(() => this.Status);
                }
                this.setValidate();
            }
        }

        /// <summary>
        /// 台账名称
        /// </summary>
        public string Name
        {
            get
            {
                return Task.Name;
            }
            set
            {
                // Validation and the IsEdit flag apply only while the initiator menu is enabled.
                // Otherwise the value is stored without either.
                if (FaQiRenItem.IsEnabled)
                {
                    // The column's display name, read from the type's metadata, is passed as the
                    // label. setValidate runs the same check with false as the second argument.
                    ValidateString(value, true, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskTableTemplate), "Name"));
                }

                if (Task.Name != value)
                {
                    if (FaQiRenItem.IsEnabled)
                    {
                        this.IsEdit = true;
                    }
                    Task.Name = value;
                    this.RaisePropertyChanged(() => this.Name);
                }
            }
        }

        /// <summary>
        /// 台帐类型
        /// </summary>
        public string TableType
        {
            get
            {
                return Task.TableType;
            }
            set
            {
                // Same pattern as Name, but without string validation: a real change marks the
                // form as edited only when FaQiRenItem is enabled.
                if (Task.TableType != value)
                {
                    if (FaQiRenItem.IsEnabled)
                    {
                        this.IsEdit = true;
                    }
                    Task.TableType = value;
                    this.RaisePropertyChanged(() => this.TableType);
                }
            }
        }

        /// <summary>
        /// 是否有效期提醒
        /// </summary>
        public string IsValidation
        {
            get
            {
                return Task.IsValidation;
            }
            set
            {
                if (Task.IsValidation != value)
                {
                    if (FaQiRenItem.IsEnabled)
                    {
                        this.IsEdit = true;
                    }
                    Task.IsValidation = value;
                    this.RaisePropertyChanged(() => this.IsValidation);
                    // Setting "是" appends the two validity fields if they are missing. Any other
                    // value removes them, and saved ones are deleted from the database at once,
                    // not on save.
                    if (Task.IsValidation == "是")
                    {
                        AddValidationZiDuan();
                    }
                    else
                    {
                        DeleteValidationZiDuan();
                    }
                }
            }
        }

        /// <summary>
        /// 业务规则
        /// </summary>
        public string Content
        {
            get
            {
                return Task.Content;
            }
            set
            {
                if (Task.Content != value)
                {
                    if (FaQiRenItem.IsEnabled)
                    {
                        this.IsEdit = true;
                    }
                    Task.Content = value;
                    this.RaisePropertyChanged(() => this.Content);
                }
            }
        }

        /// <summary>
        /// 当前业务数据
        /// </summary>
        public DatabaseObject_TaskTableTemplate Task
        {
            get
            {
                return task;
            }
            set
            {
                // A new reference raises a change for Task only. Bindings to Name, Status and the
                // other wrappers are not notified through their own property names.
                if (!ReferenceEquals(this.task, value))
                {
                    this.task = value;
                    this.RaisePropertyChanged(() => this.Task);
                }
            }
        }

        /// <summary>
        /// 当前业务数据填制部门信息
        /// </summary>
        public ObservableCollection<DatabaseObject_TaskTableTemplateDivision> Divisions
        {
            get
            {
                return divisions;
            }
            set
            {
                // process assigns fresh collections through this setter, so the view rebinds to
                // the reloaded rows.
                if (!ReferenceEquals(this.divisions, value))
                {
                    this.divisions = value;
                    this.RaisePropertyChanged(() => this.Divisions);
                }
            }
        }

        /// <summary>
        /// 发起人菜单
        /// </summary>
        public DatabaseObject_Menu FaQiRenItem
        {
            get
            {
                return faQiRenItem;
            }
            set
            {
                // setValidate assigns the "发起人" secondary menu here. Its IsEnabled then gates
                // validation and IsEdit in the property setters.
                if (!ReferenceEquals(this.faQiRenItem, value))
                {
                    this.faQiRenItem = value;
                    this.RaisePropertyChanged(() => this.FaQiRenItem);
                }
            }
        }

        public DelegateCommand<object> DeleteDivisionCommand { get; private set; }
        /// <summary>
        /// 删除填制部门
        /// </summary>
        /// <param name="parameter"></param>
        private void DeleteDivision(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            // The parameter is parsed as the row's IsIndex; a non-numeric value makes long.Parse
            // throw a FormatException. The message below treats index 0 as a row that must be
            // saved first.
            long divisionIndex = long.Parse(parameter.ToString());
            if (divisionIndex == 0)
            {
                MessageBox.Show("操作有误:序号不能为0,请先保存当前数据,再进行操作!");
                return;
            }

            // The delete only proceeds when the user answers Yes.
            MessageBoxResult result = ShowMessageHeader.ShowMessage("是否删除当前记录？", MessageBoxButton.YesNo, MessageBoxImage.Warning, "提示信息", true);

            if (result == MessageBoxResult.Yes)
            {
                // The first division with a matching IsIndex is used. A saved row is deleted from
                // the database first and leaves the list only if delete returns true; an unsaved
                // row is simply removed from the list.
                DatabaseObject_TaskTableTemplateDivision division = Divisions.Where(w => w.IsIndex == divisionIndex).FirstOrDefault();
                if (division.isSaved())
                {
                    if (division.delete())
                    {
                        Divisions.Remove(division);
                    }
                }
                else
                {
                    Divisions.Remove(division);
                }
            }
        }

        /// <summary>
        /// 字段信息
        /// </summary>
        public ObservableCollection<DatabaseObject_TaskTableTemplateZiDuan> ZiDuans
        {
            get
            {
                return ziDuans;
            }
            set
            {
                if (!ReferenceEquals(this.ziDuans, value))
                {
                    this.ziDuans = value;
                    this.RaisePropertyChanged(() => this.ZiDuans);
                }
            }
        }

        public DelegateCommand<object> DeleteZiDuanCommand { get; private set; }
        /// <summary>
        /// 从字段信息删除字段
        /// </summary>
        /// <param name="parameter"></param>
        private void DeleteZiDuan(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            MessageBoxResult result = ShowMessageHeader.ShowMessage("是否删除当前记录？", MessageBoxButton.YesNo, MessageBoxImage.Warning, "提示信息", true);

            if (result == MessageBoxResult.Yes)
            {
                // Parsed only after confirmation. The value is a 1-based Ranking, which equals the
                // field's position in the list.
                int ranking = int.Parse(parameter.ToString());
                DatabaseObject_TaskTableTemplateZiDuan ziDuan = this.ZiDuans.Where(w => w.Ranking.Equals(ranking)).FirstOrDefault();
                // Same rule as for divisions: a saved field leaves the list only after a
                // successful delete, and an unsaved field is removed directly.
                if (ziDuan.isSaved())
                {
                    if (ziDuan.delete())
                    {
                        ZiDuans.Remove(ziDuan);
                    }
                }
                else
                {
                    ZiDuans.Remove(ziDuan);
                }
                //重新排序
                int cz = 1;
                // Renumbers from 1 in list order. For example, deleting ranking 2 from rankings 1
                // to 4 leaves rankings 1, 2 and 3. The loop runs even when the delete failed.
                foreach (DatabaseObject_TaskTableTemplateZiDuan _ziDuan in this.ZiDuans)
                {
                    _ziDuan.Ranking = cz;
                    cz++;
                }
            }
        }

        /// <summary>
        /// 删除有效期字段
        /// </summary>
        private void DeleteValidationZiDuan()
        {
            // Matches on name alone, so a field the user typed with either name is removed too.
            // ToList takes a snapshot first, which lets the loop remove items from ZiDuans while
            // it iterates.
            List<DatabaseObject_TaskTableTemplateZiDuan> _ziDuans = this.ZiDuans.Where(w => w.Name == "有效期" || w.Name == "提前提醒天数").ToList();
            if (_ziDuans.Count > 0)
            {
                foreach (var _ziDuan in _ziDuans)
                {
                    if (_ziDuan.isSaved())
                    {
                        if (_ziDuan.delete())
                        {
                            ZiDuans.Remove(_ziDuan);
                        }
                    }
                    else
                    {
                        ZiDuans.Remove(_ziDuan);
                    }
                }
            }
        }


        public DelegateCommand<object> AddDivisionCommand { get; private set; }
        /// <summary>
        /// 新增填制部门
        /// </summary>
        /// <param name="parameter"></param>
        private void AddDivision(object parameter)
        {
            if (parameter == null)
            {
                return;
            }
            DatabaseObject_TaskTableTemplateDivision division = new DatabaseObject_TaskTableTemplateDivision();
            // Defaults the chosen division to the first entry of the new object's own Divisions
            // list, or to the default value if that list is empty.
            division.Division = division.Divisions.FirstOrDefault();
            this.Divisions.Add(division);
        }

        public DelegateCommand<object> AddZiDuanCommand { get; private set; }
        /// <summary>
        /// 新增字段
        /// </summary>
        /// <param name="parameter"></param>
        private void AddZiDuan(object parameter)
        {
            if (parameter == null)
            {
                return;
            }
            DatabaseObject_TaskTableTemplateZiDuan _ziDuan = new DatabaseObject_TaskTableTemplateZiDuan();
            // A new field defaults to the string type and is appended with ranking Count + 1; with
            // 3 fields present, it gets ranking 4.
            _ziDuan.LeiXing = "字符型";
            _ziDuan.Ranking = this.ZiDuans.Count + 1;
            this.ZiDuans.Add(_ziDuan);
        }

        public DelegateCommand<object> UpInsertZiDuanCommand { get; private set; }
        /// <summary>
        /// 向上插入字段
        /// </summary>
        /// <param name="parameter"></param>
        private void UpInsertZiDuan(object parameter)
        {
            if (parameter == null)
            {
                return;
            }
            // Finds the field with this ranking and its list index, then inserts the new field at
            // that index, pushing the clicked field down. For example, clicking ranking 3 (index
            // 2) makes the new field ranking 3 and the old one ranking 4.
            int ranking = int.Parse(parameter.ToString());
            DatabaseObject_TaskTableTemplateZiDuan _ziDuanPl = ZiDuans.Where(w => w.Ranking.Equals(ranking)).FirstOrDefault();
            int index = this.ZiDuans.IndexOf(_ziDuanPl);

            DatabaseObject_TaskTableTemplateZiDuan _ziDuan = new DatabaseObject_TaskTableTemplateZiDuan();
            _ziDuan.LeiXing = "字符型";
            this.ZiDuans.Insert(index, _ziDuan);

            //重新排序
            int cz = 1;
            // Renumbering restores the rule that ranking equals position after the insert shifted
            // later rows.
            foreach (DatabaseObject_TaskTableTemplateZiDuan __ziDuan in this.ZiDuans)
            {
                __ziDuan.Ranking = cz;
                cz++;
            }
        }

        public DelegateCommand<object> DownInsertZiDuanCommand { get; private set; }
        /// <summary>
        /// 向下插入字段
        /// </summary>
        /// <param name="parameter"></param>
        private void DownInsertZiDuan(object parameter)
        {
            if (parameter == null)
            {
                return;
            }
            // Same lookup as UpInsertZiDuan, but the new field goes at index + 1. Clicking ranking
            // 3 therefore gives the new field ranking 4 and moves later rows down by one.
            int ranking = int.Parse(parameter.ToString());
            DatabaseObject_TaskTableTemplateZiDuan _ziDuanPl = ZiDuans.Where(w => w.Ranking.Equals(ranking)).FirstOrDefault();
            int index = this.ZiDuans.IndexOf(_ziDuanPl);

            DatabaseObject_TaskTableTemplateZiDuan _ziDuan = new DatabaseObject_TaskTableTemplateZiDuan();
            _ziDuan.LeiXing = "字符型";
            this.ZiDuans.Insert(index + 1, _ziDuan);

            //重新排序
            int cz = 1;
            foreach (DatabaseObject_TaskTableTemplateZiDuan __ziDuan in this.ZiDuans)
            {
                __ziDuan.Ranking = cz;
                cz++;
            }
        }

        /// <summary>
        /// 添加有效期提示字段
        /// </summary>
        private void AddValidationZiDuan()
        {
            //添加有效期自动计算
            if (ZiDuans.Where(w => w.Name == "有效期").ToList().Count == 0)
            {
                //添加字段
                DatabaseObject_TaskTableTemplateZiDuan _ziDuan = new DatabaseObject_TaskTableTemplateZiDuan();
                // Only the name is set here. process gives this field the date type when it saves,
                // and it gives every saved field its ranking.
                _ziDuan.Name = "有效期";
                ZiDuans.Add(_ziDuan);
            }
            //提前提醒天数
            if (ZiDuans.Where(w => w.Name == "提前提醒天数").ToList().Count == 0)
            {
                //添加字段
                DatabaseObject_TaskTableTemplateZiDuan _ziDuan = new DatabaseObject_TaskTableTemplateZiDuan();
                // Also appended without a ranking. process types it as an integer field on save.
                _ziDuan.Name = "提前提醒天数";
                ZiDuans.Add(_ziDuan);
            }
        }

        /// <summary>
        /// 正式操作过程,验证数据有效性
        /// </summary>
        /// <returns>true表示主表信息已保存,false表示修改数据有误,保存失败</returns>
        public override bool process()
        {
            // A name is rejected if another record with a different id has the same name, the
            // logged-in user's division and status "L". The check uses the list loaded by the
            // constructor.
            List<DatabaseObject_TaskTableTemplate> tasks1 = tasks.Where(w => w.Name == Name && w.Division_id.Equals(_InitLoginDatabaseObjects.Duser.Division_id) && w.Status == "L" && !w.GetId.Equals(task.GetId)).ToList();
            if (tasks1.Count > 0)
            {
                MessageBox.Show("错误信息:台账名称已存在");
                return false;
            }
            // Blank names are ignored. A distinct count below the non-blank count means a repeat;
            // for example, A, B, A and a blank give 2 against 3, so the save is refused.
            List<string> fileds = ZiDuans.Where(w => !StringHelper.IsNullOrWhiteSpace(w.Name)).Select(s => s.Name).Distinct().ToList();
            if (fileds.Count < ZiDuans.Where(w => !StringHelper.IsNullOrWhiteSpace(w.Name)).ToList().Count)
            {
                MessageBox.Show("重复的字段名", "错误信息");
                return false;
            }
            // Divisions are compared by DivisionId with nothing skipped, so any two rows with the
            // same id block the save.
            List<long> _divisions = Divisions.Select(s => s.DivisionId).Distinct().ToList();
            if (_divisions.Count < Divisions.Count)
            {
                MessageBox.Show("重复的填制部门", "错误信息");
                return false;
            }
            
            //有效期
            if (IsValidation == "是")
            {
                // Brings the validity fields in line with IsValidation again before saving, in
                // case the field list was edited in between.
                AddValidationZiDuan();
            }
            else
            {
                DeleteValidationZiDuan();
            }
            
            // With status "S" the save goes ahead even when notError reports errors.
            if (this.notError() || Task.Status == "S")
            {
                // Child rows are saved only after the record, because each one needs Task.GetId as
                // its Task_id.
                if (Task.Save())
                {
                    this.IsEdit = false;
                    EditStatus = "正在修改";

                    //填制部门
                    foreach (DatabaseObject_TaskTableTemplateDivision _division in Divisions)
                    {
                        // Duplicate divisions were already refused above, so every row passes this
                        // count and is saved.
                        if (Divisions.Where(w => w.DivisionId == _division.DivisionId).ToList().Count <= 1)
                        {
                            _division.Task_id = Task.GetId;
                            _division.Save();
                        }
                    }

                    // The counter advances only after a successful save. Blank-named fields are
                    // skipped, so fields A, a blank and B are saved with rankings 1 and 2.
                    int _ranking = 1;
                    foreach (DatabaseObject_TaskTableTemplateZiDuan _ziDuan in ZiDuans)
                    {
                        if (!StringHelper.IsNullOrWhiteSpace(_ziDuan.Name) && ZiDuans.Where(w => w.Name == _ziDuan.Name).ToList().Count <= 1)
                        {
                            if (_ziDuan.Name == "有效期")
                            {
                                // The validity fields get fixed types here, overriding any type
                                // chosen in the grid.
                                _ziDuan.LeiXing = "日期型";
                            }
                            if (_ziDuan.Name == "提前提醒天数")
                            {
                                _ziDuan.LeiXing = "整数型";
                            }
                            _ziDuan.Task_id = Task.GetId;
                            _ziDuan.Ranking = _ranking;
                            if (_ziDuan.Save())
                            {
                                _ranking++;
                            }
                        }
                    }
                    
                    //重新加载
                    Divisions = new ObservableCollection<DatabaseObject_TaskTableTemplateDivision>();
                    // Fresh collections go through the setters so the view rebinds. They are then
                    // refilled from a reload of the record; blank fields that were never saved do
                    // not come back.
                    ZiDuans = new ObservableCollection<DatabaseObject_TaskTableTemplateZiDuan>();
                    if (Task.load(task.GetId))
                    {
                        foreach (var _division in Task.Divisions)
                        {
                            Divisions.Add(_division);
                        }


                        foreach (var _ziDuan in Task.ZiDuans)
                        {
                            ZiDuans.Add(_ziDuan);
                        }
                    }

                    // A second freshly loaded object replaces Task, so Task raises its change
                    // event. The collections above were filled from the previous object.
                    DatabaseObject_TaskTableTemplate taskTableTemplate = new DatabaseObject_TaskTableTemplate();
                    taskTableTemplate.load(Task.GetId);
                    Task = taskTableTemplate;

                    return true;
                }

                // The record itself failed to save, so no child rows were written.
                return false;
            }
            else
            {
                return false;
            }
        }

        #region 每一个需求类型对应的特殊功能(除增删改查之外的)

        /// <summary>
        /// 设置场景特殊验证
        /// </summary>
        /// <returns></returns>
        public bool setValidate()
        {
            // Becomes true if any secondary menu stays enabled after the checks below; this is
            // also the return value.
            bool isEnable = false;

            // The previous menu is disabled first so that nothing carries over from an earlier
            // call before the loop decides again.
            FaQiRenItem.IsEnabled = false;
            this.DisplayPrintButton = System.Windows.Visibility.Hidden;
            this.DisplayAnnexButton = System.Windows.Visibility.Hidden;
            if (!Task.isSaved())
            {
                this.DisplayDeleteButton = System.Windows.Visibility.Hidden;
            }
            //重置显示
            if (Status != "S" && IsAdmin(_InitLoginDatabaseObjects.Duser.GetId, Task.Division_id))
            {
                // The reset button shows only when the status is not "S" and IsAdmin passes for
                // the logged-in user in the record's division.
                DisplayResetButton = System.Windows.Visibility.Visible;
            }
            else
            {
                DisplayResetButton = System.Windows.Visibility.Hidden;
            }
            // For status "L" the form is locked and the method returns before the menus are
            // visited, so FaQiRenItem stays disabled and property setters neither validate nor
            // mark edits.
            if (Status == "L")
            {
                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "已完成");
                EditStatus = "";
                this.DisplayDeleteButton = System.Windows.Visibility.Hidden;
                this.DisplaySaveButton = System.Windows.Visibility.Hidden;
                this.DisplaySubmitButton = System.Windows.Visibility.Hidden;
                return false;
            }

            //设置认领和处理菜单可用性
            foreach (DatabaseObject_Menu menu in SelfMenu.SecondaryMenus)
            {
                // Each menu starts enabled and the switch then narrows it.
                menu.IsEnabled = true;
                switch (menu.Name)
                {
                    case "发起人":
                        if (Status == "S")//此处由草稿状态
                        {
                            // The role check runs for this menu. A user who is not the record's
                            // creator is checked again with an empty menu, and the menu is
                            // disabled.
                            ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, menu, false, "角色校验未通过");
                            //检测登录人是否是当前任务的创建人
                            if (!_InitLoginDatabaseObjects.Duser.GetId.Equals(Task.Duser_id))
                            {
                                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
                                menu.IsEnabled = false;
                            }
                        }
                        else
                        {
                            menu.IsEnabled = false;
                        }
                        // Whichever "发起人" menu is found becomes FaQiRenItem, enabled or not.
                        FaQiRenItem = menu;
                        if (FaQiRenItem.IsEnabled)
                        {
                            // The name is checked up front so that an empty name shows as an error
                            // before any edit.
                            ValidateString(Name, false, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskTableTemplate), "Name"));
                        }
                        break;
                    default:
                        // Any other secondary menu is disabled and hides every action button.
                        // Nothing later in this method shows them again, even if "发起人" is enabled.
                        menu.IsEnabled = false;
                        this.DisplayAnnexButton = System.Windows.Visibility.Hidden;
                        this.DisplayDeleteButton = System.Windows.Visibility.Hidden;
                        this.DisplaySaveButton = System.Windows.Visibility.Hidden;
                        this.DisplaySubmitButton = System.Windows.Visibility.Hidden;
                        this.DisplayPrintButton = System.Windows.Visibility.Hidden;
                        break;
                }
                if (menu.IsEnabled)
                {
                    isEnable = true;
                }
            }

            if (!isEnable)
            {
                // When no menu is enabled, save and delete are hidden and the role check runs with
                // an empty menu.
                this.DisplayDeleteButton = System.Windows.Visibility.Hidden;
                this.DisplaySaveButton = System.Windows.Visibility.Hidden;
                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
            }
            return isEnable;
        }

        #endregion
    }
}
