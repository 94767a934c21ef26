/*
 * Builds the shell's state: the constructor checks both dependencies and subscribes to network
 * status on the UI thread. It also loads assembly info, refreshes the menus and checks
 * authorization before creating three commands. Home and Back publish a menu's MainView through
 * MainViewSelectedEvent, and Back picks the target from the history menus. Content selection
 * resolves a view name to a menu and walks up two parent levels to set Menu. It then activates a
 * view in "MenuRegion" and publishes a sidebar update. The network subscription goes through
 * EventAggregatorRepository's aggregator, not the injected one, so status events must be published
 * there.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Model;
using Model.DatabaseObjects;
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using ViewModel;
using WcfClient;

namespace EvdeNex_Desktop.Shell
{
    [Export]
    public class ShellViewModel : CustomViewModelAction
    {
        /// <summary>
        /// 事件
        /// </summary>
        public static IEventAggregator EventAggregator;

        /// <summary>
        /// sidebar
        /// </summary>
        private Visibility displaySidebar = Visibility.Collapsed;

        /// <summary>
        /// command
        /// </summary>
        private readonly ICommand contentSelectCommand;

        private readonly ICommand homeCommand;
        private readonly ICommand backCommand;

        /// <summary>
        /// 网络状态
        /// </summary>
        private string networkStatus = "已连接";

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="regionManager"></param>
        /// <param name="eventAggregator"></param>
        [ImportingConstructor]
        public ShellViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }

            _eventAggregator = eventAggregator;
            // The public static field is set before regionManager is checked, so it holds this
            // aggregator even if the constructor then throws.
            EventAggregator = eventAggregator;
            if (regionManager == null)
            {
                throw new ArgumentNullException(nameof(regionManager));
            }

            _regionManager = regionManager;
            //订阅网络状态事件
            EventAggregatorRepository.EventAggregator.GetEvent<WcfClientNetworkStatusEvent>()
                .Subscribe(OnNetworkStatus, ThreadOption.UIThread);
            //版本信息
            GetAllAssembly = GetAssemblyInfo.LoadAssembly();
            Settings.MainGetAllAssembly = GetAssemblyInfo.LoadAssembly();
            //程序初始化时更新菜单
            _InitLoginDatabaseObjects.UpDateMenus();
            //初始化权限
            if (!_InitLoginDatabaseObjects.SetAuth())
            {
                // If SetAuth returns false, the network connection is disposed and the process
                // exits with code 1, so the commands are never created.
                NetWork.Dispose(true);
                Environment.Exit(1);
            }

            //命令
            contentSelectCommand = new DelegateCommand<object>(OnSelectExecuted);
            homeCommand = new DelegateCommand<object>(OnHome);
            backCommand = new DelegateCommand<object>(OnBack);
        }

        /// <summary>
        /// 返回主页
        /// </summary>
        /// <param name="o"></param>
        private void OnHome(object o)
        {
            var indexMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == "首页欢迎页").ToList());
            // The welcome menu is published only when isSaved reports true; otherwise Home does
            // nothing.
            if (indexMenu.isSaved())
            {
                _eventAggregator.GetEvent<MainViewSelectedEvent>().Publish(indexMenu.MainView);
            }
        }

        /// <summary>
        /// 历史菜单回退
        /// </summary>
        /// <param name="o"></param>
        private void OnBack(object o)
        {
            DatabaseObject_Menu _historyMenu;
            // The parameter must be integer text, and a null or non-numeric parameter throws here.
            // It is added to the selected entry's IsIndex: with IsIndex 3 and parameter "-1", the
            // target is the entry with IsIndex 2.
            var _type = int.Parse(o.ToString());
            var _historyMenus = _InitLoginDatabaseObjects.HistoryMenus.Where(w => w.IsSelected).ToList();
            if (_historyMenus.Count > 0)
            {
                _historyMenu = _historyMenus.FirstOrDefault();
                // Only a selected entry with IsIndex of 1 or more is stepped from, and nothing is
                // published when no history entry has the target index.
                if (_historyMenu.IsIndex >= 1)
                {
                    _historyMenus = _InitLoginDatabaseObjects.HistoryMenus.Where(w => w.IsIndex == _historyMenu.IsIndex+_type)
                        .ToList();
                    if (_historyMenus.Count > 0)
                    {
                        _eventAggregator.GetEvent<MainViewSelectedEvent>().Publish(_historyMenus.FirstOrDefault().MainView);
                    }
                }
            }
        }

        /// <summary>
        /// 网络状态监听
        /// </summary>
        /// <param name="status"></param>
        private void OnNetworkStatus(string status)
        {
            NetworkStatus = status;
        }

        /// <summary>
        /// 根据视图找出菜单填充sidebar
        /// </summary>
        /// <param name="view"></param>
        private void OnSelectExecuted(object view)
        {
            if (view == null)
            {
                return;
            }

            var views = view.ToString()
                .Split('.');
            // Takes the last dot-separated segment of the view's text, so "View.MenuRegion.Orders"
            // yields "Orders", which is matched against MainView.
            var mainView = views[views.Length - 1];
            //查找出菜单
            var menu = DatabaseObject_Menu.getOneMenu(
                _InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == mainView).ToList());
            // Each level returns early when its lookup is not saved, so Menu and the sidebar
            // change only if the menu has both a parent and a grandparent.
            if (!menu.isSaved())
            {
                return;
            }

            //菜单
            menu.FirstMenu = DatabaseObject_Menu.getOneMenu(
                _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == menu.Parent_id).ToList());
            //菜单
            if (!menu.FirstMenu.isSaved())
            {
                return;
            }

            //菜单
            menu.FirstMenu.FirstMenu = DatabaseObject_Menu.getOneMenu(
                _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == menu.FirstMenu.Parent_id).ToList());
            //菜单
            if (!menu.FirstMenu.FirstMenu.isSaved())
            {
                return;
            }

            //一级菜单赋值
            Menu = menu.FirstMenu;

            // The grandparent is passed on, and RecursiveMenu keeps climbing parents while
            // MainView is blank.
            RecursiveMenu(menu.FirstMenu.FirstMenu);

            // This is published even when RecursiveMenu showed the invalid-command message or
            // found no view.
            _eventAggregator.GetEvent<UpdateSidebarMenusEvent>()
                .Publish(menu.MainView);
        }

        /// <summary>
        /// 递归查找出菜单，切换界面
        /// </summary>
        /// <param name="menu"></param>
        private void RecursiveMenu(DatabaseObject_Menu menu)
        {
            // An unsaved lookup ends the climb silently, with no view activated and no message.
            if (menu.isSaved())
            {
                //递归
                if (menu.MainView.IsNullOrWhiteSpace())
                {
                    RecursiveMenu(DatabaseObject_Menu.getOneMenu(
                        _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == menu.Parent_id).ToList()));
                    return;
                }

                var defaultRegin = _regionManager.Regions["MenuRegion"];
                var objectView = defaultRegin.GetView(menu.MainView);
                if (objectView == null)
                {
                    // Fallback matches each registered view's ToString against "View.MenuRegion."
                    // plus MainView; if several match, the last one wins.
                    foreach (var item in defaultRegin.Views)
                    {
                        if (item.ToString() == "View.MenuRegion." + menu.MainView)
                        {
                            objectView = item;
                        }
                    }
                    if (objectView == null)
                    {
                        // When neither lookup finds a view, the user sees the invalid-command
                        // message with the menu's name and nothing is activated.
                        ShowMessageHeader.ShowMessage("命令无效:" + menu.Name, MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                        return;
                    }
                }

                // The view is activated whether GetView found it by name or the fallback did.
                defaultRegin.Activate(objectView);
            }
        }

        #region property

        public Visibility DisplaySidebar
        {
            get => displaySidebar;
            set
            {
                if (displaySidebar != value)
                {
                    displaySidebar = value;
                    RaisePropertyChanged(() => DisplaySidebar);
                }
            }
        }

        public string NetworkStatus
        {
            get => networkStatus;
            set
            {
                if (networkStatus != value)
                {
                    networkStatus = value;
                    RaisePropertyChanged(() => NetworkStatus);
                }
            }
        }

        /// <summary>
        /// These read-only properties never raise change notification, so bindings read them once;
        /// Version prefixes " V", turning "1.2" into " V1.2".
        /// </summary>
        public string Dusername => _InitLoginDatabaseObjects.Duser.Dusername;
        public string Description => GetAllAssembly.Description;
        public string Title => GetAllAssembly.Title;
        public string Version => " V" + GetAllAssembly.Version;
        public string Last_login => _InitLoginDatabaseObjects.Last_login;

        public ICommand ContentSelectCommand => contentSelectCommand;

        public ICommand HomeCommand => homeCommand;

        public ICommand BackCommand => backCommand;
        #endregion
    }
}
