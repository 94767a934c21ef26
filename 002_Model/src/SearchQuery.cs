/*
 * Holds the state of a paged search over one table and turns it into rows of
 * FormProcessor_SearchItem. The constructor takes the table's column list, pulls out the first
 * column as the sort key and, when the menu has a MainView, removes the column commented
 * "MainView". GetListStu fills the limit and order entries of options, asks DatabaseObject to
 * build and run the query, and copies the selected columns into each item's profile. Static lists
 * and maps of column comments sit alongside for callers that decide how columns are shown.
 */
using ChartControls;
using Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Model.DatabaseObjects;
using Model.Profiles;
using System;
using System.Linq;
using System.Collections.Generic;


namespace Model
{
    public class SearchQuery : NotificationObject
    {
        private bool isExistMainView;
        /// <summary>
        /// Replaced in the constructor by the first entry of the table's column list. GetListStu
        /// reads its ColumnName both for sorting and when building the query.
        /// </summary>
        public DatabaseObject_TableColumnInfo firstColumnInfo = new DatabaseObject_TableColumnInfo();

        /// <summary>
        /// Clause parts keyed by name and passed to DatabaseObject._GetBaseQueryString. GetListStu
        /// overwrites limit and order on every call; select and where are left to other code.
        /// </summary>
        public Dictionary<String, List<String>> options = new Dictionary<string, List<string>>() {
            { "select", new List<String>() },
            { "where", new List<String>() },
            { "limit", new List<String>() },
            { "order", new List<String>() }
        };
        private Model.DatabaseObjects.DatabaseObject_Menu tableMenu;
        private SortableObservableCollection<QueryWhereItem> queryWhereItems;
        public DatabaseObject_TableInfo tableInfo = new DatabaseObject_TableInfo();

        public bool IsExistMainView { 
            get { return isExistMainView; } 
            set 
            {
                isExistMainView = value;
                this.RaisePropertyChanged(() => this.IsExistMainView);
            }
        }
        private String order = "ASC";
        public String Order
        {
            get { return order; }
            set
            {
                order = value;
                this.RaisePropertyChanged(() => this.Order);
            }
        }
        /// <summary>
        /// Assigning a new dictionary raises a notification. Changing its entries does not.
        /// </summary>
        private Dictionary<String,String> profileFields = new Dictionary<string, string>() ;
        public Dictionary<String, String> ProfileFields
        {
            get { return profileFields; }
            set
            {
                profileFields = value;
                this.RaisePropertyChanged(() => this.ProfileFields);
            }
        }
        /// <summary>
        /// Maps a result column key to the profile field name it is stored under. GetListStu uses
        /// the keys to read rows and the values to name profile fields.
        /// </summary>
        private Dictionary<string, string> multiSelects = new Dictionary<string, string>();
        public Dictionary<string, string> MultiSelects
        {
            get { return multiSelects; }
            set
            {
                if(multiSelects != value)
                {
                    multiSelects = value;
                    this.RaisePropertyChanged(() => this.MultiSelects);
                }
            }
        }
        public Model.DatabaseObjects.DatabaseObject_Menu TableMenu
        {
            get { return tableMenu; }
            set
            {
                tableMenu = value;
                this.RaisePropertyChanged(() => this.TableMenu);
            }
        }
        public SortableObservableCollection<QueryWhereItem> QueryWhereItems
        {
            get { return queryWhereItems; }
            set
            {
                queryWhereItems = value;
                this.RaisePropertyChanged(() => this.QueryWhereItems);
            }
        }

        /// <summary>
        /// This changes the caller's TableColumnInfos list, which must not be null: the first
        /// column is removed and kept as the sort key. isExist runs last because it reads both
        /// tableMenu and tableInfo, which are assigned just before.
        /// </summary>
        public SearchQuery(Model.DatabaseObjects.DatabaseObject_Menu tableMenu, DatabaseObject_TableInfo tableInfo) {
            this.firstColumnInfo = tableInfo.TableColumnInfos.FirstOrDefault();
            tableInfo.TableColumnInfos.Remove(firstColumnInfo);
            this.tableMenu = tableMenu;
            this.tableInfo = tableInfo;
            queryWhereItems = new SortableObservableCollection<QueryWhereItem>();
            this.isExistMainView = isExist();
        }

