/*
 * Drives the edit form for a single work-plan task record. Either constructor puts the task into
 * the shared _InitLoginDatabaseObjects.WorkplanTask slot and picks this form's menu by main view;
 * the full constructor also loads the record by id and fills the two level-menu lists. Assigning
 * Status, which the full constructor does last, runs setValidate. setValidate walks the form's
 * child menus, decides whether FaQiRenItem is enabled, and shows or hides toolbar buttons. The
 * Name, Title and Content setters validate and mark the form edited only while FaQiRenItem is
 * enabled. process writes the chosen menu ids back, saves, reloads the record and publishes a
 * sidebar update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WcfClient;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Model.DatabaseObjects;
using Microsoft.Practices.Prism.Events;

namespace Model.FormProcessors
{
    public class FormProcessor_TaskWorkplan : FormProcessor

    {
        /// <summary>
        /// Work-plan records owned by the logged-in user, filtered by a where clause on
        /// task_workplan.duser_id; the shown code fills it in the full constructor but never reads
        /// it.
        /// </summary>
        public ICollection<DatabaseObject_TaskWorkplan> Tasks;
        List<DatabaseObject_Menu> emphasisMenus = new List<DatabaseObject_Menu>();
        DatabaseObject_Menu emphasisMenu;
        List<DatabaseObject_Menu> emergencyMenus = new List<DatabaseObject_Menu>();
        DatabaseObject_Menu emergencyMenu;
        public DatabaseObject_Menu SelfMenu { get; set; }
        /// <summary>
        /// Starts as an empty menu object so the text setters can read IsEnabled before setValidate
        /// has assigned the real child menu.
        /// </summary>
        DatabaseObject_Menu faQiRenItem = new DatabaseObject_Menu();

        //浏览界面调用
        public FormProcessor_TaskWorkplan(DatabaseObject_TaskWorkplan task, string mainView)
        {
            // Lighter constructor: it sets no event aggregator or commands and never calls
            // setValidate, so process, which publishes through _eventAggregator, is not usable
            // from an instance built here.
            _InitLoginDatabaseObjects.WorkplanTask = task;
            SelfMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            // Secondary menus are the menus whose Parent_id equals this form's menu id;
            // setValidate later iterates exactly this list.
            SelfMenu.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == SelfMenu.GetId).ToList();
        }

        public FormProcessor_TaskWorkplan(IEventAggregator eventAggregator, DelegateCommand<object> DeleteCommand, DelegateCommand<object> SubmitCommand, DelegateCommand<object> SaveCommand, DelegateCommand<object> PrintCommand, long id, string mainView)
        {
            if (eventAggregator == null)
            {
                // Checked first because process publishes through _eventAggregator after every
                // successful save.
                throw new System.ArgumentNullException("eventAggregator");
            }
            _eventAggregator = eventAggregator;
            // Only the submit command is handed to the base setup; the delete, save and print
            // commands are accepted but not used in the shown code.
            __construct(SubmitCommand);
            SelfMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            // Menus are refreshed after SelfMenu is chosen but before its children are gathered,
            // so the secondary and level menu lists come from the refreshed set.
            _InitLoginDatabaseObjects.UpDateMenus();
            SelfMenu.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == SelfMenu.GetId).ToList();
            // Both option lists are the children of the shared emphasis and emergency parent
            // menus.
            EmphasisMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.EmphasisMenu.GetId).ToList();
            EmergencyMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.EmergencyMenu.GetId).ToList();

            // Assigning through the Task property writes the new object into the shared
            // WorkplanTask slot before load fills it.
            Task = new DatabaseObject_TaskWorkplan();
            Task.load(id, null);
            Tasks = DatabaseObject_TaskWorkplan.GetPosts(new Dictionary<string, List<string>>
            {
                { "where" , new List<string>{"task_workplan.duser_id =" + _InitLoginDatabaseObjects.Duser.GetId.ToString()} },
            }).Values;
            //e)获取任务对象数据后，做一个数据是否saved()的判断,设置编辑状态
            if (Task.isSaved())
            {
                EditStatus = "正在修改";
                // A saved record selects its current options by matching menu ids to ZhongYaoJiBie
                // and JinJiJiBie; if no menu matches, the selection stays null and process will
                // fail when it reads GetId.
                EmphasisMenu = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == Task.ZhongYaoJiBie).FirstOrDefault();
                EmergencyMenu = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == Task.JinJiJiBie).FirstOrDefault();
            }
            else
            {
                EditStatus = "正在新增";
                // A new record defaults to the first option of each list, and First() throws if a
                // list is empty.
                EmphasisMenu = EmphasisMenus.First();
                EmergencyMenu = EmergencyMenus.First();

                // New records take the owner and organisation ids from the logged-in user, which
                // later makes that user the owner checked in setValidate.
                Task.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                Task.Agency_id = _InitLoginDatabaseObjects.Duser.Agency_id;
                Task.Division_id = _InitLoginDatabaseObjects.Duser.Division_id;
                Task.Department_id = _InitLoginDatabaseObjects.Duser.Department_id;
                BianHao = 0;
            }

            // Assigns the value the property already holds, so no change event fires, but the
            // setter still runs setValidate to set up the buttons and menu state.
            Status = Task.Status;
        }
        /*
     *  属性
     * */

        public string Status
        {
            get
            {
                return Task.Status;
            }
            set
            {
                if (Task.Status != value)
                {
                    Task.Status = value;
                    RaisePropertyChanged(() => Status);
                }
                // Runs on every assignment, even when the value is unchanged.
                setValidate();
            }
        }
        public int BianHao
        {
            get
            {
                return Task.BianHao;
            }
            set
            {
                if (Task.BianHao != value)
                {
                    Task.BianHao = value;
                    RaisePropertyChanged(() => BianHao);
                }
            }
        }
        public String Name
        {
            get
            {
                return Task.Name;
            }
            set
            {
                // While FaQiRenItem is disabled the text is neither validated nor counted as an
                // edit, but it is still stored.
                if (FaQiRenItem.IsEnabled)
                {
                    ValidateString(value, true, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplan), "Name"));
                }
                if (Task.Name != value)
                {
                    if (FaQiRenItem.IsEnabled)
                    {
                        IsEdit = true;
                    }
                    Task.Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }
        public String Title
        {
            get
            {
                return Task.Title;
            }
            set
            {
                if (FaQiRenItem.IsEnabled)
                {
                    ValidateString(value, true, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplan), "Title"));
                }
                if (Task.Title != value)
                {
                    if (FaQiRenItem.IsEnabled)
                    {
                        IsEdit = true;
                    }
                    Task.Title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public String Content
        {
            get
            {
                return Task.Content;
            }
            set
            {
                if (FaQiRenItem.IsEnabled)
                {
                    ValidateString(value, true, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplan), "Content"));
                }
                if (Task.Content != value)
                {
                    if (FaQiRenItem.IsEnabled)
                    {
                        IsEdit = true;
                    }
                    Task.Content = value;
                    RaisePropertyChanged(() => Content);
                }
            }
        }
        public DateTime StartDate
        {
            get
            {
                return Task.StartDate;
            }
            set
            {
                // The dates skip validation and only mark the form edited when the value changes
                // and FaQiRenItem is enabled.
                if (Task.StartDate != value)
                {
                    if (FaQiRenItem.IsEnabled)
                    {
                        IsEdit = true;
                    }
                    Task.StartDate = value;
                    RaisePropertyChanged(() => StartDate);
                }
            }
        }
        public DateTime StopDate
        {
            get
            {
                return Task.StopDate;
            }
            set
            {
                if (Task.StopDate != value)
                {
                    if (FaQiRenItem.IsEnabled)
                    {
                        IsEdit = true;
                    }
                    Task.StopDate = value;
                    RaisePropertyChanged(() => StopDate);
                }
            }
        }
        public List<DatabaseObject_Menu> EmphasisMenus
        {
            get
            {
                return emphasisMenus;
            }
            set
            {
                if (this.emphasisMenus != value)
                {
                    this.emphasisMenus = value;
                    RaisePropertyChanged(() => EmphasisMenus);
                }
            }
        }
        public DatabaseObject_Menu EmphasisMenu
        {
            get
            {
                return emphasisMenu;
            }
            set
            {
                if (this.emphasisMenu != value)
                {
                    this.emphasisMenu = value;
                    RaisePropertyChanged(() => EmphasisMenu);
                }
            }
        }
        public List<DatabaseObject_Menu> EmergencyMenus
        {
            get
            {
                return emergencyMenus;
            }
            set
            {
                if (this.emergencyMenus != value)
                {
                    this.emergencyMenus = value;
                    RaisePropertyChanged(() => EmergencyMenus);
                }
            }
        }
        public DatabaseObject_Menu EmergencyMenu
        {
            get
            {
                return emergencyMenu;
            }
            set
            {
                if (this.emergencyMenu != value)
                {
                    this.emergencyMenu = value;
                    RaisePropertyChanged(() => EmergencyMenu);
                }
            }
        }
        public DatabaseObject_TaskWorkplan Task
        {
            get
            {
                // Stored in the shared login object rather than a field, so anything reading
                // WorkplanTask sees the record this form edits.
                return _InitLoginDatabaseObjects.WorkplanTask;
            }
            set
            {
                if (_InitLoginDatabaseObjects.WorkplanTask != value)
                {
                    _InitLoginDatabaseObjects.WorkplanTask = value;
                    RaisePropertyChanged(() => Task);
                }
            }
        }
        public DatabaseObject_Menu FaQiRenItem
        {
            get { return faQiRenItem; }
            set
            {
                if (this.faQiRenItem != value)
                {
                    this.faQiRenItem = value;
                    RaisePropertyChanged(() => FaQiRenItem);
                }
            }
        }
        /* 方法 */
        public override bool process()
        {
            // A record whose status is "S" is saved even when notError reports validation errors.
            if (notError() || Task.Status == "S")
            {
                Task.Ts_update = UnixTimeConverter.CurrentTimeStamp;
                // The selected menus must be non-null here; their ids become the stored level
                // values.
                Task.ZhongYaoJiBie = EmphasisMenu.GetId;
                Task.JinJiJiBie = EmergencyMenu.GetId;
                Task.LastView = SelfMenu.MainView;



                // On failure nothing is reset, so the edit flag and edit status stay as they were.
                if (Task.Save(true))
                {
                    IsEdit = false;
                    EditStatus = "正在修改";
                    // The saved record is read back by id into a fresh object and swapped into the
                    // shared slot; the Task setter does not call setValidate.
                    var newTask = new DatabaseObject_TaskWorkplan();
                    newTask.load(Task.GetId, null);
                    Task = newTask;
                    // The form's main view name is the event payload.
                    _eventAggregator.GetEvent<UpdateSidebarMenusEvent>().Publish(SelfMenu.MainView);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        public bool setValidate()
        {
            bool FormEnabled = false;
            // Reset first, so if no child menu is named "发起人" the text fields stay locked after
            // this call.
            FaQiRenItem.IsEnabled = false;

            // An unsaved record cannot be deleted, printed or given annexes.
            if (!Task.isSaved())
            {
                DisplayDeleteButton = Visibility.Hidden;
                DisplayPrintButton = Visibility.Hidden;
                DisplayAnnexButton = Visibility.Hidden;
            }
            // The reset button appears only for the record's owner while the status is anything
            // other than "S".
            if (Status != "S" && _InitLoginDatabaseObjects.Duser.GetId == Task.Duser_id)
            {
                DisplayResetButton = Visibility.Visible;
            }
            else
            {
                DisplayResetButton = Visibility.Hidden;
            }
            //首先判断任务是否已经完成
            if (Status == "F")
            {
                // A status of "F" ends the check early with all editing buttons hidden and false
                // returned, before any child menu is touched.
                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "已完成");
                EditStatus = "";
                DisplaySaveButton = Visibility.Hidden;
                DisplayDeleteButton = Visibility.Hidden;
                DisplaySubmitButton = Visibility.Hidden;
                return false;
            }
            // Every child menu is switched on first, and each branch below may switch it off
            // again.
            foreach (var menu in SelfMenu.SecondaryMenus)
            {
                menu.IsEnabled = true;

                switch (menu.Name)
                {
                    case "发起人":
                        // This menu stays enabled only while the status is "S" and the logged-in
                        // user owns the record; either failing leaves it disabled.
                        if (Status == "S")
                        {
                            ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, menu, false, "角色校验未通过");
                            if (_InitLoginDatabaseObjects.Duser.GetId != Task.Duser_id)
                            {
                                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
                                menu.IsEnabled = false;
                            }
                        }
                        else
                        {
                            menu.IsEnabled = false;
                        }
                        // The enabled state of this menu becomes the gate used by the Name, Title
                        // and Content setters.
                        FaQiRenItem = menu;
                        if (FaQiRenItem.IsEnabled)
                        {
                            // Re-validates the current text with the second argument false, unlike
                            // the setters, which pass true.
                            ValidateString(this.Name, false, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplan), "Name"));
                            ValidateString(this.Title, false, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplan), "Title"));
                            ValidateString(this.Content, false, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplan), "Content"));
                        }
                        break;
                    // Any child menu with another name is disabled and hides most buttons.
                    // Example: owner, status "S", children "发起人" and one other menu gives
                    // FormEnabled true, yet save and submit end up hidden by this branch.
                    default:
                        menu.IsEnabled = false;
                        DisplayAnnexButton = Visibility.Hidden;
                        DisplayDeleteButton = Visibility.Hidden;
                        DisplaySaveButton = Visibility.Hidden;
                        DisplaySubmitButton = Visibility.Hidden;
                        DisplayPrintButton = Visibility.Hidden;
                        break;
                }
                if (menu.IsEnabled)
                {
                    FormEnabled = true;
                }
            }
            // When no child menu stayed enabled, save and delete are hidden and a role failure is
            // reported through an empty menu.
            if (!FormEnabled)
            {
                DisplayDeleteButton = Visibility.Hidden;
                DisplaySaveButton = Visibility.Hidden;
                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
            }
            // True only when at least one child menu is still enabled.
            return FormEnabled;
        }
    }
}
