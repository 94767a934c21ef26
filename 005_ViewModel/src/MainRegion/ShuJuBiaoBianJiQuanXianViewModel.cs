/*
 * Backs a view that lists, for a chosen data table, which roles are tied to that table or to each
 * of its item menus. The constructor finds the menu entry whose MainView matches this view's
 * MainView and uses its name as the header. It then walks the parent menus to build a breadcrumb
 * and fills DataTables with the sorted names of the table menus. When SearchCommand fires,
 * OnSearch maps the selected DataTable name back to a menu and reads the menus_role rows for it or
 * for its child menus. It then publishes one RoleTable row per table, item and role combination
 * through RoleTables. All lookups read the shared _InitLoginDatabaseObjects.Menus dictionary, so
 * it has to be filled before construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

using Model.DatabaseObjects;

using Infrastructure;
using Infrastructure.Interfaces;
using ViewModel._Controllers;
using ChartControls;
using Model;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// One display row pairing a table menu, the item menu under it (or a placeholder) and the role
    /// menu tied to it; each setter raises change notification unconditionally, even when the value
    /// is unchanged.
    /// </summary>
    public class RoleTable : NotificationObject
    {
        private DatabaseObject_Menu tableMenu;
        private DatabaseObject_Menu itemMenu;
        private DatabaseObject_Menu roleMenu;

        public RoleTable()
        {

        }

        public DatabaseObject_Menu TableMenu
        {
            get { return this.tableMenu; }
            set
            {
                this.tableMenu = value;
                this.RaisePropertyChanged(() => this.TableMenu);
            }
        }
        public DatabaseObject_Menu ItemMenu
        {
            get { return this.itemMenu; }
            set
            {
                this.itemMenu = value;
                this.RaisePropertyChanged(() => this.ItemMenu);
            }
        }


        public DatabaseObject_Menu RoleMenu
        {
            get { return this.roleMenu; }
            set
            {
                this.roleMenu = value;
                this.RaisePropertyChanged(() => this.RoleMenu);
            }
        }
    }

    /// <summary>
    /// The Shared creation policy makes MEF hand out one instance, so the constructor's menu scans
    /// run once and DataTables reflects the menus present at that time.
    /// </summary>
    [Export(typeof(ShuJuBiaoBianJiQuanXianViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ShuJuBiaoBianJiQuanXianViewModel : CustomViewModelAction, IMainsViewModel
    {
        private readonly ICommand searchCommand;

        /// <summary>
        /// Name of the selected table; OnSearch matches it against menu Name, so it has to equal a
        /// menu's name for a search to find that menu.
        /// </summary>
        private string dataTable;
        private List<string> dataTables;

        /// <summary>
        /// Field behind RoleTables; OnSearch builds a local list with the same name and assigns it
        /// through the property so that the view is notified.
        /// </summary>
        private List<RoleTable> roleTables;

        [ImportingConstructor]
        public ShuJuBiaoBianJiQuanXianViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IDetailsController detailsController)
        {
            init();

            if (null == regionManager)
            {
                throw new ArgumentNullException("regionManager");
            }
            if (null == eventAggregator)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            if (null == detailsController)
            {
                throw new ArgumentNullException("detailsController");
            }

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;


            this.MainItemCloseCommand = new DelegateCommand<string>(this.RemoveMainItemView);
            this.searchCommand = new DelegateCommand(this.OnSearch);

            // Looks up this view's own menu entry by comparing each menu's MainView with the
            // MainView constant; the header and breadcrumb are set only when that entry isSaved().
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == this.MainView).ToList());
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                // The breadcrumb starts as the menu's own name, and RecursiveMenu prepends
                // ancestor names to it.
                headerInfoNote = HeaderInfo;
                RecursiveMenu(Menu.Parent_id);
            }

            // Table menus are those with SortType "table" and a non-blank TableComment; the result
            // is also stored on the shared _InitLoginDatabaseObjects.TableMenus.
            _InitLoginDatabaseObjects.TableMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.SortType == "table" && !StringHelper.IsNullOrWhiteSpace(w.TableComment)).Distinct().ToList();
            // When no table menus match, dataTables keeps its null default.
            if (_InitLoginDatabaseObjects.TableMenus.Count > 0)
            {
                // The menus are copied into a SortableObservableCollection so they can be sorted
                // by Name; the sorted names become DataTables, the choices for DataTable.
                SortableObservableCollection<DatabaseObject_Menu> temp = new SortableObservableCollection<DatabaseObject_Menu>(_InitLoginDatabaseObjects.TableMenus);
                temp.Sort(s => s.Name);
                dataTables = temp.Select(s => s.Name).ToList();
            }
             
        }

        /// <summary>
        /// Prepends the name of the menu whose id is parent_id, then climbs again while that menu
        /// isSaved() and has a blank MainView, so the walk stops at the first ancestor that is
        /// unsaved or has a view. Example: own menu "Edit", parent "Tables" with no MainView,
        /// grandparent "System" with a MainView gives "System » Tables » Edit"; the stopping
        /// ancestor's name is still included.
        /// </summary>
        private void RecursiveMenu(long parent_id)
        {
            DatabaseObject_Menu test = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            headerInfoNote = test.Name + " » " + headerInfoNote;
            if (test.isSaved() && StringHelper.IsNullOrWhiteSpace(test.MainView))
            {
                RecursiveMenu(test.Parent_id);
            }
        }
 

        private string headerInfo;
        private string headerInfoNote = "";

        #region util
        /// <summary>
        /// Does nothing while DataTable is blank, which leaves the previous RoleTables in place.
        /// </summary>
        private void OnSearch()
        {
            if (!StringHelper.IsNullOrWhiteSpace(dataTable))
            {
                DatabaseObject_Menu tableMenu = new DatabaseObject_Menu();
                // The selected name is mapped back to a menu by Name, and its direct children
                // (Parent_id equal to its id) become the item menus.
                tableMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == dataTable).ToList());
                List<DatabaseObject_Menu> itemMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == tableMenu.GetId).ToList();

                List<RoleTable> roleTables = new List<RoleTable>();
                // A table with no item menus gets rows for the table menu itself, each with a
                // placeholder item menu that carries a fixed name.
                if (itemMenus.ToList().Count == 0)
                {
                    // Reads the menus_role rows filtered on this menu's id; each row's Role_id is
                    // then looked up in Menus, so roles are resolved from the same menu
                    // dictionary.
                    List<DatabaseObject_MenuRole> llRoles = DatabaseObject_MenuRole.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { "menus_role.menu_id=" + tableMenu.GetId } } }).Values.ToList();
                    if (llRoles.Count > 0)
                    {
                        foreach (DatabaseObject_MenuRole role in llRoles)
                        {
                            RoleTable roleTable = new RoleTable();
                            roleTable.TableMenu = tableMenu;
                            roleTable.ItemMenu = new DatabaseObject_Menu();
                            roleTable.ItemMenu.Name = "编辑人";
                            roleTable.RoleMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == role.Role_id).ToList());
                            roleTables.Add(roleTable);
                        }
                    }
                    else
                    {
                        // With no role rows, a single row is still added, whose RoleMenu is a new
                        // placeholder with a fixed name, so the table always appears in
                        // RoleTables.
                        RoleTable roleTable = new RoleTable();
                        roleTable.TableMenu = tableMenu;
                        roleTable.ItemMenu = new DatabaseObject_Menu();
                        roleTable.ItemMenu.Name = "编辑人";
                        roleTable.RoleMenu = new DatabaseObject_Menu();
                        roleTable.RoleMenu.Name = "全体岗位";
                        roleTables.Add(roleTable);
                    }
                }
                else
                {
                    // Each item menu is queried separately, giving one row per item and role pair,
                    // or one placeholder-role row when the item has no roles. Example: two items,
                    // the first with roles R1 and R2 and the second with none, yield three rows.
                    foreach (DatabaseObject_Menu itemMenu in itemMenus)
                    {
                        List<DatabaseObject_MenuRole> llRoles = DatabaseObject_MenuRole.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { "menus_role.menu_id=" + itemMenu.GetId } } }).Values.ToList();
                        if (llRoles.Count > 0)
                        {
                            foreach (DatabaseObject_MenuRole role in llRoles)
                            {
                                RoleTable roleTable = new RoleTable();
                                roleTable.TableMenu = tableMenu;
                                roleTable.ItemMenu = itemMenu;
                                roleTable.RoleMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == role.Role_id).ToList());
                                roleTables.Add(roleTable);
                            }
                        }
                        else
                        {
                            RoleTable roleTable = new RoleTable();
                            roleTable.TableMenu = tableMenu;
                            roleTable.ItemMenu = itemMenu;
                            roleTable.RoleMenu = new DatabaseObject_Menu();
                            roleTable.RoleMenu.Name = "全体岗位";
                            roleTables.Add(roleTable);
                        }
                    }
                }

                // A new list is assigned on every search, so the reference comparison in the
                // RoleTables setter always sees a change and raises notification.
                RoleTables = roleTables;
            }
        }
        #endregion

        #region bindding property
        /// <summary>
        /// Raises notification only on a real change; setting it does not start a search, which
        /// OnSearch runs through SearchCommand.
        /// </summary>
        public string DataTable
        {
            get
            {
                return this.dataTable;
            }
            set
            {
                if (this.dataTable != value)
                {
                    this.dataTable = value;
                    this.RaisePropertyChanged(() => this.DataTable);

                }
            }
        }
        /// <summary>
        /// Compared by reference, so assigning an equal but different list still raises
        /// notification.
        /// </summary>
        public List<string> DataTables
        {
            get
            {
                return this.dataTables;
            }
            set
            {
                if (this.dataTables != value)
                {
                    this.dataTables = value;
                    this.RaisePropertyChanged(() => this.DataTables);
                }
            }
        }

        public List<RoleTable> RoleTables
        {
            get
            {
                return this.roleTables;
            }
            set
            {
                if (this.roleTables != value)
                {
                    this.roleTables = value;
                    this.RaisePropertyChanged(() => this.RoleTables);

                }
            }
        }
        #endregion

        #region bindding command
        /// <summary>
        /// Set in the constructor to pass its string parameter to RemoveMainItemView.
        /// </summary>
        public ICommand MainItemCloseCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand AnnexCommand { get; private set; }
        public ICommand PrintCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand DetailedCommand { get; private set; }
        public ICommand SelectItemCommand { get; private set; }
        public ICommand SelectAllItemCommand { get; private set; }
        public ICommand SelectAllNotItemCommand { get; private set; }
        public ICommand NextCommand { get; private set; }
        public ICommand LastCommand { get; private set; }
        public ICommand FirstCommand { get; private set; }
        public ICommand PrevCommand { get; private set; }
        public ICommand PageCountCommand { get; private set; }
        public ICommand PlusCommand { get; private set; }
        public ICommand ReduceCommand { get; private set; }

        public string HeaderInfo
        {
            get
            {
                return this.headerInfo;
            }
            set
            {
                if (this.headerInfo != value)
                {
                    this.headerInfo = value;
                    this.RaisePropertyChanged(() => this.HeaderInfo);
                }
            }
        }
        public string HeaderInfoNote
        {
            get
            {
                return this.headerInfoNote;
            }
            set
            {
                if (this.headerInfoNote != value)
                {
                    this.headerInfoNote = value;
                    this.RaisePropertyChanged(() => this.HeaderInfoNote);
                }
            }
        }
        /// <summary>
        /// Fixed key; a menu entry needs this exact MainView for the constructor to set HeaderInfo
        /// and the breadcrumb.
        /// </summary>
        public string MainView
        {
            get { return "ShuJuBiaoBianJiQuanXianView"; }
        }
        /// <summary>
        /// Returns the DelegateCommand built in the constructor, which runs OnSearch without a
        /// parameter.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return this.searchCommand;
            }
        }
        #endregion
    }
}
