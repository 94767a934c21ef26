/*
 * Maps rows of task_workplan_transactor, each pairing a task_id with a duser_id, to
 * DatabaseObject_TaskWorkplanTransactor records. The constructor registers both columns, and every
 * save, delete and load hook returns true without further work. GetPosts loads the matching rows
 * and numbers them from 1.
 */
namespace Model.DatabaseObjects
{
    using System.Collections.Generic;
    using Infrastructure;
    using Infrastructure.Attribute;
    using WcfClient;

    public class DatabaseObject_TaskWorkplanTransactor : DatabaseObject
    {
        public const string TABLE_NAME = "task_workplan_transactor";
        private const string ID_FIELD = "id";

        private static string CONNECTIONSTRING = Settings.DesktopDbName;

        public DatabaseObject_TaskWorkplanTransactor()
        {
            this.__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            // Both columns default to an empty string, so Task_id and Duser_id throw
            // FormatException if read before being set.
            this.add("task_id", "long", "");
            this.add("duser_id", "long", "");

        }

        [CnColumnNameAttribute("主表")]
        public long Task_id
        {
            get { return long.Parse(this["task_id"]); }
            // A long always formats as parsable text, so its decimal form is what gets stored.
            set { this["task_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }

        [CnColumnNameAttribute("用户")]
        public long Duser_id
        {
            get { return long.Parse(this["duser_id"]); }
            set { this["duser_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }

        }


        protected override bool preInsert()
        {
            //插入主表前的修改

            return true;
        }

        protected override bool preUpdate()
        {
            //修改主表前的修改
            return true;
        }

        protected override bool postInsert()
        {
            //插入主表后的修改
            return true;
        }

        protected override bool postUpdate()
        {
            //修改主表后的修改
            return true;
        }

        protected override bool preDelete()
        {
            return true;
        }


        protected override bool postLoad()
        {

            // No annexes or other related rows are loaded for this type.
            return true;
        }



        public static Dictionary<long, DatabaseObject_TaskWorkplanTransactor> GetPosts(Dictionary<string, List<string>> options)
        {
            var sqlitedatabases = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            var data = new Dictionary<long, DatabaseObject_TaskWorkplanTransactor>();
            foreach (var item in DatabaseObject.BuildMultiple(typeof(DatabaseObject_TaskWorkplanTransactor).ToString(), sqlitedatabases))
            {
                data.Add(item.Key, (DatabaseObject_TaskWorkplanTransactor)item.Value);
            }
            if (data.Count == 0)
            {
                // An empty result returns a new empty dictionary.
                return new Dictionary<long, DatabaseObject_TaskWorkplanTransactor>();
            }



            long i = 1;
            foreach (var item in data)
            {
                // IsIndex numbers rows from 1 in the dictionary's enumeration order. No default
                // order is added, so that order follows the options given.
                data[item.Key].IsIndex = i;
                i++;
            }
            return data;
        }

        public static string FromMenuName
        {
            get
            {
                // The base class derives the menu name from the table name.
                return DatabaseObject.GetFromMenuName(TABLE_NAME);
            }
        }
    }
}
