/*
 * Maps rows of the task_tongzhi table in the desktop database to DatabaseObject_TaskTongZhi
 * records, each carrying its attached DatabaseObject_TaskAnnex items. The constructor registers
 * every column with a type tag and a default string, and the typed properties convert those
 * strings to and from long, int, DateTime or string values. Annexes are loaded by postLoad after a
 * single-record load and per row in GetPosts. preDelete deletes them before the record itself is
 * removed. GetPostsForSql builds records straight from raw row dictionaries and leaves Annexs
 * empty.
 */
namespace Model.DatabaseObjects
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Linq;
    using Infrastructure;
    using Infrastructure.Attribute;
    using WcfClient;


    public class DatabaseObject_TaskTongZhi : DatabaseObject
    {
        public const string TABLE_NAME = "task_tongzhi";
        /// <summary>
        /// Key column passed to __construct and to every query helper; GetPostsForSql also reads
        /// each raw row's id from this column.
        /// </summary>
        private const string ID_FIELD = "task_id";

        /// <summary>
        /// Codes for the one-character status column; STATUS_SAVE matches the constructor default,
        /// and StatusBackground tests against STATUS_LIVE.
        /// </summary>
        public const string STATUS_SAVE = "S";
        public const string STATUS_LIVE = "L";


        /// <summary>
        /// A static initializer reads this once, when the class is first used; GetPostsForSql reads
        /// Settings.DesktopDbName directly instead.
        /// </summary>
        private static string CONNECTIONSTRING = Settings.DesktopDbName;
        /// <summary>
        /// Starts empty so Annexs is never null on a new record; postLoad and GetPosts replace the
        /// collection rather than filling it.
        /// </summary>
        private ObservableCollection<DatabaseObject_TaskAnnex> annexs = new ObservableCollection<DatabaseObject_TaskAnnex>();

        public DatabaseObject_TaskTongZhi()
        {
            // Called first, giving the instance its connection name, table and key column before
            // the columns are registered.
            this.__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            // Each add registers a column name, a type tag and a default string. Numeric and date
            // columns default to an empty string, which the Parse calls in the getters reject, so
            // reading Duser_id, Agency_id, Division_id, BianHao or Submitdate before a value is
            // set throws FormatException.
            this.add("duser_id", "long", "");
            this.add("agency_id", "long", "");
            this.add("division_id", "long", "");
            // New records get the current time as the creation stamp and DateHelper.MinValue as
            // the update stamp, both stored as yyyy-MM-dd HH:mm:ss text.
            this.add("ts_created", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
            this.add("ts_update", "datetime", DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
            // Same code as STATUS_SAVE, so a new record shows a red StatusBackground until its
            // status becomes STATUS_LIVE.
            this.add("status", "chr", "S");
            this.add("bianhao", "int", "");
            this.add("title", "text", "");
            this.add("content", "text", "");
            this.add("submitdate", "datetime", "");


        }



        [CnColumnNameAttribute("用户")]
        public long Duser_id
        {

            // Parses the stored text on every read; text that is not a whole number raises
            // FormatException.
            get { return long.Parse(this["duser_id"]); }
            // A long always formats as parsable text, so its decimal form is what gets stored; for
            // example, 42 is stored as "42".
            set { this["duser_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }
        [CnColumnNameAttribute("机构")]
        public long Agency_id
        {

            get { return long.Parse(this["agency_id"]); }
            set { this["agency_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }
        [CnColumnNameAttribute("一级部门")]
        public long Division_id
        {

            get { return long.Parse(this["division_id"]); }
            set { this["division_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }
        [CnColumnNameAttribute("创建时间")]
        public DateTime Ts_created
        {

            get { return DateTime.Parse(this["ts_created"]); }
            // Stored as yyyy-MM-dd HH:mm:ss text, so fractional seconds are dropped and the getter
            // reads back a value truncated to the whole second.
            set { this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }

        }
        [CnColumnNameAttribute("更新时间")]
        public DateTime Ts_update
        {

            get { return DateTime.Parse(this["ts_update"]); }
            set { this["ts_update"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }

        }
        [CnColumnNameAttribute("提交状态")]
        public string Status
        {

            // Stored and returned as given; nothing limits it to STATUS_SAVE or STATUS_LIVE.
            get { return this["status"]; }
            set { this["status"] = value; }

        }
        [CnColumnNameAttribute("编号")]
        public int BianHao
        {

            get { return int.Parse(this["bianhao"]); }
            set { this["bianhao"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0"; }

        }
        [CnColumnNameAttribute("标题")]
        public string Title
        {

            get { return this["title"]; }
            set { this["title"] = value; }

        }
        [CnColumnNameAttribute("内容")]
        public string Content
        {

            get { return this["content"]; }
            set { this["content"] = value; }

        }
        [CnColumnNameAttribute("经办人提交时间")]
        public DateTime Submitdate
        {

            get { return DateTime.Parse(this["submitdate"]); }
            set { this["submitdate"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }

        }




        protected override bool preInsert()
        {
            return true;
        }

        protected override bool preUpdate()
        {
            return true;
        }

        protected override bool postInsert()
        {
            return true;
        }

        protected override bool postUpdate()
        {
            return true;
        }

        protected override bool preDelete()
        {
            //删除附件
            foreach (var item in this.Annexs)
            {
                // Deletes each attached annex while this record still exists. Annexs holds only
                // what postLoad or GetPosts loaded, so a record whose annexes were never loaded
                // removes none here.
                item.delete(true);
            }

            // Returns true whatever the annex deletes did.
            return true;
        }


        public bool loadByTitle(string title)
        {
            // A null title throws here, before the blank check.
            string _title = title.Trim();
            // A blank or whitespace-only title returns false without running any query.
            if (StringHelper.IsNullOrWhiteSpace(_title))
            {
                return false;
            }
            //load
            var sql_where = string.Format("Select * from {0} where title = '{1}'", _table, _title.Replace("'", "''"));
            // Single quotes in the title were doubled before it went into the SQL text, so a title
            // a'b is matched as 'a''b'. The result of _load is returned unchanged.
            bool b = this._load(sql_where);

            return b;
        }


        protected override bool postLoad()
        {
            // Picks menus whose Name equals this instance's _fromMenuName and lets getOneMenu
            // choose one; its id narrows the annex query.
            var m = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where((w) => w.Name == _fromMenuName).ToList());
            // An annex belongs to this record when task_annexs.id equals this record's id and
            // task_annexs.menu_id equals that menu's id. Assigning through the Annexs setter
            // raises a change notification.
            this.Annexs = new ObservableCollection<DatabaseObject_TaskAnnex>(
                DatabaseObject_TaskAnnex.GetAnnexs(
                    new Dictionary<string, List<string>>
                    {
                        { "where", new List<string> { "task_annexs.id=" + this.GetId.ToString(), "task_annexs.menu_id=" + m.GetId.ToString() } }
                    }
                ).Values
            );
            return true;
        }

        public ObservableCollection<DatabaseObject_TaskAnnex> Annexs
        {
            get { return this.annexs; }
            set
            {
                this.annexs = value;
                // Tells bound views the whole collection was replaced; adds and removes on the
                // existing collection go through ObservableCollection's own events instead.
                this.RaisePropertyChanged(() => this.Annexs);
            }
        }




        public static long GetPostsCount(Dictionary<string, List<string>> options)
        {
            // Counts rows for the same options dictionary that GetPosts takes.
            return DatabaseObject._GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }

        public static Dictionary<long, DatabaseObject_TaskTongZhi> GetPosts(Dictionary<string, List<string>> options)
        {
            // When the caller gives no order, the default is added to the caller's own dictionary,
            // which then carries it into later calls. The default sorts task_id descending, then
            // agency_id and division_id ascending.
            if (!options.Keys.Contains("order"))
            {
                //添加默认排序
                options.Add("order", new List<string> { TABLE_NAME + ".task_id DESC,task_tongzhi.agency_id ASC,task_tongzhi.division_id ASC" });
            }

            var sqlitedatabases = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            var data = new Dictionary<long, DatabaseObject_TaskTongZhi>();
            // BuildMultiple receives the type's full name as a string and returns records keyed by
            // id, each cast back to this type.
            foreach (var item in DatabaseObject.BuildMultiple(typeof(DatabaseObject_TaskTongZhi).ToString(), sqlitedatabases))
            {
                data.Add(item.Key, (DatabaseObject_TaskTongZhi)item.Value);
            }
            if (data.Count == 0)
            {
                // Returning here skips the menu lookup when nothing matched.
                return new Dictionary<long, DatabaseObject_TaskTongZhi>();
            }
            // The menu is resolved once from the static FromMenuName rather than per record, then
            // reused for every row's annex query.
            var m = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where((w) => w.Name == FromMenuName).ToList());
            long i = 1;
            foreach (var item in data)
            {
                // Runs one annex query per returned row, so an n-row result costs n extra queries.
                data[item.Key].Annexs = new ObservableCollection<DatabaseObject_TaskAnnex>(
                    DatabaseObject_TaskAnnex.GetAnnexs(
                        new Dictionary<string, List<string>>
                        {
                        { "where", new List<string> { "task_annexs.id=" + item.Key.ToString(), "task_annexs.menu_id=" + m.GetId.ToString() } }
                        }
                    ).Values
                );
                // IsIndex numbers the rows from 1 in the dictionary's enumeration order, so three
                // rows get 1, 2 and 3.
                data[item.Key].IsIndex = i;
                i++;
            }
            return data;
        }

        public static Dictionary<long, DatabaseObject_TaskTongZhi> GetPostsForSql(List<string> options_w)
        {

            // Uses the caller's where clauses with the same fixed order as the default in
            // GetPosts.
            var sql = _GetBaseQueryString(
                   new Dictionary<string, List<string>> {
                    { "where", options_w },
                    { "order", new List<string> { TABLE_NAME + ".task_id DESC,task_tongzhi.agency_id ASC,task_tongzhi.division_id ASC" } }
                   },
                   TABLE_NAME, ID_FIELD);



            // Rows come back as dictionaries mapping column names to text.
            List<Dictionary<string, string>> sqldatas = GetSqlData(Settings.DesktopDbName, TABLE_NAME, sql);

            var data = new Dictionary<long, DatabaseObject_TaskTongZhi>();
            if (sqldatas.Count > 0)
            {
                for (int i = 0; i < sqldatas.Count; i++)
                {
                    DatabaseObject_TaskTongZhi o = new DatabaseObject_TaskTongZhi();
                    // IsIndex is the 1-based row position, so it follows the SQL order.
                    o.IsIndex = i + 1;
                    // Blank numeric columns become 0 instead of throwing; the id goes into TmpId.
                    o.TmpId = StringHelper.IsNullOrWhiteSpace(sqldatas[i][ID_FIELD]) ? 0L : long.Parse(sqldatas[i][ID_FIELD]);
                    o.Duser_id = StringHelper.IsNullOrWhiteSpace(sqldatas[i]["duser_id"]) ? 0L : long.Parse(sqldatas[i]["duser_id"]);
                    o.Agency_id = StringHelper.IsNullOrWhiteSpace(sqldatas[i]["agency_id"]) ? 0L : long.Parse(sqldatas[i]["agency_id"]);
                    o.Division_id = StringHelper.IsNullOrWhiteSpace(sqldatas[i]["division_id"]) ? 0L : long.Parse(sqldatas[i]["division_id"]);
                    // Convert.ToDateTime throws on an empty string, so every row needs both
                    // timestamp columns filled.
                    o.Ts_created = Convert.ToDateTime(sqldatas[i]["ts_created"]);
                    o.Ts_update = Convert.ToDateTime(sqldatas[i]["ts_update"]);
                    o.Status = sqldatas[i]["status"];
                    o.BianHao = StringHelper.IsNullOrWhiteSpace(sqldatas[i]["bianhao"]) ? 0 : int.Parse(sqldatas[i]["bianhao"]);
                    o.Title = sqldatas[i]["title"];
                    o.Content = sqldatas[i]["content"];
                    // Submitdate is set only when the column is filled; otherwise the record keeps
                    // the constructor's empty default, and its Submitdate getter throws.
                    if (!StringHelper.IsNullOrWhiteSpace(sqldatas[i]["submitdate"]))
                    {
                        o.Submitdate = Convert.ToDateTime(sqldatas[i]["submitdate"]);
                    }
                    // Records are keyed by GetId, so two rows with the same key make
                    // Dictionary.Add throw ArgumentException.
                    data.Add(o.GetId, o);
                }
            }
            return data;
        }


        public Brush StatusBackground
        {
            get
            {
                // Any status other than STATUS_LIVE gives red, including the default STATUS_SAVE
                // and any empty or unknown code.
                if (this.Status != STATUS_LIVE)
                {
                    return Brushes.Red;
                }
                return Brushes.White;
            }

        }
        public static string FromMenuName
        {
            get
            {
                // The base class derives the menu name from the table name; GetPosts matches it
                // against menu names to scope the annexes.
                return DatabaseObject.GetFromMenuName(TABLE_NAME);
            }
        }
    }
}
