/*
 * Backs the form for one PaiGongDan record that hangs off the workplan task held in
 * _InitLoginDatabaseObjects. The full constructor loads the menus, the candidate users (the
 * workplan's transactors) and the record, then assigns Status. That assignment runs setValidate,
 * which decides from Status and the logged-in user which of three sections (FaQiRen,
 * WanChengFuZeRen, KaoPingRen) is enabled, and which buttons show. The field setters validate
 * input and set IsEdit only while their section item is enabled, so they depend on setValidate
 * having run first. process saves the record, reloads it and the shared workplan task, and
 * publishes a sidebar refresh event.
 */
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WcfClient;

namespace Model.FormProcessors
{
    /// <summary>
    /// Reads and writes shared login state in _InitLoginDatabaseObjects (current Duser,
    /// WorkplanTask and Menus), so that state must be loaded before either constructor runs, and
    /// process replaces its WorkplanTask after each successful save.
    /// </summary>
    public class FormProcessor_TaskWorkplanPaiGongDan : FormProcessor
    {
        /// <summary>
        /// Lightweight constructor: wraps a record that is already loaded and resolves its menus,
        /// but sets no event aggregator, commands, candidate users or section permissions.
        /// </summary>
        public FormProcessor_TaskWorkplanPaiGongDan(
             DatabaseObject_TaskWorkplanPaiGongDan task, string mainView)
        {
            this.task = task;

            // SelfMenu comes from the menus whose MainView matches the given view, and its
            // children, matched by Parent_id, become the SecondaryMenus that setValidate walks.
            this.SelfMenu = DatabaseObject_Menu.getOneMenu(
                _InitLoginDatabaseObjects.Menus.Values.Where(
                    w => w.MainView == mainView).ToList());

            this.SelfMenu.SecondaryMenus =
                _InitLoginDatabaseObjects.Menus.Values.Where(
                    w => w.Parent_id == this.SelfMenu.GetId).ToList();
        }

        public FormProcessor_TaskWorkplanPaiGongDan(IEventAggregator eventAggregator, DelegateCommand<Object> DeleteCommand, DelegateCommand<Object> SubmitCommand, DelegateCommand<Object> SaveCommand, DelegateCommand<Object> PrintCommand, long id, string mainView)
        {
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            _eventAggregator = eventAggregator;

            // Of the four commands passed in, only SubmitCommand goes to the base setup.
            this.__construct(SubmitCommand);

            this.SelfMenu = DatabaseObject_Menu.getOneMenu(
               _InitLoginDatabaseObjects.Menus.Values.Where(
                   w => w.MainView == mainView).ToList());

            // SelfMenu is picked before this refresh, and its children are read after it.
            _InitLoginDatabaseObjects.UpDateMenus();

            this.SelfMenu.SecondaryMenus =
                _InitLoginDatabaseObjects.Menus.Values.Where(
                    w => w.Parent_id == this.SelfMenu.GetId).ToList();

            // The candidate users are the transactors of the current workplan task, taken by their
            // Duser_id.
            List<long> LongList = _InitLoginDatabaseObjects.WorkplanTask.TaskTransactors.Select(
                s => s.Duser_id).ToList();

            // An empty list would join to an empty IN clause, so 0 is added to keep the SQL well
            // formed. For example, no transactors gives "dusers.duser_id IN (0)".
            if (LongList.Count == 0)
            {
                LongList.Add(0);
            }

            this.dusers =
                    DatabaseObject_Duser.GetDusersForSql(
                       new List<string>() { "dusers.duser_id IN (" + string.Join(",", LongList) + ")" });

            // The record is loaded by id, and whether it turns out to be saved decides between the
            // edit branch and the new-record branch below.
            task = new DatabaseObject_TaskWorkplanPaiGongDan();
            task.load(id);

            if (this.Task.isSaved())
            {
                this.EditStatus = "正在修改";
                // Selects the candidate whose id equals the stored DuserId; this is null when that
                // user is not among the transactors.
                this.duser = this.dusers.Where(
                    w => w.GetId == this.Task.DuserId).FirstOrDefault();

                // The ZhengGaiBoolType setter writes the enum name back into ZhengGai, so any
                // stored value other than "是", for example null, is turned into "否" here.
                if (this.Task.ZhengGai == "是")
                {
                    this.ZhengGaiBoolType = BoolType.是;
                }
                else
                {
                    this.ZhengGaiBoolType = BoolType.否;
                }
            }
            else
            {
                // For a new record, Task_id, Title, Content and both dates are copied from the
                // current workplan task, and the logged-in user becomes Duser_id.
                this.EditStatus = "正在新增";
                this.Task.Task_id =
                    _InitLoginDatabaseObjects.WorkplanTask.GetId;
                this.Task.Duser_id =
                    _InitLoginDatabaseObjects.Duser.GetId;
                this.Task.Title =
                    _InitLoginDatabaseObjects.WorkplanTask.Title;
                this.Task.Content = 
                    _InitLoginDatabaseObjects.WorkplanTask.Content;
                this.Task.StartDate = 
                    _InitLoginDatabaseObjects.WorkplanTask.StartDate;
                this.Task.StopDate =
                    _InitLoginDatabaseObjects.WorkplanTask.StopDate;
                this.ZhengGaiBoolType = BoolType.否;
                // The first candidate is preselected, and this is null when the list is empty.
                // process refuses to save while it is null.
                this.duser = this.dusers.FirstOrDefault();
            }
            // Assigning the record's own status changes nothing and raises no notification. The
            // setter still always calls setValidate, so this line is what computes the section
            // permissions and button visibility once the record is loaded.
            this.Status = this.Task.Status;
        }

