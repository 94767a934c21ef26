/*
 * Maps one row of the gongzuotaizhang table to an object whose column values are held as strings
 * by the base class. Each row also carries a Profile_GongZuoTaiZhang extension record and
 * collections of file and note rows whose id column holds this row's id. The load, insert, update
 * and delete hooks keep these parts in step. postLoad and the two static list builders attach the
 * profile and the children. postInsert and postUpdate save the profile after the row is written,
 * and preDelete removes the profile and the children before the row. GetPosts joins the profile
 * table into its query and batch-loads profiles, while GetPostsForSql runs a built SQL string and
 * reads each child table once, matching children to rows in memory.
 */
using Infrastructure;
using Model.Profiles;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WcfClient;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_GongZuoTaiZhang : DatabaseObject
    {

        public const string TABLE_NAME = "gongzuotaizhang"; // 表名

        private const string ID_FIELD = "id"; // id字段名

        public const string STATUS_SAVE = "S"; // S保存新记录时写入数据

        public const string STATUS_LIVE = "L"; // ES创建索引时标记的状态

        /// <summary>
        /// Static field initializers run once, when the type is first used; the field is public and
        /// writable, so a new value affects objects and static queries built after the change.
        /// </summary>
        public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName; // 连接字符串

        /// <summary>
        /// 扩展信息
        /// </summary>
        public Model.Profiles.Profile_GongZuoTaiZhang Profile { get; set; }
        /// <summary>
        /// 附件
        /// </summary>
        private ObservableCollection<DatabaseObject_GongZuoTaiZhangFile> files;
        /// <summary>
        /// 备注
        /// </summary>
        private ObservableCollection<DatabaseObject_GongZuoTaiZhangNote> notes;

        public DatabaseObject_GongZuoTaiZhang()
        {
            // Binds the connection, table and id column first; each add call below then registers
            // a column with its type and the default string it holds until loaded or set.
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            add("template_id", "long", ""); // 台账模版ID
            add("duser_id", "long", ""); // 用户
            add("agency_id", "long", ""); // 机构
            add("division_id", "long", ""); // 一级部门
            // The default creation time is taken when the object is constructed, not when it is
            // saved, in the same yyyy-MM-dd HH:mm:ss form the Ts_ setters write.
            add("ts_created", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss")); // 创建时间
            add("ts_update", "datetime", DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss")); // 更新时间
            // New objects start with status STATUS_SAVE, so a record inserted without setting
            // Status is stored with that value.
            add("status", "chr", STATUS_SAVE); // 提交状态
            add("tablename", "chr", ""); // 台账名称

            // A fresh profile is created so Profile is not null on a new object; postLoad,
            // GetPosts and GetPostsForSql give it its ids, and GetPosts may swap it for a
            // batch-loaded one.
            Profile = new Model.Profiles.Profile_GongZuoTaiZhang();
        }


        /// <summary>
        /// 获取/设置数据 - 台账模版ID
        /// gongzuotaizhang.template_id
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("台账模版ID")]
        public long Template_id
        {
            get { return long.Parse(this["template_id"]); }
            set
            {
                // The stored string is compared with value.ToString(), so assigning the same
                // number again writes nothing and raises no PropertyChanged; the other id setters
                // follow the same pattern.
                if (this["template_id"] != value.ToString())
                {
                    this["template_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
                    RaisePropertyChanged(() => Template_id);
                }
            }
        }

        /// <summary>
        /// 获取/设置数据 - 用户
        /// gongzuotaizhang.duser_id
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("用户")]
        public long Duser_id
        {
            get { return long.Parse(this["duser_id"]); }
            set
            {
                if (this["duser_id"] != value.ToString())
                {
                    this["duser_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
                    RaisePropertyChanged(() => Duser_id);
                }
            }
        }

        /// <summary>
        /// 获取/设置数据 - 机构
        /// gongzuotaizhang.agency_id
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("机构")]
        public long Agency_id
        {
            get { return long.Parse(this["agency_id"]); }
            set
            {
                if (this["agency_id"] != value.ToString())
                {
                    this["agency_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
                    RaisePropertyChanged(() => Agency_id);
                }
            }
        }

        /// <summary>
        /// 获取/设置数据 - 一级部门
        /// gongzuotaizhang.division_id
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("一级部门")]
        public long Division_id
        {
            get { return long.Parse(this["division_id"]); }
            set
            {
                if (this["division_id"] != value.ToString())
                {
                    this["division_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
                    RaisePropertyChanged(() => Division_id);
                }
            }
        }

        /// <summary>
        /// 获取/设置数据 - 创建时间
        /// gongzuotaizhang.ts_created
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("创建时间")]
        public DateTime Ts_created
        {
            get { return DateTime.Parse(this["ts_created"]); }
            set
            {
                if (this["ts_created"] != value.ToString())
                {
                    // Written as yyyy-MM-dd HH:mm:ss, the form the getter reads back with
                    // DateTime.Parse; Ts_update below stores times the same way.
                    this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";
                    RaisePropertyChanged(() => Ts_created);
                }
            }
        }

        /// <summary>
        /// 获取/设置数据 - 更新时间
        /// gongzuotaizhang.ts_update
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("更新时间")]
        public DateTime Ts_update
        {
            get { return DateTime.Parse(this["ts_update"]); }
            set
            {
                if (this["ts_update"] != value.ToString())
                {
                    this["ts_update"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";
                    RaisePropertyChanged(() => Ts_update);
                }
            }
        }

        /// <summary>
        /// 获取/设置数据 - 提交状态
        /// gongzuotaizhang.status
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("提交状态")]
        public string Status
        {
            // Returns the raw column text, for example STATUS_SAVE or STATUS_LIVE, with no check
            // against those constants.
            get { return this["status"]; }
            set
            {
                if (this["status"] != value)
                {
                    this["status"] = value;
                    RaisePropertyChanged(() => Status);
                }
            }
        }

        /// <summary>
        /// 获取/设置数据 - 台账名称
        /// gongzuotaizhang.tablename
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("台账名称")]
        public string TableName
        {
            get { return this["tablename"]; }
            set
            {
                if (this["tablename"] != value)
                {
                    this["tablename"] = value;
                    RaisePropertyChanged(() => TableName);
                }
            }
        }

        /// <summary>
        /// 获取/设置数据 - 附件
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("附件")]
        public ObservableCollection<DatabaseObject_GongZuoTaiZhangFile> Files
        {
            get
            {
                return files;
            }
            set
            {
                // This is a reference comparison: assigning a different collection raises
                // PropertyChanged even if it holds the same items, while adding items to the
                // current collection does not raise it.
                if (files != value)
                {
                    files = value;
                    RaisePropertyChanged(() => Files);
                }
            }
        }

        /// <summary>
        /// 获取/设置数据 - 备注
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("备注")]
        public ObservableCollection<DatabaseObject_GongZuoTaiZhangNote> Notes
        {
            get
            {
                return notes;
            }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    RaisePropertyChanged(() => Notes);
                }
            }
        }

        protected override bool postLoad()
        {
            // setId runs before load so the profile reads the record for this row's id and
            // template.
            Profile.setId(GetId, Template_id);
            Profile.load();

            // Children are selected by their id column, e.g. row 12 gets every
            // gongzuotaizhang_files row with id=12; each child keeps its own key, such as file_id.
            Files = new ObservableCollection<DatabaseObject_GongZuoTaiZhangFile>(
                DatabaseObject_GongZuoTaiZhangFile.GetPosts(
                    new Dictionary<string, List<string>> { { "where", new List<string> { "gongzuotaizhang_files.id=" + GetId.ToString() } } }
                ).Values
            );
            Notes = new ObservableCollection<DatabaseObject_GongZuoTaiZhangNote>(
                DatabaseObject_GongZuoTaiZhangNote.GetPosts(
                    new Dictionary<string, List<string>> { { "where", new List<string> { "gongzuotaizhang_notes.id=" + GetId.ToString() } } }
                ).Values
            );
            return true;
        }

        protected override bool preDelete()
        {
            // Runs before the main row is removed: the profile goes first, then every file and
            // note row currently in Files and Notes, each through its own delete(true).
            Profile.delete();

            foreach (DatabaseObject_GongZuoTaiZhangFile file in Files)
            {
                file.delete(true);
            }

            foreach (DatabaseObject_GongZuoTaiZhangNote notes in Notes)
            {
                notes.delete(true);
            }
            return true;
        }


        protected override bool postInsert()
        {
            // The profile's Ts_update is set to the integer UnixTimeConverter.ConvertDateTimeInt
            // gives for the current local time, stored as a string.
            Profile.Ts_update = UnixTimeConverter.ConvertDateTimeInt(DateTime.Now).ToString();
            // The row id exists only after the insert, so the profile gets its ids here, just
            // before it is saved.
            Profile.setId(GetId, Template_id);
            Profile.Save(false);
            return true;
        }

        protected override bool postUpdate()
        {
            // No setId call here: the profile keeps the ids given when this object was loaded,
            // inserted or built by GetPosts or GetPostsForSql.
            Profile.Ts_update = UnixTimeConverter.ConvertDateTimeInt(DateTime.Now).ToString();
            Profile.Save(false);
            return true;
        }


        
        

        /// <summary>
        /// 获取数量
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static long GetPostsCount(Dictionary<string, List<string>> options)
        {
            // Counts rows of this table matching the same options format GetPosts takes, through
            // the base-class query builder.
            return _GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }

        /// <summary>
        /// 获取列
        /// </summary>
        /// <remarks>
        /// 2019.06.09
        /// 因为有个扩展信息表要一级连接一级所以特殊处理
        /// 其他类都是一级连接采取默认方法
        /// </remarks>
        /// <param name="options"></param>
        /// <returns></returns>
        public static Dictionary<long, DatabaseObject_GongZuoTaiZhang> GetPosts(Dictionary<string, List<string>> options)
        {
            // The profile join and the group by are added only when the caller gave no inner join,
            // and they go into the caller's own dictionary, which holds both keys after the call;
            // a caller supplying its own inner join gets no group by from here.
            if (!options.ContainsKey("inner join"))
            {
                options.Add("inner join", new List<string> { "gongzuotaizhang_profile ON gongzuotaizhang.id=gongzuotaizhang_profile.id" });
                options.Add("group by", new List<string> { "gongzuotaizhang.id" });
            }

            //2017.1017 BUG: 因为有多对多 所以要去掉重复
            IList<Dictionary<string, string>> results = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

            Dictionary<long, DatabaseObject_GongZuoTaiZhang> lists = new Dictionary<long, DatabaseObject_GongZuoTaiZhang>();

            // BuildMultiple turns each result row into an object of the named type keyed by id;
            // the cast below relies on that type name matching this class.
            foreach (KeyValuePair<long, object> item in BuildMultiple(typeof(DatabaseObject_GongZuoTaiZhang).ToString(), results))
            {
                lists.Add(item.Key, (DatabaseObject_GongZuoTaiZhang)item.Value);
            }

            // Returning here skips the profile query entirely when no rows matched, so it never
            // runs with an empty id list.
            if (lists.Count == 0)
            {
                return lists;
            }

            List<long> keys = new List<long>();

            foreach (long key in lists.Keys)
            {
                keys.Add(key);
            }

            IDictionary<string, Profile_GongZuoTaiZhang> extra_attrs = new Dictionary<string, Profile_GongZuoTaiZhang>();

            // All profiles whose id is in keys are loaded in one call and keyed by the id as a
            // string, which is why the lookups below use item.Key.ToString().
            IDictionary<string, Profile> c1 = Model.Profile.BuildMultiple(
                CONNECTIONSTRING
                , typeof(Profile_GongZuoTaiZhang).ToString()
                , new Dictionary<string, List<long>>() { { "id", keys } }
                , "id"
            );

            foreach (KeyValuePair<string, Profile> item in c1)
            {
                extra_attrs.Add(item.Key, (Profile_GongZuoTaiZhang)item.Value);
            }

            long index = 1;
            foreach (KeyValuePair<long, DatabaseObject_GongZuoTaiZhang> item in lists)
            {
                // A record with no profile entry, or a null one, keeps the empty profile from its
                // constructor; setId below then gives either kind this row's id and template.
                if (extra_attrs.ContainsKey(item.Key.ToString()))
                {
                    if (extra_attrs[item.Key.ToString()] != null)
                    {
                        lists[item.Key].Profile = extra_attrs[item.Key.ToString()];
                    }
                }

                lists[item.Key].Profile.setId(item.Key, item.Value.Template_id);

                // Files and notes are still queried record by record, so n records cost 2n further
                // queries after the main and profile queries.
                lists[item.Key].Files = new ObservableCollection<DatabaseObject_GongZuoTaiZhangFile>(
                    DatabaseObject_GongZuoTaiZhangFile.GetPosts(
                        new Dictionary<string, List<string>> { { "where", new List<string> { "gongzuotaizhang_files.id=" + item.Key.ToString() } } }
                    ).Values
                );

                lists[item.Key].Notes = new ObservableCollection<DatabaseObject_GongZuoTaiZhangNote>(
                    DatabaseObject_GongZuoTaiZhangNote.GetPosts(
                        new Dictionary<string, List<string>> { { "where", new List<string> { "gongzuotaizhang_notes.id=" + item.Key.ToString() } } }
                    ).Values
                );

                // IsIndex numbers the records from 1 in the dictionary's enumeration order, e.g.
                // three records get 1, 2 and 3.
                lists[item.Key].IsIndex = index;

                index++;
            }

            return lists;
        }
		/// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="options_w"></param>
        /// <param name="options_l"></param>
        /// <returns></returns>
        public static List<DatabaseObject_GongZuoTaiZhang> GetPostsForSql(List<string> options_w, List<string> options_l = null)
        {
            // A where clause is added only when options_w has entries and a limit only when
            // options_l is not null, so an empty list means no filter and a null list means no
            // limit.
            Dictionary<string, List<string>> options = new Dictionary<string, List<string>>();

            if (options_w.Count > 0)
            {
                options.Add("where", options_w);
            }
            if (options_l != null)
            {
                options.Add("limit", options_l);
            }

            //构建SQL
            string sql = DatabaseObject._GetBaseQueryString(options, TABLE_NAME, ID_FIELD);

            // Runs against Settings.DesktopDbName directly rather than the CONNECTIONSTRING field,
            // so a changed CONNECTIONSTRING does not redirect this query.
            List<Dictionary<string, string>> results = DatabaseObject.GetSqlData(Infrastructure.Settings.DesktopDbName, TABLE_NAME, sql);

            List<DatabaseObject_GongZuoTaiZhang> lists = new List<DatabaseObject_GongZuoTaiZhang>();

            // With no rows returned, neither child table is read.
            if(results.Count > 0)
            {
                //2019.07.23 
                //1表示的是档案 2表示的是档案文件 3表示的是档案备注
                //此种情况特殊因为数据表的结构是主从表的形式构成的。
                //所以关联查询的模式是自己决定的。
                List<DatabaseObject_GongZuoTaiZhangFile> temp1_lists = DatabaseObject_GongZuoTaiZhangFile.GetPosts(new Dictionary<string, List<string>>()).Values.ToList();
                // Both child tables are read whole with empty options, once per call, and matched
                // to rows in memory below, rather than queried once per record as GetPosts does.
                List<DatabaseObject_GongZuoTaiZhangNote> temp2_lists = DatabaseObject_GongZuoTaiZhangNote.GetPosts(new Dictionary<string, List<string>>()).Values.ToList();

                for (int i = 0; i < results.Count; i++)
                {
                    DatabaseObject_GongZuoTaiZhang post = new DatabaseObject_GongZuoTaiZhang();

                    // Numbers records from 1 in the order the SQL returned them.
                    post.IsIndex = i + 1;

                    // Blank numeric cells become 0, and non-blank ones go through long.Parse;
                    // ts_created and ts_update have no blank check and go straight to
                    // Convert.ToDateTime.
                    post.TmpId = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i][DatabaseObject_GongZuoTaiZhang.ID_FIELD]) ? 0 : long.Parse(results[i][DatabaseObject_GongZuoTaiZhang.ID_FIELD]);
                    post.Template_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["template_id"]) ? 0 : long.Parse(results[i]["template_id"]);
                    post.Duser_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["duser_id"]) ? 0 : long.Parse(results[i]["duser_id"]);
                    post.Agency_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["agency_id"]) ? 0 : long.Parse(results[i]["agency_id"]);
                    post.Division_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(results[i]["division_id"]) ? 0 : long.Parse(results[i]["division_id"]);
                    post.Ts_created = Convert.ToDateTime(results[i]["ts_created"]);
                    post.Ts_update = Convert.ToDateTime(results[i]["ts_update"]);
                    post.Status = results[i]["status"];
                    post.TableName = results[i]["tablename"];

                    // Each record still loads its own profile, one load per row, after setId has
                    // given it the row and template ids read above.
                    post.Profile.setId(post.GetId, post.Template_id);
                    post.Profile.load(); //扩展属性

                    //多对多
                    post.Files = new ObservableCollection<DatabaseObject_GongZuoTaiZhangFile>(
                        temp1_lists.Where(w => w.Id == post.GetId)
                    );
                    // Like the files just above, notes are picked from the preloaded list by Id
                    // equal to post.GetId, e.g. a record with id 7 gets every file and note whose
                    // id column is 7.
                    post.Notes = new ObservableCollection<DatabaseObject_GongZuoTaiZhangNote>(
                        temp2_lists.Where(w => w.Id == post.GetId)
                    );

                    lists.Add(post);
                }
            }

            return lists;
        }
        /// <summary>
        /// Resolves this table's menu name through the base-class helper on every read.
        /// </summary>
        public static string FromMenuName
        {
            get
            {
                return GetFromMenuName(TABLE_NAME);
            }
        }
    }
}
