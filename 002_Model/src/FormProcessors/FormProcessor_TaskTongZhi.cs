/*
 * Edits one notice task record and decides which actions the current user may take on it. Both
 * constructors find SelfMenu among the login-time menus by mainView and fill its SecondaryMenus
 * with the menus whose parent it is. The full constructor also loads the task by id and stamps the
 * login user's ids on a new task. Setting Status runs setValidate, which enables or disables the
 * sub-menu named 发起人, keeps it in FaQiRenItem and shows or hides buttons. Title and Content
 * validate and mark the form edited only while that item is enabled. process saves and then
 * reloads the task.
 */
using Model.DatabaseObjects;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Commands;
using Model.Helpers;
using System.Windows;
using WcfClient;
using Microsoft.Practices.Prism.Events;
using System;
using System.Linq;

namespace Model.FormProcessors
{
    public class FormProcessor_TaskTongZhi : FormProcessor
    {
        #region Properties
        public string Status
        {
            get { return Task.Status; }
            set
            {
                if (Task.Status != value)
                {
                    Task.Status = value;
                    RaisePropertyChanged(() => Status);
                }
                // setValidate runs on every set, even when the value is unchanged, so the
                // constructor's self-assignment Status = Task.Status still triggers it.
                setValidate();
            }
        }

        public int BianHao
        {
            get { return Task.BianHao; }
            set
            {
                if (Task.BianHao != value)
                {
                    Task.BianHao = value;
                    RaisePropertyChanged(() => BianHao);
                }
            }
        }

        public string Title
        {
            get { return Task.Title; }
            set
            {
                // The enabled state comes from the last setValidate run. When the item is
                // disabled, the value is still written, but it is not validated and IsEdit is not
                // set.
                if (FaQiRenItem.IsEnabled)
                {
                    ValidateString(value, true, DatabaseObject_TaskTongZhi.GetCnColumnName(typeof(DatabaseObject_TaskTongZhi), nameof(Task.Title)));
                }
                if (Task.Title != value)
                {
                    if (FaQiRenItem.IsEnabled)
                        IsEdit = true;
                    Task.Title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public string Content
        {
            get { return Task.Content; }
            set
            {
                if (FaQiRenItem.IsEnabled)
                {
                    ValidateString(value, true, DatabaseObject_TaskTongZhi.GetCnColumnName(typeof(DatabaseObject_TaskTongZhi), nameof(Task.Content)));
                }
                if (Task.Content != value)
                {
                    if (FaQiRenItem.IsEnabled)
                        IsEdit = true;
                    Task.Content = value;
                    RaisePropertyChanged(() => Content);
                }
            }
        }

        public DatabaseObject_TaskTongZhi Task
        {
            get { return task; }
            set
            {
                if (task != value)
                {
                    task = value;
                    RaisePropertyChanged(() => Task);
                }
            }
        }

        public DatabaseObject_Menu FaQiRenItem
        {
            get { return faQiRenItem; }
            set
            {
                if (faQiRenItem != value)
                {
                    faQiRenItem = value;
                    RaisePropertyChanged(() => FaQiRenItem);
                }
            }
        }

        public DatabaseObject_Menu SelfMenu { get; set; }

        #endregion



        #region Fields
        private DatabaseObject_TaskTongZhi task;
        /// <summary>
        /// Starts as an empty menu, so the Title and Content setters can read IsEnabled before
        /// setValidate has assigned the real sub-menu.
        /// </summary>
        private DatabaseObject_Menu faQiRenItem = new DatabaseObject_Menu();
        #endregion

        #region Constructors
        /// <summary>
        /// This lighter constructor only stores the task and resolves the menus. It sets no
        /// commands or event aggregator and does not run setValidate.
        /// </summary>
        public FormProcessor_TaskTongZhi(DatabaseObject_TaskTongZhi task, string mainView)
        {
            this.task = task;
            this.SelfMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            // Holds every login-time menu whose Parent_id equals SelfMenu's id; setValidate walks
            // this list.
            this.SelfMenu.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == this.SelfMenu.GetId).ToList();
        }
        public FormProcessor_TaskTongZhi(IEventAggregator eventAggregator, DelegateCommand<object> DeleteCommand,
            DelegateCommand<object> SubmitCommand, DelegateCommand<object> SaveCommand, DelegateCommand<object> PrintCommand,
            long id, string mainView)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }

            _eventAggregator = eventAggregator;
            __construct(SubmitCommand);

            this.SelfMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            this.SelfMenu.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == this.SelfMenu.GetId).ToList();


            task = new DatabaseObject_TaskTongZhi();
            // isSaved below then decides whether this is an edit of an existing record or a new
            // one.
            task.load(id);

