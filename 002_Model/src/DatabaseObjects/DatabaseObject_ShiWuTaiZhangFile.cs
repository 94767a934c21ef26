/*
 * Maps one row of the shiwutaizhang_files table onto typed properties through the base class's
 * string indexer, and keeps a server-side file in step with that row. Before an insert, preInsert
 * uploads the local file named by PathFilename to a uniquely named path under /tmp and keeps that
 * path in stagingPath. After the insert, postInsert moves the file into a fixed server directory
 * under the new row's id, and preDelete removes that file by id before a delete. Because
 * stagingPath passes from preInsert to postInsert, both must run on the same instance in that
 * order.
 */
using System;
using Infrastructure.Attribute;
using WcfClient;
using System.Collections.Generic;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_ShiWuTaiZhangFile: DatabaseObject //数据对象类  
    {
        //表对应类名称
        public const string TABLE_NAME = "shiwutaizhang_files"; //表名称
        #region 默认属性
        public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
        private const string ID_FIELD = "file_id";//主键字段

        public DatabaseObject_ShiWuTaiZhangFile()
        {
            // Binds the instance to the desktop database, this table and file_id as key field,
            // then registers each column with its type; ts_created is also passed the current
            // UnixTimeConverter time stamp as yyyy-MM-dd HH:mm:ss text.
            __construct(CONNECTIONSTRING, DatabaseObject_ShiWuTaiZhangFile.TABLE_NAME, DatabaseObject_ShiWuTaiZhangFile.ID_FIELD);
            add("id", "long");
            add("filename", "chr");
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
                return long.Parse(this["id"]);
            }
            set
            {
                this["id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
            }
        }

        [CnColumnName("文件名")]
        public string Filename
        {
            get
            {
                return this["filename"];
            }
            set
            {
                this["filename"] = value;
            }
        }

        [CnColumnName("说明")]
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
                // Writes one fixed text form so the getter's DateTime.Parse can read it back; the
                // epoch text is used only if the value's own string fails to parse.
                this["ts_created"] = (DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");
            }
        }

        #endregion
        #region 自定义方法

        /// <summary>
        /// 待上传的本地文件路径
        /// </summary>
        public string PathFilename;

        /// <summary>
        /// 本次上传在服务器临时目录中的路径
        /// </summary>
        private string stagingPath;

        /// <summary>
        /// 服务器临时目录中使用的文件名（仅取文件名部分）
        /// </summary>
        private string GetTmpFilename()
        {
            string name = Filename ?? string.Empty;
            // LastIndexOfAny returns -1 when there is no separator, so +1 keeps the whole string;
            // "C:\docs\a.pdf" gives "a.pdf", and a name ending in a separator gives an empty
            // string, which makes preInsert refuse the insert.
            name = name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            return (name == "." || name == "..") ? string.Empty : name;
        }
        #endregion 
        #region 自定义事件
        /// <summary>
        /// Stages the local file in the server's /tmp under a unique name before the row exists.
        /// Returning false is meant to stop the insert, so a failed upload leaves no row.
        /// </summary>
        protected override bool preInsert()//之前 InsertData
        {
            string tmpFilename = GetTmpFilename();
            if (string.IsNullOrEmpty(tmpFilename))
            {
                return false;
            }
            // A unique prefix keeps two uploads with the same bare name apart in /tmp.
            stagingPath = "/tmp/" + Guid.NewGuid().ToString("N") + "_" + tmpFilename;
            // Uploads PathFilename to a path such as /tmp/ plus 32 hex digits, an underscore and
            // a.pdf; the insert goes ahead only if this upload reports success.
            if (NetTcpDatabaseObjectsClient.UploadFile(PathFilename, stagingPath))
            {
                return true;
            }
            return false;
        }

        protected override bool postInsert()//之后 InsertData
        {
            // base.GetId is the new row's id here, so the staged file is renamed to that bare id
            // with no extension; preDelete builds the same path, so the two strings must stay
            // identical.
            if (NetTcpDatabaseObjectsClient.MoveFile(stagingPath, "/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/shiwutaizhang/" + base.GetId.ToString()))
            {
                return true;
            }
            return false;
        }

        protected override bool preDelete()//之前 DeleteData()
        {
            if (NetTcpDatabaseObjectsClient.DeleteFile("/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/shiwutaizhang/" + base.GetId.ToString()))
            {
                return true;
            }
            return false;
        }

        #endregion 自定义事件
        #region 静态方法
        public static IDictionary<long, DatabaseObject_ShiWuTaiZhangFile> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> query = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_ShiWuTaiZhangFile> posts = new Dictionary<long, DatabaseObject_ShiWuTaiZhangFile>();
            // BuildMultiple is given this class's full name as a string, so renaming the class
            // means changing this text; each built object is cast back and keyed by its id.
            foreach (KeyValuePair<long, object> post in BuildMultiple("Model.DatabaseObjects.DatabaseObject_ShiWuTaiZhangFile", query))
            {
                posts.Add(post.Key, (DatabaseObject_ShiWuTaiZhangFile)post.Value);
            }
            if (posts.Count == 0)
            {
                return posts;
            }
            // IsIndex becomes a 1-based running number in the dictionary's enumeration order; only
            // a property of each value changes, not the dictionary, so this is allowed inside the
            // foreach.
            long i = 1;
            foreach (KeyValuePair<long, DatabaseObject_ShiWuTaiZhangFile> post in posts)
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
