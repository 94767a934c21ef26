/*
 * Backs a paged list view of one published-content menu, either the "通知" menu or the "文档" menu,
 * filtered by keyword and division. The constructor builds the division choices and commands, then
 * calls GetPosts. GetPosts turns the filters into SQL where-clauses held in options_w, stores the
 * matching row count and resets to page one through SetPosts. GetListStu fetches one page through
 * DatabaseObject and maps the rows into PublishSharedQingDan items. The First, Prev, Next and Last
 * commands move the CurrentStart..CurrentEnd window and reuse the same stored clauses. Bindable
 * properties raise change notifications only when their value actually changes.
 */
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ViewModel.Handlers
{
    /// <summary>
    /// Inherits RaisePropertyChanged from Prism's NotificationObject, which every property setter
    /// below uses.
    /// </summary>
    public class PublishShared : NotificationObject
    {
        #region Varaibles 字段

        /// <summary>
        /// Each paging command is created once in the constructor and exposed read-only through the
        /// matching ICommand property.
        /// </summary>
        private readonly ICommand firstCommand;
        private readonly ICommand prevCommand;
        private readonly ICommand nextCommand;
        private readonly ICommand lastCommand;
        private readonly ICommand pageCountCommand;

        /// <summary>
        /// The where-clauses from the last GetPosts run. GetListStu reads them for every page, so
        /// paging keeps the filters that were in force at the last refresh.
        /// </summary>
        private List<string> options_w = new List<string>();

        /// <summary>
        /// Replaced as a whole on each page load rather than edited in place, so the view gets one
        /// Datas change notification per page.
        /// </summary>
        private ObservableCollection<PublishSharedQingDan> datas = new ObservableCollection<PublishSharedQingDan>();

        private string imagePath;
        private string keyword;

        /// <summary>
        /// The division choices offered to the view, with the "所有部门" placeholder first.
        /// </summary>
        private List<DatabaseObject_Menu> divisionMenus;
        /// <summary>
        /// The selected division. Its Name is compared with "所有部门" to decide whether a division
        /// filter is added.
        /// </summary>
        private DatabaseObject_Menu divisionMenu;

        private DatabaseObject_Menu publishSharedMenu;
        
        /// <summary>
        /// Rows per page. It must stay positive, because SetPosts divides by it and a zero would
        /// throw DivideByZeroException.
        /// </summary>
        private long pageCount = 25;
        private long totalPage;
        private long currentPage;
        /// <summary>
        /// CurrentStart and CurrentEnd are 1-based, inclusive row positions of the shown page
        /// within TaskCount. For example, page 2 at 25 per page is 26..50.
        /// </summary>
        private long currentStart;
        private long currentEnd;
        /// <summary>
        /// Total rows matching the current filters, as counted by GetPosts.
        /// </summary>
        private long taskCount;

        #endregion Varaibles

        #region Constructors  方法
        /// <summary>
        /// 初始化收发文
        /// </summary>
        public PublishShared(DatabaseObject_Menu publishSharedMenu)
        {
            this.publishSharedMenu = publishSharedMenu;
            // Builds a relative image path by appending the menu's Directions value.
            imagePath = "../../../../Startup/Images/" + this.publishSharedMenu.Directions;

            divisionMenus = new List<DatabaseObject_Menu>();

            // A placeholder menu with no database row behind it. Selecting it means no division
            // filter is applied.
            divisionMenu = new DatabaseObject_Menu();
            divisionMenu.Name = "所有部门";

            divisionMenus.Add(divisionMenu);

            // Adds the menus whose parent is the logged-in agency and whose names are not blank,
            // after the placeholder.
            divisionMenus.AddRange(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.Agency.GetId && !StringHelper.IsNullOrWhiteSpace(w.Name)).ToList());

            this.firstCommand = new DelegateCommand(this.First);
            this.prevCommand = new DelegateCommand(this.Prev);
            this.nextCommand = new DelegateCommand(this.Next);
            this.lastCommand = new DelegateCommand(this.Last);
            // Takes the command parameter as object, so the view can pass the chosen page size in
            // any form that Convert.ToInt32 accepts.
            this.pageCountCommand = new DelegateCommand<object>(this.CurrentCount);
            this.RefreshCommand = new DelegateCommand(this.GetPosts);

            // Runs after the commands are wired, so the first page is loaded as soon as the object
            // is built.
            GetPosts();
        }

        /// <summary>
        /// 初始化函数
        /// </summary>
        private void GetPosts()
        {
            // The constructor always adds the placeholder, so this check only fails if
            // DivisionMenus has been replaced by an empty list.
            if (this.divisionMenus.Count > 0)
            {
                // Starts a fresh clause list, so clauses from an earlier search never accumulate.
                options_w = new List<string>();

                switch (this.publishSharedMenu.Name)
                {
                    case "通知":
                        // The "通知" query always limits rows to status 'L'. The "文档" branch has no
                        // such clause.
                        options_w.Add("task_tongzhi.status = 'L'");

                        if (!StringHelper.IsNullOrWhiteSpace(this.Keyword))
                        {
                            // Wraps the escaped keyword in % signs so the title matches it
                            // anywhere in the string.
                            options_w.Add("task_tongzhi.title LIKE '%" + EscapeSql(this.Keyword) + "%'");
                        }
                        // The division id is concatenated as a number, so it needs no escaping.
                        if (this.DivisionMenu.Name != "所有部门")
                            options_w.Add("task_tongzhi.division_id=" + this.DivisionMenu.GetId.ToString());

                        // Counts with the same clauses GetListStu will use later, so TotalPage
                        // agrees with the rows that can actually be fetched.
                        TaskCount = DatabaseObject_TaskTongZhi.GetPostsCount(new Dictionary<string, List<string>>() { { "where", options_w } });

                        SetPosts();

                        break;
                    // Document rows are filtered by keyword and division only.
                    case "文档":
                        if (!StringHelper.IsNullOrWhiteSpace(this.Keyword))
                        {
                            options_w.Add("data_wendang.title LIKE '%" + EscapeSql(this.Keyword) + "%'");
                        }
                        if (this.DivisionMenu.Name != "所有部门")
                            options_w.Add("data_wendang.division_id=" + this.DivisionMenu.GetId.ToString());

                        TaskCount = DatabaseObject_DataWenDang.GetPostsCount(new Dictionary<string, List<string>>() { { "where", options_w } });

                        SetPosts();

                        break;
                    // Any other menu name leaves options_w empty and keeps the previous TaskCount
                    // and Datas.
                    default:
                        break;
                }            
            }
        }

        /// <summary>
        /// Doubles each backslash and each single quote so the keyword stays inside its quoted
        /// literal. For example, O'Neil\x becomes O''Neil\\x.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        private void SetPosts()
        {
            // Ceiling division. With 53 rows at 25 per page, 53/25 gives 2 and 2*25=50 is less
            // than 53, so there are 3 pages. With 50 rows there are exactly 2, and with 0 rows
            // there are 0.
            TotalPage = TaskCount / PageCount * PageCount < TaskCount ? TaskCount / PageCount + 1 : TaskCount / PageCount;
            CurrentPage = 1;

            CurrentStart = 1;
            // Caps the first page at the row count. With 10 rows the window is 1..10, and with 0
            // rows it is 1..0, which asks for zero rows.
            CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
            // Converts the 1-based inclusive window into a 0-based offset and a row count. For
            // example, 26..50 gives offset 25 and count 25.
            Datas = GetListStu(currentStart - 1, (currentEnd - currentStart) + 1);
        }

        public ObservableCollection<PublishSharedQingDan> GetListStu(long startNum, long count)
        {
            ObservableCollection<PublishSharedQingDan> datas = new ObservableCollection<PublishSharedQingDan>();
            // Limit values are passed as offset then count, in string form.
            List<string> options_l = new List<string>() { startNum.ToString(), count.ToString() };

            Dictionary<string, List<string>> options = new Dictionary<string, List<string>>();

            // Both branches rebuild these, so the default branch returns an empty collection
            // without running any query.
            string sqlstring = ""; List<Dictionary<string, string>> reader = new List<Dictionary<string, string>>();
            switch (this.publishSharedMenu.Name)
            {
                case "通知":
                    // Newest first by task_id, filtered by the shared options_w from the last
                    // GetPosts.
                    options = new Dictionary<string, List<string>>() { { "select", new List<string> { "task_id", "duser_id", "agency_id", "division_id", "ts_update", "status", "bianhao", "title", "submitdate" } }, { "where", options_w }, { "limit", options_l }, { "order", new List<string>() { "task_tongzhi.task_id DESC" } } };

                    sqlstring = DatabaseObject._GetBaseQueryString(options, "task_tongzhi", "task_id");
                    reader = DatabaseObject.GetSqlData(Settings.DesktopDbName, "task_tongzhi", sqlstring);
                    List<DatabaseObject_TaskTongZhi> taskTongZhis = new List<DatabaseObject_TaskTongZhi>();

                    if (reader.Count > 0)
                        for (int i = 0; i < reader.Count; i++)
                        {
                            DatabaseObject_TaskTongZhi tongZhi = new DatabaseObject_TaskTongZhi();

                            tongZhi.IsIndex = i + 1;
                            // Blank numeric columns become 0 instead of reaching long.Parse.
                            // Non-blank text that is not a number still throws FormatException.
                            tongZhi.TmpId = StringHelper.IsNullOrWhiteSpace(reader[i]["task_id"]) ? 0 : long.Parse(reader[i]["task_id"]);
                            tongZhi.Duser_id = StringHelper.IsNullOrWhiteSpace(reader[i]["duser_id"]) ? 0 : long.Parse(reader[i]["duser_id"]);
                            tongZhi.Agency_id = StringHelper.IsNullOrWhiteSpace(reader[i]["agency_id"]) ? 0 : long.Parse(reader[i]["agency_id"]);
                            tongZhi.Division_id = StringHelper.IsNullOrWhiteSpace(reader[i]["division_id"]) ? 0 : long.Parse(reader[i]["division_id"]);
                            // Convert.ToDateTime parses with the current culture and throws on
                            // text it cannot read.
                            tongZhi.Ts_update = Convert.ToDateTime(reader[i]["ts_update"]);
                            tongZhi.Status = reader[i]["status"];
                            // bianhao is parsed as int, unlike the id columns, which are parsed as
                            // long.
                            tongZhi.BianHao = StringHelper.IsNullOrWhiteSpace(reader[i]["bianhao"]) ? 0 : int.Parse(reader[i]["bianhao"]);
                            tongZhi.Title = reader[i]["title"];
                            tongZhi.Submitdate = Convert.ToDateTime(reader[i]["submitdate"]);

                            taskTongZhis.Add(tongZhi);
                        }

                    if (taskTongZhis.Count > 0)
                    {
                        foreach (var tz in taskTongZhis)
                        {
                            // Notices carry their number as text. DivisionName and FenLeiName are
                            // left empty.
                            PublishSharedQingDan publishSharedQingDan = new PublishSharedQingDan()
                            {
                                Index = tz.IsIndex,
                                Id = tz.GetId,
                                BianHao = "" + tz.BianHao.ToString(),
                                Title = tz.Title,
                                DivisionName = "",//此处无法获取事业单位职位名
                                PublishType = this.publishSharedMenu.Name,
                                Submitdate = tz.Submitdate,
                                FenLeiName = "",
                            };

                            datas.Add(publishSharedQingDan);
                        }
                    }
                    break;
                case "文档":
                    // No submitdate column is selected for documents. Their date comes from
                    // ts_update instead.
                    options = new Dictionary<string, List<string>>() { { "select", new List<string> { "id", "duser_id", "agency_id", "division_id", "ts_update", "status", "mainview","title", "wendangfenlei" } }, { "where", options_w }, { "limit", options_l }, { "order", new List<string>() { "data_wendang.id DESC" } } };

                    sqlstring = DatabaseObject._GetBaseQueryString(options, "data_wendang", "id");
                    reader = DatabaseObject.GetSqlData(Settings.DesktopDbName, "data_wendang", sqlstring);
                    List<DatabaseObject_DataWenDang> dataWenDangs = new List<DatabaseObject_DataWenDang>();

                    if (reader.Count > 0)
                        for (int i = 0; i < reader.Count; i++)
                        {
                            DatabaseObject_DataWenDang wenDang = new DatabaseObject_DataWenDang();

                            wenDang.IsIndex = i + 1;
                            wenDang.TmpId = StringHelper.IsNullOrWhiteSpace(reader[i]["id"]) ? 0 : long.Parse(reader[i]["id"]);
                            wenDang.Duser_id = StringHelper.IsNullOrWhiteSpace(reader[i]["duser_id"]) ? 0 : long.Parse(reader[i]["duser_id"]);
                            wenDang.Agency_id = StringHelper.IsNullOrWhiteSpace(reader[i]["agency_id"]) ? 0 : long.Parse(reader[i]["agency_id"]);
                            wenDang.Division_id = StringHelper.IsNullOrWhiteSpace(reader[i]["division_id"]) ? 0 : long.Parse(reader[i]["division_id"]);
                            wenDang.Ts_update = Convert.ToDateTime(reader[i]["ts_update"]);
                            wenDang.Status = reader[i]["status"];
                            wenDang.MainView = reader[i]["mainview"];
                            wenDang.Title = reader[i]["title"];
                            // The category id is used during mapping to look up the category
                            // menu's name.
                            wenDang.WenDangFenLei = StringHelper.IsNullOrWhiteSpace(reader[i]["wendangfenlei"]) ? 0 : long.Parse(reader[i]["wendangfenlei"]);

                            dataWenDangs.Add(wenDang);
                        }

                    if (dataWenDangs.Count > 0)
                    {
                        // Walks the list with an explicit enumerator. This is equivalent to
                        // foreach, and the enumerator is disposed at the end.
                        using (List<DatabaseObject_DataWenDang>.Enumerator iter = dataWenDangs.GetEnumerator())
                        {
                            while (iter.MoveNext())
                            {
                                DatabaseObject_DataWenDang wenDang = iter.Current;
                                // FenLeiName is the name of the menu that getOneMenu returns from
                                // the menus whose id equals the document's WenDangFenLei.
                                // Submitdate takes ts_update, and BianHao stays empty.
                                PublishSharedQingDan publishSharedQingDan = new PublishSharedQingDan()
                                {
                                    Index = wenDang.IsIndex,
                                    Id = wenDang.GetId,
                                    BianHao = "",
                                    Title = wenDang.Title,
                                    DivisionName = "",//此处无法获取事业单位职位名
                                    PublishType = this.publishSharedMenu.Name,
                                    Submitdate = wenDang.Ts_update,
                                    FenLeiName = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == wenDang.WenDangFenLei).ToList()).Name,
                                };

                                datas.Add(publishSharedQingDan);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            // Overwrites the per-page IsIndex numbering with absolute positions. With offset 50,
            // the three rows get 51, 52 and 53.
            startNum = startNum + 1;
            foreach (var qingdan in datas)
            {
                qingdan.Index = startNum++;
            }

            return datas;
        }

        #endregion Constructors

        #region Properties  属性

        /// <summary>
        /// Only assigned in the constructor here. It raises a change notification when set to a
        /// different path.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return this.imagePath;
            }
            set
            {
                if (this.imagePath != value)
                {
                    this.imagePath = value;
                    this.RaisePropertyChanged(() => this.ImagePath);
                }
            }
        }

        /// <summary>
        /// Setting this only stores the text. The filter takes effect on the next GetPosts, for
        /// example through RefreshCommand or a page-size change.
        /// </summary>
        public string Keyword
        {
            get
            {
                return this.keyword;
            }
            set
            {
                if (this.keyword != value)
                {
                    this.keyword = value;
                    this.RaisePropertyChanged(() => this.Keyword);
                }
            }
        }

        public List<DatabaseObject_Menu> DivisionMenus
        {
            get
            {
                return this.divisionMenus;
            }
            set
            {
                if (this.divisionMenus != value)
                {
                    this.divisionMenus = value;
                    this.RaisePropertyChanged(() => this.DivisionMenus);
                }
            }
        }

        /// <summary>
        /// As with Keyword, changing the selection does not requery until GetPosts runs again.
        /// </summary>
        public DatabaseObject_Menu DivisionMenu
        {
            get
            {
                return this.divisionMenu;
            }
            set
            {
                if (this.divisionMenu != value)
                {
                    this.divisionMenu = value;
                    this.RaisePropertyChanged(() => this.DivisionMenu);
                }
            }
        }

        public DatabaseObject_Menu PublishSharedMenu
        {
            get
            {
                return this.publishSharedMenu;
            }
            set
            {
                if (this.publishSharedMenu != value)
                {
                    this.publishSharedMenu = value;
                    this.RaisePropertyChanged(() => this.PublishSharedMenu);
                }
            }
        }

        /// <summary>
        /// Compared by reference, so assigning a new collection always notifies, even if its
        /// contents are the same.
        /// </summary>
        public ObservableCollection<PublishSharedQingDan> Datas
        {
            get
            {
                return this.datas;
            }

            set
            {
                if (this.datas != value)
                {
                    this.datas = value;
                    this.RaisePropertyChanged(() => this.Datas);
                }
            }
        }

        /// <summary>
        /// Setting this directly does not recompute TotalPage or the window. CurrentCount sets it
        /// and then calls GetPosts to do both.
        /// </summary>
        public long PageCount
        {
            get { return this.pageCount; }
            set
            {
                if (this.pageCount != value)
                {
                    this.pageCount = value;
                    this.RaisePropertyChanged(() => this.PageCount);
                }
            }
        }

        /// <summary>
        /// Derived in SetPosts from TaskCount and PageCount, and read by Next and Last.
        /// </summary>
        public long TotalPage
        {
            get { return this.totalPage; }
            set
            {
                if (this.totalPage != value)
                {
                    this.totalPage = value;
                    this.RaisePropertyChanged(() => this.TotalPage);
                }
            }
        }

        public long CurrentPage
        {
            get { return this.currentPage; }
            set
            {
                if (this.currentPage != value)
                {
                    this.currentPage = value;
                    this.RaisePropertyChanged(() => this.CurrentPage);
                }
            }
        }

        public long CurrentStart
        {
            get { return this.currentStart; }
            set
            {
                if (this.currentStart != value)
                {
                    this.currentStart = value;
                    this.RaisePropertyChanged(() => this.CurrentStart);
                }
            }
        }

        public long CurrentEnd
        {
            get { return this.currentEnd; }
            set
            {
                if (this.currentEnd != value)
                {
                    this.currentEnd = value;
                    this.RaisePropertyChanged(() => this.CurrentEnd);
                }
            }
        }

        public long TaskCount
        {
            get { return this.taskCount; }
            set
            {
                if (this.taskCount != value)
                {
                    this.taskCount = value;
                    this.RaisePropertyChanged(() => this.TaskCount);
                }
            }
        }

        /// <summary>    
        /// 下一页    
        /// </summary>    
        private void Next()
        {
            // Does nothing on the last page. The window for page n+1 starts at n*PageCount+1.
            if (this.CurrentPage < this.TotalPage)
            {
                // CurrentPage still holds the old page here. From page 1 at 25 per page, the new
                // start is 26.
                this.CurrentStart = this.CurrentPage * this.PageCount + 1;
                // Clamps the end to TaskCount on the final page. With 53 rows, moving from page 2
                // to page 3 gives 51..53.
                this.CurrentEnd = (this.CurrentStart + this.PageCount - 1 > this.TaskCount) ? this.TaskCount : (this.CurrentStart + PageCount - 1);
                this.CurrentPage++;

                // Uses the fields, which the property setters have already updated.
                this.Datas = GetListStu(currentStart - 1, (currentEnd - currentStart) + 1);
            }
        }

        /// <summary>    
        /// 最后一页   
        /// </summary>    
        private void Last()
        {
            // Jumps straight to TotalPage. With 0 rows that makes CurrentPage 0 and the window
            // 1..0, so zero rows are requested.
            this.CurrentPage = this.TotalPage;
            // With 53 rows at 25 per page, the last page is 3, so the start is 2*25+1=51 and the
            // end is 53.
            this.CurrentStart = this.TotalPage > 1 ? (CurrentPage - 1) * PageCount + 1 : 1;
            this.CurrentEnd = this.TaskCount;

            this.Datas = GetListStu(currentStart - 1, (currentEnd - currentStart) + 1);
        }

        /// <summary>    
        /// 上一页    
        /// </summary>    
        private void Prev()
        {
            // Does nothing on page one.
            if (this.CurrentPage > 1)
            {
                this.CurrentPage--;
                // The end must be taken from the old start before the start is overwritten. Moving
                // from 51..53 back to page 2 gives end 50, then start 26.
                this.CurrentEnd = this.CurrentStart - 1;
                this.CurrentStart = (CurrentPage - 1) * PageCount + 1;

                this.Datas = GetListStu(currentStart - 1, (currentEnd - currentStart) + 1);
            }
        }

        /// <summary>    
        /// 首页  
        /// </summary>    
        private void First()
        {
            // Same window as SetPosts, but it keeps the existing TaskCount and TotalPage instead
            // of recounting.
            this.CurrentPage = 1;
            this.CurrentStart = 1;
            this.CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;

            this.Datas = GetListStu(currentStart - 1, (currentEnd - currentStart) + 1);
        }

        /// <summary>    
        /// 每页显示多少条数据改变    
        /// </summary>    
        private void CurrentCount(object quantity)
        {
            // The parameter must convert to a positive integer. GetPosts then recounts and returns
            // to page one with the new size.
            this.PageCount = Convert.ToInt32(quantity);
            GetPosts();
        }

        /// <summary>
        /// The paging commands are exposed read-only for view binding. Each has no CanExecute
        /// check, so the bound methods themselves ignore moves past either end.
        /// </summary>
        public ICommand NextCommand//定义了一个跳转下一页的命令      
        {
            get
            {
                return this.nextCommand;
            }
        }
        public ICommand LastCommand//定义了一个末页的命令       
        {
            get
            {
                return this.lastCommand;
            }
        }
        public ICommand FirstCommand//定义了一个首页的命令     
        {
            get
            {
                return this.firstCommand;
            }
        }
        public ICommand PrevCommand//定义了一个上一页的命令       
        {
            get
            {
                return this.prevCommand;
            }
        }

        public ICommand PageCountCommand//定义页面变化的命令      
        {
            get
            {
                return this.pageCountCommand;
            }
        }
        /// <summary>
        /// Bound to GetPosts, so it reapplies the current Keyword and DivisionMenu and resets to
        /// page one.
        /// </summary>
        public ICommand RefreshCommand { get; private set; }
        #endregion Methods
    }

    /// <summary>
    /// Event data that carries a collection of DatabaseObject_TaskAnnex records in Annexs.
    /// </summary>
    public class AnnexEventArgs : System.EventArgs
    {
        public ICollection<DatabaseObject_TaskAnnex> Annexs { get; set; }
    }
}
