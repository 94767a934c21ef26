/*
 * Backs a form for creating or editing a single Duser record: its name, password and status, its
 * place in an agency, division and department hierarchy, its main role and level, its extra roles,
 * and a tree of menus whose selection marks its authorities. The constructor reads the shared menu
 * dictionary from _InitLoginDatabaseObjects, builds each pick list by filtering menus on
 * Parent_id, and then takes one of two paths depending on whether the loaded record is already
 * saved. The AgencyMenu and DivisionMenu setters refill the list one level down, so those three
 * selections must be assigned from the top down. Property setters validate input and record
 * errors, and process checks these before it copies the form values to the record, saves it and
 * brings its role rows in line with the chosen extra roles. Recursive helpers keep the menu tree's
 * selection consistent, and the static SelectItemSave writes that selection back as authority
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections.ObjectModel;
using Model.DatabaseObjects;

using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using Infrastructure;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using WcfClient;

namespace Model.FormProcessors
{
    public class FormProcessor_DuserDetails : FormProcessor
    {
  
        /// <summary>
        /// The acting user; its id becomes User_id of a new record.
        /// </summary>
        public DatabaseObject_User User;

        private readonly List<string> roleLists = new List<string>();
        /// <summary>
        /// Users of the login agency, loaded once in the constructor and used only for the
        /// duplicate-name check.
        /// </summary>
        private ICollection<DatabaseObject_Duser> dusers; 

        private DatabaseObject_Duser duser;
        /// <summary>
        /// Record being edited. It is created and loaded in the constructor before any validation
        /// runs, because both validators depend on its isSaved() result.
        /// </summary>
        public DatabaseObject_Duser Duser
        {
            get { return this.duser; }
            set
            {
                if (!object.ReferenceEquals(this.duser, value))
                {
                    this.duser = value;
                    this.RaisePropertyChanged(() => this.Duser);
                }
            }
        }

        private string dusername;
        public string Dusername
        {
            get { return this.dusername; }
            set
            {
                if (this.dusername != value)
                {
                    this.dusername = value;
                    this.RaisePropertyChanged(() => this.Dusername);
                }
                // Validation runs on every assignment, even when the value is unchanged. With
                // throwException true it throws for invalid input after the value has already been
                // stored and change notification raised.
                this.ValidateUsernameString(value, true, "无效、空的或已存在的用户名");
            }
        }



        private string dpassword;
        public string Dpassword
        {
            get { return this.dpassword; }
            set
            {
                if (this.dpassword != value)
                {
                    this.dpassword = value;
                    this.RaisePropertyChanged(() => this.Dpassword);
                }
                // Same order as Dusername: the value is stored first and validated afterwards, so
                // an invalid value stays in the field even when this throws.
                this.ValidatePassword(value, true, "无效的口令");
            }
        }

        private Visibility resetPasswordDisplay;
        public Visibility ResetPasswordDisplay
        {
            get { return resetPasswordDisplay; }
            set
            {
                if (this.resetPasswordDisplay != value)
                {
                    this.resetPasswordDisplay = value;
                    this.RaisePropertyChanged(() => this.ResetPasswordDisplay);
                }
            }
        }

        private StatusInForce selectStatus;
        public StatusInForce SelectStatus
        {
            get { return selectStatus; }
            set
            {
                if (!object.ReferenceEquals(this.selectStatus, value))
                {
                    this.selectStatus = value;
                    this.RaisePropertyChanged(() => this.SelectStatus);
                }
            }
        }

        private ObservableCollection<StatusInForce> statusSource;
        /// <summary>
        /// Created on first read with the two status codes "L" and "D"; assigning a different
        /// collection replaces it.
        /// </summary>
        public ObservableCollection<StatusInForce> StatusSource
        {
            get
            {
                if (statusSource == null)
                {
                    // A new record defaults to "L", the first of these codes.
                    statusSource = new ObservableCollection<StatusInForce>()
                    {
                        new StatusInForce()
                        {
                            Status = "L",
                        },
                        new StatusInForce()
                        {
                            Status = "D",
                        },
                    };
                }
                return statusSource;
            }
            set
            {
                if (!object.ReferenceEquals(this.statusSource, value))
                {
                    this.statusSource = value;
                    this.RaisePropertyChanged(() => this.StatusSource);
                }
            }
        }

        private bool isDusernameEnabled;
        public bool IsDusernameEnabled
        {
            get { return this.isDusernameEnabled; }
            set
            {
                // Raises a change notification on every assignment, even when the value is the
                // same.
                this.isDusernameEnabled = value;
                this.RaisePropertyChanged(() => this.IsDusernameEnabled);
            }
        }

        /// <summary>
        /// Always false, so the password field cannot be enabled through this property.
        /// </summary>
        public bool IsPasswordEnabled
        {
            get { return false; }
        }

        private ICollection<DatabaseObject_Menu> menus = null;
        public ICollection<DatabaseObject_Menu> Menus
        {
            get { return this.menus; }
            set
            {
                if (!object.ReferenceEquals(this.menus, value))
                {
                    this.menus = value;
                    this.RaisePropertyChanged(() => this.Menus);
                }
            }
        }

        #region 代理商菜单属性
        private DatabaseObject_Menu agencyMenu;
        public DatabaseObject_Menu AgencyMenu
        {
            get { return agencyMenu; }
            set
            {
                if (!object.ReferenceEquals(this.agencyMenu, value))
                {
                    this.agencyMenu = value;
                    this.RaisePropertyChanged(() => this.AgencyMenu);
                }
                // Runs on every assignment, even an unchanged one, and rebuilds the division list
                // from the menus whose Parent_id is the chosen agency's id; a null agency gives an
                // empty list. Assigning DivisionMenus leaves DivisionMenu as it was until it is
                // set again.
                DivisionMenus = _InitLoginDatabaseObjects.Menus.Values
                   .Where(w => agencyMenu != null && w.Parent_id == agencyMenu.GetId).ToList();
            }
        }

        private ICollection<DatabaseObject_Menu> agencyMenus = null;
        public ICollection<DatabaseObject_Menu> AgencyMenus
        {
            get { return this.agencyMenus; }
            set
            {
                if (!object.ReferenceEquals(this.agencyMenus, value))
                {
                    this.agencyMenus = value;
                    this.RaisePropertyChanged(() => this.AgencyMenus);
                }
            }
        }
        #endregion

        #region 分公司菜单属性
        private DatabaseObject_Menu divisionMenu;
        public DatabaseObject_Menu DivisionMenu
        {
            get { return this.divisionMenu; }
            set
            {
                if (!object.ReferenceEquals(this.divisionMenu, value))
                {
                    this.divisionMenu = value;
                    this.RaisePropertyChanged(() => this.DivisionMenu);
                }
                // Same rule one level down: the department list becomes the children of the chosen
                // division, or an empty list when the division is null.
                DepartmentMenus = _InitLoginDatabaseObjects.Menus.Values
                   .Where(w => divisionMenu != null && w.Parent_id == divisionMenu.GetId).ToList();
            }
        }

        private ICollection<DatabaseObject_Menu> divisionMenus = null;
        public ICollection<DatabaseObject_Menu> DivisionMenus
        {
            get { return this.divisionMenus; }
            set
            {
                if (!object.ReferenceEquals(this.divisionMenus, value))
                {
                    this.divisionMenus = value;
                    this.RaisePropertyChanged(() => this.DivisionMenus);
                }
            }
        }
        #endregion

        #region 部门属性
        private DatabaseObject_Menu departmentMenu;
        public DatabaseObject_Menu DepartmentMenu
        {
            get { return this.departmentMenu; }
            set
            {
                if (!object.ReferenceEquals(this.departmentMenu, value))
                {
                    this.departmentMenu = value;
                    this.RaisePropertyChanged(() => this.DepartmentMenu);
                }
            }
        }

        private ICollection<DatabaseObject_Menu> departmentMenus = null;
        public ICollection<DatabaseObject_Menu> DepartmentMenus
        {
            get { return this.departmentMenus; }
            set
            {
                if (!object.ReferenceEquals(this.departmentMenus, value))
                {
                    this.departmentMenus = value;
                    this.RaisePropertyChanged(() => this.DepartmentMenus);
                }
            }
        }
        #endregion

        #region 角色属性
        private DatabaseObject_Menu roleMenu;
        public DatabaseObject_Menu RoleMenu
        {
            get { return this.roleMenu; }
            set
            {
                if (!object.ReferenceEquals(this.roleMenu, value))
                {
                    this.roleMenu = value;
                    this.RaisePropertyChanged(() => this.RoleMenu);
                }
            }
        }

        private ICollection<DatabaseObject_Menu> roleMenus = null;
        public ICollection<DatabaseObject_Menu> RoleMenus
        {
            get { return this.roleMenus; }
            set
            {
                if (!object.ReferenceEquals(this.roleMenus, value))
                {
                    this.roleMenus = value;
                    this.RaisePropertyChanged(() => this.RoleMenus);
                }
            }
        }

        private Dictionary<long, string> multiRoleMenu = new Dictionary<long, string>();
        /// <summary>
        /// Chosen extra roles, id to name, a subset of MultiRoleMenus. process removes the main
        /// role from it before syncing role rows. Dictionary has no equality operator, so this
        /// setter compares references.
        /// </summary>
        public Dictionary<long, string> MultiRoleMenu
        {
            get { return this.multiRoleMenu; }
            set
            {
                if (this.multiRoleMenu != value)
                {
                    this.multiRoleMenu = value;
                    this.RaisePropertyChanged(() => this.MultiRoleMenu);
                }
            }
        }

        private Dictionary<long, string> multiRoleMenus = new Dictionary<long, string>();
        /// <summary>
        /// Every selectable extra role, id to name, filled from the role menus in the constructor.
        /// </summary>
        public Dictionary<long, string> MultiRoleMenus
        {
            get { return this.multiRoleMenus; }
            set
            {
                if (this.multiRoleMenus != value)
                {
                    this.multiRoleMenus = value;
                    this.RaisePropertyChanged(() => this.MultiRoleMenus);
                }
            }
        }
        #endregion

        #region 等级属性
        private DatabaseObject_Menu levelMenu;
        public DatabaseObject_Menu LevelMenu
        {
            get { return this.levelMenu; }
            set
            {
                if (!object.ReferenceEquals(this.levelMenu, value))
                {
                    this.levelMenu = value;
                    this.RaisePropertyChanged(() => this.LevelMenu);
                }
            }
        }

        private ICollection<DatabaseObject_Menu> levelMenus = null;
        public ICollection<DatabaseObject_Menu> LevelMenus
        {
            get { return this.levelMenus; }
            set
            {
                if (!object.ReferenceEquals(this.levelMenus, value))
                {
                    this.levelMenus = value;
                    this.RaisePropertyChanged(() => this.LevelMenus);
                }
            }
        }
        #endregion

        public ICommand SelectMenusItemCommand { get; private set; }

        public ICommand ResetPasswordCommand { get; private set; }

        /// <summary>
        /// A null eventAggregator throws ArgumentNullException before anything else runs. duser_id
        /// defaults to 0; after it is loaded, isSaved() on the record chooses between the edit path
        /// and the new-record path below.
        /// </summary>
        public FormProcessor_DuserDetails(IEventAggregator eventAggregator, DelegateCommand<object> SubmitCommand, DelegateCommand<object> SaveCommand, DelegateCommand<object> PrintCommand, DatabaseObject_User user, long duser_id = 0)
        {
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");

            this._eventAggregator = eventAggregator;
            this.__construct(SubmitCommand);
            this.DisplayPrintButton = Visibility.Collapsed;
            this.DisplayAnnexButton = Visibility.Collapsed;
            this.DisplaySaveButton = Visibility.Collapsed;
            this.DisplayDeleteButton = Visibility.Collapsed;
            this.DisplayResetButton = Visibility.Collapsed;

            // The menu dictionary must be read before any of the Menus.Values filters below run.
            _InitLoginDatabaseObjects.ReadMenuDate();

            this.User = user;
            this.Duser = new DatabaseObject_Duser();
            this.Duser.load(duser_id, null);

            // The names of all users in the login agency are fetched once here.
            // ValidateUsernameString checks new names against this snapshot, so it must be loaded
            // before Dusername is first assigned.
            List<string> wheres = new List<string>();
            wheres.Add("dusers.agency_id=" + _InitLoginDatabaseObjects.Agency.GetId);
            this.dusers = DatabaseObject_Duser.GetDusersForSql(wheres);

            // Agency choices are the children of DivisionFirstMenu; level and role choices are the
            // children of their own first menus.
            this.agencyMenus = _InitLoginDatabaseObjects.Menus.Values
                .Where(w => w.Parent_id == _InitLoginDatabaseObjects.DivisionFirstMenu.GetId).ToList();
            this.levelMenus = _InitLoginDatabaseObjects.Menus.Values
                .Where(w => w.Parent_id == _InitLoginDatabaseObjects.LevelFirstMenu.GetId).ToList();
            this.roleMenus = _InitLoginDatabaseObjects.Menus.Values
                .Where(w => w.Parent_id == _InitLoginDatabaseObjects.RoleFirstMenu.GetId).ToList();


            // MultiRoleMenus receives every role menu id with its name as the full set of
            // extra-role choices, while MultiRoleMenu starts empty and holds the chosen subset.
            MultiRoleMenu = new Dictionary<long, string>();
            MultiRoleMenus = new Dictionary<long, string>();
            foreach (var tmp in roleMenus)
            {
                MultiRoleMenus.Add(tmp.GetId, tmp.Name);
            }
            // The authority tree starts from the children of DesktopFirstMenu. Top-level items are
            // always expanded and always get their children attached, while deeper levels are
            // handled by RecursiveTreeViewMenu.
            this.menus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.DesktopFirstMenu.GetId).ToList();
            foreach (var item in this.Menus)
            {
                item.IsExpanded = true;
                item.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values
                    .Where(w => w.Parent_id == item.GetId).ToList();
                if (item.SecondaryMenus.Count > 0)
                    RecursiveTreeViewMenu(item.SecondaryMenus);
            }


            if (this.Duser.isSaved())
            {
                this.EditStatus = "正在修改";
                // Assigned through the property so the name is validated; because the record is
                // saved, the duplicate-name check is skipped.
                this.Dusername = Duser.Dusername;
                // These are written to the fields, so no change notification is raised for them.
                this.isDusernameEnabled = false;
                this.resetPasswordDisplay = Visibility.Visible;
                // A new StatusInForce object is built from the stored code, not taken from the
                // StatusSource items.
                this.selectStatus = new StatusInForce() { Status = Duser.Status };

                // Each stored authority marks its menu and every ancestor as selected. An
                // authority whose lookup does not yield a saved menu is ignored.
                foreach (var tmp in Duser.Auths)
                {
                    DatabaseObject_Menu authMenu = _InitLoginDatabaseObjects.Menus.Values
                        .Where(w => w.GetId == tmp.Authority).ToList().getOneMenu();
                    if(authMenu.isSaved())
                        RecursiveTreeViewMenuIsSelect(authMenu);
                }

                // Order matters here: setting AgencyMenu fills DivisionMenus, and setting
                // DivisionMenu fills DepartmentMenus. Each lookup uses FirstOrDefault, so an id
                // with no matching menu leaves that selection null.
                AgencyMenu = _InitLoginDatabaseObjects.Menus.Values
                    .Where(w => w.GetId == Duser.Agency_id).ToList().FirstOrDefault();
                DivisionMenu = _InitLoginDatabaseObjects.Menus.Values
                    .Where(w => w.GetId == Duser.Division_id).ToList().FirstOrDefault();
                DepartmentMenu = _InitLoginDatabaseObjects.Menus.Values
                    .Where(w => w.GetId == Duser.Department_id).ToList().FirstOrDefault();
                RoleMenu = _InitLoginDatabaseObjects.Menus.Values
                    .Where(w => w.GetId == Duser.Role_id).ToList().FirstOrDefault();
                LevelMenu = _InitLoginDatabaseObjects.Menus.Values
                    .Where(w => w.GetId == Duser.Level_id).ToList().FirstOrDefault();
                
                // Only stored roles whose id is one of the role menus go back into the chosen set;
                // any others do not appear on the form.
                if (Duser.Roles.Count > 0)
                {
                    foreach (var tmp in Duser.Roles)
                    {
                        if (MultiRoleMenus.ContainsKey(tmp.Role))
                        {
                            MultiRoleMenu.Add(tmp.Role, MultiRoleMenus[tmp.Role]);
                        }
                    }
                }
            }
            //新增角色用户时
            else
            {
                this.EditStatus = "正在新增";
                Duser.User_id = User.GetId;
                this.isDusernameEnabled = true;
                // New records start with this default password. It is written to the field without
                // validation, and SetInitialValidState checks it afterwards.
                this.dpassword = "aaaaaa";
                this.resetPasswordDisplay = Visibility.Collapsed;
                // First() throws InvalidOperationException on an empty list, so each of these
                // lists needs at least one menu. Agency and division are assigned through their
                // properties so that the next list is filled before it is read.
                this.AgencyMenu = AgencyMenus.First();
                this.DivisionMenu = DivisionMenus.First();
                this.DepartmentMenu = DepartmentMenus.First();
                // Role and level are written to fields, so no change notification is raised for
                // them.
                this.roleMenu = roleMenus.First();
                this.levelMenu = LevelMenus.First();
                this.selectStatus = new StatusInForce() { Status = "L" };
                this.EditStatus = "正在新增";
            }
            // Runs with throwException false, so errors are recorded but nothing is thrown; for a
            // new record the unset name is recorded as an error until one is entered.
            this.SetInitialValidState();

            SelectMenusItemCommand = new DelegateCommand<object>(SelectItemExecute);
            ResetPasswordCommand = new DelegateCommand(OnResetPassword);
        }

        /// <summary>
        /// After confirmation the password is set back to the default through the property, so it
        /// is validated, and the next process call hashes and stores it.
        /// </summary>
        private void OnResetPassword()
        {
            if (Infrastructure.ShowMessageHeader.ShowMessage("重置口令?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true) == MessageBoxResult.OK)
            {
                Dpassword = "aaaaaa";
            }
        }

        /// <summary>
        /// menu_id arrives as an object and is parsed through its string form, so long.Parse throws
        /// on anything that is not an integer. The menu's current IsSelected is first pushed down
        /// to all its descendants, and then each ancestor is recomputed from its children.
        /// </summary>
        private void SelectItemExecute(object menu_id)
        {
            long _menu_id = long.Parse(menu_id.ToString());
            DatabaseObject_Menu menu = _InitLoginDatabaseObjects.Menus.Values
                .Where(w => w.GetId == _menu_id).ToList().getOneMenu();
            this.RecursiveTreeViewSelectNextItemExecute(menu);
            this.RecursiveTreeViewSelectParentItemExecute(menu);
        }

        private void RecursiveTreeViewSelectNextItemExecute(DatabaseObject_Menu menu)
        {            //有下级菜单
            // Descendants come from the full menu dictionary, not from SecondaryMenus, so children
            // of items that are not of sort type are updated too.
            ICollection<DatabaseObject_Menu> menus = _InitLoginDatabaseObjects.Menus.Values
                .Where(w => w.Parent_id == menu.GetId).ToList();
            if (menus.Count > 0)
            {
                foreach (var secondMenu in menus)
                {
                    secondMenu.IsSelected = menu.IsSelected;
                    this.RecursiveTreeViewSelectNextItemExecute(secondMenu);
                }

            }
        }

        /// <summary>
        /// A parent is selected when at least one of its children is selected and unselected when
        /// none are. The walk climbs until the parent lookup no longer yields a saved menu.
        /// Example: unchecking the last selected child of A clears A, and A's own parent is then
        /// recomputed the same way.
        /// </summary>
        private void RecursiveTreeViewSelectParentItemExecute(DatabaseObject_Menu menu)
        {
            DatabaseObject_Menu parentMenu = _InitLoginDatabaseObjects.Menus.Values
                .Where(w => w.GetId == menu.Parent_id).ToList().getOneMenu();
            if (parentMenu.isSaved())
            {
                parentMenu.IsSelected = _InitLoginDatabaseObjects.Menus.Values
                .Where(w => w.Parent_id == parentMenu.GetId && w.IsSelected == true).ToList().Count > 0;
                this.RecursiveTreeViewSelectParentItemExecute(parentMenu);
            }
        }

        /// <summary>
        /// Only items whose SortType is "sort" get children attached and recurse further; they
        /// start collapsed. Other items stay leaves in the tree.
        /// </summary>
        private void RecursiveTreeViewMenu(ICollection<DatabaseObject_Menu> menus)
        {
            foreach (var item in menus)
            {
                if (item.SortType == "sort")
                {
                    item.IsExpanded = false;
                    item.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values
                        .Where(w => w.Parent_id == item.GetId).ToList();
                    if (item.SecondaryMenus.Count > 0)
                        RecursiveTreeViewMenu(item.SecondaryMenus);
                }
            }
        }

        /// <summary>
        /// Marks the menu and every ancestor as selected without touching siblings or descendants;
        /// used when stored authorities are loaded.
        /// </summary>
        private void RecursiveTreeViewMenuIsSelect(DatabaseObject_Menu authMenu)
        {
            authMenu.IsSelected = true;
            DatabaseObject_Menu parent = _InitLoginDatabaseObjects.Menus.Values
                    .Where(w => w.GetId == authMenu.Parent_id).ToList().getOneMenu();
            if (parent.isSaved())
            {
                RecursiveTreeViewMenuIsSelect(parent);
            }
        }

        /// <summary>
        /// Returns false without saving while any validation error is recorded. All five menu
        /// selections and SelectStatus must be non-null, since their values are read directly.
        /// Authorities are not written here.
        /// </summary>
        public override bool process()
        {
            if (!this.notError())
                return false;
            this.Duser.Dusername = this.Dusername;
            // A blank password keeps the hash already on the record, so an edited user keeps their
            // password unless it was reset; otherwise the plain text is stored as an MD5 hash.
            this.Duser.Dpassword = (StringHelper.IsNullOrWhiteSpace(this.Dpassword)||this.Dpassword.Length==0) ? this.Duser.Dpassword : CreateMD5.getMd5Hash(this.Dpassword);
            this.Duser.Agency_id = AgencyMenu.GetId;
            this.Duser.Division_id = DivisionMenu.GetId;
            this.Duser.Department_id = DepartmentMenu.GetId;
            this.Duser.Level_id = LevelMenu.GetId;
            this.Duser.Role_id = RoleMenu.GetId;
            // The update time is stamped with the current Unix time on every save.
            this.Duser.Ts_update = UnixTimeConverter.CurrentTimeStamp;
            this.Duser.Status = this.SelectStatus.Status;
            if (this.Duser.Save(true))
            {
                // The record is reloaded after saving so that Duser.Roles reflects the stored role
                // rows before they are compared with the chosen set.
                this.Duser.load(this.Duser.GetId, null);

                // Role rows are synced to MultiRoleMenu: the main role is taken out of the chosen
                // set, stored rows not in the set are deleted, and set members without a row are
                // inserted. Example: rows {3,5}, chosen {5,7}, Role_id 7: 7 is removed, leaving
                // {5}; row 3 is deleted, row 5 is kept and nothing is inserted.
                if (MultiRoleMenu.Count > 0)
                {
                    //移除选中的级菜单角色
                    if (MultiRoleMenu.Keys.Contains(Duser.Role_id))
                    {
                        // This removes the main role from the bound dictionary itself, so the
                        // form's chosen set changes too.
                        MultiRoleMenu.Remove(Duser.Role_id);
                    }
                    List<long> hasLaveRoles = new List<long>();
                    if (Duser.Roles.Count > 0)
                    {
                        foreach (var tmp in Duser.Roles)
                        {
                            if (!MultiRoleMenu.ContainsKey(tmp.Role))
                            {
                                tmp.delete(true);
                            }
                            else
                            {
                                hasLaveRoles.Add(tmp.Role);
                            }
                        }
                    }
                   
                    // Only ids that have no stored row yet are inserted, so kept roles are not
                    // duplicated.
                    foreach (var tmp in MultiRoleMenu)
                    {
                        if (!hasLaveRoles.Contains(tmp.Key))
                        {
                            new DatabaseObject_DuserRole()
                            {
                                Duser_id = Duser.GetId,
                                Role = tmp.Key
                            }.Save(true);
                        }
                    }
                }
                else
                {
                    // With no extra roles chosen, every stored role row is deleted.
                    foreach (var tmp in Duser.Roles)
                    {
                        tmp.delete(true);
                    }
                }
                
                // After a successful save the form is marked as editing.
                this.EditStatus = "正在修改";


                return true;
            }
            return false;
        }

        /// <summary>
        /// A password is invalid if it is blank, shorter than six characters or not matched by reg.
        /// The error is added only for unsaved records; for saved ones an invalid value neither
        /// adds nor removes the error, so a blank password is accepted when editing.
        /// </summary>
        private void ValidatePassword(string newPasswordStringValue, bool throwException, string message)
        {
            if (StringHelper.IsNullOrWhiteSpace(newPasswordStringValue) || newPasswordStringValue.Length < 6 || !reg.IsMatch(newPasswordStringValue))
            {
                if (!Duser.isSaved())
                {
                    this.AddError(message);
                    if (throwException)
                        throw new InputValidationException(message);
                }
            }
            else
            {
                this.RemoveError(message);
            }
        }

        /// <summary>
        /// A blank name is always an error. For unsaved records the name also must not equal, by
        /// exact case-sensitive string comparison, any name in the dusers snapshot of the login
        /// agency; saved records skip this check.
        /// </summary>
        private void ValidateUsernameString(string newStringValue, bool throwException, string message)
        {
            if (StringHelper.IsNullOrWhiteSpace(newStringValue))
            {
                this.AddError(message);
                if (throwException)
                    throw new InputValidationException(message);
            }
            else
            {
                if (!Duser.isSaved())
                {
                    List<DatabaseObject_Duser> users = dusers.Where(w => w.Dusername == newStringValue).ToList();
                    if (users.Count > 0)
                    {
                        this.AddError(message);
                        if (throwException)
                            throw new InputValidationException(message);
                    }
                    else
                    {
                        this.RemoveError(message);
                    }
                }
                else
                {
                    this.RemoveError(message);
                }
            }
        }

        /// <summary>
        /// Checks the initial field values without throwing, so the form can open in an invalid
        /// state and show its errors.
        /// </summary>
        private void SetInitialValidState()
        {
            this.ValidateUsernameString(this.dusername, false, "无效、空的或已存在的用户名");
            this.ValidatePassword(this.dpassword, false, "无效的口令");
        }

        /// <summary>
        /// Walks the menu tree and makes the stored authorities match the selection. A selected
        /// menu whose id is not in authoritys gets a new DuserAuth row, and an unselected one whose
        /// id is in the list has its matching row from duser.Auths deleted. authoritys holds the
        /// ids already stored and is not updated here.
        /// </summary>
        public static void SelectItemSave(DatabaseObject_Duser duser,ICollection<DatabaseObject_Menu> menus, List<long> authoritys)
        {
            if (menus.Count > 0)
            {
                foreach (var menu in menus)
                {
                    // A menu with this name is skipped along with its whole subtree, because the
                    // recursion sits inside this check, so its authorities are never added or
                    // removed.
                    if(menu.Name != "系统管理")
                    {
                        if (menu.IsSelected)
                        {
                            if (!authoritys.Contains(menu.GetId))
                            {
                                new DatabaseObject_DuserAuth()
                                {
                                    Duser_id = duser.GetId,
                                    Authority = menu.GetId,
                                }.Save(true);
                            }
                        }
                        else
                        {
                            if (authoritys.Contains(menu.GetId))
                            {
                                DatabaseObject_DuserAuth tmp = duser.Auths.Where(w => w.Authority == menu.GetId).FirstOrDefault();
                                if (tmp != null)
                                {
                                    tmp.delete(true);
                                }
                            }
                        }
                        // Recursion follows SecondaryMenus, which the constructor and
                        // RecursiveTreeViewMenu fill only for top-level items and items of sort
                        // type.
                        if (menu.SecondaryMenus != null && menu.SecondaryMenus.Count > 0)
                        {
                            SelectItemSave(duser,menu.SecondaryMenus,authoritys);
                        }
                    }
                }
            }
        }
    }

}