        /// <summary>
        /// Every assignment, even one with an unchanged value, reruns setValidate against the
        /// shared workplan task id, so setting Status is how permissions get refreshed.
        /// </summary>
        public string Status
        {
            get { return Task.Status; }
            set
            {
                if (Task.Status != value)
                {
                    Task.Status = value;
                    RaisePropertyChanged(() => this.Status);
                }

                setValidate(_InitLoginDatabaseObjects.WorkplanTask.GetId);
            }
        }

        /// <summary>
        /// The value is stored and notified even while FaQiRenItem is disabled. Only the validation
        /// and the IsEdit flag depend on the section being enabled. Content and KaoHeBiaoZhun
        /// follow the same pattern.
        /// </summary>
        public string Title
        {
            get { return Task.Title; }
            set
            {
                if (FaQiRenItem.IsEnabled == true)
                {
                    ValidateString(value, true, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "Title"));
                }

                if (Task.Title != value)
                {
                    if (FaQiRenItem.IsEnabled == true)
                    {
                        this.IsEdit = true;
                    }
                    Task.Title = value;
                    RaisePropertyChanged(() => this.Title);
                }
            }
        }

        public string Content
        {
            get { return Task.Content; }
            set
            {
                if (FaQiRenItem.IsEnabled == true)
                {
                    ValidateString(value, true, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "Content"));
                }

                if (Task.Content != value)
                {
                    if (FaQiRenItem.IsEnabled == true)
                    {
                        this.IsEdit = true;
                    }
                    Task.Content = value;
                    RaisePropertyChanged(() => this.Content);
                }
            }
        }

        public string KaoHeBiaoZhun
        {
            get { return Task.KaoHeBiaoZhun; }
            set
            {
                if (FaQiRenItem.IsEnabled == true)
                {
                    ValidateString(value, true, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "KaoHeBiaoZhun"));
                }

                if (Task.KaoHeBiaoZhun != value)
                {
                    if (FaQiRenItem.IsEnabled == true)
                    {
                        this.IsEdit = true;
                    }
                    Task.KaoHeBiaoZhun = value;
                    RaisePropertyChanged(() => this.KaoHeBiaoZhun);
                }
            }
        }

        /// <summary>
        /// The dates are never validated. A real change marks IsEdit only while the FaQiRen section
        /// is enabled.
        /// </summary>
        public DateTime StartDate
        {
            get { return Task.StartDate; }
            set
            {
                if (Task.StartDate != value)
                {
                    if (FaQiRenItem.IsEnabled == true)
                    {
                        this.IsEdit = true;
                    }
                    Task.StartDate = value;
                    RaisePropertyChanged(() => this.StartDate);
                }
            }
        }

        public DateTime StopDate
        {
            get { return Task.StopDate; }
            set
            {
                if (Task.StopDate != value)
                {
                    if (FaQiRenItem.IsEnabled == true)
                    {
                        this.IsEdit = true;
                    }
                    Task.StopDate = value;
                    RaisePropertyChanged(() => this.StopDate);
                }
            }
        }

        /// <summary>
        /// Gated by WanChengFuZeRenItem rather than FaQiRenItem, so only that section's holder
        /// produces validation and IsEdit here.
        /// </summary>
        public string BanLiJinDuHuiBao
        {
            get { return Task.BanLiJinDuHuiBao; }
            set
            {
                if (WanChengFuZeRenItem.IsEnabled == true)
                {
                    ValidateString(value, true, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "BanLiJinDuHuiBao"));
                }

                if (Task.BanLiJinDuHuiBao != value)
                {
                    if (WanChengFuZeRenItem.IsEnabled == true)
                    {
                        this.IsEdit = true;
                    }
                    Task.BanLiJinDuHuiBao = value;
                    RaisePropertyChanged(() => this.BanLiJinDuHuiBao);
                }
            }
        }

        /// <summary>
        /// YiJian, and ZhengGai below, are gated by KaoPingRenItem.
        /// </summary>
        public string YiJian
        {
            get { return Task.YiJian; }
            set
            {
                if (KaoPingRenItem.IsEnabled == true)
                {
                    ValidateString(value, true, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "YiJian"));
                }

                if (Task.YiJian != value)
                {
                    if (KaoPingRenItem.IsEnabled == true)
                    {
                        this.IsEdit = true;
                    }
                    Task.YiJian = value;
                    RaisePropertyChanged(() => this.YiJian);
                }
            }
        }

        /// <summary>
        /// ZhengGai has no validation and is normally set through ZhengGaiBoolType.
        /// </summary>
        public string ZhengGai
        {
            get { return Task.ZhengGai; }
            set
            {
                if (Task.ZhengGai != value)
                {
                    if (KaoPingRenItem.IsEnabled == true)
                    {
                        this.IsEdit = true;
                    }
                    Task.ZhengGai = value;
                    RaisePropertyChanged(() => this.ZhengGai);
                }
            }
        }

        private BoolType zhengGaiBoolType;
        /// <summary>
        /// The setter always notifies, even for the same value, and then stores the enum name in
        /// ZhengGai. For example, BoolType.是 stores "是", which the constructor maps back to
        /// BoolType.是 on reload.
        /// </summary>
        public BoolType ZhengGaiBoolType
        {
            get { return zhengGaiBoolType; }
            set
            {
                this.zhengGaiBoolType = value;
                RaisePropertyChanged(() => this.ZhengGaiBoolType);
                ZhengGai = zhengGaiBoolType.ToString();
            }
        }

        /// <summary>
        /// Holds the candidate users built in the constructor. Duser holds the chosen one, whose id
        /// process writes into Task.DuserId.
        /// </summary>
        private List<DatabaseObject_Duser> dusers;
        public List<DatabaseObject_Duser> Dusers
        {
            get { return dusers; }
            set
            {
                if (dusers != value)
                {
                    dusers = value;
                    RaisePropertyChanged(() => this.Dusers);
                }
            }
        }

        private DatabaseObject_Duser duser;
        public DatabaseObject_Duser Duser
        {
            get { return duser; }
            set
            {
                if (duser != value)
                {
                    duser = value;
                    RaisePropertyChanged(() => this.Duser);
                }
            }
        }

        /// <summary>
        /// Backing record for every field property. process swaps it for a freshly loaded copy
        /// after saving, which raises the Task notification.
        /// </summary>
        DatabaseObject_TaskWorkplanPaiGongDan task;
        public DatabaseObject_TaskWorkplanPaiGongDan Task
        {
            get { return task; }
            set
            {
                if (task != value)
                {
                    task = value;
                    RaisePropertyChanged(() => this.Task);
                }
            }
        }

        public DatabaseObject_Menu SelfMenu
        { get; set; }

        /// <summary>
        /// The three section items start as placeholder menus, so the setters can read IsEnabled
        /// before setValidate assigns the matching SecondaryMenus entries to them.
        /// </summary>
        DatabaseObject_Menu faQiRenItem =
            new DatabaseObject_Menu();
        public DatabaseObject_Menu FaQiRenItem
        {
            get { return faQiRenItem; }
            set
            {
                if (faQiRenItem != value)
                {
                    faQiRenItem = value;
                    RaisePropertyChanged(() => this.FaQiRenItem);
                }
            }
        }

        DatabaseObject_Menu wanChengFuZeRenItem =
            new DatabaseObject_Menu();
        public DatabaseObject_Menu WanChengFuZeRenItem
        {
            get { return wanChengFuZeRenItem; }
            set
            {
                if (wanChengFuZeRenItem != value)
                {
                    wanChengFuZeRenItem = value;
                    RaisePropertyChanged(() => this.WanChengFuZeRenItem);
                }
            }
        }

        DatabaseObject_Menu kaoPingRenItem =
            new DatabaseObject_Menu();
        public DatabaseObject_Menu KaoPingRenItem
        {
            get { return kaoPingRenItem; }
            set
            {
                if (kaoPingRenItem != value)
                {
                    kaoPingRenItem = value;
                    RaisePropertyChanged(() => this.KaoPingRenItem);
                }
            }
        }

        /// <summary>
        /// Saves when notError() passes, or when the status is "S" whatever the validation state.
        /// Returns false without saving when no duser is selected or when Save reports failure.
        /// </summary>
        public override bool process()
        {
            if (notError() || this.Task.Status == "S")
            {
                if (duser == null)
                {
                    return false;
                }

                // Stamps the record with the current Unix time and the selected user before
                // saving.
                Task.Ts_update = UnixTimeConverter.CurrentTimeStamp;
                Task.DuserId = duser.GetId;

                if (Task.Save(true) == true)
                {
                    IsEdit = false;
                    EditStatus = "正在修改";

                    // After a successful save the record is reloaded by id rather than kept as
                    // edited, so Task reflects what was stored.
                    DatabaseObject_TaskWorkplanPaiGongDan sTask = new DatabaseObject_TaskWorkplanPaiGongDan();
                    sTask.load(Task.GetId);

                    Task = sTask;

                    // The shared workplan task is reloaded from the record's Task_id, so later
                    // reads of _InitLoginDatabaseObjects see the saved state. The sidebar event
                    // then carries this form's MainView.
                    _InitLoginDatabaseObjects.WorkplanTask = new DatabaseObject_TaskWorkplan();
                    _InitLoginDatabaseObjects.WorkplanTask.load(Task.Task_id);

                    _eventAggregator.GetEvent<UpdateSidebarMenusEvent>().Publish(this.SelfMenu.MainView);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when at least one section ends up enabled. The steps run in order: disable
        /// all sections, hide buttons for an unsaved record, set the reset button, exit early on
        /// "F", then run the per-section checks.
        /// </summary>
        public bool setValidate(long task_id)
        {
            DatabaseObject_TaskWorkplan taskA = new DatabaseObject_TaskWorkplan();
            taskA.load(task_id);

            bool isValidate = false;

            // Starting with all three disabled means a section stays locked unless the loop below
            // re-enables it. On the "F" path none is re-enabled.
            this.FaQiRenItem.IsEnabled = false;
            this.WanChengFuZeRenItem.IsEnabled = false;
            this.KaoPingRenItem.IsEnabled = false;

            if (this.Task.isSaved() == false)
            {
                // An unsaved record hides Delete, Print and Annex. Nothing in this method shows
                // them again.
                this.DisplayDeleteButton = Visibility.Hidden;
                this.DisplayPrintButton = Visibility.Hidden;
                this.DisplayAnnexButton = Visibility.Hidden;
            }

            // The reset button shows only to the workplan's owner (taskA.Duser_id), and only while
            // the status is not "S".
            if (this.Status != "S" && _InitLoginDatabaseObjects.Duser.GetId == taskA.Duser_id)
            {
                DisplayResetButton = Visibility.Visible;
            }
            else
            {
                DisplayResetButton = Visibility.Hidden;
            }

            // Status "F" ends here with every section disabled and Save, Delete and Submit hidden.
            // It returns false and skips both the loop and the final fallback.
            if (this.Status == "F")
            {
                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "已完成");
                EditStatus = "";

                DisplaySaveButton = Visibility.Hidden;
                this.DisplayDeleteButton = Visibility.Hidden;
                this.DisplaySubmitButton = Visibility.Hidden;

                return false;
            }

            // DuserMenu is the role menu of the logged-in user and duserMenu is that of the
            // workplan's owner. The FaQiRen and KaoPingRen checks compare these two.
            DatabaseObject_Menu DuserMenu =
                _InitLoginDatabaseObjects.Menus.Values.Where(
                    w => w.GetId == _InitLoginDatabaseObjects.Duser.Role_id).FirstOrDefault();

            DatabaseObject_Duser duser = new DatabaseObject_Duser();
            duser.load(taskA.Duser_id);

            DatabaseObject_Menu duserMenu =
                _InitLoginDatabaseObjects.Menus.Values.Where(
                    w => w.GetId == duser.Role_id).FirstOrDefault();

            // Each item starts enabled, and each failed check disables it. The item is still
            // assigned to its section property, so the setters see its final state.
            foreach (var item in this.SelfMenu.SecondaryMenus)
            {
                item.IsEnabled = true;
                switch (item.Name)
                {
                    // The FaQiRen section is editable only in status "S", and only by a user in
                    // the workplan's division and department who also has the owner's role. For
                    // example, the same department but a different role leaves it disabled.
                    case "发起人":
                        if (this.Status == "S")
                        {
                            ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, item, false, "角色校验未通过");

                            if (_InitLoginDatabaseObjects.Duser.Division_id != taskA.Division_id
                                || _InitLoginDatabaseObjects.Duser.Department_id != taskA.Department_id)
                            {
                                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
                                item.IsEnabled = false;
                            }

                            if (DuserMenu.GetId != duserMenu.GetId)
                            {
                                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
                                item.IsEnabled = false;
                            }
                        }
                        else
                        {
                            item.IsEnabled = false;
                        }
                        FaQiRenItem = item;

                        if (FaQiRenItem.IsEnabled == true)
                        {
                            // When the section is enabled, the current values are checked again,
                            // with false as the second argument where the setters pass true.
                            ValidateString(Title, false, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "Title"));
                            ValidateString(Content, false, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "Content"));
                            ValidateString(KaoHeBiaoZhun, false, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "KaoHeBiaoZhun"));
                        }
                        break;
                    // The WanChengFuZeRen section is editable only in status "L", and only by the
                    // user whose id equals Task.DuserId. For example, DuserId 7 with logged-in
                    // user 7 enables it, while user 8 does not. In "L", Delete is hidden either
                    // way.
                    case "完成负责人":
                        if (this.Status == "L")
                        {
                            ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, item, false, "角色校验未通过");

                            DisplayDeleteButton = Visibility.Hidden;

                            if (_InitLoginDatabaseObjects.Duser.GetId != Task.DuserId)
                            {
                                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
                                item.IsEnabled = false;
                            }
                        }
                        else
                        {
                            item.IsEnabled = false;
                        }

                        WanChengFuZeRenItem = item;

                        if (WanChengFuZeRenItem.IsEnabled == true)
                        {
                            ValidateString(BanLiJinDuHuiBao, false, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "BanLiJinDuHuiBao"));
                        }
                        break;
                    // The KaoPingRen section is editable only in status "D", and applies the same
                    // division, department and role checks as FaQiRen, hiding Delete.
                    case "考评人":
                        if (this.Status == "D")
                        {
                            ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, item, false, "角色校验未通过");
                            DisplayDeleteButton = Visibility.Hidden;

                            if (_InitLoginDatabaseObjects.Duser.Division_id != taskA.Division_id
                                || _InitLoginDatabaseObjects.Duser.Department_id != taskA.Department_id)
                            {
                                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
                                item.IsEnabled = false;
                            }

                            if (DuserMenu.GetId != duserMenu.GetId)
                            {
                                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
                                item.IsEnabled = false;
                            }
                        }
                        else
                        {
                            item.IsEnabled = false;
                        }

                        KaoPingRenItem = item;

                        if (KaoPingRenItem.IsEnabled == true)
                        {
                            ValidateString(YiJian, false, DatabaseObject.GetCnColumnName(typeof(DatabaseObject_TaskWorkplanPaiGongDan), "YiJian"));
                        }
                        break;
                    // A secondary menu with any other name is disabled and hides all five buttons,
                    // whatever the other sections decided.
                    default:
                        item.IsEnabled = false;
                        DisplayAnnexButton = Visibility.Hidden;
                        DisplayDeleteButton = Visibility.Hidden;
                        DisplaySaveButton = Visibility.Hidden;
                        DisplaySubmitButton = Visibility.Hidden;
                        DisplayPrintButton = Visibility.Hidden;
                        break;
                }
                // isValidate becomes true as soon as any section ends up enabled.
                if (item.IsEnabled == true)
                {
                    isValidate = true;
                }
            }

            // When no section is enabled, Delete and Save are hidden and a final role check runs
            // with a placeholder menu.
            if (isValidate == false)
            {
                this.DisplayDeleteButton = Visibility.Hidden;
                DisplaySaveButton = Visibility.Hidden;
                ValidateDuserRole(_InitLoginDatabaseObjects.Duser.GetId, new DatabaseObject_Menu(), false, "角色校验未通过");
            }

            return isValidate;
        }
    }
}
