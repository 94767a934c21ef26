/*
 * Backs a main-region screen whose code shown here sets up its header text, a close command and a
 * refresh command. The constructor finds the menu entry whose MainView equals this view's MainView
 * ("XiuGaiKouLingView"), puts its name in HeaderInfo and walks up the menu parents to build a
 * breadcrumb in HeaderInfoNote, then subscribes GetPosts to MainViewEvent on the UI thread.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ViewModel._Controllers;

namespace ViewModel.MainRegion


{
    [Export(typeof(XiuGaiKouLingViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]

    public class XiuGaiKouLingViewModel : CustomViewModelAction, Infrastructure.Interfaces.IMainsViewModel
    {

        string headerInfo;

        /// <summary>
        /// Starts empty and is filled by the constructor through the field, so no HeaderInfoNote
        /// change notification is raised during construction.
        /// </summary>
        string headerInfoNote = "";
        [ImportingConstructor]
        public XiuGaiKouLingViewModel(
            IRegionManager regionManager,
            IEventAggregator eventAggregator

            )
        {

            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);
            RefreshCommand = new DelegateCommand(OnOpen);
            // The header is set only when the matching menu entry is saved; otherwise HeaderInfo
            // stays null and HeaderInfoNote stays empty.
            Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());
            if (Menu.isSaved())
            {
                HeaderInfo = Menu.Name;
                headerInfoNote = HeaderInfo;
                // Starts the walk at the parent because the menu's own name is already in
                // headerInfoNote.
                RecursiveMenu(Menu.Parent_id);

            }
            _eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetPosts, ThreadOption.UIThread);
        }
        private void OnOpen()
        {
            GetPosts(MainView);
        }
        private void GetPosts(string mainItemView)
        {
        }
        private void RecursiveMenu(long parent_id)
        {
            var menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
            // Each parent name is prepended before the check, so the first ancestor with a
            // MainView is included and the walk ends there. Example: "Password" under "Settings"
            // with a blank MainView yields "Settings » Password", and the walk continues from
            // Settings' parent.
            headerInfoNote = menu.Name + " » " + headerInfoNote;
            if (menu.isSaved() && Infrastructure.StringHelper.IsNullOrWhiteSpace(menu.MainView))
            {
                RecursiveMenu(menu.Parent_id);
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
        public ICommand DeleteCommand { get; private set; }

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
        /// Used as the key for the menu lookup in the constructor and as the view name
        /// RefreshCommand passes to GetPosts.
        /// </summary>
        public string MainView
        {
            get { return "XiuGaiKouLingView"; }
        }
    }
}
