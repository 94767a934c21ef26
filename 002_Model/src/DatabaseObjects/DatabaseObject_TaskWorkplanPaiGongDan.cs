/*
 * Maps rows of task_workplan_paigongdan in the desktop database to
 * DatabaseObject_TaskWorkplanPaiGongDan records. Each record holds a task_id, text columns, start
 * and stop dates, and several person-id and submit-date columns. The constructor registers each
 * column with a type tag and a default string, and the typed properties convert those strings to
 * and from long, DateTime and string. Attached DatabaseObject_TaskAnnex items are loaded by
 * postLoad for a single record and per row in GetPosts, and preDelete deletes them first.
 * GetPostForSql builds a list straight from raw rows, filling every column but no annexes.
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


    public class DatabaseObject_TaskWorkplanPaiGongDan : DatabaseObject
    {

        public const string TABLE_NAME = "task_workplan_paigongdan";
        /// <summary>
        /// Key column used by __construct and the query helpers; GetPostForSql reads each raw row's
        /// id from this column.
        /// </summary>
        private const string ID_FIELD = "id";

        /// <summary>
        /// Codes for the one-character status column; STATUS_SAVE matches the constructor default,
        /// and StatusBackground in this class ignores the status.
        /// </summary>
        public const string STATUS_SAVE = "S";
        public const string STATUS_LIVE = "L";
        public const string STATUS_DRAFT = "D";
        public const string STATUS_FINISH = "F";

        /// <summary>
        /// A static initializer reads this once; GetPostForSql reads Settings.DesktopDbName
        /// directly instead.
        /// </summary>
        private static string CONNECTIONSTRING = Settings.DesktopDbName;
        /// <summary>
        /// Never null on a new record; postLoad and GetPosts replace it with a fresh collection.
        /// </summary>
        private ObservableCollection<DatabaseObject_TaskAnnex> annexs = new ObservableCollection<DatabaseObject_TaskAnnex>();

        public DatabaseObject_TaskWorkplanPaiGongDan()
        {
            this.__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            // Numeric and date columns default to an empty string, which the Parse calls in their
            // getters reject. Reading Task_id, StartDate, KaoPingRen or any other such property
            // before a value is set throws FormatException.
            this.add("task_id", "long", "");
            this.add("duser_id", "long", "");
            // The creation stamp defaults to the current time and the update stamp to
            // DateHelper.MinValue, both stored as yyyy-MM-dd HH:mm:ss text.
            this.add("ts_created", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
            this.add("ts_update", "datetime", DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
            this.add("status", "chr", "S");
            // A column separate from duser_id, exposed through its own property, DuserId.
            this.add("duserid", "long", "");
            this.add("title", "text", "");
            this.add("content", "text", "");
            this.add("kaohebiaozhun", "text", "");
            this.add("startdate", "datetime", "");
            this.add("stopdate", "datetime", "");
            this.add("submitdate", "datetime", "");
            this.add("banlijinduhuibao", "text", "");
            this.add("wanchengfuzeren", "long", "");
            this.add("wanchengfuzerensubmitdate", "datetime", "");
            // One-character column exposed as the string ZhengGai, with no check on its value.
            this.add("zhenggai", "chr", "");
            this.add("yijian", "text", "");
            this.add("kaopingren", "long", "");
            this.add("kaopingrensubmitdate", "datetime", "");
        }



        [CnColumnNameAttribute("主表")]
        public long Task_id
        {

            // Parses on every read; an empty or non-numeric stored value raises FormatException.
            get { return long.Parse(this["task_id"]); }
            set { this["task_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }
        [CnColumnNameAttribute("用户")]
        public long Duser_id
        {

            get { return long.Parse(this["duser_id"]); }
            set { this["duser_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }
        [CnColumnNameAttribute("创建时间")]
        public DateTime Ts_created
        {

            get { return DateTime.Parse(this["ts_created"]); }
            // The fixed yyyy-MM-dd HH:mm:ss text drops fractional seconds, so the value reads back
            // truncated to the second.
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

            get { return this["status"]; }
            set { this["status"] = value; }

        }
        [CnColumnNameAttribute("所属用户")]
        public long DuserId
        {

            get { return long.Parse(this["duserid"]); }
            set { this["duserid"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }
        [CnColumnNameAttribute("计划目标")]
        public string Title
        {

            get { return this["title"]; }
            set { this["title"] = value; }

        }
        [CnColumnNameAttribute("工作内容")]
        public string Content
        {

            get { return this["content"]; }
            set { this["content"] = value; }

        }
        [CnColumnNameAttribute("考核标准")]
        public string KaoHeBiaoZhun
        {

            get { return this["kaohebiaozhun"]; }
            set { this["kaohebiaozhun"] = value; }

        }
        [CnColumnNameAttribute("开始时间")]
        public DateTime StartDate
        {

            get { return DateTime.Parse(this["startdate"]); }
            // Unlike the other date setters, this stores DateTime.ToString() in the current
            // culture's default format, which the getter parses back under the same culture.
            // StopDate does the same.
            set { this["startdate"] = value.ToString(); }

        }
        [CnColumnNameAttribute("结束时间")]
        public DateTime StopDate
        {

            get { return DateTime.Parse(this["stopdate"]); }
            set { this["stopdate"] = value.ToString(); }

        }
        [CnColumnNameAttribute("经办人提交时间")]
        public DateTime Submitdate
        {

            get { return DateTime.Parse(this["submitdate"]); }
            // Uses the same fixed format as Ts_created; StartDate and StopDate are the only date
            // columns here stored without it.
            set { this["submitdate"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }

        }
        [CnColumnNameAttribute("办理进度汇报")]
        public string BanLiJinDuHuiBao
        {

            get { return this["banlijinduhuibao"]; }
            set { this["banlijinduhuibao"] = value; }

        }
        [CnColumnNameAttribute("完成负责人")]
        public long WanChengFuZeRen
        {

            get { return long.Parse(this["wanchengfuzeren"]); }
            set { this["wanchengfuzeren"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }
        [CnColumnNameAttribute("完成负责人提交时间")]
        public DateTime WanChengFuZeRenSubmitdate
        {

            get { return DateTime.Parse(this["wanchengfuzerensubmitdate"]); }
            set { this["wanchengfuzerensubmitdate"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }

        }
        [CnColumnNameAttribute("是否整改")]
        public string ZhengGai
        {
            get { return this["zhenggai"]; }
            set { this["zhenggai"] = value; }


        }
        [CnColumnNameAttribute("考评意见")]
        public string YiJian
        {

            get { return this["yijian"]; }
            set { this["yijian"] = value; }

        }
        [CnColumnNameAttribute("考评人")]
        public long KaoPingRen
        {

            get { return long.Parse(this["kaopingren"]); }
            set { this["kaopingren"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }
        [CnColumnNameAttribute("考评人提交时间")]
        public DateTime KaoPingRenSubmitdate
        {

            get { return DateTime.Parse(this["kaopingrensubmitdate"]); }
            set { this["kaopingrensubmitdate"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }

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
                // Deletes each loaded annex before the record is removed; a record whose Annexs
                // was never filled by postLoad or GetPosts removes none.
                item.delete(true);
            }

            // Returns true regardless of what the annex deletes returned.
            return true;
        }



        protected override bool postLoad()
        {
            // Picks menus whose Name equals this instance's _fromMenuName and lets getOneMenu
            // choose one; its id scopes the annex query.
            var m = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where((w) => w.Name == _fromMenuName).ToList());
            // An annex belongs to this record when task_annexs.id equals this record's id and
            // task_annexs.menu_id equals the menu's id. Setting it through Annexs raises a change
            // notification.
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
                // Signals that the collection itself was replaced, which item-level
                // ObservableCollection events do not cover.
                this.RaisePropertyChanged(() => this.Annexs);
            }
        }





        public static long GetPostsCount(Dictionary<string, List<string>> options)
        {
            // Counts rows for the same options dictionary that GetPosts accepts.
            return DatabaseObject._GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }

        public static Dictionary<long, DatabaseObject_TaskWorkplanPaiGongDan> GetPosts(Dictionary<string, List<string>> options)
        {
            // This method adds no default order, so row order, and with it IsIndex, follows
            // whatever the options specify.
            var sqlitedatabases = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            var data = new Dictionary<long, DatabaseObject_TaskWorkplanPaiGongDan>();
            // BuildMultiple receives the type's full name and returns records keyed by id, cast
            // back to this type here.
            foreach (var item in DatabaseObject.BuildMultiple(typeof(DatabaseObject_TaskWorkplanPaiGongDan).ToString(), sqlitedatabases))
            {
                data.Add(item.Key, (DatabaseObject_TaskWorkplanPaiGongDan)item.Value);
            }
            if (data.Count == 0)
            {
                // Returning early skips the menu lookup when nothing matched.
                return new Dictionary<long, DatabaseObject_TaskWorkplanPaiGongDan>();
            }
            // The menu is resolved once through the static FromMenuName and reused for every row.
            var m = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where((w) => w.Name == FromMenuName).ToList());
            long i = 1;
            foreach (var item in data)
            {
                // Runs one annex query per row, so a ten-row result runs ten further queries.
                data[item.Key].Annexs = new ObservableCollection<DatabaseObject_TaskAnnex>(
                    DatabaseObject_TaskAnnex.GetAnnexs(
                        new Dictionary<string, List<string>>
                        {
                            { "where", new List<string> { "task_annexs.id=" + item.Key.ToString(), "task_annexs.menu_id=" + m.GetId.ToString() } }
                        }
                    ).Values
                );
                // IsIndex counts from 1 in the dictionary's enumeration order.
                data[item.Key].IsIndex = i;
                i++;
            }
            return data;
        }

        public static List< DatabaseObject_TaskWorkplanPaiGongDan> GetPostForSql(List<string> options_w)
        {

            // Only where clauses are passed, with no order, so the list follows whatever order the
            // query returns.
            var sql = _GetBaseQueryString(
                   new Dictionary<string, List<string>> {
                    { "where", options_w } },
                   TABLE_NAME, ID_FIELD);



            // Raw rows arrive as dictionaries mapping column names to text.
            List<Dictionary<string, string>> sqldatas = GetSqlData(Settings.DesktopDbName, TABLE_NAME, sql);

            var data =new List< DatabaseObject_TaskWorkplanPaiGongDan>();
            if (sqldatas.Count > 0)
            {
                for (int i = 0; i < sqldatas.Count; i++)
                {
                    DatabaseObject_TaskWorkplanPaiGongDan o = new DatabaseObject_TaskWorkplanPaiGongDan();
                    // IsIndex is the 1-based row position, so the first row gets 1.
                    o.IsIndex = i + 1;
                    // Blank numeric columns become 0 instead of throwing; the id is stored in
                    // TmpId.
                    o.TmpId = StringHelper.IsNullOrWhiteSpace(sqldatas[i][ID_FIELD]) ? 0L : long.Parse(sqldatas[i][ID_FIELD]);
                    o.Task_id = StringHelper.IsNullOrWhiteSpace(sqldatas[i]["task_id"]) ? 0L : long.Parse(sqldatas[i]["task_id"]);
                    o.Duser_id = StringHelper.IsNullOrWhiteSpace(sqldatas[i]["duser_id"]) ? 0L : long.Parse(sqldatas[i]["duser_id"]);
                    // Unlike the numeric columns, date columns get no blank check. An empty
                    // ts_created, ts_update, startdate, stopdate, submitdate,
                    // wanchengfuzerensubmitdate or kaopingrensubmitdate makes Convert.ToDateTime
                    // throw FormatException and ends the whole call.
                    o.Ts_created = Convert.ToDateTime(sqldatas[i]["ts_created"]);
                    o.Ts_update = Convert.ToDateTime(sqldatas[i]["ts_update"]);
                    o.Status = sqldatas[i]["status"];
                    o.DuserId = StringHelper.IsNullOrWhiteSpace(sqldatas[i]["duserid"]) ? 0L : long.Parse(sqldatas[i]["duserid"]);
                    o.Title = sqldatas[i]["title"];
                    o.Content = sqldatas[i]["content"];
                    o.KaoHeBiaoZhun = sqldatas[i]["kaohebiaozhun"];
                    o.StartDate = Convert.ToDateTime(sqldatas[i]["startdate"]);
                    o.StopDate = Convert.ToDateTime(sqldatas[i]["stopdate"]);
                    o.Submitdate = Convert.ToDateTime(sqldatas[i]["submitdate"]);
                    o.BanLiJinDuHuiBao = sqldatas[i]["banlijinduhuibao"];
                    o.WanChengFuZeRen = StringHelper.IsNullOrWhiteSpace(sqldatas[i]["wanchengfuzeren"]) ? 0L : long.Parse(sqldatas[i]["wanchengfuzeren"]);
                    o.WanChengFuZeRenSubmitdate = Convert.ToDateTime(sqldatas[i]["wanchengfuzerensubmitdate"]);
                    o.ZhengGai = sqldatas[i]["zhenggai"];
                    o.YiJian = sqldatas[i]["yijian"];
                    o.KaoPingRen = StringHelper.IsNullOrWhiteSpace(sqldatas[i]["kaopingren"]) ? 0L : long.Parse(sqldatas[i]["kaopingren"]);
                    o.KaoPingRenSubmitdate = Convert.ToDateTime(sqldatas[i]["kaopingrensubmitdate"]);
                    // The result is a list rather than a dictionary, so rows sharing an id are all
                    // kept, and Annexs stays empty on each.
                    data.Add(o);
                }
            }
            return data;
        }


        public Brush StatusBackground
        {
            get
            {
                // Always white, whatever the status.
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
