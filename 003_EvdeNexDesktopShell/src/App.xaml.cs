/*
 * Starts the client in a fixed order. First, a worker thread builds the server proxy and login
 * data while a wait dialog blocks. Next, the login dialog runs. Then a MEF container is composed,
 * and only after that is the shell shown. A failure before the shell disposes the network layer
 * and ends the process. The container field is filled by Compose and read both by startup and by
 * the region handler, which fills each new region with views whose RegionName metadata matches it.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using CommonServiceLocator;
using Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using ViewModel;
using WcfClient;

namespace EvdeNex_Desktop
{
    /// <summary>
    /// App.xaml 的交互逻辑：连接服务器、初始化、登录、组合，然后显示主窗口
    /// </summary>
    public partial class App : Application
    {
        private CompositionContainer container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            //初始化和登录窗口关闭时不退出，主窗口显示后随主窗口关闭退出
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            //创建代理，初始化登录数据库对象
            if (!InitLoginDatabaseObjects())
            {
                // Data loading failed: a message is shown, the network layer is disposed and the
                // process exits with code 1, so login is never reached.
                ShowMessageHeader.ShowMessage("获取数据失败", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                NetWork.Dispose(true);
                Environment.Exit(1);
            }

            //登录
            if (new Shell.LoginView().ShowDialog() != true)
            {
                // ShowDialog returned false or null (login cancelled or rejected), so the same
                // teardown as above runs.
                NetWork.Dispose(true);
                Environment.Exit(1);
            }

            // Compose must run before any GetExportedValue call, because it is what creates the
            // container.
            Compose();

            //主窗口
            var shell = container.GetExportedValue<Shell.Shell>();
            var regionManager = container.GetExportedValue<IRegionManager>();
            // Adding these regions to the manager raises OnRegionsChanged, so any views exported
            // with these region names are also added.
            WindowRegion.Register(regionManager, "RowDetailRegion");
            WindowRegion.Register(regionManager, "SecondaryRegion");
            MainWindow = shell;
            // This is switched only after MainWindow is set, so closing the shell ends the
            // application.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            shell.Show();
        }

        /// <summary>
        /// 后台线程创建代理并初始化登录数据库对象，期间显示 BackgroundInit（按 BackgroundServer 的初始化标志关闭，显示其状态文字）
        /// </summary>
        private static bool InitLoginDatabaseObjects()
        {
            // The worker thread writes result, and it is read only after Join, which makes that
            // write visible on this thread.
            bool result = false;
            // The flag is set before the thread starts, so the wait dialog cannot see a stale
            // false and close at once.
            BackgroundServer.isBackgroundInit = true;
            var init = new Thread(() =>
            {
                NetWork.CreateProxy(true);
                //网络变化时检查连接并重建代理
                NetworkChange.NetworkAddressChanged += NetWork.NetworkAddressChanged;
                result = _InitLoginDatabaseObjects.InitLoginWebDatabaseObjects();
                BackgroundServer.isBackgroundInit = false;
            });
            init.IsBackground = true;
            init.Start();
            // ShowDialog blocks this thread but keeps pumping messages, so the dialog stays
            // responsive until the worker clears the flag.
            new BackgroundInit().ShowDialog();
            // Join waits for the worker even if the dialog closed first.
            init.Join();
            return result;
        }

        /// <summary>
        /// MEF 组合：本程序、视图、视图模型与 Infrastructure 的导出；注册事件聚合器、区域管理器与 ServiceLocator
        /// </summary>
        private void Compose()
        {
            // Each assembly is located through one type it contains.
            var catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(App).Assembly),
                new AssemblyCatalog(typeof(View.ActionRegion.DetailsView).Assembly),
                new AssemblyCatalog(typeof(CustomViewModelAction).Assembly),
                new AssemblyCatalog(typeof(CommandProxy).Assembly));
            container = new CompositionContainer(catalog);

            // 视图模型之间的事件走这个聚合器；WcfClient 的事件（网络状态、新增细单）的发布与订阅都走
            // EventAggregatorRepository.EventAggregator，两者各自相遇，不必是同一个实例
            container.ComposeExportedValue<IEventAggregator>(new EventAggregator());

            // The handler is attached before the manager is exported, so regions created later by
            // any view are seen.
            var regionManager = new RegionManager();
            regionManager.Regions.CollectionChanged += OnRegionsChanged;
            container.ComposeExportedValue<IRegionManager>(regionManager);

            var serviceLocator = new MefServiceLocatorAdapter(container);
            container.ComposeExportedValue<IServiceLocator>(serviceLocator);
            // The global ServiceLocator resolves from the same container as MEF imports.
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        /// <summary>
        /// 新建区域时加入以 [ViewExport(RegionName = …)] 导出到这个区域的视图；在区域所在的界面建完之后加入，
        /// 使这些视图模型构造时用到的其它区域（如 MainRegion）已经存在
        /// </summary>
        private void OnRegionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions matter; removals and resets are ignored.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }
            foreach (IRegion region in e.NewItems)
            {
                // BeginInvoke runs AddExportedViews on a later dispatcher pass, outside the
                // collection-change notification.
                Dispatcher.BeginInvoke(new Action(() => AddExportedViews(region)));
            }
        }

        private void AddExportedViews(IRegion region)
        {
            // The import matches every export whose RegionName metadata equals this region's name;
            // exports without that key, or with a null value, never match, and no match leaves the
            // region unchanged.
            var regionViews = new ImportDefinition(
                ed => ed.Metadata.ContainsKey("RegionName") && region.Name.Equals(ed.Metadata["RegionName"]),
                null, ImportCardinality.ZeroOrMore, false, false);
            foreach (var export in container.GetExports(regionViews))
            {
                // 按视图名导出的视图以这个名称加入，区域可用 GetView 找到它
                var viewName = export.Definition.ContractName == AttributedModelServices.GetContractName(typeof(object)) ? null : export.Definition.ContractName;
                // A view exported without a name has object's contract name, so it is added with a
                // null name; a named export uses its view name.
                region.Add(export.Value, viewName);
            }
        }
    }
}
