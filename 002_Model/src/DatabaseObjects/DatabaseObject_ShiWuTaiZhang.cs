/*
 * Maps rows of the shiwutaizhang table and ties each record to three dependants: a typed profile
 * record, a list of file records and a list of note records, all matched on the record's id.
 * Loading fills the profile and both lists. Deleting removes them before the record goes.
 * Inserting and updating save the profile with a fresh update time. GetPosts batches the profile
 * lookup but queries files and notes once per record. GetPostsForSql reads all files and notes
 * once and matches them in memory. Property setters raise change notifications only when the
 * stored text differs.
 */
using Infrastructure.Attribute;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_ShiWuTaiZhang : DatabaseObject
    {
        /// <summary> 
        /// 插表的名称。
        /// </summary>
        public const string TABLE_NAME = "shiwutaizhang";

        /// <summary>
        /// ID的字段名称。
        /// </summary>
        private const string ID_FIELD = "id";


        /// <summary>
        /// "S" is also the constructor's default for the status column.
        /// </summary>
        public const string STATUS_SAVE = "S";


        public const string STATUS_LIVE = "L";


        #region FIELD

        /// <summary>
        /// Null until loading or a reader assigns them; preDelete loops over both, so it needs them
        /// filled first.
        /// </summary>
        private ObservableCollection<DatabaseObject_ShiWuTaiZhangFile> files;
        private ObservableCollection<DatabaseObject_ShiWuTaiZhangNote> notes;

        #endregion FIELD

        #region PROPERTY

        /// <summary>
        /// 有类型定义的Post.
        /// </summary>
        public Model.Profiles.Profile_ShiWuTaiZhang Profile { get; set; }
        #endregion PROPERTY

        /// <summary>
        /// Taken once from the desktop database setting when the type is first initialized.
        /// </summary>
        public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;

        public DatabaseObject_ShiWuTaiZhang()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            add("template_id", "long", "");
            add("duser_id", "long", "");
            add("agency_id", "long", "");
            add("division_id", "long", "");
            add("ts_created", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
            // A new record's update time starts at the helper's minimum date, formatted as text.
            add("ts_update", "datetime", Infrastructure.DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
            add("status", "chr", "S");
            add("tablename", "chr", "");
            // Every instance starts with its own empty profile; GetPosts swaps it only for a
            // non-null batch-built profile.
            Profile = new Model.Profiles.Profile_ShiWuTaiZhang();
        }
        [CnColumnName("台账模版ID")]
        public long Template_id { 
            get { return long.Parse(this["template_id"]); } 
            // The stored text is compared with the new value's text, so setting 5 over "5" neither
            // writes nor raises a change notification.
            set { if(this["template_id"]!=value.ToString())
                {this["template_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";RaisePropertyChanged(() => Template_id); } }
        }
        [CnColumnName("用户")]
        public long Duser_id { 
            get { return long.Parse(this["duser_id"]); } 
            set { if(this["duser_id"]!=value.ToString())
                {this["duser_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";RaisePropertyChanged(() => Duser_id); } }
        }
        [CnColumnName("机构")]
        public long Agency_id { 
            get { return long.Parse(this["agency_id"]); } 
            set { if(this["agency_id"]!=value.ToString())
                {this["agency_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";RaisePropertyChanged(() => Agency_id); } }
        }
        [CnColumnName("一级部门")]
        public long Division_id { 
            get { return long.Parse(this["division_id"]); } 
            set { if(this["division_id"]!=value.ToString())
                {this["division_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";RaisePropertyChanged(() => Division_id); } }
        }
        [CnColumnName("创建时间")]
        public DateTime Ts_created { 
            get { return DateTime.Parse(this["ts_created"]); } 
            // Written as "yyyy-MM-dd HH:mm:ss"; an unparseable value, which cannot arise from a
            // DateTime, would store the epoch text.
            set { if(this["ts_created"]!=value.ToString())
                {this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";RaisePropertyChanged(() => Ts_created); } }
        }
        [CnColumnName("更新时间")]
        public DateTime Ts_update { 
            get { return DateTime.Parse(this["ts_update"]); } 
            set { if(this["ts_update"]!=value.ToString())
                {this["ts_update"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";RaisePropertyChanged(() => Ts_update); } }
        }
        [CnColumnName("提交状态")]
        public string Status { 
            get { return this["status"]; } 
            // Compared as strings; any value, including ones other than "S" or "L", is stored as
            // given.
            set { if(this["status"]!=value)
                {this["status"] = value;RaisePropertyChanged(() => Status); } }
        }
        [CnColumnName("台账名称")]
        public string TableName { 
            get { return this["tablename"]; } 
            set { if(this["tablename"]!=value)
                {this["tablename"] = value;RaisePropertyChanged(() => TableName); } }
        }
        [CnColumnName("附件")]
        public ObservableCollection<DatabaseObject_ShiWuTaiZhangFile> Files
        {
            get { return this.files; }
            set
            {
                // Reference comparison, so assigning a new collection with the same items still
                // raises the notification.
                if (files != value)
                {
                    files = value;
                    RaisePropertyChanged(() => Files);
                }
            }
        }
        [CnColumnName("备注")]
        public ObservableCollection<DatabaseObject_ShiWuTaiZhangNote> Notes
        {
            get { return this.notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    RaisePropertyChanged(() => Notes);
                }
            }
        }

        #region Method

        /// <summary>
        /// 数据读取后要执行的操作。
        /// 比如加载订单详细。
        /// </summary>
        protected override bool postLoad()
        {
            // The profile is keyed by this record's id and template before it loads; after it,
            // files and notes are fetched by their id column equal to this record's id.
            Profile.setId(GetId, Template_id);
            Profile.load();

            var _files = DatabaseObject_ShiWuTaiZhangFile.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { "shiwutaizhang_files.id=" + GetId.ToString() } } });
            Files = new ObservableCollection<DatabaseObject_ShiWuTaiZhangFile>(_files.Values);
            var _notes = DatabaseObject_ShiWuTaiZhangNote.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { "shiwutaizhang_notes.id=" + GetId.ToString() } } });
            Notes = new ObservableCollection<DatabaseObject_ShiWuTaiZhangNote>(_notes.Values);
            return true;
        }



        /// <summary>
        /// 删除之前执行的操作
        /// </summary>
        /// <returns></returns>
        protected override bool preDelete()
        {
            // Dependants go first: the profile, then each file and note through delete(true).
            Profile.delete();
            foreach (var item in Files)
                item.delete(true);
            foreach (var item in Notes)
                item.delete(true);
            return true;
        }

        /// <summary>
        /// 数据保存后需要执行的操作
        /// </summary>
        /// <returns></returns>
        protected override bool postInsert()
        {
            //插入台帐自定义信息
            Profile.Ts_update = WcfClient.UnixTimeConverter.ConvertDateTimeInt(DateTime.Now).ToString();
            // The profile is keyed to this record's id and template before its first save.
            Profile.setId(GetId, Template_id);
            Profile.Save(false);
            return true;
        }

        /// <summary>
        /// 数据更新后需要执行的操作
        /// </summary>
        /// <returns></returns>
        protected override bool postUpdate()
        {
            //更新台账自定义信息
            Profile.Ts_update = WcfClient.UnixTimeConverter.ConvertDateTimeInt(DateTime.Now).ToString();
            // No setId here, so the profile keeps the id set when it was loaded or inserted.
            Profile.Save(false);
            return true;
        }

        #endregion Method
        #region Getter

        public static long GetPostsCount(Dictionary<string, List<string>> options)
        {
            // Counts with the same options format as GetPosts, but without the profile join that
            // GetPosts adds.
            return _GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }


        /// <summary>
        /// 通过一组参数获得多条帖子。
        /// 
        /// 这组参数可能的键值是：
        /// $in – 整数到整数的映射。必须使用SQL语言通过整数查询帖子
        /// $range – 键到范围的映射。范围的键必须是整数。
        /// $join – 要执行的SQL连接的列表
        /// $where – 必须被执行的SQL where子句的列表
        /// $group – 要执行的SQL group by子句的列表。
        /// $sortClauses – 需要执行的SQL order子句的列表。
        /// $select – 要获得的项目名称列表。防止泄露密码和邮箱地址。
        /// </summary>
        /// <param name="options"> 参数</param>
        /// <returns> 从数据库中所有的帖子或者是与特定条件相匹配的帖子。</returns>
        public static Dictionary<long, DatabaseObject_ShiWuTaiZhang> GetPosts(Dictionary<string, List<string>> options)
        {
            //加入存储定义
            if (!options.ContainsKey("inner join"))
            {
                // When the caller gives no inner join, the profile join and a group by id are
                // added to the caller's own dictionary, which stays changed afterwards; if the
                // caller supplied "group by" without "inner join", Add throws on the duplicate
                // key.
                options.Add("inner join", new List<string> { "shiwutaizhang_profile ON shiwutaizhang.id=shiwutaizhang_profile.id" });
                options.Add("group by", new List<string> { "shiwutaizhang.id" });
            }

            IList<Dictionary<string, string>> resultset = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            Dictionary<long, DatabaseObject_ShiWuTaiZhang> out_posts = new Dictionary<long, DatabaseObject_ShiWuTaiZhang>();
            foreach (KeyValuePair<long, object> item in BuildMultiple(typeof(DatabaseObject_ShiWuTaiZhang).ToString(), resultset))
                out_posts.Add(item.Key, (DatabaseObject_ShiWuTaiZhang)item.Value);
            if (out_posts.Count <= 0) return out_posts;

            //获取台账自定义信息
            var out_id = new List<long>();
            // Ids of all results are collected so every profile comes from one batched call.
            foreach (var item in out_posts.Keys)
                out_id.Add(item);
            Dictionary<string, Model.Profiles.Profile_ShiWuTaiZhang> target_profile = new Dictionary<string, Model.Profiles.Profile_ShiWuTaiZhang>();
            // Profiles come back keyed by the record id as a string, so lookups below use
            // item.Key.ToString().
            foreach (var item in Model.Profile.BuildMultiple(CONNECTIONSTRING, typeof(Model.Profiles.Profile_ShiWuTaiZhang).ToString(), new Dictionary<string, List<long>>() { { ID_FIELD, out_id } }, ID_FIELD))
                target_profile.Add(item.Key, (Model.Profiles.Profile_ShiWuTaiZhang)item.Value);

            var index = (long)1;

            foreach (var item in out_posts)
            {
                // A missing or null profile leaves the empty one from the constructor in place.
                if (target_profile.ContainsKey(item.Key.ToString()))
                {
                    if(target_profile[item.Key.ToString()]!=null)
                        out_posts[item.Key].Profile = target_profile[item.Key.ToString()];
                }
                // Runs for every record, so even a default profile carries the record's id and
                // template.
                out_posts[item.Key].Profile.setId(item.Key, item.Value.Template_id);

                // Two queries per record, for files and for notes, so 50 records cost 100 extra
                // queries.
                var _files = DatabaseObject_ShiWuTaiZhangFile.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { "shiwutaizhang_files.id=" + item.Key.ToString() } } });
                out_posts[item.Key].Files = new ObservableCollection<DatabaseObject_ShiWuTaiZhangFile>(_files.Values);
                var _notes = DatabaseObject_ShiWuTaiZhangNote.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { "shiwutaizhang_notes.id=" + item.Key.ToString() } } });
                out_posts[item.Key].Notes = new ObservableCollection<DatabaseObject_ShiWuTaiZhangNote>(_notes.Values);
                // Numbering starts at 1 in the dictionary's enumeration order.
                out_posts[item.Key].IsIndex = index;
                index++;
            }
           
            return out_posts;
        }

        /// <summary>
        /// 台帐简表专用
        /// </summary>
        /// <param name="options_w"></param>
        /// <returns></returns>
        public static List<DatabaseObject_ShiWuTaiZhang> GetPostsForSql(List<string> options_w, List<string> options_l = null)
        {
            var where = new Dictionary<string, List<string>>();
            // An empty where list adds no where clause, and a null limit list adds no limit.
            if (options_w.Count > 0)
                where.Add("where", options_w);
            if(options_l != null)
                where.Add("limit", options_l);

            string sql = _GetBaseQueryString(where, TABLE_NAME, ID_FIELD);
            // Executed against the desktop database setting named directly.
            List<Dictionary<string, string>> resultset = GetSqlData(Infrastructure.Settings.DesktopDbName, TABLE_NAME, sql);
            List<DatabaseObject_ShiWuTaiZhang> out_posts = new List<DatabaseObject_ShiWuTaiZhang>();
            if (resultset.Count > 0)
            {
                // All files and notes are read once, unfiltered, and matched in memory to each row
                // below.
                var _Files = DatabaseObject_ShiWuTaiZhangFile.GetPosts(new Dictionary<string, List<string>>()).Values.ToList();
                var _Notes = DatabaseObject_ShiWuTaiZhangNote.GetPosts(new Dictionary<string, List<string>>()).Values.ToList();

                for (var i = 0; i < resultset.Count; i++)
                {
                    var temp = new DatabaseObject_ShiWuTaiZhang();
                    temp.IsIndex = i + 1;
                    // A blank key becomes 0; the numeric columns below use the same rule.
                    temp.TmpId = Infrastructure.StringHelper.IsNullOrWhiteSpace(resultset[i][ID_FIELD]) ? 0 : long.Parse(resultset[i][ID_FIELD]);
                    temp.Template_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(resultset[i]["template_id"]) ?  0: long.Parse(resultset[i]["template_id"]);
                    temp.Duser_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(resultset[i]["duser_id"]) ?  0: long.Parse(resultset[i]["duser_id"]);
                    temp.Agency_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(resultset[i]["agency_id"]) ?  0: long.Parse(resultset[i]["agency_id"]);
                    temp.Division_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(resultset[i]["division_id"]) ?  0: long.Parse(resultset[i]["division_id"]);
                    // Convert.ToDateTime parses the stored text; a blank date column raises an
                    // exception here.
                    temp.Ts_created = Convert.ToDateTime(resultset[i]["ts_created"]);
                    temp.Ts_update = Convert.ToDateTime(resultset[i]["ts_update"]);
                    temp.Status = resultset[i]["status"];
                    temp.TableName= resultset[i]["tablename"];
                    temp.Profile.setId(temp.GetId, temp.Template_id);
                    // Each row's profile is loaded separately after being keyed by its id and
                    // template.
                    temp.Profile.load();
                    // Files and notes are matched on their Id equal to this record's GetId.
                    temp.Files = new ObservableCollection<DatabaseObject_ShiWuTaiZhangFile>(_Files.Where(w => w.Id == temp.GetId));
                    temp.Notes = new ObservableCollection<DatabaseObject_ShiWuTaiZhangNote>(_Notes.Where(w => w.Id == temp.GetId));
                    out_posts.Add(temp);
                }
            }
            return out_posts;
        }

        public static string FromMenuName
        {
            // Delegates to the base lookup with this table's name.
            get { return GetFromMenuName(TABLE_NAME); }
        }

        #endregion Getter

    }
}
