/*
 * Backs a main-region screen that lists DatabaseObject_Duser records with checkbox selection and
 * bulk delete. The constructor finds the menu entry whose MainView equals this view's MainView,
 * uses it for HeaderInfo and a breadcrumb in HeaderInfoNote, and subscribes GetPosts to
 * MainViewEvent on the UI thread. GetPosts, reached from that event or from RefreshCommand,
 * reloads Dusers and clears every selection; the Dusers setter then recomputes SelectCount and
 * IsAllSelected. The selection commands and the delete command all work on the IsSelected flag of
 * the items in Dusers, and SelectCount is recounted after each change so the delete prompt shows
 * the current number.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using ViewModel._Controllers;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// The Shared creation policy makes the MEF container hand out a single instance, so the
    /// selection state and the event subscription last as long as that instance.
    /// </summary>
    [Export(typeof(WeiHuYongHuViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class WeiHuYongHuViewModel : CustomViewModelAction, Infrastructure.Interfaces.IMainsViewModel
    {
        readonly ICommand deleteCommand;
        private long selectCount;
        private bool isAllSelected;
        private DatabaseObject_Duser selectedDuser;
        private ICollection<DatabaseObject_Duser> dusers;

        private string headerInfo;
        /// <summary>
        /// Ids of items that were already selected when select-all was last switched on; switching
        /// select-all off deselects only items whose id is absent here. It is cleared only at the
        /// start of the next select-all, so its contents survive a reload.
        /// </summary>
        IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();
        /// <summary>
        /// The constructor builds the breadcrumb straight into this field, so no HeaderInfoNote
        /// change notification is raised during construction.
        /// </summary>
        string headerInfoNote = "";
        [ImportingConstructor]
        public WeiHuYongHuViewModel(
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IDetailsController detailsController
            )
        {
            init();
            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            if (detailsController == null)
            {
                throw new ArgumentNullException("detailsController");
            }

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this.SelectItemCommand = new DelegateCommand(SelectItemExecute);
            this.SelectAllItemCommand = new DelegateCommand(SelectAllItemExecute);
            this.SelectAllNotItemCommand = new DelegateCommand(SelectAllNotItemExecute);

            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);
            RefreshCommand = new DelegateCommand(OnOpen);
            AddCommand = detailsController.AddCommand;
            EditCommand = detailsController.EditCommand;
            deleteCommand = new DelegateCommand(OnDeleteExecuted);

            // Picks the menu entry whose MainView matches this view's MainView
            // ("WeiHuYongHuView"); the header and breadcrumb are set only when that entry is
            // saved.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                headerInfoNote = HeaderInfo;

                // Starts the breadcrumb walk at the parent, since the current menu name is already
                // in headerInfoNote.
                RecursiveMenu(Menu.Parent_id);

            }
            // Every view's MainViewEvent reaches this handler; GetPosts ignores events meant for
            // other views.
            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetPosts, ThreadOption.UIThread);
        }

        private void OnOpen()
        {
            GetPosts(MainView);
        }

        private void RecursiveMenu(long parent_id)
        {
            var menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            // The parent name is prepended before the check, so the first ancestor that has a
            // MainView is still shown and the walk stops after it. Example: "Users" under "System"
            // (blank MainView) gives "System » Users", then the walk continues from "System"'s
            // parent.
            headerInfoNote = menu.Name + " » " + headerInfoNote;
            if (menu.isSaved() && Infrastructure.StringHelper.IsNullOrWhiteSpace(menu.MainView))
            {
                RecursiveMenu(menu.Parent_id);
            }
        }

        private void GetPosts(string mainItemView)
        {
            if (mainItemView != this.MainView)
            {
                return;
            }
            // Assigning the new collection goes through the Dusers setter, which raises its change
            // notification and recounts the selection.
            Dusers = DatabaseObject_Duser.GetDusersForSql(new List<string>());
            // Clears every IsSelected flag on the reloaded list and resets SelectCount to 0.
            SelectAllNotItemExecute();
        }
        void OnDeleteExecuted()
        {
            // Holds the result of the last delete attempted; it stays false when nothing is
            // selected, so that case shows the failure message.
            bool DeleteState = false;
            if (Infrastructure.ShowMessageHeader.ShowMessage("你确定要删除 " + SelectCount + " 条记录？", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true) == MessageBoxResult.OK)
            {
                foreach (var item in Dusers)
                {
                    if (item.IsSelected)
                    {

                        // Items are deleted one at a time in collection order; the loop stops at
                        // the first failed delete, and items deleted before it are not restored.
                        DeleteState = item.delete(true);
                        if (!DeleteState)
                        {
                            break;
                        }
                    }
                }
                // The list is reloaded only when every attempted delete succeeded.
                if (DeleteState)
                {
                    GetPosts(MainView);
                    Infrastructure.ShowMessageHeader.ShowMessage("提交成功", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                }
                else
                {
                    Infrastructure.ShowMessageHeader.ShowMessage("提交有误", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                }
            }
            else
            {
                Infrastructure.ShowMessageHeader.ShowMessage("请选中项目", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
            }

        }

        public string DetailViewName
        {
            get { return "AsUserView"; }
        }

        public string DetailViewModelName
        {
            get { return "AsUserViewModel"; }
        }


        /// <summary>
        /// 选中某一项
        /// </summary>
        void SelectItemExecute()
        {
            // Recounts the selection and sets IsAllSelected to true only when the list is
            // non-empty and every item is selected. Example: with 3 items and 2 selected,
            // SelectCount is 2 and the loop finds the unselected one, so IsAllSelected is false;
            // an empty list gives 0 and false.
            SelectCount = Dusers.Count(i => i.IsSelected);
            if (SelectCount == 0)
            {
                IsAllSelected = false;
                return;
            }
            foreach (var preRegimen in Dusers)
            {
                if (!preRegimen.IsSelected)
                {
                    IsAllSelected = false;
                    return;
                }
            }
            IsAllSelected = true;
        }

        /// <summary>
        /// 选中所有的
        /// </summary>
        void SelectAllItemExecute()
        {
            // IsAllSelected is read as already switched to its new value. Switching on remembers
            // which items were selected before selecting all; switching off undoes that by
            // clearing only the items that were not remembered.
            if (IsAllSelected)
            {
                OldSelected.Clear();
                foreach (var preRegimen in Dusers)
                {
                    if (preRegimen.IsSelected)
                    {
                        // The ContainsKey check keeps a repeated id from throwing on Add.
                        if (!OldSelected.ContainsKey(preRegimen.GetId))
                        {
                            OldSelected.Add(preRegimen.GetId, preRegimen.IsSelected);
                        }
                    }
                    preRegimen.IsSelected = true;
                }
            }
            else if (!IsAllSelected)
            {
                // Example: A selected, B and C not; switching on stores A and selects all three;
                // switching off clears B and C and leaves A selected, so SelectCount becomes 1.
                foreach (var preRegimen in Dusers)
                {
                    if (!OldSelected.ContainsKey(preRegimen.GetId))
                    {
                        preRegimen.IsSelected = false;
                    }
                }
            }
            SelectCount = Dusers.Count(i => i.IsSelected);
        }
        /// <summary>
        /// 取消所有选中
        /// </summary>
        void SelectAllNotItemExecute()
        {
            foreach (var preRegimen in Dusers)
            {
                preRegimen.IsSelected = false;
            }
            IsAllSelected = false;
            SelectCount = Dusers.Count(i => i.IsSelected);
        }
        public long SelectCount
        {
            get { return selectCount; }
            // The change notification is raised on every set, even when the value is unchanged.
            set { selectCount = value; RaisePropertyChanged(() => SelectCount); }
        }
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set { isAllSelected = value; RaisePropertyChanged(() => IsAllSelected); }
        }


        public DatabaseObject_Duser SelectedDuser
        {
            get
            {
                return selectedDuser;
            }
            set
            {
                if (selectedDuser != value)
                {
                    selectedDuser = value;
                    RaisePropertyChanged(() => SelectedDuser);
                }
            }
        }
        public ICollection<DatabaseObject_Duser> Dusers
        {
            get { return dusers; }
            set
            {
                if (dusers != value)
                {
                    dusers = value;
                    RaisePropertyChanged(() => Dusers);
                    // Keeps SelectCount and IsAllSelected in step with whatever collection was
                    // just assigned.
                    SelectItemExecute();
                }
            }
        }

        /// <summary> 关闭指定tab </summary>
        public ICommand MainItemCloseCommand { get; private set; }

        public ICommand RefreshCommand { get; private set; }



        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand AnnexCommand { get; private set; }
        public ICommand PrintCommand { get; private set; }

        public ICommand DeleteCommand
        {
            get { return deleteCommand; }
        }

        public ICommand DetailedCommand { get; private set; }

        /// <summary>
        /// 选中某一项
        /// </summary>
        public ICommand SelectItemCommand { get; private set; }
        /// <summary>
        /// 选中所有的
        /// </summary>
        public ICommand SelectAllItemCommand { get; private set; }
        /// <summary>
        /// 取消所有选中
        /// </summary>
        public ICommand SelectAllNotItemCommand { get; private set; }
        public ICommand NextCommand { get; private set; }

        public ICommand LastCommand { get; private set; }

        public ICommand FirstCommand { get; private set; }

        public ICommand PrevCommand { get; private set; }

        public ICommand PageCountCommand { get; private set; }

        public ICommand PlusCommand { get; private set; }

        public ICommand ReduceCommand { get; private set; }

        /// <summary>
        /// 头部项目名
        /// </summary>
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

        /// <summary>
        /// This constant is both the key for the menu lookup and the filter for MainViewEvent
        /// payloads in GetPosts.
        /// </summary>
        public string MainView
        {
            get { return "WeiHuYongHuView"; }
        }
    }
}
