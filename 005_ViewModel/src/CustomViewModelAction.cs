/*
 * Base view-model that keeps the read-only state of a screen, manages the views in the Prism
 * "MainRegion" and holds the page zoom shared by derived view-models. Setting Menu sets
 * IsDuserRole, and that sets IsReadOnly, so assigning a menu is enough to lock or unlock editing
 * for the logged-in user. The view methods look up a menu by its MainView name in
 * _InitLoginDatabaseObjects.Menus. They then add, activate or remove the matching view in the
 * region and update the history menus. The zoom methods replace DocumentPageInfo with a new
 * instance, so bindings see a property change instead of a mutated object.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using CommonServiceLocator;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ViewModel
{
    /// <summary>
    /// 在CustomViewModel中增加Action
    /// </summary>
    public class CustomViewModelAction : NotificationObject
    {
        protected IRegionManager _regionManager;
        protected IEventAggregator _eventAggregator;
        /// <summary>
        /// Static, so every derived view-model shares it; ShowMainItemView writes it before
        /// switching to another view.
        /// </summary>
        public static string previousMainView;

        /// <summary>
        /// 纸张缩放比例
        /// </summary>
        protected int ZoomPercent = 130;

        /// <summary>
        /// 是否只读
        /// </summary>
        private bool isReadOnly;
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (this.isReadOnly != value)
                {
                    this.isReadOnly = value;
                    this.RaisePropertyChanged(() => IsReadOnly);
                }
            }
        }
        /// <summary>
        /// 自动设置IsReadOnly的值
        /// </summary>
        private bool isDuserRole;
        public bool IsDuserRole
        {
            get { return isDuserRole; }
            set
            {
                if (this.isDuserRole != value)
                {
                    this.isDuserRole = value;
                    this.RaisePropertyChanged(() => IsDuserRole);
                }
                // Runs even when the value is unchanged, so IsReadOnly is always the inverse of
                // IsDuserRole after any assignment.
                this.IsReadOnly = !isDuserRole;
            }
        }
        /// <summary>
        /// 自动设置IsDuserRole的值
        /// </summary>
        private DatabaseObject_Menu menu = new DatabaseObject_Menu();
        public DatabaseObject_Menu Menu
        {
            get { return menu; }
            set
            {
                if (this.menu != value)
                {
                    this.menu = value;
                    this.RaisePropertyChanged(() => Menu);
                }
                // Recomputed on every assignment, including an unchanged menu, using the current
                // login's Duser id; this cascades through IsDuserRole into IsReadOnly.
                this.IsDuserRole = FormProcessor.ValidateDuserRoleForItem(_InitLoginDatabaseObjects.Duser.GetId, Menu);
            }
        }

        private ICollection<DatabaseObject_Menu> menus;
        public ICollection<DatabaseObject_Menu> Menus
        {
            get
            {
                return menus;
            }
            set
            {
                if (this.menus != value)
                {
                    this.menus = value;
                    this.RaisePropertyChanged(() => Menus);
                }
            }
        }
        #region 翻页前查找公用方法
        /// <summary>
        /// 初始翻页视图
        /// </summary>
        protected void init()
        {
            // Must run before bindings read DocumentPageInfo, since the field is null until then;
            // it uses the current ZoomPercent.
            this.documentPageInfo = new DocumentPageInfo(this.ZoomPercent);
        }
        #endregion
        #region 视图类公用方法
        /// <summary>
        /// 移除对应视图
        /// </summary>
        /// <param name="mainView"></param>
        protected void RemoveMainItemView(string mainView)
        {
            if (!StringHelper.IsNullOrWhiteSpace(mainView))
            {
                // Menus whose MainView equals the argument are collected and getOneMenu chooses
                // the one used; nothing happens unless that menu isSaved.
                var menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
                if (menu.isSaved())
                {
                    var region = _regionManager.Regions["MainRegion"];
                    if (StringHelper.IsNullOrWhiteSpace(menu.MainView))
                    {
                        return;
                    }
                    // The view was registered under the menu's MainView name, so GetView finds it
                    // by that name; a missing view is skipped but the history entry is still
                    // removed.
                    var deleteView = region.GetView(menu.MainView);
                    if (deleteView != null)
                    {
                        region.Remove(deleteView);
                    }
                    _InitLoginDatabaseObjects.processHistoryMenu(menu, "remove");
                }
            }
        }

        /// <summary>
        /// 移除对应视图
        /// </summary>
        /// <param name="mainView"></param>
        protected void RemoveMainItemView(string mainView, bool isOpenMess)
        {
            if (!StringHelper.IsNullOrWhiteSpace(mainView))
            {
                var menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
                if (menu.isSaved())
                {
                    // With isOpenMess false, or for a menu named 无效页, the tab closes without
                    // asking. Otherwise it closes only when the user answers OK.
                    if (isOpenMess)
                    {
                        if (menu.Name == "无效页")
                        {
                            this.RemoveMainItemView(menu.MainView);
                        }
                        else
                        {
                            MessageBoxResult result = ShowMessageHeader.ShowMessage("你确定要关闭“" + menu.Name + "”选项卡？", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true);
                            if (result == MessageBoxResult.OK)
                            {
                                this.RemoveMainItemView(menu.MainView);
                            }
                        }
                    }
                    else
                    {
                        this.RemoveMainItemView(menu.MainView);
                    }
                }
            }
        }
        /// <summary>
        /// 移除所有MainItem的视图
        /// </summary>
        protected void RemoveAllMainItemView()
        {
            var region = this._regionManager.Regions["MainRegion"];
            var views = region.Views;
            if (views.Count() > 0)
            {
                // ToList takes a snapshot, because removing views while enumerating region.Views
                // directly would change the collection being iterated.
                foreach (var view in views.ToList())
                {
                    if (view != null)
                    {
                        region.Remove(view);
                    }
                }
            }
        }
        /// <summary>
        /// 激活对应显示层
        /// </summary>
        /// <param name="mainView"></param>
        protected void ShowMainItemView(string mainView)
        {
            if (StringHelper.IsNullOrWhiteSpace(mainView))
            {
                ShowMessageHeader.ShowMessage("命令无效2:" + mainView, MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                return;
            }
            var ItemMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            if (ItemMenu.isSaved())
            {
                if (StringHelper.IsNullOrWhiteSpace(ItemMenu.MainView))
                {
                    ShowMessageHeader.ShowMessage("命令无效3:" + ItemMenu.Name, MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                    return;
                }
                var region = this._regionManager.Regions["MainRegion"];

                // Records the currently active view's name before switching, by stripping the
                // "View.MainRegion." prefix from its string form.
                if (region.ActiveViews.Count() > 0)
                {
                    previousMainView = region.ActiveViews.FirstOrDefault().ToString().Replace("View.MainRegion.", "");
                }
                try
                {
                    // Resolved by the menu's MainView name on every call, but only added when the
                    // region lacks that view; a resolution failure or an activation error lands in
                    // the catch below.
                    var MainView = ServiceLocator.Current.GetInstance<IMainsView>(ItemMenu.MainView);
                    var view = region.GetView(ItemMenu.MainView);
                    if (region.Views.Contains(view) == false)
                    {
                        view = MainView;
                        // Registered under the MainView name so later GetView calls, here and in
                        // RemoveMainItemView, find the same instance instead of adding a
                        // duplicate.
                        region.Add(view, ItemMenu.MainView);
                    }
                    #region 激活对应MainMenu
                    region.Activate(view);
                    if (_InitLoginDatabaseObjects.HistoryMenus.Select(s => s.MainView == ItemMenu.MainView).ToList().Count > 0)
                    {
                        // Marks only the history entry whose MainView matches as selected and
                        // clears the rest, keeping one highlighted tab in the history panel.
                        foreach (var menu in _InitLoginDatabaseObjects.HistoryMenus)
                        {
                            if (menu.MainView == ItemMenu.MainView)
                            {
                                menu.IsSelected = true;//这里是为了假设Menus里面有模块又可以从历史面板里面打开，可以匹配上。
                            }
                            else
                            {
                                menu.IsSelected = false;
                            }
                        }
                    }
                    #endregion
                }
                catch
                {
                    MessageBox.Show(ItemMenu.Name + " 页面不存在或无法激活", "提示信息", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion
        #region 翻页方法
        private DocumentPageInfo documentPageInfo;
        public DocumentPageInfo DocumentPageInfo
        {
            get
            {
                return documentPageInfo;
            }
            set
            {
                if (this.documentPageInfo != value)
                {
                    this.documentPageInfo = value;
                    this.RaisePropertyChanged(() => DocumentPageInfo);
                }
            }
        }
        public virtual int FrozenColumnCount
        {
            get
            {
                // Derived view-models override this to change how many grid columns stay fixed
                // while scrolling.
                return 3;//默认3
            }
        }
        /// <summary>
        /// 增大纸张
        /// </summary>
        /// <param name="parameter"></param>
        public void Plus(object parameter)
        {
            if (ZoomPercent < 200)
            {
                // ZoomPercent is incremented before the new page info is built. For example, 130
                // becomes 140. At 200 the check fails, so the zoom never exceeds 200.
                this.DocumentPageInfo = new DocumentPageInfo(ZoomPercent += 10);
            }
        }
        /// <summary>
        /// 缩小纸张
        /// </summary>
        /// <param name="parameter"></param>
        public void Reduce(object parameter)
        {
            if (ZoomPercent > 100)
            {
                // Mirror of Plus: 130 becomes 120, and at 100 nothing changes, so the zoom never
                // drops below 100.
                this.DocumentPageInfo = new DocumentPageInfo(ZoomPercent -= 10);
            }
        }
        #endregion
        #region 一些实体
        public GetAllAssembly GetAllAssembly { get; set; }
        /// <summary>
        /// 本单位基本信息
        /// </summary>
        public OrganizationInfo OrganizationInfo
        {
            get { return Settings.OrganizationInfo; }
        }
        /// <summary>
        /// 当前机构基本信息
        /// </summary>
        public DatabaseObject_AgencyBasic AgencyBasic
        {
            get { return _InitLoginDatabaseObjects.AgencyBasic; }
        }
        #endregion
    }
}
