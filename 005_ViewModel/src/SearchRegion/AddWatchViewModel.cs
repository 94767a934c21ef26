/*
 * Provides a search box over the table pages the user may open. The constructor stores the
 * authorized "table" menus that have a non-blank TableComment in the shared TableMenus, sorts them
 * by Name, and uses their names as the suggestion list. Each time KeyWord is set, the value is
 * copied to SearchKeyWord and a search runs at once. A keyword matching a known name switches to
 * "SouSuoYeView" and sends the keyword on. Any other keyword shows a message box.
 */
using ChartControls;
using Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

namespace ViewModel.SearchRegion
{
    /// <summary>
    /// 添加快捷页
    /// </summary>
    [Export(typeof(AddWatchViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AddWatchViewModel : CustomViewModelAction
    {
        [ImportingConstructor]
        public AddWatchViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            if (regionManager == null)
                throw new ArgumentNullException("regionManager");
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");
            // 表格的全部菜单
            _InitLoginDatabaseObjects.TableMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.SortType == "table" && _InitLoginDatabaseObjects.Auths.Contains(w.GetId) && !StringHelper.IsNullOrWhiteSpace(w.TableComment)).Distinct().ToList();
            // When no menu qualifies, tableMenus stays null and listPreviousItems stays empty, so
            // every search reports that the keyword does not exist.
            if (_InitLoginDatabaseObjects.TableMenus.Count() > 0)
            {
                tableMenus = new SortableObservableCollection<DatabaseObject_Menu>(_InitLoginDatabaseObjects.TableMenus);
                tableMenus.Sort(s => s.Name);
                // The suggestions are taken after sorting, so they appear in Name order.
                listPreviousItems = tableMenus.Select(s => s.Name).ToList();
            }

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
        }
        /// <summary>
        /// 搜集到的菜单的Name
        /// </summary>
        SortableObservableCollection<DatabaseObject_Menu> tableMenus;
        /// <summary>
        /// 搜索的内容
        /// </summary>
        private string section;
        public string Section
        {
            get { return section; }
            set
            {
                if (section != value)
                {
                    section = value;
                    RaisePropertyChanged(() => Section);
                }
            }
        }
        /// <summary>
        /// 输入框的数据源
        /// </summary>
        List<string> listPreviousItems = new List<string>();
        public List<string> ListPreviousItems
        {

            get { return listPreviousItems; }
            set
            {
                if (listPreviousItems != value)
                {
                    listPreviousItems = value;
                    RaisePropertyChanged(() => ListPreviousItems);
                }
            }
        }
        /// <summary>
        /// 搜索的值
        /// </summary>
        string keyWord;
        public string KeyWord
        {
            get { return keyWord; }
            set
            {
                // There is no equality guard here. Setting the same keyword again still stores it,
                // raises PropertyChanged and runs the search.
                keyWord = value;
                _InitLoginDatabaseObjects.SearchKeyWord = keyWord;
                RaisePropertyChanged(() => KeyWord);
                OnSearchExecuted();
            }
        }
        /// <summary>
        /// 搜索方法  
        /// 如果存在, 向监听的类发送信息
        /// </summary>
        private void OnSearchExecuted()
        {
            // The match is an exact, case-sensitive List.Contains against menu names. A partial
            // name or a blank keyword falls through to the message box.
            if (listPreviousItems.Contains(_InitLoginDatabaseObjects.SearchKeyWord))
            {
                // The main view is switched to the search page before the keyword is published, so
                // the page is selected before the keyword event goes out.
                _eventAggregator.GetEvent<MainViewSelectedEvent>().Publish("SouSuoYeView");
                _eventAggregator.GetEvent<MainSouSuoYeViewEvent>().Publish(_InitLoginDatabaseObjects.SearchKeyWord);
            }
            else
            {
                MessageBox.Show(_InitLoginDatabaseObjects.SearchKeyWord + " 不存在");
            }
        }
    }
}