            if (Task.isSaved())
            {
                EditStatus = "正在修改";
            }
            else
            {
                EditStatus = "正在新增";
                Task.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                Task.Agency_id = _InitLoginDatabaseObjects.Duser.Agency_id;
                Task.Division_id = _InitLoginDatabaseObjects.Duser.Division_id;
                // Assigned through the property, so the bound view receives the change
                // notification.
                BianHao = 0;
            }
            // The self-assignment exists to run the Status setter, which calls setValidate. It
            // must come last because setValidate reads the Duser_id and Division_id set above.
            this.Status = Task.Status;
        }
        #endregion

        public override bool process()
        {
            // A task with status S is saved even when validation reports errors.
            if (notError() || Task.Status == "S")
            {
                Task.Ts_update = UnixTimeConverter.CurrentTimeStamp;
                if (Task.Save())
                {
                    IsEdit = false;
                    EditStatus = "正在修改";
                    // After a successful save, the record is reloaded into a new object and
                    // swapped in through Task, so the view shows the values as stored.
                    DatabaseObject_TaskTongZhi task = new DatabaseObject_TaskTongZhi();
                    task.load(Task.GetId);
                    Task = task;
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns true when at least one secondary menu ends up enabled. Status L returns false
        /// early, after hiding the save, delete and submit buttons.
        /// </summary>
        public bool setValidate()
        {
            bool returnValidate = false;
            // Reset first, so the item counts as disabled unless the loop below re-enables it.
            this.FaQiRenItem.IsEnabled = false;
            if (!Task.isSaved())
            {
                DisplayDeleteButton = Visibility.Hidden;
                DisplayPrintButton = Visibility.Hidden;
                DisplayAnnexButton = Visibility.Hidden;
            }
            // The reset button shows only when the status is not S and IsAdmin passes for the
            // login user and the task's division.
            if (Status != "S" && IsAdmin(_InitLoginDatabaseObjects.Duser.GetId, Task.Division_id))
            {
                DisplayResetButton = Visibility.Visible;
            }
            else
                DisplayResetButton = Visibility.Hidden;
            // Status L passes an empty menu and the 已完成 text to ValidateDuserRole, and clears
            // EditStatus.
            if (Status == "L")
            {
                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "已完成");
                EditStatus = "";
                DisplaySaveButton = Visibility.Hidden;
                DisplayDeleteButton = Visibility.Hidden;
                DisplaySubmitButton = Visibility.Hidden;
                return false;
            }
            // Each item is first enabled and then settled by its case. Only 发起人 can stay enabled,
            // and only while the status is S and the login user is the task's Duser_id. Example:
            // status S, user 7, Duser_id 9 gives a disabled item.
            foreach (var item in this.SelfMenu.SecondaryMenus)
            {
                item.IsEnabled = true;
                switch (item.Name)
                {
                    case "发起人":
                        if (Status == "S")
                        {
                            ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, item, false, "角色校验未通过");
                            if (_InitLoginDatabaseObjects.Duser.GetId != Task.Duser_id)
                            {
                                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
                                item.IsEnabled = false;
                            }
                            
                        }
                        else
                        {
                            item.IsEnabled = false;
                        }
                        // FaQiRenItem is replaced by this list item, so the Title and Content
                        // setters follow its IsEnabled from here on.
                        FaQiRenItem = item;
                        if (FaQiRenItem.IsEnabled)
                        {
                            // Title and Content are checked only while the item is enabled, the
                            // same rule the setters follow.
                            ValidateString(Title, false, DatabaseObject_TaskTongZhi.GetCnColumnName(typeof(DatabaseObject_TaskTongZhi), nameof(Task.Title)));
                            ValidateString(Content, false, DatabaseObject_TaskTongZhi.GetCnColumnName(typeof(DatabaseObject_TaskTongZhi), nameof(Task.Content)));

                        }
                        
                        break;

                    // Any other sub-menu name hides the annex, delete, save, submit and print
                    // buttons, even if 发起人 was handled earlier in the list.
                    default:
                        item.IsEnabled = false;
                        DisplayAnnexButton = Visibility.Hidden;
                        DisplayDeleteButton = Visibility.Hidden;
                        DisplaySaveButton = Visibility.Hidden;
                        DisplaySubmitButton = Visibility.Hidden;
                        DisplayPrintButton = Visibility.Hidden;
                        break;
                }
                if (item.IsEnabled)
                {
                    returnValidate = true;
                }
            }
            // With nothing enabled, save and delete are hidden and a role-check error is recorded.
            if (!returnValidate)
            {
                DisplayDeleteButton = Visibility.Hidden;
                DisplaySaveButton = Visibility.Hidden;
                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
            }
                
            return returnValidate;
        }
    }
}
