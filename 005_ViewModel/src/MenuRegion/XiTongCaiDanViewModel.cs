/*
 * Builds the system-menu tab from the menu table loaded at login. The constructor takes the menu
 * that DatabaseObject_Menu.getOneMenu picks among those whose MainView is "XiTongCaiDanView" and
 * gathers that menu's children. RecursiveMenu then sets IsEnabled and DisplayMenu on each child's
 * subtree from Auths and from whether any descendant is usable. Next the constructor records the
 * first child's first child in HistoryMenus and publishes its MainView, so a default page opens.
 * The commands handle the tab header click, double-clicks that open table pages, and the help
 * view. A MenuTreeViewSelectedEvent subscription marks the matching tree node as selected.
 */
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewModel.RowDetailRegion;

namespace ViewModel.MenuRegion
{
    /// <summary>
    /// A shared MEF part is created once per container, so the default-view publish and the event
    /// subscription in the constructor also happen once.
    /// </summary>
    [Export(typeof(XiTongCaiDanViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class XiTongCaiDanViewModel : CustomViewModelAction
    {
        private readonly ICommand headerClickCommand;
        private readonly ICommand menusClickCommand;
        private readonly ICommand menusDoubleClickCommand;
        private readonly ICommand helpDoubleClickCommand;
        private readonly HelpDetailViewModel helpDetailViewModel;

        /// <summary>
        /// These are the children of the first top-level menu. HeaderClick republishes element 0's
        /// MainView, the same default page the constructor opens.
        /// </summary>
        private readonly ICollection<DatabaseObject_Menu> _currentMenus;
        [ImportingConstructor]
        public XiTongCaiDanViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, HelpDetailViewModel helpDetailViewModel)
        {
            if (regionManager == null)
                throw new ArgumentNullException("regionManager");
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            this.helpDetailViewModel = helpDetailViewModel;

            headerClickCommand = new DelegateCommand<TabControl>(HeaderClick);
            menusClickCommand = new DelegateCommand<DatabaseObject_Menu>(MenusClick);
            menusDoubleClickCommand = new DelegateCommand<DatabaseObject_Menu>(MenusDoubleClick);
            helpDoubleClickCommand = new DelegateCommand<DatabaseObject_Menu>(HelpDoubleClick);
            // Menu has to be assigned before HeaderInfo and HeaderClick run, because both read it
            // without a null check.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == "XiTongCaiDanView").ToList());
            if (Menu.isSaved())
            {
                IList<DatabaseObject_Menu> list = new List<DatabaseObject_Menu>();
                // Each direct child is decorated by RecursiveMenu before it is added, so Menus
                // ends up holding top-level items whose whole subtrees already carry their enabled
                // and visible flags.
                foreach (DatabaseObject_Menu menu in _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == Menu.GetId).ToList())
                {
                    RecursiveMenu(menu);
                    list.Add(menu);
                }
                // Menus is only replaced when the system menu has at least one child. Otherwise it
                // keeps whatever value the base class gives it.
                if (list.Count > 0)
                {
                    Menus = list;
                    // 当前系统菜单的子类
                    _currentMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == Menus.FirstOrDefault().GetId).ToList();
                    // Skipped if that first menu has no children, because ElementAt(0) needs at
                    // least one.
                    if (_currentMenus.Count > 0)
                    {
                        // This is the same entry and view that HeaderClick republishes later.
                        _InitLoginDatabaseObjects.HistoryMenus.Add(_currentMenus.ElementAt(0));
                        _eventAggregator.GetEvent<MainViewSelectedEvent>().Publish(_currentMenus.ElementAt(0).MainView);
                    }
                }
            }
            // ThreadOption.UIThread makes the IsSelected and IsExpanded changes happen on the UI
            // thread, even when the event is published from elsewhere.
            _eventAggregator.GetEvent<MenuTreeViewSelectedEvent>().Subscribe(OnSetMenutTreeViewSelect, ThreadOption.UIThread);
        }
        /// <summary>
        /// 递归菜单
        /// </summary>
        /// <param name="menu"></param>
        private void RecursiveMenu(DatabaseObject_Menu menu)
        {
            // The menu is first enabled or hidden by whether Auths contains its id, and each child
            // gets the same test. A child whose Name matches either listed page name, or whose
            // Note is "D", is then hidden regardless of auth. A non-table child recurses when it
            // has children and is hidden when it has none. Table children keep their auth result.
            // Example: folder A is authorized, table child B is authorized and table child C is
            // not. B is enabled, C is hidden, and A stays enabled. With only C, A is hidden
            // despite its auth.
            menu.FirstMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == menu.GetId).ToList();
            if (_InitLoginDatabaseObjects.Auths.Contains(menu.GetId))
            {
                menu.IsEnabled = true;
                menu.DisplayMenu = System.Windows.Visibility.Visible;
            }
            else
            {
                menu.IsEnabled = false;
                menu.DisplayMenu = System.Windows.Visibility.Hidden;
            }
            // 开始遍历,level1 -> level2 -> ... 
            menu.FirstMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == menu.GetId).ToList();
            if (menu.FirstMenus.Count > 0)
            {
                foreach (var item in menu.FirstMenus)
                {
                    if (_InitLoginDatabaseObjects.Auths.Contains(item.GetId))
                    {
                        item.IsEnabled = true;
                        item.DisplayMenu = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        item.IsEnabled = false;
                        item.DisplayMenu = System.Windows.Visibility.Hidden;
                    }
                    // 无效的菜单/不被显示
                    if (item.Name == "无效页" || item.Name == "搜索页" || item.Note == "D")
                    {
                        item.IsEnabled = false;
                        item.DisplayMenu = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        // Table entries are leaves. They keep the auth-based flags and are not
                        // searched for children.
                        if (item.SortType != "table")
                        {
                            item.FirstMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == item.GetId).ToList();
                            if (item.FirstMenus.Count > 0)
                            {
                                // The recursive call re-applies the auth test to the item itself.
                                // It can end up disabling the item when none of its children are
                                // enabled.
                                RecursiveMenu(item);
                            }
                            else
                            {
                                item.IsEnabled = false;
                                item.DisplayMenu = System.Windows.Visibility.Hidden;
                            }
                        }
                    }
                }
                // This runs after every child, and any recursion, has been decided, so a disabled
                // subtree propagates upward. A parent stays enabled only while at least one child
                // is enabled.
                if (menu.FirstMenus.Where(w => w.IsEnabled == true).ToList().Count == 0)
                {
                    menu.IsEnabled = false;
                    menu.DisplayMenu = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                // A menu with no children at all is hidden. For example, a top-level entry with no
                // sub-items never shows.
                menu.IsEnabled = false;
                menu.DisplayMenu = System.Windows.Visibility.Hidden;
            }
        }
        public ICommand HeaderClickCommand
        {
            get { return headerClickCommand; }
        }

        public ICommand MenusClickCommand
        {
            get { return menusClickCommand; }
        }

        public ICommand MenusDoubleClickCommand
        {
            get { return menusDoubleClickCommand; }
        }
        public ICommand HelpDoubleClickCommand
        {
            get { return helpDoubleClickCommand; }
        }
        /// <summary>
        /// 头信息
        /// </summary>
        public string HeaderInfo
        {
            get
            {
                return Menu.Name;
            }
        }
        /// <summary>
        /// 头被点击
        /// </summary>
        public void HeaderClick(TabControl tabControl)
        {
            if (tabControl != null)
            {
                // Ranking is 1-based and tab indices are 0-based. For example, Ranking 3 selects
                // index 2. The index is written only when it differs, to avoid raising a needless
                // selection change.
                if (tabControl.SelectedIndex != Menu.Ranking - 1)
                {
                    tabControl.SelectedIndex = Menu.Ranking - 1;
                }
            }
            _eventAggregator.GetEvent<MainViewSelectedEvent>().Publish(_currentMenus.ElementAt(0).MainView);
            // With fewer than two top-level menus, the side tab strip is collapsed.
            if (Menus.Count < 2)
            {
                DisplayMenuTabItem = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 菜单双击
        /// </summary>
        /// <param name="menu"></param>
        public void MenusDoubleClick(DatabaseObject_Menu menu)
        {
            // Only saved menus of SortType "table" with a non-blank MainView open. The menu is
            // added to history before its view is published.
            if (menu != null && menu.isSaved() && !StringHelper.IsNullOrWhiteSpace(menu.MainView) && menu.SortType == "table")
            {
                _InitLoginDatabaseObjects.processHistoryMenu(menu, "add");
                _eventAggregator.GetEvent<MainViewSelectedEvent>().Publish(menu.MainView);
            }
        }
        /// <summary>
        /// 帮助信息
        /// </summary>
        /// <param name="menu"></param>
        public void HelpDoubleClick(DatabaseObject_Menu menu)
        {
            // This uses the same filter as MenusDoubleClick, but the menu itself is not passed on.
            // The help view is opened in RowDetailRegion after SetFpInfo receives the region
            // manager and event aggregator.
            if (menu != null && menu.isSaved() && !StringHelper.IsNullOrWhiteSpace(menu.MainView) && menu.SortType == "table")
            {
                // 与工具栏的“使用说明”相同：打开使用手册
                helpDetailViewModel.SetFpInfo(_regionManager, _eventAggregator);
                _regionManager.RequestNavigate("RowDetailRegion", new Uri("/HelpDetailView", UriKind.Relative));
            }
        }
        /// <summary>
        /// 菜单单击
        /// </summary>
        /// <param name="menu"></param>
        public void MenusClick(DatabaseObject_Menu menu)
        {
        }
        /// <summary>
        /// 右侧菜单
        /// </summary>
        private Visibility displayMenuTabItem;
        public Visibility DisplayMenuTabItem
        {
            get { return displayMenuTabItem; }
            set
            {
                // The equality guard stops PropertyChanged from being raised when the value is
                // unchanged.
                if (displayMenuTabItem != value)
                {
                    displayMenuTabItem = value;
                    RaisePropertyChanged(() => DisplayMenuTabItem);
                }
            }
        }
        public void OnSetMenutTreeViewSelect(object menuTreeView)
        {
            // The event payload is cast to a menu, and each top-level menu is then searched for
            // its id.
            DatabaseObject_Menu menu = menuTreeView as DatabaseObject_Menu;
            foreach (DatabaseObject_Menu item in Menus)
            {
                RecursiveTreeViewSelect(item, menu.GetId);
            }
        }
        public void RecursiveTreeViewSelect(DatabaseObject_Menu menu, long id)
        {
            // The search is depth-first. A top-level match is only selected. When a direct child
            // matches, the child is selected, its parent is expanded, and the loop stops. A deeper
            // match expands only its own direct parent, not the ancestors above it.
            if (menu.GetId == id)
            {
                menu.IsSelected = true;
            }
            else
            {
                if (menu.FirstMenus != null)
                {
                    foreach (DatabaseObject_Menu item in menu.FirstMenus)
                    {
                        if (item.GetId == id)
                        {
                            item.IsSelected = true;
                            menu.IsExpanded = item.IsSelected;
                            return;
                        }
                        else
                        {
                            // If the id is not found in this child's subtree, the loop goes on to
                            // the next sibling.
                            RecursiveTreeViewSelect(item, id);
                        }
                    }
                }
            }
        }
    }
}
