/*
 * Maps one data_wendang document row, with its owner, organisation ids, category, title, content
 * and timestamps, onto the DatabaseObject field store. Each document also holds an observable list
 * of attached DatabaseObject_DataWenDangFile rows, linked by their id column. Those files are
 * filled after a single load and for each result of GetPosts, and they are deleted one by one
 * before the document. GetPostsForSql instead runs a built SQL string and copies each column by
 * hand into a new object, and it leaves Files unfilled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_DataWenDang : DatabaseObject
    {
        /// <summary>
        /// Documents live in the desktop database named in settings, the same one their attachment
        /// rows use.
        /// </summary>
        public static String CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
        public const string TABLE_NAME = "data_wendang";
        private const String ID_FIELD = "id";
        public const string STATUS_LIVE = "L";
        /// <summary>
        /// Backing field for Files; it stays null until postLoad or GetPosts assigns it.
        /// </summary>
        private ObservableCollection<DatabaseObject_DataWenDangFile> files;

        public DatabaseObject_DataWenDang() : base()
        {
            this.__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            this.add("duser_id", "long", "");
            this.add("agency_id", "long", "");
            this.add("division_id", "long", "");
            this.add("department_id", "long", "");
            this.add("ts_created", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
            // A new document's update time starts at the helper's minimum date rather than the
            // creation time.
            this.add("ts_update", "datetime", Infrastructure.DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
            this.add("status", "chr", STATUS_LIVE);
            this.add("mainview", "chr", "");
            this.add("wendangfenlei", "long", "");
            this.add("title", "text", "");
            this.add("content", "text", "");
        }

        /// <summary>
        /// 用户
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("用户")]
        public Int64 Duser_id
        {
            // The value is stored as decimal text; the same pattern is used for every Int64
            // property in this class.
            set { this["duser_id"] = Int64.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
            get { return Int64.Parse(this["duser_id"]); }
        }

        /// <summary>
        /// 机构
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("机构")]
        public Int64 Agency_id
        {
            set { this["agency_id"] = Int64.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
            get { return Int64.Parse(this["agency_id"]); }
        }

        /// <summary>
        /// 一级部门
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("一级部门")]
        public Int64 Division_id
        {
            set { this["division_id"] = Int64.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
            get { return Int64.Parse(this["division_id"]); }
        }

        /// <summary>
        /// 二级部门
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("二级部门")]
        public Int64 Department_id
        {
            set { this["department_id"] = Int64.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
            get { return Int64.Parse(this["department_id"]); }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("创建时间")]
        public DateTime Ts_created
        {
            // Dates are stored as "yyyy-MM-dd HH:mm:ss" text and parsed back by the getter.
            set { this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
            get { return DateTime.Parse(this["ts_created"]); }
        }

        /// <summary>
        /// 更新时间
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("更新时间")]
        public DateTime Ts_update
        {
            set { this["ts_update"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
            get { return DateTime.Parse(this["ts_update"]); }
        }

        /// <summary>
        /// 提交状态
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("提交状态")]
        public String Status
        {
            set { this["status"] = value; }
            get { return this["status"]; }
        }

        /// <summary>
        /// 返回页面
        /// </summary>
        public String MainView
        {
            // Plain text field with no column-name attribute, unlike the other properties.
            get { return this["mainview"]; }
            set { this["mainview"] = value; }
        }

        /// <summary>
        /// 文档分类
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("文档分类")]
        public Int64 WenDangFenLei
        {
            set { this["wendangfenlei"] = Int64.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
            get { return Int64.Parse(this["wendangfenlei"]); }
        }

        /// <summary>
        /// 标题
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("标题")]
        public String Title
        {
            set { this["title"] = value; }
            get { return this["title"]; }
        }

        /// <summary>
        /// 说明
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("文档说明")]
        public String Content
        {
            set { this["content"] = value; }
            get { return this["content"]; }
        }

        /// <summary>
        /// 附件
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("附件")]
        public ObservableCollection<DatabaseObject_DataWenDangFile> Files
        {
            get
            {
                return this.files;
            }
            set
            {
                // Notifies listeners only when a different collection instance is assigned; adding
                // to or removing from the same collection relies on its own change events.
                if (this.files != value)
                {
                    this.files = value;
                    RaisePropertyChanged(() => this.Files);
                }
            }
        }

        protected override bool postLoad()
        {
            // Loads the attachments whose id column equals this document's id. Dictionary values
            // are cast to ICollection so they can seed the observable list.
            this.Files = new ObservableCollection<DatabaseObject_DataWenDangFile>(DatabaseObject_DataWenDangFile.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { "data_wendang_files.id=" + this.GetId.ToString() } } }).Values as ICollection<DatabaseObject_DataWenDangFile>);
            return true;
        }

        protected override bool preDelete()
        {
            // Needs Files to have been filled by postLoad or GetPosts. Each attachment's own
            // delete also removes its stored file before the document row goes.
            foreach (DatabaseObject_DataWenDangFile DataWenDangFile in Files)
            {
                DataWenDangFile.delete(true);
            }
            return true;
        }

        static public long GetPostsCount(Dictionary<string, List<string>> options)
        {
            // Counts matching rows with the same options format as GetPosts, without building
            // objects.
            return _GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }

        static public Dictionary<long, DatabaseObject_DataWenDang> GetPosts(Dictionary<string, List<string>> options)
        {
            // Without a caller order, results come newest id first, then by agency and division;
            // the default is added to the caller's dictionary.
            if (!(options.Keys.Contains("order")))
            {
                options.Add("order", new List<string>() { "data_wendang.id DESC,data_wendang.agency_id ASC,data_wendang.division_id ASC" });
            }

            IList<Dictionary<string, string>> rows = DatabaseObject._GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            Dictionary<long, DatabaseObject_DataWenDang> objects = new Dictionary<long, DatabaseObject_DataWenDang>();

            foreach (var item in DatabaseObject.BuildMultiple(typeof(DatabaseObject_DataWenDang).ToString(), rows))
            {
                objects.Add(item.Key, (DatabaseObject_DataWenDang)item.Value);
            }

            if (objects.Count == 0)
            {
                return objects;
            }

            long i = 1;
            // Runs one attachment query per document, so cost grows with the number of results.
            // IsIndex numbers documents from 1 in enumeration order.
            foreach (var item in objects)
            {
                objects[item.Key].Files = new ObservableCollection<DatabaseObject_DataWenDangFile>(DatabaseObject_DataWenDangFile.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { "data_wendang_files.id=" + item.Key.ToString() } } }).Values as ICollection<DatabaseObject_DataWenDangFile>);
                objects[item.Key].IsIndex = i;
                i++;
            }

            return objects;
        }

        static public Dictionary<long, DatabaseObject_DataWenDang> GetPostsForSql(List<string> options_w)
        {
            // The caller's where clauses are combined with the same fixed order GetPosts uses by
            // default, and the query is turned into a SQL string.
            string sql2 = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>>() { { "where", options_w }, { "order", new List<string>() { "data_wendang.id DESC,data_wendang.agency_id ASC,data_wendang.division_id ASC" } } }, TABLE_NAME, ID_FIELD);
            List<Dictionary<string, string>> rows = DatabaseObject.GetSqlData(Infrastructure.Settings.DesktopDbName, TABLE_NAME, sql2);

            Dictionary<long, DatabaseObject_DataWenDang> objects = new Dictionary<long, DatabaseObject_DataWenDang>();

            if (rows.Count > 0)
            {
                // Each row is copied field by field; blank or whitespace numeric columns become 0,
                // so a row with an empty agency_id yields Agency_id 0.
                for (int i = 0; i < rows.Count; i++)
                {
                    DatabaseObject_DataWenDang DataWenDang = new DatabaseObject_DataWenDang();
                    // IsIndex is 1-based, so the first row gets 1.
                    DataWenDang.IsIndex = i + 1;
                    DataWenDang.TmpId = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i][ID_FIELD]) == true ? 0 : long.Parse(rows[i][ID_FIELD]);
                    DataWenDang.Duser_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["duser_id"]) == true ? 0 : long.Parse(rows[i]["duser_id"]);
                    DataWenDang.Agency_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["agency_id"]) == true ? 0 : long.Parse(rows[i]["agency_id"]);
                    DataWenDang.Division_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["division_id"]) == true ? 0 : long.Parse(rows[i]["division_id"]);
                    DataWenDang.Department_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["department_id"]) == true ? 0 : long.Parse(rows[i]["department_id"]);
                    // Convert.ToDateTime throws on text that is not a date, which aborts the whole
                    // call.
                    DataWenDang.Ts_created = Convert.ToDateTime(rows[i]["ts_created"]);
                    DataWenDang.Ts_update = Convert.ToDateTime(rows[i]["ts_update"]);
                    DataWenDang.Status = rows[i]["status"];
                    DataWenDang.MainView = rows[i]["mainview"];
                    DataWenDang.Title = rows[i]["title"];
                    DataWenDang.Content = rows[i]["content"];
                    DataWenDang.WenDangFenLei = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["wendangfenlei"]) == true ? 0 : long.Parse(rows[i]["wendangfenlei"]);
                    // Keyed by the object's id after TmpId is set; Dictionary.Add throws if two
                    // rows give the same key.
                    objects.Add(DataWenDang.GetId, DataWenDang);
                }
            }

            return objects;
        }

        public static string FromMenuName
        {
            get { return GetFromMenuName(TABLE_NAME); }
        }
    }
}
