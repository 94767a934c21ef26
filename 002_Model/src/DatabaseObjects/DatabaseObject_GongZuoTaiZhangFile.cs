/*
 * Represents one attachment row in gongzuotaizhang_files, keyed by file_id, whose id column points
 * at its parent record. The row is tied to a file kept on the server through the insert and delete
 * hooks. Before the row is inserted, preInsert uploads the local file named by PathFilename to a
 * uniquely named staging path built from Filename. After the insert, postInsert moves that staged
 * file to a final path named after the new file_id. preDelete removes the server file by the same
 * id before the row goes. PathFilename and Filename therefore have to be set before saving, and
 * stagingPath carries the staging location from preInsert to postInsert.
 */
using System;
using System.Collections.Generic;
using WcfClient;


namespace Model.DatabaseObjects
{
    public class DatabaseObject_GongZuoTaiZhangFile : DatabaseObject
    {

        public const string TABLE_NAME = "gongzuotaizhang_files"; // 表名

        /// <summary>
        /// The row key is file_id, while the id column below holds the parent record's id.
        /// </summary>
        private const string ID_FIELD = "file_id"; // id字段名

        public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName; // 连接字符串

        /// <summary>
        /// Local source path for the upload in preInsert; it is not registered with add, so it is
        /// not stored as a column.
        /// </summary>
        public string PathFilename;
        /// <summary>
        /// Set by preInsert and read by postInsert; it is null when TmpPath rejected the file name.
        /// </summary>
        private string stagingPath;


        public DatabaseObject_GongZuoTaiZhangFile()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            add("id", "long", ""); // 主表
            add("filename", "chr", ""); // 文件名
            add("note", "text", ""); // 说明
            add("ts_created", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss")); // 创建时间
        }


        /// <summary>
        /// 获取/设置数据 - 主表
        /// gongzuotaizhang_files.id
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("主表")]
        public long Id
        {
            get { return long.Parse(this["id"]); }
            set
            {
                // Unlike the parent class's setters, these write straight to the column without a
                // change check or PropertyChanged.
                this["id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0";
            }
        }

        /// <summary>
        /// 获取/设置数据 - 文件名
        /// gongzuotaizhang_files.filename
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("文件名")]
        public string Filename
        {
            get { return this["filename"]; }
            set
            {
                this["filename"] = value;
            }
        }

        /// <summary>
        /// 获取/设置数据 - 说明
        /// gongzuotaizhang_files.note
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("说明")]
        public string Note
        {
            get { return this["note"]; }
            set
            {
                this["note"] = value;
            }
        }

        /// <summary>
        /// 获取/设置数据 - 创建时间
        /// gongzuotaizhang_files.ts_created
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("创建时间")]
        public DateTime Ts_created
        {
            get { return DateTime.Parse(this["ts_created"]); }
            set
            {
                this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00";
            }
        }


        private string TmpPath()
        {
            // A null Filename is treated as empty, which makes TmpPath return null.
            string name = Filename ?? string.Empty;
            // Only the part after the last / or \ is kept, behind a unique prefix. For example,
            // C:\docs\a.pdf becomes /tmp/<guid>_a.pdf.
            name = name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            // A name ending in a separator such as C:\docs\ leaves an empty part and returns null,
            // as do . and ..; the GUID in N form adds 32 hex digits, so two uploads with the same
            // name do not collide.
            return (name.Length == 0 || name == "." || name == "..") ? null : "/tmp/" + Guid.NewGuid().ToString("N") + "_" + name;
        }

        protected override bool preInsert()
        {
            stagingPath = TmpPath();
            // The && short-circuits, so no upload is attempted when the staging path is null and
            // the hook returns false; otherwise it returns the upload's own result.
            return stagingPath != null && NetTcpDatabaseObjectsClient.UploadFile(PathFilename, stagingPath);
        }

        protected override bool postInsert()
        {
            // The final server path is named by the new file_id, which exists only after the
            // insert. File id 42 ends in .../gongzuotaizhang/42.
            return stagingPath != null && NetTcpDatabaseObjectsClient.MoveFile(stagingPath, "/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/gongzuotaizhang/" + GetId.ToString());
        }

        protected override bool preDelete()
        {
            // The server file is removed by this row's id before the row itself, and the hook
            // returns whatever DeleteFile reports.
            return NetTcpDatabaseObjectsClient.DeleteFile("/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/gongzuotaizhang/" + GetId.ToString());
        }



        /// <summary>
        /// 获取列
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IDictionary<long, DatabaseObject_GongZuoTaiZhangFile> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> results = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

            IDictionary<long, DatabaseObject_GongZuoTaiZhangFile> lists = new Dictionary<long, DatabaseObject_GongZuoTaiZhangFile>();

            foreach (KeyValuePair<long, object> item in BuildMultiple(typeof(DatabaseObject_GongZuoTaiZhangFile).ToString(), results))
            {
                lists.Add(item.Key, (DatabaseObject_GongZuoTaiZhangFile)item.Value);
            }

            if (lists.Count == 0)
            {
                return lists;
            }

            // IsIndex numbers the files from 1 in the dictionary's enumeration order.
            long index = 1;
            foreach (KeyValuePair<long, DatabaseObject_GongZuoTaiZhangFile> item in lists)
            {
                lists[item.Key].IsIndex = index;

                index++;
            }

            return lists;
        }

        public static string FromMenuName
        {
            get
            {
                return GetFromMenuName(TABLE_NAME);
            }
        }
    }
}
