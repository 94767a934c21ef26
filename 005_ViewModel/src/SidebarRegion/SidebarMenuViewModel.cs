/*
 * Drives the left sidebar. A menu chosen directly through SelectedObject, or named by a
 * MainViewSelectedEvent, triggers MenuTreeViewSelectedEvent. It then closes the other detail tabs,
 * asking first when one has unsaved edits, and shows the selected view or the "WuXiaoYeView"
 * placeholder. UpdateSidebarMenusEvent reloads the menu data and rebuilds the sidebar as the
 * siblings of the named view, styled by selection, posts and auth, then publishes
 * UpdateMenuRegionEvent. OnUpdateSidebarMenus is also called directly when the user keeps an
 * unsaved page.
 */
using Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using ViewModel.DetailsRegion;

namespace ViewModel.SidebarRegion
{
    /// <summary>
    /// 左侧菜单
    /// </summary>
    [Export(typeof(SidebarMenuViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SidebarMenuViewModel : CustomViewModelAction
    {
        [ImportingConstructor]
        public SidebarMenuViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            if (regionManager == null)
                throw new ArgumentNullException("regionManager");
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            // Both handlers run on the UI thread, because they touch regions, views and bound menu
            // properties.
            _eventAggregator.GetEvent<MainViewSelectedEvent>().Subscribe(OnMainViewStringSelected, ThreadOption.UIThread);
            _eventAggregator.GetEvent<UpdateSidebarMenusEvent>().Subscribe(OnUpdateSidebarMenus, ThreadOption.UIThread);
        }

        /// <summary>
        /// The field starts as a fresh menu rather than null, so PublishItemView can read
        /// SelectedObject.MainView before any real selection.
        /// </summary>
        private DatabaseObject_Menu selectedObject = new DatabaseObject_Menu();
        public DatabaseObject_Menu SelectedObject
        {
            get { return selectedObject; }
            set
            {
                // This is a reference comparison. Re-selecting the same menu instance does
                // nothing, including republishing or reopening its view.
                if (selectedObject != value)
                {
                    selectedObject = value;
                    RaisePropertyChanged(() => SelectedObject);
                    // Only saved menus notify the tree and switch the view. A null or unsaved menu
                    // is just stored.
                    if (selectedObject != null && selectedObject.isSaved())
                    {
                        _eventAggregator.GetEvent<MenuTreeViewSelectedEvent>().Publish(selectedObject);
                        // 创建View
                        OnMainViewSelected();
                    }
                }
            }
        }
        /// <summary>
        /// 搜索页菜单被点击时
        /// </summary>
        private void OnMainViewStringSelected(string mainView)
        {
            // The view name is mapped back to its menu and assigned through the property, so the
            // setter's notify-and-open steps run.
            DatabaseObject_Menu menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            if (menu != null && menu.isSaved())
            {
                SelectedObject = menu;
            }
        }
        /// <summary>
        /// 点击左侧菜单响应
        /// </summary>
        private void OnMainViewSelected()
        {
            // Any exception while inspecting or closing tabs is swallowed, and PublishItemView
            // still runs afterwards.
            try
            {
                IRegion region = _regionManager.Regions["DetailsRegion"];
                if (region.Views.Count() > 0)
                {
                    string thisMainView = "";
                    // Each view in DetailsRegion is cast to DetailCompositeViewModel. The loop
                    // finds the first tab that has edits and belongs to a different view than the
                    // one being opened.
                    foreach (DetailCompositeViewModel tabView in region.Views)
                    {
                        if (tabView.IsEdit() && SelectedObject.MainView != tabView.TransactionInfo.SelfMainView)
                        {
                            thisMainView = tabView.TransactionInfo.SelfMainView;
                            break;
                        }
                    }
                    if (!StringHelper.IsNullOrWhiteSpace(thisMainView))
                    {
                        // On Yes, every other tab is cancelled, including the edited one. On No,
                        // the edited view is removed, shown again and its sidebar rebuilt, and the
                        // method returns before the new selection is published.
                        if (ShowMessageHeader.ShowMessage("有未保存的可编辑页, 是否关闭?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, "提示信息", true) == System.Windows.MessageBoxResult.Yes)
                        {
                            foreach (DetailCompositeViewModel tabView in region.Views)
                            {
                                if (tabView.TransactionInfo.SelfMainView != SelectedObject.MainView)
                                {
                                    tabView.Cancel(true);
                                }
                            }
                        }
                        else
                        {
                            RemoveMainItemView(thisMainView);
                            ShowMainItemView(thisMainView);
                            OnUpdateSidebarMenus(thisMainView);
                            return;
                        }
                    }
                    else
                    {
                        // When there are no unsaved edits, every tab except the target view is
                        // closed without asking.
                        foreach (DetailCompositeViewModel tabView in region.Views)
                        {
                            if (tabView.TransactionInfo.SelfMainView != SelectedObject.MainView)
                            {
                                tabView.Cancel(true);
                            }
                        }
                    }
                }
            }
            catch { }
            PublishItemView();
        }
        /// <summary>
        /// 创建菜单
        /// </summary>
        /// <param name="mainView"></param>
        private void OnUpdateSidebarMenus(string mainView)
        {
            // Menu data is re-read first, so the lookups and flags below work on fresh objects.
            _InitLoginDatabaseObjects.ReadMenuDate();
            DatabaseObject_Menu menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            // The sidebar lists the siblings of the view's menu, meaning the parent's children
            // that have a non-blank MainView.
            DatabaseObject_Menu ParentMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == menu.Parent_id).ToList());
            ParentMenu.FirstMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == ParentMenu.GetId && !StringHelper.IsNullOrWhiteSpace(w.MainView)).ToList();
            // The rules run in order and later ones override earlier ones. The current item is
            // drawn white on SteelBlue and disabled. An item without parent posts, or without
            // auth, turns LightGray and disabled. Note "D" hides the item. For example, a current
            // item without auth ends up LightGray text on a SteelBlue background.
            foreach (DatabaseObject_Menu item in ParentMenu.FirstMenus)
            {
                if (item.GetId == menu.GetId)
                {
                    item.StyleColor = System.Windows.Media.Brushes.White;
                    item.Background = System.Windows.Media.Brushes.SteelBlue;
                    item.IsEnabled = false;
                    item.IsSelected = false;
                }
                if (!MenuManager.IsHasParentPosts(item))
                {
                    item.StyleColor = System.Windows.Media.Brushes.LightGray;
                    item.IsEnabled = false;
                    item.IsSelected = false;
                }
                // The border is DarkGray when MenuManager.GetBorderBrush returns true for the
                // item's view, and White otherwise.
                item.BorderBrush = MenuManager.GetBorderBrush(item.MainView) ? System.Windows.Media.Brushes.DarkGray : System.Windows.Media.Brushes.White;
                if (!_InitLoginDatabaseObjects.Auths.Contains(item.GetId))
                {
                    item.StyleColor = System.Windows.Media.Brushes.LightGray;
                    item.IsEnabled = false;
                    item.IsSelected = false;
                }
                if(item.Note == "D")
                {
                    item.DisplayMenu = System.Windows.Visibility.Hidden;
                }
            }
            Menu = ParentMenu;
            Menu.FirstMenus = ParentMenu.FirstMenus;
            // This is published after Menu is replaced, so listeners see the rebuilt sidebar.
            _eventAggregator.GetEvent<UpdateMenuRegionEvent>().Publish(mainView);
        }
        /// <summary>
        /// 发布要显示的View
        /// </summary>
        private void PublishItemView()
        {
            // 初始化页 / 暂无菜单页
            if (StringHelper.IsNullOrWhiteSpace(SelectedObject.MainView))
            {
                // A blank MainView, such as the initial placeholder menu, falls back to the
                // "WuXiaoYeView" placeholder.
                ShowMainItemView("WuXiaoYeView");
                RemoveMainItemView("WuXiaoYeView");
            }
            else
            {
                // 无授权
                if (!_InitLoginDatabaseObjects.Auths.Contains(SelectedObject.GetId))
                {
                    // A menu whose id is missing from Auths gets the same placeholder, plus a
                    // permission message.
                    ShowMainItemView("WuXiaoYeView");
                    RemoveMainItemView("WuXiaoYeView");
                    ShowMessageHeader.ShowMessage("当前用户无权限,请通知管理员开通权限.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                }
                else
                {
                    ShowMainItemView(SelectedObject.MainView);
                    // Only an authorized menu with a view opens that view and publishes
                    // MainViewEvent.
                    _eventAggregator.GetEvent<MainViewEvent>().Publish(SelectedObject.MainView);
                }
            }
        }
    }
}
