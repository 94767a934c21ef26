/*
 * Maps rows of the menus_helps table, which holds a menu id and three text columns, onto typed
 * properties over the base class's string column values, always against the fixed "evdenexweb"
 * database. Its insert, update, load and delete hooks are overridden only to return true. Two
 * readers build objects: GetPosts passes caller options to the shared base query. GetPostsForSql
 * filters a list of menu ids to numeric strings, builds an IN clause from them and fills each
 * object field by field from the raw rows.
 */
using Infrastructure;
using Infrastructure.Attribute;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.DatabaseObjects
{
    [Serializable]
    public class DatabaseObject_MenuHelp : DatabaseObject
    {
        /// <summary> 
        /// 插表的名称。
        /// </summary>
        public const string TABLE_NAME = "menus_helps";

        /// <summary>
        /// ID的字段名称。
        /// </summary>
        private const string ID_FIELD = "id";

        /// <summary>
        /// A fixed database name rather than the desktop setting, which the other tables use;
        /// GetPostsForSql uses the same literal directly.
        /// </summary>
        public static string CONNECTIONSTRING = "evdenexweb";

        public DatabaseObject_MenuHelp()
        {
            // Key field is "id"; the text columns use the "chr" type tag and all start empty.
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            add("menu_id", "long", "");
            add("gongneng", "chr", "");
            add("caozuofangfa", "chr", "");
            add("zhuyishixiang", "chr", "");
        }
        #region PROPERTY

        public long Menu_id
        {
            // Needs a numeric stored value; the empty default fails long.Parse.
            get { return long.Parse(this["menu_id"]); }
            set { this["menu_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }
        public string GongNeng
        {
            get { return this["gongneng"]; }
            set { this["gongneng"] = value; }
        }
        public string CaoZuoFangFa
        {
            get { return this["caozuofangfa"]; }
            set { this["caozuofangfa"] = value; }
        }
        public string ZhuYiShiXiang
        {
            get { return this["zhuyishixiang"]; }
            set { this["zhuyishixiang"] = value; }
        }
        #endregion PROPERTY
        #region Method

        /// <summary>
        /// 数据读取后要执行的操作。
        /// 比如加载订单详细。
        /// </summary>
        protected override bool postLoad()
        {
            // No work after loading; each hook in this region only returns true.
            return true;
        }

        /// <summary>
        /// 保存前做一些操作
        /// </summary>
        /// <returns></returns>
        protected override bool preInsert()
        {
            return true;
        }

        /// <summary>
        /// 更新前主要做哪些操作
        /// </summary>
        /// <returns></returns>
        protected override bool preUpdate()
        {
            return true;
        }

        /// <summary>
        /// 数据保存后需要执行的操作
        /// </summary>
        /// <returns></returns>
        protected override bool postInsert()
        {
            return true;
        }

        /// <summary>
        /// 数据更新后需要执行的操作
        /// </summary>
        /// <returns></returns>
        protected override bool postUpdate()
        {
            return true;
        }

        /// <summary>
        /// 删除之前执行的操作
        /// </summary>
        /// <returns></returns>
        protected override bool preDelete()
        {
            return true;
        }
        #endregion Method
        #region Getter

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
        public static IDictionary<long, DatabaseObject_MenuHelp> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> resultset = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_MenuHelp> out_posts = new Dictionary<long, DatabaseObject_MenuHelp>();
            // Objects come back from BuildMultiple keyed by long and are cast to this type.
            foreach (KeyValuePair<long, object> item in BuildMultiple(typeof(DatabaseObject_MenuHelp).ToString(), resultset))
                out_posts.Add(item.Key, (DatabaseObject_MenuHelp)item.Value);
            // Empty results return at once, before numbering.
            if (out_posts.Count <= 0) return out_posts;
            var index = (long)1;
            foreach (var item in out_posts)
            {
                // Numbering starts at 1 and follows the dictionary's enumeration order.
                out_posts[item.Key].IsIndex = index;
                index++;
            }
            return out_posts;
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
        /// <returns> 从数据库中所有的帖子或者是与特定条件相匹配的帖子。</returns>
        public static List<DatabaseObject_MenuHelp> GetPostsForSql(List<string> in_select)
        {
            // Only strings that parse as long are kept, so the IN list holds integers alone, e.g.
            // ["3", "x", "7"] yields "menus_helps.menu_id IN (3,7)".
            var ids = in_select.Where(s => long.TryParse(s, out long n)).ToList();
            // With no numeric ids the method returns an empty list without querying, which also
            // keeps an empty "IN ()" out of the SQL.
            if (ids.Count == 0) return new List<DatabaseObject_MenuHelp>();
            var where = new Dictionary<string, List<string>>();
            where.Add("where", new List<string>() { "menus_helps.menu_id IN (" + string.Join(",", ids) + ")" });
            // Only builds the SQL text from the where option; execution happens in GetSqlData.
            string sql = _GetBaseQueryString(where, TABLE_NAME, ID_FIELD);
            // The query runs against the fixed "evdenexweb" database named in the constant above.
            List<Dictionary<string, string>> resultset = GetSqlData("evdenexweb", TABLE_NAME, sql);
            List<DatabaseObject_MenuHelp> out_posts = new List<DatabaseObject_MenuHelp>();

            if (resultset.Count > 0)
            {
                // Objects are filled field by field from each row instead of through
                // BuildMultiple, so every row must contain the id, menu_id and three text keys or
                // the indexer throws.
                for (var i = 0; i < resultset.Count; i++)
                {
                    var temp = new DatabaseObject_MenuHelp();
                    // Numbering is 1-based and follows the order of the result rows.
                    temp.IsIndex = i + 1;
                    // A blank id becomes 0 instead of failing long.Parse; the same rule applies to
                    // menu_id below.
                    temp.TmpId = StringHelper.IsNullOrWhiteSpace(resultset[i][ID_FIELD]) ? 0 : long.Parse(resultset[i][ID_FIELD]);
                    temp.Menu_id = StringHelper.IsNullOrWhiteSpace(resultset[i]["menu_id"]) ? 0 : long.Parse(resultset[i]["menu_id"]);

                    temp.GongNeng = resultset[i]["gongneng"];
                    temp.CaoZuoFangFa = resultset[i]["caozuofangfa"];
                    temp.ZhuYiShiXiang = resultset[i]["zhuyishixiang"];

                    out_posts.Add(temp);
                }
            }
            return out_posts;
        }
        #endregion Getter

        public static string FromMenuName
        {
            get { return GetFromMenuName(TABLE_NAME); }
        }
    }
}
