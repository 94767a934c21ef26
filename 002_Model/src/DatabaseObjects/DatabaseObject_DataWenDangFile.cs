/*
 * Represents one attachment row in data_wendang_files, linked to its document through the id
 * column. It also moves the file itself through the service client. An insert first uploads the
 * local file to a uniquely named staging path. After the insert, the file is moved to a remote
 * name built from the new file_id, and a delete removes that remote file before the row. GetPosts
 * builds the rows matching the caller's options and numbers them.
 */
using System;
using System.Collections.Generic;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_DataWenDangFile : DatabaseObject
    {
        public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
        public const string TABLE_NAME = "data_wendang_files";
        const string ID_FIELD = "file_id";
        /// <summary>
        /// Remote directory where each stored file is named only by its file_id.
        /// </summary>
        public static string serviceDataPath = "/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/data/WenDang/";
        public static string localDataPath = Infrastructure.Settings.LOCAL_DATA_PATH + "WenDang/";
        /// <summary>
        /// Local path of the file to upload; it must be set before saving a new attachment.
        /// </summary>
        public string PathFilename;
        /// <summary>
        /// Carries the staging name from preInsert to postInsert, so both hooks must run on the
        /// same instance.
        /// </summary>
        private string stagingPath;

        public DatabaseObject_DataWenDangFile() : base()
        {
            this.__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            // Holds the parent document's id; document queries filter attachments on this column.
            this.add("id", "long", "");
            this.add("filename", "chr", "");
            this.add("note", "text", "");
            this.add("ts_created", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// 主表
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("主表")]
        public Int64 Id
        {
            set { this["id"] = Int64.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
            get { return Int64.Parse(this["id"]); }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("文件名")]
        public String Filename
        {
            set { this["filename"] = value; }
            get { return this["filename"]; }
        }

        /// <summary>
        /// 说明
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("说明")]
        public String Note
        {
            set { this["note"] = value; }
            get { return this["note"]; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Infrastructure.Attribute.CnColumnNameAttribute("创建时间")]
        public DateTime Ts_created
        {
            set { this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
            get { return DateTime.Parse(this["ts_created"]); }
        }

        /// <summary>
        /// The file is uploaded to /tmp under a unique name first; a false result stops the insert.
        /// </summary>
        protected override bool preInsert()
        {
            // The "N" format gives 32 hex digits without hyphens, followed by an underscore and
            // the original file name.
            this.stagingPath = "/tmp/" + Guid.NewGuid().ToString("N") + "_" + this.Filename;
            return WcfClient.NetTcpDatabaseObjectsClient.UploadFile(this.PathFilename, this.stagingPath);
        }

        /// <summary>
        /// The move runs after insert because the target name needs the new id; each upload uses
        /// its own staging name in /tmp.
        /// </summary>
        protected override bool postInsert()
        {
            return WcfClient.NetTcpDatabaseObjectsClient.MoveFile(this.stagingPath, serviceDataPath + this.GetId.ToString());
        }

        /// <summary>
        /// The remote file goes first, and the result of that removal is returned to the delete.
        /// </summary>
        protected override bool preDelete()
        {
            return WcfClient.NetTcpDatabaseObjectsClient.DeleteFile(serviceDataPath + this.GetId.ToString());
        }

        /// <summary>
        /// Unlike the document query, no default order is added; results follow the caller's
        /// options. IsIndex counts from 1.
        /// </summary>
        static public IDictionary<long, DatabaseObject_DataWenDangFile> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> rows = DatabaseObject._GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_DataWenDangFile> objects = new Dictionary<long, DatabaseObject_DataWenDangFile>();

            foreach (var item in DatabaseObject.BuildMultiple(typeof(DatabaseObject_DataWenDangFile).ToString(), rows))
            {
                objects.Add(item.Key, (DatabaseObject_DataWenDangFile)item.Value);
            }

            if (objects.Count == 0)
            {
                return objects;
            }

            long i = 1;
            foreach (var item in objects)
            {
                objects[item.Key].IsIndex = i;
                i++;
            }

            return objects;
        }

        public static string FromMenuName
        {
            get { return GetFromMenuName(TABLE_NAME);
            }
        }
    }
}
