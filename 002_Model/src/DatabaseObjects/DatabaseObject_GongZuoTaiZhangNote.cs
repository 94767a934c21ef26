/*
 * Maps rows of the gongzuotaizhang_notes table, whose key field is note_id, onto typed properties
 * that read and write string column values held by the DatabaseObject base. The constructor names
 * the connection, table and key, then declares the id, note and ts_created columns with their
 * defaults. Each property parses the stored text on read and formats it on write. GetPosts runs an
 * option-driven query and returns the built objects numbered in order.
 */
using Infrastructure.Attribute;
using System;
using System.Collections.Generic;
using Model.Helpers;


namespace Model.DatabaseObjects
{
    public class DatabaseObject_GongZuoTaiZhangNote : DatabaseObject
    {
        /// <summary> 
        /// 插表的名称。
        /// </summary>
        public const string TABLE_NAME = "gongzuotaizhang_notes";

        /// <summary>
        /// ID的字段名称。
        /// </summary>
        private const string ID_FIELD = "note_id";

        /// <summary>
        /// Read once when the type is first initialized, from the desktop database setting; being a
        /// public static field, a later change applies to every object constructed afterwards.
        /// </summary>
        public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;

        public DatabaseObject_GongZuoTaiZhangNote()
        {
            // Connection, table and key field are registered first, then each column is declared
            // with a type tag and the text it starts with.
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            add("id", "long", "");
            add("note", "text", "");
            // The default creation time is taken when the object is constructed, not when it is
            // saved, and is stored as "yyyy-MM-dd HH:mm:ss" text.
            add("ts_created", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
        }
        #region PROPERTY

        [CnColumnName("主表")]
        public long Id
        {
            // The column starts as an empty string, and long.Parse rejects that, so reading Id
            // needs a loaded or assigned value first.
            get { return long.Parse(this["id"]); }
            // A long always round-trips through ToString, so the stored text is its decimal form,
            // e.g. 42 becomes "42"; the "0" branch cannot be reached from a long.
            set { this["id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }
        [CnColumnName("备注")]
        public string Note
        {
            get { return this["note"]; }
            set {this["note"] = value; }
        }
        [CnColumnName("创建时间")]
        public DateTime Ts_created
        {
            get { return DateTime.Parse(this["ts_created"]); }
            // Stored at whole-second precision, so any fractional seconds of the assigned DateTime
            // are dropped.
            set { this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }
        #endregion PROPERTY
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
        public static IDictionary<long, DatabaseObject_GongZuoTaiZhangNote> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> resultset = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_GongZuoTaiZhangNote> out_posts = new Dictionary<long, DatabaseObject_GongZuoTaiZhangNote>();
            // BuildMultiple is given the type name and returns objects keyed by long; each object
            // is cast back to this type.
            foreach (KeyValuePair<long, object> item in BuildMultiple(typeof(DatabaseObject_GongZuoTaiZhangNote).ToString(), resultset))
                out_posts.Add(item.Key, (DatabaseObject_GongZuoTaiZhangNote)item.Value);
            // An empty result skips the numbering pass.
            if (out_posts.Count <= 0) return out_posts;
            var index = (long)1;
            foreach (var item in out_posts)
            {
                // IsIndex counts from 1 in the dictionary's enumeration order, e.g. three results
                // get 1, 2 and 3.
                out_posts[item.Key].IsIndex = index;
                index++;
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
