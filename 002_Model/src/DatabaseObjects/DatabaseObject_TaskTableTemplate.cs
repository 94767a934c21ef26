/*
 * Maps one row of the task_tabletemplate table to an object and ties it to two child tables,
 * fill-in divisions and field definitions, both linked by task_id. Scalar columns are registered
 * in the constructor and kept as text in the base indexer; the typed properties parse that text
 * when read. Children arrive by one of three paths: postLoad queries them for a single loaded
 * record, GetPosts queries them for each template, and GetPostsForSql fetches all of them in two
 * queries and groups them in memory. Deleting a template first deletes the children held in
 * Divisions and ZiDuans, so those collections must already be filled by one of these paths.
 */
using Infrastructure;
using Infrastructure.Attribute;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace Model.DatabaseObjects
{
    /// <summary>
    /// 任务计划台帐
    /// </summary>
    public class DatabaseObject_TaskTableTemplate : DatabaseObject
    {
        #region === 对象定义 ===
        /// <summary>
        /// Read from Settings.DesktopDbName once, when the type is first initialized; the queries
        /// that use this field do not see later changes to the setting.
        /// </summary>
        private static string CONNECTIONSTRING = Settings.DesktopDbName;

        public const string TABLE_NAME = "task_tabletemplate";
        /// <summary>
        /// This is the primary key column. Both child tables point back to it through their own
        /// task_id column.
        /// </summary>
        const string ID_FIELD = "task_id";

        public DatabaseObject_TaskTableTemplate()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            // Each column is registered as name, type and default text. Status starts as "S", the
            // same value as STATUS_SAVE, so a new template counts as not submitted and
            // StatusBackground shows it in red.
            add("duser_id", "long", "");
            add("agency_id", "long", "");
            add("division_id", "long", "");
            add("status", "chr", "S");
            add("name", "chr", "");
            add("tabletype", "chr", "");
            add("content", "text", "");
            add("isvalidation", "chr", "");
            add("submitdate", "datetime", "");
        }

        /// <summary>
        /// 获取或设置： 用户
        /// </summary>
        [CnColumnName("用户")]
        public long Duser_id
        {
            // The getter parses the stored text, so it needs the column to hold a numeric string.
            // The setter stores the decimal text of the long; for example, 42 is stored as "42".
            get { return long.Parse(this["duser_id"]); }
            set
            {
                this["duser_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");
            }
        }

        /// <summary>
        /// 获取或设置： 机构
        /// </summary>
        [CnColumnName("机构")]
        public long Agency_id
        {
            get { return long.Parse(this["agency_id"]); }
            set
            {
                this["agency_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");
            }
        }

        /// <summary>
        /// 获取或设置： 一级部门ID
        /// </summary>
        [CnColumnName("一级部门")]
        public long Division_id
        {
            get { return long.Parse(this["division_id"]); }
            set
            {
                this["division_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");
            }
        }

        /// <summary>
        /// 获取或设置： 提交状态
        /// </summary>
        public const string STATUS_SAVE = "S";
        /// <summary>
        /// StatusBackground treats only STATUS_LIVE as submitted. Every other value, including
        /// STATUS_SAVE, is shown in red.
        /// </summary>
        public const string STATUS_LIVE = "L";
        [CnColumnName("提交状态")]
        public string Status
        {
            get { return this["status"]; }
            set
            {
                this["status"] = value;
            }
        }

        /// <summary>
        /// 获取或设置： 表格名称
        /// </summary>
        [CnColumnName("表格名称")]
        public string Name
        {
            get { return this["name"]; }
            set
            {
                this["name"] = value;
            }
        }

        /// <summary>
        /// 获取或设置： 台账类型
        /// </summary>
        [CnColumnName("台账类型")]
        public string TableType
        {
            get { return this["tabletype"]; }
            set
            {
                this["tabletype"] = value;
            }
        }

        /// <summary>
        /// 获取或设置： 填制说明
        /// </summary>
        [CnColumnName("填制说明")]
        public string Content
        {
            get { return this["content"]; }
            set
            {
                this["content"] = value;
            }
        }
        /// <summary>
        /// 获取或设置： 校验有效期
        /// </summary>
        [CnColumnName("校验有效期")]
        public string IsValidation
        {
            get { return this["isvalidation"]; }
            set
            {
                this["isvalidation"] = value;
            }
        }
        /// <summary>
        /// 获取或设置： 提交时间
        /// </summary>
        [CnColumnName("提交时间")]
        public DateTime Submitdate
        {
            // The value is stored as text in the pattern yyyy-MM-dd HH:mm:ss and read back with
            // DateTime.Parse, so the stored text must be readable as a date under the current
            // culture.
            get { return DateTime.Parse(this["submitdate"]); }
            set
            {
                this["submitdate"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";
            }
        }

        ObservableCollection<DatabaseObject_TaskTableTemplateDivision> divisions;
        public ObservableCollection<DatabaseObject_TaskTableTemplateDivision> Divisions
        {
            get { return divisions; }
            set
            {
                // Notification is raised only when a different collection instance is assigned.
                // Adding or removing items inside the collection is reported by the
                // ObservableCollection itself.
                if (divisions != value)
                {
                    divisions = value;
                    RaisePropertyChanged(() => Divisions);
                }
            }
        }

        ObservableCollection<DatabaseObject_TaskTableTemplateZiDuan> ziDuans;
        public ObservableCollection<DatabaseObject_TaskTableTemplateZiDuan> ZiDuans
        {
            get { return ziDuans; }
            set
            {
                if (ziDuans != value)
                {
                    ziDuans = value;
                    RaisePropertyChanged(() => ZiDuans);
                }
            }
        }

        public string ContentText //填制说明的显示文本。
        {
            // For example, Content "A" gives "填制说明:A", and null or whitespace Content gives the
            // bare prefix.
            get { return "填制说明:" + (Content.IsNullOrWhiteSpace() ? "" : Content); }
        }
        #endregion

        #region === 对象过程 ===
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

        /// <summary>
        /// This collection starts empty, unlike Divisions and ZiDuans, and none of this class's
        /// load methods fill it. Its setter raises notification even when the same instance is
        /// assigned again.
        /// </summary>
        ObservableCollection<DatabaseObject_TaskAnnex> annexs = new ObservableCollection<DatabaseObject_TaskAnnex>();
        public ObservableCollection<DatabaseObject_TaskAnnex> Annexs
        {
            get { return annexs; }
            set
            {
                annexs = value; RaisePropertyChanged(() => Annexs);
            }
        }

        /// <summary>
        /// Each child division and field row is removed through its own delete(true) call.
        /// Divisions and ZiDuans must be non-null here, which means they were loaded through
        /// postLoad, GetPosts or GetPostsForSql, or were assigned.
        /// </summary>
        protected override bool preDelete()
        {
            foreach (var item in Divisions)
            {
                item.delete(true);
            }
            foreach (var item in ZiDuans)
            {
                item.delete(true);
            }
            return true;
        }
        protected override bool postLoad()
        {
            // Loads this record's children by matching their task_id to this record's id. The
            // field query gets ranking ASC order from the child GetPosts, because no order is
            // given here.
            Divisions = new ObservableCollection<DatabaseObject_TaskTableTemplateDivision>(DatabaseObject_TaskTableTemplateDivision.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { DatabaseObject_TaskTableTemplateDivision.TABLE_NAME + ".task_id=" + this.GetId } } }).Values);

            ZiDuans = new ObservableCollection<DatabaseObject_TaskTableTemplateZiDuan>(DatabaseObject_TaskTableTemplateZiDuan.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { DatabaseObject_TaskTableTemplateZiDuan.TABLE_NAME + ".task_id=" + this.GetId } } }).Values);
            return true;
        }
        #endregion

        #region === 对象静态 ===
        public static long GetPostsCount(Dictionary<string, List<string>> options)
        {
            return _GetCount(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
        }
        /// <summary>
        /// Builds one object per returned row, keyed by id, then fills each template's children
        /// with two more queries for that template. For 3 templates this is 1 + 6 queries.
        /// </summary>
        public static Dictionary<long, DatabaseObject_TaskTableTemplate> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> contents = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            Dictionary<long, DatabaseObject_TaskTableTemplate> infors = new Dictionary<long, DatabaseObject_TaskTableTemplate>();
            foreach (var item in BuildMultiple(typeof(DatabaseObject_TaskTableTemplate).ToString(), contents))
            {
                infors.Add(item.Key, (DatabaseObject_TaskTableTemplate)item.Value);
            }
            if (infors.Count == 0) { return new Dictionary<long, DatabaseObject_TaskTableTemplate>(); }

            DatabaseObject_Menu menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == FromMenuName).ToList());

            long i = 1;
            foreach (var item in infors)
            {
                infors[item.Key].Divisions = new ObservableCollection<DatabaseObject_TaskTableTemplateDivision>(DatabaseObject_TaskTableTemplateDivision.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { DatabaseObject_TaskTableTemplateDivision.TABLE_NAME + ".task_id=" + item.Key.ToString() } } }).Values);

                infors[item.Key].ZiDuans = new ObservableCollection<DatabaseObject_TaskTableTemplateZiDuan>(DatabaseObject_TaskTableTemplateZiDuan.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string>() { DatabaseObject_TaskTableTemplateZiDuan.TABLE_NAME + ".task_id=" + item.Key.ToString() } } }).Values);

                // IsIndex is a running number that starts at 1 and follows the dictionary's
                // enumeration order.
                infors[item.Key].IsIndex = i; i++;
            }
            return infors;
        }

        /// <summary>
        /// options_w becomes the where clause, and options_o becomes the order clause when it is
        /// non-empty. Each row is turned into an object field by field, without BuildMultiple.
        /// Children of all returned templates are read with one query per child table and then
        /// split in memory, so 3 templates cost 1 + 2 queries.
        /// </summary>
        public static Dictionary<long, DatabaseObject_TaskTableTemplate> GetPostsForSql(List<string> options_w, List<string> options_o = null)
        {
            Dictionary<string, List<string>> option = new Dictionary<string, List<string>>() { { "where", options_w } };

            if (options_o != null && options_o.Count > 0)
            {
                option.Add("order", options_o);
            }
            string sql = _GetBaseQueryString(option, TABLE_NAME, ID_FIELD);
            var contents = GetSqlData(Settings.DesktopDbName, TABLE_NAME, sql);
            Dictionary<long, DatabaseObject_TaskTableTemplate> infors = new Dictionary<long, DatabaseObject_TaskTableTemplate>();
            if (contents.Count > 0)
            {
                // Both child queries take the id column of every returned row, so they run only
                // when at least one template was found.
                List<DatabaseObject_TaskTableTemplateDivision> divisions =
                    DatabaseObject_TaskTableTemplateDivision.GetPostsForSql(contents.Select(s => s[ID_FIELD]).ToList());

                List<DatabaseObject_TaskTableTemplateZiDuan> ziDuans =
                    DatabaseObject_TaskTableTemplateZiDuan.GetPostsForSql(contents.Select(s => s[ID_FIELD]).ToList());

                for (int i = 0; i < contents.Count; i++)
                {
                    DatabaseObject_TaskTableTemplate template = new DatabaseObject_TaskTableTemplate();
                    // IsIndex follows row order from 1. Blank id or numeric columns become 0, so
                    // long.Parse is never given blank text.
                    template.IsIndex = i + 1;
                    template.TmpId = contents[i][ID_FIELD].IsNullOrWhiteSpace() ? 0 : long.Parse(contents[i][ID_FIELD]);
                    template.Duser_id = contents[i]["duser_id"].IsNullOrWhiteSpace() ? 0 : long.Parse(contents[i]["duser_id"]);
                    template.Agency_id = contents[i]["agency_id"].IsNullOrWhiteSpace() ? 0 : long.Parse(contents[i]["agency_id"]);
                    template.Division_id = contents[i]["division_id"].IsNullOrWhiteSpace() ? 0 : long.Parse(contents[i]["division_id"]);
                    template.Status = contents[i]["status"];
                    template.Name = contents[i]["name"];
                    template.TableType = contents[i]["tabletype"];
                    template.Content = contents[i]["content"];
                    template.IsValidation = contents[i]["isvalidation"];
                    template.Submitdate = Convert.ToDateTime(contents[i]["submitdate"]);

                    // Children are picked by comparing their Task_id with this template's GetId.
                    // Where keeps query order, so field rows stay sorted by ranking.
                    template.Divisions = new ObservableCollection<DatabaseObject_TaskTableTemplateDivision>(divisions.Where(w => w.Task_id == template.GetId).ToList());

                    template.ZiDuans = new ObservableCollection<DatabaseObject_TaskTableTemplateZiDuan>(ziDuans.Where(w => w.Task_id == template.GetId).ToList());

                    // Dictionary.Add throws ArgumentException on a repeated key, so each row must
                    // yield a distinct id.
                    infors.Add(template.GetId, template);
                }
            }
            return infors;
        }


        public Brush StatusBackground
        {
            get
            {
                if (Status != STATUS_LIVE) //判断当前台帐如果不是已经提报的，那么显示红色，提示用户未提交
                    return Brushes.Red;
                return Brushes.White;
            }
        }

        public static string FromMenuName
        {
            get
            {
                return GetFromMenuName(TABLE_NAME);
            }
        }
        #endregion
    }
}
