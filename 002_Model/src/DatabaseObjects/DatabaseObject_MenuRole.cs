/*
 * Maps rows of the menus_role table, each linking a role id to a menu id, for the menu class to
 * attach as its Roles. GetPosts loads through the base query using caller-supplied options, as the
 * menu class does with a per-menu where clause. GetPostsForSql loads every role for a set of menu
 * ids in a single IN query and builds the objects from raw rows. All lifecycle hooks return true
 * and do nothing else.
 */
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.DatabaseObjects
{
    [Serializable()]
    public class DatabaseObject_MenuRole : DatabaseObject
    {
        public static String CONNECTIONSTRING = "evdenexweb";
        public const String TABLE_NAME = "menus_role";
        private const String ID_FIELD = "id";
        public DatabaseObject_MenuRole()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            add("role_id", "long");
            add("menu_id", "long");
        }
        #region properties

        public long Role_id
        {
            get { return long.Parse(this["role_id"]); }
            // A long always formats to a parseable string, so the value is stored as is; the
            // getter reads it back with long.Parse.
            set { this["role_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }

        public long Menu_id
        {
            get { return long.Parse(this["menu_id"]); }
            set { this["menu_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }



        #endregion

        public static String FromMenuName
        {
            get
            {
                return GetFromMenuName(TABLE_NAME);
            }
        }

        protected override bool postLoad()
        {
            return true;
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
            return true;
        }

        /// <summary>
        /// Builds role objects through the base query and numbers them with a 1-based IsIndex in
        /// dictionary enumeration order; an empty result returns the empty dictionary at once.
        /// </summary>
        public static IDictionary<long, DatabaseObject_MenuRole> GetPosts(Dictionary<String, List<String>> options)
        {

            var retList = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_MenuRole> posts = new Dictionary<long, DatabaseObject_MenuRole>();

            foreach (var o in BuildMultiple(typeof(DatabaseObject_MenuRole).ToString(), retList))
            {
                posts.Add(o.Key, (DatabaseObject_MenuRole)o.Value);
            }
            if (posts.Count == 0)
            {
                return posts;
            }

            long indx = 1;
            foreach (var post in posts)
            {
                posts[post.Key].IsIndex = indx;
                ++indx;
            }

            return posts;
        }

        /// <summary>
        /// The ids are joined with commas into one IN clause, so ["3","7"] gives menus_role.menu_id
        /// IN (3,7); the menu loader calls this only when it has at least one id.
        /// </summary>
        public static List<DatabaseObject_MenuRole> GetPostsForSql(List<String> in_select)
        {
            String sql = _GetBaseQueryString(new Dictionary<string, List<String>> { { "where", new List<String> { "menus_role.menu_id IN (" + String.Join(",", in_select) + ")" } } }, TABLE_NAME, ID_FIELD);
            List<Dictionary<String, String>> DT_ = DatabaseObject.GetSqlData("evdenexweb", TABLE_NAME, sql);
            List<DatabaseObject_MenuRole> posts = new List<DatabaseObject_MenuRole>();

            if (DT_.Count > 0)
            {
                for (int i = 0; i < DT_.Count; ++i)
                {
                    DatabaseObject_MenuRole post = new DatabaseObject_MenuRole();
                    post.IsIndex = (i + 1);
                    // Blank id, role or menu columns become 0 instead of failing in Parse.
                    post.TmpId = DT_[i][ID_FIELD].IsNullOrWhiteSpace() ? 0 : long.Parse(DT_[i][ID_FIELD]);
                    post.Role_id = DT_[i]["role_id"].IsNullOrWhiteSpace() ? 0 : long.Parse(DT_[i]["role_id"]);
                    post.Menu_id = DT_[i]["menu_id"].IsNullOrWhiteSpace() ? 0 : long.Parse(DT_[i]["menu_id"]);
                    posts.Add(post);
                }
            }
            return posts;
        }
    }
}
