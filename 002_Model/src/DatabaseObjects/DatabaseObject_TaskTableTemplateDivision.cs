/*
 * Represents one fill-in division assigned to a task template and keeps the stored divisionid in
 * step with a selected menu entry. Each instance builds its own list of selectable divisions from
 * the session's menus: entries under the current agency that are either the user's own division or
 * have a name containing "供汽站". Assigning Division copies its id and name into DivisionId and
 * DivisionName, and a change of name marks the record edited. After loading, each load path
 * matches Division against that list by DivisionId again and clears DivisionName when nothing
 * matches.
 */
using Infrastructure;
using Infrastructure.Attribute;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Model.DatabaseObjects
{
    /// <summary>
    /// 任务计划填制部门台帐
    /// </summary>
    public class DatabaseObject_TaskTableTemplateDivision : DatabaseObject
    {
        #region === 对象定义 ===
        public static string CONNECTIONSTRING = Settings.DesktopDbName;

        public const string TABLE_NAME = "task_tabletemplate_division";
        const string ID_FIELD = "id";

        public DatabaseObject_TaskTableTemplateDivision()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            add("task_id", "long", "");
            add("divisionid", "long", "");

            // The field is set directly, so the matching in the Divisions setter does not run
            // here; the constructor picks the first entry, or a new DatabaseObject_Menu when the
            // list is empty. This filter runs for every constructed instance, including each row
            // of a load.
            divisions = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_Menu>(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.Agency.GetId && (w.GetId == _InitLoginDatabaseObjects.Duser.Division_id || w.Name.Contains("供汽站"))).ToList());

            if (divisions.Count > 0)
            {
                //默认选择第一个有效的数据
                Division = divisions.FirstOrDefault();
            }
            else
            {
                Division = new DatabaseObject_Menu();
            }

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
                this["task_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");
            }
        }

        /// <summary>
        /// 获取或设置： 填制部门
        /// </summary>
        [CnColumnName("填制部门")]
        public long DivisionId
        {
            get { return long.Parse(this["divisionid"]); }
            set
            {
                this["divisionid"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");
            }
        }
        /// <summary>
        /// 获取或设置： 填制部门
        /// </summary>
        ObservableCollection<DatabaseObject_Menu> divisions;
        public ObservableCollection<DatabaseObject_Menu> Divisions
        {
            get { return divisions; }
            set
            {
                if (divisions != value)
                {
                    divisions = value;
                    RaisePropertyChanged(() => Divisions);

                    // After a new list is assigned, the entry whose id equals the current
                    // DivisionId is kept if getOneMenu returns a saved menu for it. Otherwise
                    // Division falls back to the first entry, or to null when the list is empty.
                    var tmp = DatabaseObject_Menu.getOneMenu(divisions.Where(w => w.GetId == DivisionId).ToList());
                    Division = tmp.isSaved() ? tmp : divisions.FirstOrDefault();
                }
            }
        }

        DatabaseObject_Menu division;
        public DatabaseObject_Menu Division
        {
            get { return division; }
            set
            {
                if (division != value)
                {
                    division = value;
                    RaisePropertyChanged(() => Division);

                    // A null Division leaves DivisionId and DivisionName unchanged, so the load
                    // paths clear DivisionName themselves when no entry matches.
                    if (division != null)
                    {
                        DivisionId = division.GetId;
                        DivisionName = division.Name;
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置： 填制部门
        /// </summary>
        string divisionName;
        [CnColumnName("填制部门名称")]
        public string DivisionName
        {
            get { return divisionName; }
            set
            {
                if (divisionName != value)
                {
                    divisionName = value;
                    RaisePropertyChanged(() => DivisionName);

                    // Every real name change sets IsEdit, including the one caused by assigning
                    // Division in the constructor or during a load. A record can therefore be
                    // marked edited just by being created or loaded.
                    IsEdit = true;
                }
            }
        }

        protected override bool postLoad()
        {
            // Matches the loaded DivisionId against the list built in the constructor; assigning
            // the match writes the same id back. With no match, Division becomes null and the next
            // line clears the name left over from the constructor's default pick.
            Division = divisions.Where(w => w.GetId == DivisionId).FirstOrDefault();
            if (Division == null) { DivisionName = string.Empty; }
            return true;
        }

        /// <summary>
        /// Builds objects through BuildMultiple, applies the same session filter once, and matches
        /// each record's Division against that shared list again. IsIndex counts from 1 in
        /// enumeration order.
        /// </summary>
        public static IDictionary<long, DatabaseObject_TaskTableTemplateDivision> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> contents = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_TaskTableTemplateDivision> infors = new Dictionary<long, DatabaseObject_TaskTableTemplateDivision>();
            foreach (var item in BuildMultiple(typeof(DatabaseObject_TaskTableTemplateDivision).ToString(), contents))
            {
                infors.Add(item.Key, (DatabaseObject_TaskTableTemplateDivision)item.Value);
            }
            if (infors.Count == 0) { return infors; }

            List<DatabaseObject_Menu> divisions = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.Agency.GetId && (w.GetId == _InitLoginDatabaseObjects.Duser.Division_id || w.Name.Contains("供汽站"))).ToList();
            long i = 1;
            foreach (var item in infors)
            {
                infors[item.Key].Division = divisions.Where(w => w.GetId == item.Value.DivisionId).FirstOrDefault();
                if (infors[item.Key].Division == null) { infors[item.Key].DivisionName = string.Empty; }
                infors[item.Key].IsIndex = i; i++;
            }
            return infors;
        }

        public static List<DatabaseObject_TaskTableTemplateDivision> GetPostsForSql(List<string> in_select)
        {
            // Each id is parsed again as a long, and any id that cannot be parsed becomes 0 before
            // joining. For example, ["12", "x", "7"] gives task_id IN (12,0,7).
            string sql = _GetBaseQueryString(new Dictionary<string, List<string>>() { { "where", new List<string>() { TABLE_NAME + ".task_id IN (" + string.Join(",", in_select.Select(s => { long id; return long.TryParse(s, out id) ? id.ToString() : "0"; })) + ")" } } }, TABLE_NAME, ID_FIELD);
            var contents = GetSqlData(Settings.DesktopDbName, TABLE_NAME, sql);
            List<DatabaseObject_TaskTableTemplateDivision> list = new List<DatabaseObject_TaskTableTemplateDivision>();
            if (contents.Count > 0)
            {
                for (int i = 0; i < contents.Count; i++)
                {
                    DatabaseObject_TaskTableTemplateDivision info = new DatabaseObject_TaskTableTemplateDivision();
                    // IsIndex follows row order from 1, and blank numeric columns become 0.
                    info.IsIndex = i + 1;
                    info.TmpId = contents[i][ID_FIELD].IsNullOrWhiteSpace() ? 0 : long.Parse(contents[i][ID_FIELD]);
                    info.Task_id = contents[i]["task_id"].IsNullOrWhiteSpace() ? 0 : long.Parse(contents[i]["task_id"]);
                    // These records are built field by field and postLoad does not run, so
                    // Division is refreshed from this id here.
                    info.DivisionId = contents[i]["divisionid"].IsNullOrWhiteSpace() ? 0 : long.Parse(contents[i]["divisionid"]);
                    // The lookup uses this instance's own list from the constructor. With no
                    // match, Division becomes null, and the next line clears the default name.
                    info.Division = info.Divisions.Where(w => w.GetId == info.DivisionId).FirstOrDefault();
                    if (info.Division == null) { info.DivisionName = string.Empty; }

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
