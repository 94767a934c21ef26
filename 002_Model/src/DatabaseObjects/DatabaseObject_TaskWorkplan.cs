/*
 * Maps one task_workplan row onto typed properties that store text through the base class indexer
 * and parse it back on read. Each workplan also carries three child sets: annexes matched on the
 * workplan id and a menu id, and PaiGongDans and TaskTransactors rows matched on task_id. GetPosts
 * and postLoad fill those children, and preDelete deletes them. GetPostForSql fills only the
 * scalar columns, going through the same property setters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Infrastructure;
using Infrastructure.Attribute;
using WcfClient;
using Model.Profiles;

namespace Model.DatabaseObjects
{
    /// <summary>
    /// 工作计划
    /// </summary>
    public class DatabaseObject_TaskWorkplan : DatabaseObject
    {
        /// <summary>
        /// FromMenuName passes this name to GetFromMenuName, and GetPosts matches the result
        /// against menu names to pick the menu id for annex queries.
        /// </summary>
        public const string TABLE_NAME = "task_workplan";
        private const string ID_FIELD = "task_id";

        //提交状态
        public const string STATUS_SAVE = "S";
        public const string STATUS_LIVE = "L";
        public const string STATUS_FINISH = "F";

        /// <summary>
        /// Read once when the type initializes, so the constructor, GetPosts and GetPostsCount keep
        /// that value; GetPostForSql reads Settings.DesktopDbName directly instead.
        /// </summary>
        private static string CONNECTIONSTRING=  Settings.DesktopDbName;
        public DatabaseObject_TaskWorkplan()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            // Identity and numeric columns start as empty text, so their getters throw
            // FormatException until a value is set or loaded.
            add("duser_id", "long", "");
            add("agency_id", "long", "");
            add("division_id", "long", "");
            add("department_id", "long", "");
            // ts_created starts as the current timestamp and ts_update as DateHelper.MinValue,
            // both in the yyyy-MM-dd HH:mm:ss text the DateTime setters write.
            add("ts_created", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
            add("ts_update", "datetime", DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
            add("status", "chr", STATUS_SAVE);

            add("bianhao", "long", "");
            add("name", "text", "");
            add("title", "text", "");
            add("content", "text", "");
            add("zhongyaojibie","long","");
            add("jinjijibie", "long", "");
            add("startdate", "datetime", "");
            add("stopdate", "datetime", "");
            add("submitdate", "datetime", "");
            add("lastview", "chr", "");

            
        }

        #region Database fields

        [CnColumnName("用户")]
        public long Duser_id
        {
            // long.Parse throws FormatException while the column still holds the constructor's
            // empty text.
            get { return long.Parse(this["duser_id"]); }
            // Stores the number's decimal text, so 42 is kept as "42" and the getter parses it
            // back.
            set { this["duser_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }


        [CnColumnName("机构")]
        public long Agency_id
        {
            get { return long.Parse(this["agency_id"]); }
            set { this["agency_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }

        [CnColumnName("一级部门")]
        public long Division_id
        {
            get { return long.Parse(this["division_id"]); }
            set { this["division_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }

        [CnColumnName("二级部门")]
        public long Department_id
        {
            get { return long.Parse(this["department_id"]); }
            set { this["department_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }

        [CnColumnName("创建时间")]
        public DateTime Ts_created
        {
            get { return DateTime.Parse(this["ts_created"]); }
            // The yyyy-MM-dd HH:mm:ss format drops fractions of a second, so the getter reads back
            // a whole-second value.
            set { this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }

        [CnColumnName("更新时间")]
        public DateTime Ts_update
        {
            get { return DateTime.Parse(this["ts_update"]); }
            set { this["ts_update"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }

        [CnColumnName("提交状态")]
        public string Status
        {
            get { return this["status"]; }
            set { this["status"] = value; }
        }

        [CnColumnName("编号")]
        public Int32 BianHao
        {
            // Read as Int32 although the column is declared with the long tag, so stored text
            // above Int32.MaxValue makes Int32.Parse throw OverflowException.
            get { return Int32.Parse(this["bianhao"]); }
            set { this["bianhao"] = Int32.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0"; }
        }

        [CnColumnName("计划名称")]
        public string Name
        {
            get { return this["name"]; }
            set { this["name"] = value; }
        }

        [CnColumnName("计划目标")]
        public string Title
        {
            get { return this["title"]; }
            set { this["title"] = value; }
        }

        [CnColumnName("工作内容、方法及流程")]
        public string Content
        {
            get { return this["content"]; }
            set { this["content"] = value; }
        }

        [CnColumnName("重要级别")]
        public long ZhongYaoJiBie
        {
            get { return long.Parse(this["zhongyaojibie"]); }
            set { this["zhongyaojibie"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }

        [CnColumnName("紧急级别")]
        public long JinJiJiBie
        {
            get { return long.Parse(this["jinjijibie"]); }
            set { this["jinjijibie"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }

        [CnColumnName("开始时间")]
        public DateTime StartDate
        {
            get { return DateTime.Parse(this["startdate"]); }
            // Stored in the current culture's general date format, which DateTime.Parse in the
            // getter reads under the same culture.
            set { this["startdate"] = value.ToString(); }
        }

        [CnColumnName("结束时间")]
        public DateTime StopDate
        {
            get { return DateTime.Parse(this["stopdate"]); }
            set { this["stopdate"] = value.ToString(); }
        }

        [CnColumnName("经办人提交时间")]
        public DateTime Submitdate
        {
            get { return DateTime.Parse(this["submitdate"]); }
            set { this["submitdate"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }


        [CnColumnName("最后保存页")]
        public string LastView
        {
            get { return this["lastview"]; }
            set { this["lastview"] = value; }
        }


        /// <summary>
        /// Starts as an empty collection, so preDelete can iterate it on an object that was never
        /// loaded. The setter raises PropertyChanged only when a different instance is assigned.
        /// </summary>
        private ObservableCollection<DatabaseObject_TaskWorkplanPaiGongDan> paiGongDans = new ObservableCollection<DatabaseObject_TaskWorkplanPaiGongDan>();
        public ObservableCollection<DatabaseObject_TaskWorkplanPaiGongDan> PaiGongDans
        {
            get
            {
                return paiGongDans;
            }
            set
            {
                if (paiGongDans != value)
                {
                    paiGongDans = value;
                    RaisePropertyChanged(() => PaiGongDans);
                }
            }
        }


        protected override bool preInsert()
        {
            return true;
        }


        /// <summary>
        /// Starts null, unlike PaiGongDans and Annexs. It is filled by postLoad, GetPosts and the
        /// TransactorDusernames getter, and preDelete iterates it, so a delete before any of those
        /// throws NullReferenceException.
        /// </summary>
        private ICollection<DatabaseObject_TaskWorkplanTransactor> taskTransactors;
        public ICollection<DatabaseObject_TaskWorkplanTransactor> TaskTransactors
        {
            get
            {
                return taskTransactors;
            }
            set
            {
                if (taskTransactors != value)
                {
                    taskTransactors = value;
                    RaisePropertyChanged(() => TaskTransactors);
                }
            }
        }

        /// <summary>
        /// Each read runs two queries: first the transactor rows for this workplan's id, then the
        /// dusers rows whose ids those rows hold. The result overwrites the taskTransactors field
        /// directly, bypassing the setter, so no PropertyChanged is raised. Example: Duser_id
        /// values 3 and 7 give the filter dusers.duser_id IN (3,7), and the two matching users'
        /// Dusername values are joined as "a,b".
        /// </summary>
        public string TransactorDusernames
        {
            get
            {
                Dictionary<string, List<string>> options = new Dictionary<string, List<string>>();
                options.Add("where", new List<string>() { "task_workplan_transactor.task_id=" + GetId.ToString() });
                taskTransactors = DatabaseObject_TaskWorkplanTransactor.GetPosts(options).Values;
                string str = "";
                // With no transactors the IN list would be empty, so the user query is skipped and
                // an empty string is returned.
                if (taskTransactors.Count > 0)
                {
                    List<long> dusers_ids = taskTransactors.Select(s => s.Duser_id).ToList();
                    List<string> whers = new List<string>() { "dusers.duser_id IN (" + string.Join(",", dusers_ids) + ")" };
                    List<DatabaseObject_Duser> dusers = DatabaseObject_Duser.GetDusersForSql(whers);
                    str = string.Join(",", dusers.Select(s => s.Dusername).ToList());
                }

                return str;
            }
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
        /// <summary>
        /// Children are deleted in this order: annexes, PaiGongDans, then TaskTransactors, each
        /// with delete(true). The results of those deletes are not checked, and the method returns
        /// true.
        /// </summary>
        protected override bool preDelete()
        {
            foreach (DatabaseObject_TaskAnnex item in Annexs)
            {
                item.delete(true);
            }

            foreach (DatabaseObject_TaskWorkplanPaiGongDan item in PaiGongDans)
            {
                item.delete(true);
            }

            foreach (DatabaseObject_TaskWorkplanTransactor item in TaskTransactors)
            {
                item.delete(true);
            }
            return true;
        }


        protected override bool postLoad()
        {
            // Picks the menu whose Name equals _fromMenuName; its id narrows the annex query,
            // because task_annexs rows are matched on both the workplan id and menu_id.
            DatabaseObject_Menu menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == _fromMenuName).ToList());

            //load annexs
            Dictionary<string, List<string>> options2 = new Dictionary<string, List<string>>();
            options2.Add("where", new List<string>() { "task_annexs.id=" + GetId.ToString(), "task_annexs.menu_id=" + menu.GetId.ToString() });
            Annexs = new ObservableCollection<DatabaseObject_TaskAnnex>(DatabaseObject_TaskAnnex.GetAnnexs(options2).Values);
            //load

            //load paiGongDans
            Dictionary<string, List<string>> options3 = new Dictionary<string, List<string>>();
            options3.Add("where", new List<string>() { "task_workplan_paigongdan.task_id=" + GetId.ToString() });
            // Each load creates a new collection instance, so every setter here raises
            // PropertyChanged.
            PaiGongDans = new ObservableCollection<DatabaseObject_TaskWorkplanPaiGongDan>(DatabaseObject_TaskWorkplanPaiGongDan.GetPosts(options3).Values.ToList());
            //load


            //load transactors
            Dictionary<string, List<string>> options4 = new Dictionary<string, List<string>>();
            options4.Add("where", new List<string>() { "task_workplan_transactor.task_id=" + GetId.ToString() });
            TaskTransactors = DatabaseObject_TaskWorkplanTransactor.GetPosts(options4).Values;
            //load

            return true;
        }


        #endregion


        /// <summary>
        /// Starts empty like PaiGongDans, but its setter raises PropertyChanged on every
        /// assignment, even of the same instance.
        /// </summary>
        private ObservableCollection<DatabaseObject_TaskAnnex> annexs = new ObservableCollection<DatabaseObject_TaskAnnex>();
        public ObservableCollection<DatabaseObject_TaskAnnex> Annexs
        {
            get
            {
                return annexs;
            }

            set
            {
                annexs = value;
                RaisePropertyChanged(() => Annexs);
            }
        }


        public static Int64 GetPostsCount(Dictionary<string, List<string>> options)
        {
            return _GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }



        /// <summary>
        /// Returns workplans keyed by task_id, each with its three child sets loaded, which costs
        /// three extra queries per row. IsIndex numbers the rows from 1 in the dictionary's
        /// enumeration order.
        /// </summary>
        public static Dictionary<Int64, DatabaseObject_TaskWorkplan> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> list = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

            var _midt = DatabaseObject.BuildMultiple(typeof(DatabaseObject_TaskWorkplan).ToString(), list);
            var _out = new Dictionary<Int64, DatabaseObject_TaskWorkplan>();
            foreach (var m in _midt)
                _out.Add(m.Key, (DatabaseObject_TaskWorkplan)m.Value);
            // The early return means the menu lookup below runs only when there is at least one
            // workplan.
            if (_out.Count == 0)
                return new Dictionary<Int64, DatabaseObject_TaskWorkplan>();

            // Looked up once for all rows, because every annex query uses the same menu id.
            DatabaseObject_Menu menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == FromMenuName).ToList());
            Int64 _index = 1;
            // Inside the loop only properties of the stored objects are assigned, never dictionary
            // entries, so enumerating _out stays valid.
            foreach (var p in _out)
            {
                //load annexs
                Dictionary<string, List<string>> options2 = new Dictionary<string, List<string>>();
                options2.Add("where", new List<string>() { "task_annexs.id=" + p.Key.ToString(), "task_annexs.menu_id=" + menu.GetId.ToString() });
                _out[p.Key].Annexs = new ObservableCollection<DatabaseObject_TaskAnnex>(DatabaseObject_TaskAnnex.GetAnnexs(options2).Values); 
                //load

                //load paiGongDans
                Dictionary<string, List<string>> options3 = new Dictionary<string, List<string>>();
                options3.Add("where", new List<string>() { "task_workplan_paigongdan.task_id=" + p.Key.ToString() });
                _out[p.Key].PaiGongDans = new ObservableCollection<DatabaseObject_TaskWorkplanPaiGongDan>(DatabaseObject_TaskWorkplanPaiGongDan.GetPosts(options3).Values.ToList());
                //load

                //load transactors
                Dictionary<string, List<string>> options4 = new Dictionary<string, List<string>>();
                options4.Add("where", new List<string>() { "task_workplan_transactor.task_id=" + p.Key.ToString() });
                _out[p.Key].TaskTransactors = DatabaseObject_TaskWorkplanTransactor.GetPosts(options4).Values;
                //load

                _out[p.Key].IsIndex = _index;
                _index++;
            }
            return _out;
        }

        /// <summary>
        /// Runs one query with the caller's where and limit lists, ordered by task_id descending.
        /// It fills only scalar columns: Annexs and PaiGongDans stay empty and TaskTransactors
        /// stays null. The key goes into TmpId, and IsIndex follows the newest-first order, so rows
        /// with task_id 9, 5 and 2 get IsIndex 1, 2 and 3.
        /// </summary>
        public static List<DatabaseObject_TaskWorkplan> GetPostForSql(List<string> options_where, List<string> options_limit)
        {
            Dictionary<string, List<string>> options = new Dictionary<string, List<string>>();
            options.Add("where", options_where);
            options.Add("limit", options_limit);
            options.Add("order", new List<string>() { "task_workplan.task_id DESC" });
            
            
            //sql
            string sqlQuery = _GetBaseQueryString(options, TABLE_NAME, ID_FIELD);
            // Every column read below must be present in each row's dictionary, or the indexer
            // throws KeyNotFoundException.
            List<Dictionary<string, string>> info = GetSqlData(Settings.DesktopDbName, TABLE_NAME, sqlQuery);


            List<DatabaseObject_TaskWorkplan> outList = new List<DatabaseObject_TaskWorkplan>();
            if (info.Count > 0)
            {
                for (Int32 i=0;i< info.Count;i++)
                {
                    DatabaseObject_TaskWorkplan dob = new DatabaseObject_TaskWorkplan();

                    dob.IsIndex = i+1;
                    // Blank or whitespace-only key and numeric text becomes 0 instead of reaching
                    // Parse.
                    dob.TmpId = StringHelper.IsNullOrWhiteSpace(info[i][ID_FIELD]) ? 0 : long.Parse(info[i][ID_FIELD]);

                    dob.Duser_id = StringHelper.IsNullOrWhiteSpace(info[i]["duser_id"]) ? 0 : long.Parse(info[i]["duser_id"]);
                    dob.Agency_id = StringHelper.IsNullOrWhiteSpace(info[i]["agency_id"]) ? 0 : long.Parse(info[i]["agency_id"]);
                    dob.Division_id = StringHelper.IsNullOrWhiteSpace(info[i]["division_id"]) ? 0 : long.Parse(info[i]["division_id"]);
                    dob.Department_id = StringHelper.IsNullOrWhiteSpace(info[i]["department_id"]) ? 0 : long.Parse(info[i]["department_id"]);
                    // Convert.ToDateTime returns DateTime.MinValue for a null string but throws
                    // FormatException for empty or unparseable text. The setter then rewrites the
                    // value as yyyy-MM-dd HH:mm:ss.
                    dob.Ts_created = Convert.ToDateTime(info[i]["ts_created"]);
                    dob.Ts_update = Convert.ToDateTime(info[i]["ts_update"]);
                    dob.Status = info[i]["status"];

                    dob.BianHao = StringHelper.IsNullOrWhiteSpace(info[i]["bianhao"]) ? 0 : int.Parse(info[i]["bianhao"]);
                    dob.Name = info[i]["name"];
                    dob.Title = info[i]["title"];
                    dob.Content = info[i]["content"];
                    dob.ZhongYaoJiBie = StringHelper.IsNullOrWhiteSpace(info[i]["zhongyaojibie"]) ? 0 : long.Parse(info[i]["zhongyaojibie"]);
                    dob.JinJiJiBie = StringHelper.IsNullOrWhiteSpace(info[i]["jinjijibie"]) ? 0 : long.Parse(info[i]["jinjijibie"]);
                    dob.StartDate = Convert.ToDateTime(info[i]["startdate"]);
                    dob.StopDate = Convert.ToDateTime(info[i]["stopdate"]);
                    dob.Submitdate = Convert.ToDateTime(info[i]["submitdate"]);
                    dob.LastView = info[i]["lastview"];
                    
                    outList.Add(dob);
                }
            }
            return outList;
        }


        /// <summary>
        /// Always white, whatever Status holds.
        /// </summary>
        public System.Drawing.Brush StatusBackground
        {
            get
            {
                return System.Drawing.Brushes.White;
            }
        }

        public static string FromMenuName
        {
            get { return GetFromMenuName(TABLE_NAME); }
        }



    }
}
