/*
 * Maps one row of the shiwutaizhang_notes table, keyed by note_id, onto Id, Note and Ts_created
 * through the base class's string indexer, and GetPosts loads matching rows into a dictionary
 * keyed by id, with a 1-based IsIndex on each.
 */
using System;
using Infrastructure.Attribute;
using WcfClient;
using System.Collections.Generic;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_ShiWuTaiZhangNote: DatabaseObject //数据对象类  
    {
        //表对应类名称
        public const string TABLE_NAME = "shiwutaizhang_notes"; //表名称
        #region 默认属性
        public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
        private const string ID_FIELD = "note_id";//主键字段

        public DatabaseObject_ShiWuTaiZhangNote()
        {
            // Binds the instance to the desktop database, this table and note_id, then registers
            // each column with its type; ts_created is passed the current time stamp text.
            __construct(CONNECTIONSTRING, DatabaseObject_ShiWuTaiZhangNote.TABLE_NAME, DatabaseObject_ShiWuTaiZhangNote.ID_FIELD);
            add("id", "long");
            add("note", "text");
            add("ts_created", "datetime",
                WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

            //删除/添加字段后需修改此处
        }
        #endregion

        #region 字段映射
        [CnColumnName("主表")]
        public long Id
        {
            get
            {
                // long.Parse throws if the stored text is empty or not a whole number.
                return long.Parse(this["id"]);
            }
            set
            {
                this["id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
            }
        }

        [CnColumnName("备注")]
        public string Note
        {
            get
            {
                return this["note"];
            }
            set
            {
                this["note"] = value;
            }
        }

        [CnColumnName("创建时间")]
        public DateTime Ts_created
        {
            get
            {
                return DateTime.Parse(this["ts_created"]);
            }
            set
            {
                // Stores one fixed yyyy-MM-dd HH:mm:ss form so the getter can parse it back; the
                // epoch text is the fallback.
                this["ts_created"] = (DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");
            }
        }

        #endregion
        #region 自定义方法
        #endregion 
        #region 静态方法
        public static IDictionary<long, DatabaseObject_ShiWuTaiZhangNote> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> query = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_ShiWuTaiZhangNote> posts = new Dictionary<long, DatabaseObject_ShiWuTaiZhangNote>();
            // The class's full name is passed as text, so it must follow any rename.
            foreach (KeyValuePair<long, object> post in BuildMultiple("Model.DatabaseObjects.DatabaseObject_ShiWuTaiZhangNote", query))
            {
                posts.Add(post.Key, (DatabaseObject_ShiWuTaiZhangNote)post.Value);
            }
            if (posts.Count == 0)
            {
                return posts;
            }
            // Numbers the results from 1 in the dictionary's enumeration order.
            long i = 1;
            foreach (KeyValuePair<long, DatabaseObject_ShiWuTaiZhangNote> post in posts)
            {
                posts[post.Key].IsIndex = i;
                i++;
            }
            return posts;
        }

        public static string FromMenuName
        {
            get
            {
                return GetFromMenuName(TABLE_NAME);
            }
        }
                
        #endregion 静态方法
    }
}
