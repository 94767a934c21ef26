/*
 * A MEF-shared view model that lists the DatabaseObject_DataWenDang records for one category menu,
 * wraps each record in a FormProcessor_WenDang, and offers add, save, delete and check-all actions
 * on them. The constructor finds the view's own Menu, builds a breadcrumb header from its parents,
 * and subscribes to MainViewEvent and DataSelectedEvent. Each event handler ignores events whose
 * view name differs from MainView. GetPosts is the single reload path: Open, Refresh, Save, Delete
 * and a category change all go through it. Each reload replaces Fps and clears every selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Infrastructure;
using Infrastructure.Interfaces;
using Model;
using Model.DatabaseObjects;
using Model.FormProcessors;
using System.Collections.ObjectModel;
using WcfClient;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// With CreationPolicy.Shared, MEF hands every importer the same instance, so the fields and
    /// the collection are shared by all views bound to it.
    /// </summary>
    [Export(typeof(WenDangViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class WenDangViewModel : CustomViewModelAction, IMainsViewModel
    {
        private long selectCount;

        private bool isAllSelected;
        private ObservableCollection<FormProcessor_WenDang> fps;
        /// <summary>
        /// Holds the record ids that were already checked when check-all was switched on, so that
        /// switching it off unchecks only the rows check-all itself turned on.
        /// </summary>
        private IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();

        private List<DatabaseObject_Menu> wenDangFenLeiMenus;

        private DatabaseObject_Menu wenDangFenLeiMenu;

        private string headerInfo;

        /// <summary>
        /// Starts empty and becomes the breadcrumb text built in the constructor; it stays empty if
        /// no saved menu matches MainView.
        /// </summary>
        private string headerInfoNote = "";
        // 定义一个 ImportingConstructor 特性的构造函数，就可以指示当前类型将可以被 MEF 容器用来自动构造对象了。
        [ImportingConstructor]
        public WenDangViewModel(IRegionManager regionManager,
            IEventAggregator eventAggregator,
            ViewModel._Controllers.IReprotsController reportsController
            )
        {
            init();

            if (regionManager == null) { throw new ArgumentNullException("regionManager"); }
            if (eventAggregator == null) { throw new ArgumentNullException("eventAggregator"); }
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            // 登记返回视图事件
            MainItemCloseCommand = new DelegateCommand<string>(this.RemoveMainItemView);

            RefreshCommand = new DelegateCommand(OnOpen);

            // Picks, through getOneMenu, the login menu whose MainView equals "WenDangView"; that
            // menu is passed to every FormProcessor_WenDang.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                headerInfoNote = HeaderInfo;
                // Walks up from the menu's parent, prepending each ancestor name to
                // headerInfoNote.
                RecursiveMenu(Menu.Parent_id);
            }

            DeleteCommand = new DelegateCommand(OnDelete);

            SaveCommand = new DelegateCommand(OnSave);

            AddCommand = new DelegateCommand(OnAdd);

            OpenCommand = new DelegateCommand(OnOpen);

            SelectAllItemCommand = new DelegateCommand(SelectAllItemExecute);

            SelectAllNotItemCommand = new DelegateCommand(SelectAllNotItemExecute);

            // Both subscriptions run the handler on the publishing thread, and each handler
            // compares the event's view name with MainView before acting.
            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetPosts, ThreadOption.PublisherThread);

            _eventAggregator.GetEvent<DataSelectedEvent>().Subscribe(SelectItemExecute, ThreadOption.PublisherThread);

            // The category choices are the menus directly under the login's DocumentMenu; the
            // first one is the default. Setting the field directly skips the setter, so no data
            // loads here.
            wenDangFenLeiMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.DocumentMenu.GetId).ToList();
            wenDangFenLeiMenu = wenDangFenLeiMenus.FirstOrDefault();
        }

        public long SelectCount
        {
            get
            {
                return selectCount;
            }
            set
            {
                selectCount = value;
                RaisePropertyChanged(() => SelectCount);
            }
        }

        public bool IsAllSelected
        {
            get
            {
                return isAllSelected;
            }
            set
            {
                isAllSelected = value;
                RaisePropertyChanged(() => IsAllSelected);
            }
        }

        public ObservableCollection<FormProcessor_WenDang> Fps
        {
            get { return fps; }
            set
            {
                // A notification fires only when a different collection instance is assigned;
                // adding or removing rows relies on the ObservableCollection's own change events.
                if (fps != value)
                {
                    fps = value;
                    RaisePropertyChanged<ObservableCollection<FormProcessor_WenDang>>(() => Fps);
                }
            }
        }

        public List<DatabaseObject_Menu> WenDangFenLeiMenus
        {
            get { return wenDangFenLeiMenus; }
            set
            {
                if (wenDangFenLeiMenus != value)
                {
                    wenDangFenLeiMenus = value;
                    RaisePropertyChanged<List<DatabaseObject_Menu>>(() => WenDangFenLeiMenus);
                }
            }
        }

        public DatabaseObject_Menu WenDangFenLeiMenu
        {
            get
            {
                return wenDangFenLeiMenu;
            }
            set
            {
                wenDangFenLeiMenu = value;
                RaisePropertyChanged(() => WenDangFenLeiMenu);

                // Every assignment reloads the list, even if the same menu is chosen again.
                OnOpen();
            }
        }

        public string MainView
        {
            // This name filters incoming events, fills the mainview column of new records, and
            // restricts the query.
            get { return "WenDangView"; }
        }

        public string FormProcessorType
        {
            get { return typeof(FormProcessor_WenDang).ToString(); }
        }

        public ICommand MainItemCloseCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; } // 刷新表格

        public ICommand AddCommand { get; private set; } // 增加数据
        public ICommand SaveCommand { get; private set; } // 保存数据
        public ICommand DeleteCommand { get; private set; } // 删除数据
        public ICommand EditCommand { get; private set; } // 修改数据

        public ICommand AnnexCommand { get; private set; } // 附件数据

        public ICommand PrintCommand { get; private set; } // 打印功能
        public ICommand DetailedCommand { get; private set; }

        public ICommand NextCommand { get; private set; } // 下页
        public ICommand LastCommand { get; private set; } // 末页
        public ICommand FirstCommand { get; private set; } // 首页
        public ICommand PrevCommand { get; private set; } // 前页

        public ICommand PageCountCommand { get; private set; } // 跳转到的页数

        public ICommand SelectItemCommand { get; private set; }
        public ICommand SelectAllItemCommand { get; private set; }
        public ICommand SelectAllNotItemCommand { get; private set; }

        public ICommand PlusCommand { get; private set; } // 加法
        public ICommand ReduceCommand { get; private set; } // 减法

        public string HeaderInfo
        {
            get { return headerInfo; }
            set
            {
                if (headerInfo != value)
                {
                    headerInfo = value;
                    RaisePropertyChanged(() => HeaderInfo);
                }
            }
        }
        public string HeaderInfoNote
        {
            get { return headerInfoNote; }
            set
            {
                if (headerInfoNote != value)
                {
                    headerInfoNote = value;
                    RaisePropertyChanged(() => HeaderInfoNote);
                }
            }
        }


        public ICommand OpenCommand { get; private set; }

        private void OnOpen()
        {
            GetPosts(MainView);
        }

        private void OnDelete()
        {
            // With no rows loaded, no prompt is shown. With rows present but none checked, the
            // prompt still appears and reports 0 records.
            if (Fps.Count > 0)
            {
                var fp_num = Fps.Where(w => w.IsSelected).ToList();

                if (ShowMessageHeader.ShowMessage("是否删除 " + fp_num.Count + " 条记录 ?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true) == MessageBoxResult.OK)
                {
                    // 删除数据
                    foreach (var fp in fp_num)
                    {
                        // Rows that were never saved are skipped, and the reload afterwards drops
                        // them from the list.
                        if (fp.data.isSaved() && fp.IsSelected)
                        {
                            fp.data.delete(true);
                        }
                    }

                    // 加载数据
                    GetPosts(MainView);
                }
            }
        }

        private void OnSave()
        {
            // 更新数据
            foreach (var fp in Fps.Where(w => w.IsEdit).ToList())
            {
                if (fp.IsEdit)
                {
                    // Stamps the edit time as the current Unix timestamp before sending the
                    // record.
                    fp.data.Ts_update = WcfClient.UnixTimeConverter.CurrentTimeStamp;

                    // 提交数据保存
                    fp.data.Save(true);
                }
            }

            // 加载数据
            GetPosts(MainView);
        }

        private void OnAdd()
        {
            // 创建数据
            DatabaseObject_DataWenDang doSave = new DatabaseObject_DataWenDang();
            doSave.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
            doSave.Agency_id = _InitLoginDatabaseObjects.Agency.GetId;
            doSave.Division_id = _InitLoginDatabaseObjects.Division.GetId;
            doSave.Department_id = _InitLoginDatabaseObjects.Department.GetId;

            doSave.MainView = MainView;
            // New records take the currently chosen category, so an added row matches the filter
            // GetPosts uses.
            doSave.WenDangFenLei = wenDangFenLeiMenu.GetId;

            if (doSave.Save(true))
            {
                // After a successful save the record is reloaded by its new id, so the row shows
                // the stored values. It is inserted at the top instead of triggering a full
                // reload.
                doSave.load(doSave.GetId, null);
                FormProcessor_WenDang fp = new FormProcessor_WenDang(_eventAggregator, doSave, Menu);
                Fps.Insert(0, fp);
            }
            else
            {
                MessageBox.Show("错误信息：添加有误 !");
            }
        }

        /// <summary>
        /// 刷新表格
        /// </summary>
        private void GetPosts(string mainItemView)
        {
            // Events meant for other views carry a different name and return here without touching
            // the list.
            if (MainView != mainItemView) { return; }

            List<string> whereList = new List<string>();
            // The three conditions are sent as raw SQL fragments under the "where" key, limiting
            // rows to the login user's division, the chosen category and this view. For example,
            // division 7 with category 12 gives "data_wendang.division_id=7" and
            // "data_wendang.wendangfenlei=12".
            whereList.Add("data_wendang.division_id=" + _InitLoginDatabaseObjects.Duser.Division_id);
            whereList.Add("data_wendang.wendangfenlei=" + wenDangFenLeiMenu.GetId);
            whereList.Add("data_wendang.mainview='" + MainView + "'");

            var parameters = new Dictionary<string, List<string>> { { "where", whereList } };
            var dic = DatabaseObject_DataWenDang.GetPosts(parameters);

            var values = dic.Values;
            // Assigning through the property notifies the view of the new collection; rows are
            // then added through the field, which refers to the same instance.
            Fps = new ObservableCollection<FormProcessor_WenDang>();
            if (values.Count > 0)
            {
                foreach (var d in values)
                {
                    FormProcessor_WenDang fp = new FormProcessor_WenDang(_eventAggregator, d, Menu);
                    // Freshly loaded rows start unedited, so OnSave sends only rows changed after
                    // this load.
                    fp.IsEdit = false;
                    fps.Add(fp);
                }
            }

            // Each reload starts with nothing checked, a count of 0, and check-all off.
            SelectAllNotItemExecute();
        }

        private void RecursiveMenu(long parent_id)
        {
            var menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            // Names accumulate right to left. For example, if "A" has parent "B" with a blank
            // MainView, and "B" has parent "C" with a MainView, the result is "C » B » A", because
            // recursion stops once a menu has a MainView.
            headerInfoNote = menu.Name + " » " + headerInfoNote;
            // Recursion continues only through saved menus whose MainView is blank, so the walk
            // stops at the first ancestor that owns a view.
            if (menu.isSaved() && StringHelper.IsNullOrWhiteSpace(menu.MainView))
            {
                RecursiveMenu(menu.Parent_id);
            }
        }

        private void SelectItemExecute(string mainItemView)
        {
            if (MainView != mainItemView) { return; }

            // Recomputes the count and the check-all state after a single row toggles. An empty
            // list gives 0 and check-all off.
            SelectCount = Fps.Count(i => i.IsSelected == true);
            if (SelectCount == 0)
            {
                IsAllSelected = false;
            }
            else
            {
                // Check-all is turned on only when no row is left unchecked; the first unchecked
                // row ends the scan.
                foreach (var i in Fps)
                {
                    if (!i.IsSelected)
                    {
                        IsAllSelected = false;
                        return;
                    }
                }
                IsAllSelected = true;
            }
        }
        private void SelectAllItemExecute()
        {
            // IsAllSelected already holds the new checkbox value when this runs. Example: three
            // rows with row 2 checked; turning check-all on stores {2} and checks all three,
            // giving a count of 3.
            if (IsAllSelected)
            {
                OldSelected.Clear();
                foreach (var b in Fps)
                {
                    if (b.IsSelected && !OldSelected.ContainsKey(b.data.GetId))
                    {
                        OldSelected.Add(b.data.GetId, b.IsSelected);
                    }
                    b.IsSelected = IsAllSelected;
                }
            }
            else if (!IsAllSelected)
            {
                // Continuing the example, turning check-all off unchecks rows 1 and 3 but leaves
                // row 2 checked, so the count becomes 1.
                foreach (var b in Fps)
                {
                    if (!OldSelected.ContainsKey(b.data.GetId))
                    {
                        b.IsSelected = IsAllSelected;
                    }
                }
            }
            SelectCount = Fps.Count(i => i.IsSelected == true);
        }
        /// <summary>
        /// Unchecks every row unconditionally. OldSelected is left as it is, and the next
        /// check-all-on clears it before use.
        /// </summary>
        private void SelectAllNotItemExecute()
        {
            foreach (var b in Fps)
            {
                b.IsSelected = false;
            }
            IsAllSelected = false;
            SelectCount = Fps.Count(i => i.IsSelected == true);
        }
    }
}
