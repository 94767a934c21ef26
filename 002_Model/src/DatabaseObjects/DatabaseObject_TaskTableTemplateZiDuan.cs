/*
 * Represents one field definition of a task template: its name, value type and sort rank, linked
 * to the template by task_id. Each setter writes the column only when the text differs, then
 * raises notification. Setting Name to "有效期" or "提前提醒天数" also sets LeiXing to "日期型" or "整数型". Both
 * loaders return rows sorted by ranking ascending: GetPosts adds that order when the caller gives
 * none, and GetPostsForSql always uses it.
 */
using Infrastructure;
using Infrastructure.Attribute;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.DatabaseObjects
{
    /// <summary>
    /// 任务计划填制字段台帐
    /// </summary>
    public class DatabaseObject_TaskTableTemplateZiDuan : DatabaseObject
    {
        #region === 对象定义 ===
        public static string CONNECTIONSTRING = Settings.DesktopDbName;

        public const string TABLE_NAME = "task_tabletemplate_ziduan";
        const string ID_FIELD = "id";

        public DatabaseObject_TaskTableTemplateZiDuan()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            add("task_id", "long", "");
            add("name", "chr", "");
            add("leixing", "chr", "");
            add("ranking", "int", "");
        }

        /// <summary>
        /// 获取或设置： 主表
        /// </summary>
        [CnColumnName("主表")]
        public long Task_id
        {
            get { return long.Parse(this["task_id"]); }
            set
            {
                // Compares the stored text with the new value's text, so an unchanged id raises no
                // notification. For example, setting 5 when "5" is stored does nothing.
                if (this["task_id"] != value.ToString())
                {
                    this["task_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");
                    RaisePropertyChanged(() => Task_id);
                }
            }
        }

        /// <summary>
        /// 获取或设置：字段名
        /// </summary>
        [CnColumnName("字段名称")]
        public string Name
        {
            get { return this["name"]; }
            set
            {
                if (this["name"] != value)
                {
                    this["name"] = value;
                    RaisePropertyChanged(() => Name);

                    // The forced type is only a default, because any LeiXing assignment made after
                    // Name replaces it.
                    if (this["name"] == "有效期")
                    {
                        this.LeiXing = "日期型";
                    }
                    if (this["name"] == "提前提醒天数")
                    {
                        this.LeiXing = "整数型";
                    }
                }
            }
        }
        /// <summary>
        /// 获取或设置：字段类型
        /// </summary>
        [CnColumnName("字段类型")]
        public string LeiXing
        {
            get { return this["leixing"]; }
            set
            {
                if (this["leixing"] != value)
                {
                    this["leixing"] = value;
                    RaisePropertyChanged(() => LeiXing);
                }
            }
        }
        /// <summary>
        /// 获取或设置：排序
        /// </summary>
        [CnColumnName("排序")]
        public int Ranking
        {
            get { return int.Parse(this["ranking"]); }
            set
            {
                // An unchanged rank raises no notification. A new rank is stored as its decimal
                // text, so 3 becomes "3".
                if (this["ranking"] != value.ToString())
                {
                    this["ranking"] = (int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0");
                    RaisePropertyChanged(() => Ranking);
                }
            }
        }

        public static IDictionary<long, DatabaseObject_TaskTableTemplateZiDuan> GetPosts(Dictionary<string, List<string>> options)
        {
            // The default order is added to the caller's own dictionary, so the options passed in
            // come back with an order key. An order that is already given is left as it is.
            if (!options.Keys.Contains("order")) { options.Add("order", new List<string>() { TABLE_NAME + ".ranking  ASC" }); }

            IList<Dictionary<string, string>> contents = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_TaskTableTemplateZiDuan> infors = new Dictionary<long, DatabaseObject_TaskTableTemplateZiDuan>();
            foreach (var item in BuildMultiple(typeof(DatabaseObject_TaskTableTemplateZiDuan).ToString(), contents))
            {
                infors.Add(item.Key, (DatabaseObject_TaskTableTemplateZiDuan)item.Value);
            }
            if (infors.Count == 0) { return infors; }

            long i = 1;
            foreach (var item in infors)
            {
                // IsIndex counts from 1 in the dictionary's enumeration order.
                infors[item.Key].IsIndex = i; i++;
            }
            return infors;
        }

        public static List<DatabaseObject_TaskTableTemplateZiDuan> GetPostsForSql(List<string> in_select)
        {
            // Ids are parsed again as longs, and any that cannot be parsed become 0; for example,
            // ["4", "?"] gives task_id IN (4,0). The fixed ranking order keeps fields sorted when
            // callers later filter them by template.
            string sql = _GetBaseQueryString(new Dictionary<string, List<string>>() { { "where", new List<string>() { TABLE_NAME + ".task_id IN (" + string.Join(",", in_select.Select(s => { long id; return long.TryParse(s, out id) ? id.ToString() : "0"; })) + ")" } }, { "order", new List<string>() {TABLE_NAME + ".ranking  ASC" } } }, TABLE_NAME, ID_FIELD);
            var contents = GetSqlData(Settings.DesktopDbName, TABLE_NAME, sql);
            List<DatabaseObject_TaskTableTemplateZiDuan> list = new List<DatabaseObject_TaskTableTemplateZiDuan>();
            if (contents.Count > 0)
            {
                for (int i = 0; i < contents.Count; i++)
                {
                    DatabaseObject_TaskTableTemplateZiDuan info = new DatabaseObject_TaskTableTemplateZiDuan();
                    info.IsIndex = i + 1;
                    info.TmpId = contents[i][ID_FIELD].IsNullOrWhiteSpace() ? 0 : long.Parse(contents[i][ID_FIELD]);
                    info.Task_id = contents[i]["task_id"].IsNullOrWhiteSpace() ? 0 : long.Parse(contents[i]["task_id"]);
                    info.Name = contents[i]["name"];
                    // This runs after Name, so the stored type replaces any type that Name's
                    // setter forced.
                    info.LeiXing = contents[i]["leixing"];
                    // A blank rank loads as 0, the same way blank ids do.
                    info.Ranking = contents[i]["ranking"].IsNullOrWhiteSpace() ? 0 : int.Parse(contents[i]["ranking"]);
                    list.Add(info);
                }
            }
            return list;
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