        /// <summary>
        /// False when the menu has no MainView. Otherwise the first column whose comment is exactly
        /// "MainView" is removed from the list and true is returned, so a second call returns false
        /// unless another such column remains.
        /// </summary>
        public bool isExist()
        {
            if (StringHelper.IsNullOrWhiteSpace(tableMenu.MainView))
            {
                return false;
            }
            var list = tableInfo.TableColumnInfos.Where(w => w.ColumnComment == "MainView").ToList();
            if (list.Count > 0)
            {
                DatabaseObject_TableColumnInfo hasColumnName = list.FirstOrDefault();
                tableInfo.TableColumnInfos.Remove(hasColumnName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// startNum and count are passed as the limit entry, and the order entry sorts by the first
        /// column in the current Order.
        /// </summary>
        public SortableObservableCollection<FormProcessor_SearchItem> GetListStu(long startNum, long count)
        {
            var orderedAdmins = new SortableObservableCollection<FormProcessor_SearchItem>();
            options["limit"] = new List<string> { startNum.ToString(), count.ToString() };
            options["order"] = new List<string> { firstColumnInfo.ColumnName + " " + Order };

            String sql = DatabaseObject._GetBaseQueryString(options, tableInfo.TableName, firstColumnInfo.ColumnName);
            List<Dictionary<String, String>> TableItems = DatabaseObject.GetSqlData(Settings.DesktopDbName, tableInfo.TableName, sql);
            if (TableItems.Count > 0)
            {
                // Row numbers start one past startNum. For example, startNum 20 with three rows
                // gives Search_id values 21, 22 and 23.
                startNum++;
                for (int i = 0; i < TableItems.Count; i++)
                {
                    // Each item's profile is created with search_id 1 and the multiSelects values
                    // as its field names. Only Search_id below receives the running number.
                    var obj = new FormProcessor_SearchItem(TableMenu, 1, multiSelects.Values.ToList());
                    foreach (var item in multiSelects)
                    {
                        // The Dictionary indexer throws KeyNotFoundException if a row lacks a
                        // column named in multiSelects.
                        obj.Profile[item.Value] = TableItems[i][item.Key];
                    }

                    obj.Search_id = startNum++;
                    orderedAdmins.Add(obj);
                }
            }

            return orderedAdmins;
        }

        /// <summary>
        /// Computed once when the type is first used: the menus whose Parent_id equals the agency
        /// id and whose Name is not blank. It is declared before MenuComments because static
        /// initializers run in textual order, and moving it below would leave those entries null.
        /// </summary>
        private static List<DatabaseObject_Menu> divisionMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.Agency.GetId
            && !StringHelper.IsNullOrWhiteSpace(w.Name))
            .ToList();

        //要移除的字段注释
        public static List<String> RemoveComments = new List<String>() {
                "主表ID","用户ID","考评人ID","完成负责人ID","班组长ID","部门负责人ID","被处罚人ID","被奖励人ID","检查人ID",
                "接收人ID","审批人ID","执行人ID","负责人ID","技术部门负责人ID","计划部门负责人ID","人事部门负责人ID",
                "被处罚负责人ID","承办部门负责人ID","审批部门负责人ID","机构ID","被处罚机构ID","被奖励机构ID","一级部门ID",
                "二级部门ID","被处罚二级部门ID","被奖励二级部门ID","所属二级部门ID","班组ID","级别分类ID",
                "菜单权限ID","角色分类ID","被处罚角色分类ID","被奖励角色分类ID","设备ID","设备模版ID","台账模版ID",
                "重要级别ID","紧急级别ID","文档分类ID","MENUID","最后保存页","创建时间","更新时间","最后保存页"
            };
       /// <summary>
       /// Maps a column comment to the menus to offer for that column. The four department-style
       /// entries share the same divisionMenus list instance, and "MainView" maps to null.
       /// </summary>
       public static Dictionary<String,List<DatabaseObject_Menu>> MenuComments = new Dictionary<string, List<DatabaseObject_Menu>>()
       {
           { "被处罚一级部门ID",divisionMenus },
           { "被奖励一级部门ID",divisionMenus },
           { "所属一级部门ID",divisionMenus },
           { "接收部门ID",divisionMenus },
           { "MainView",null }
       };
        
        /// <summary>
        /// DuserComments and DeviceComments start empty, so lookups in them find nothing until
        /// entries are added.
        /// </summary>
        public static List<String> DuserComments = new List<String>() { };
        public static List<String> DeviceComments = new List<String>() { };
    }
}
