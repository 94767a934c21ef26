/*
 * Represents one softwares_files row, linked to its software record by software_id, with a
 * filename, ranking, creation time and version text. Typed properties convert to and from the
 * strings held by the base. GetFiles builds the rows matching the caller's options and numbers
 * them from 1.
 */
using System;
using System.Collections.Generic;
using WcfClient;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_DesktopFile : DatabaseObject
    {
        public static String CONNECTIONSTRING = "evdenexweb";
        public const string TABLE_NAME = "softwares_files";
        const string ID_FIELD = "file_id";

        public DatabaseObject_DesktopFile() : base()
        {
            this.__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            this.add("software_id", "long", "");
            this.add("filename", "chr", "");
            // Integer field; a fresh object holds an empty string until Ranking is set.
            this.add("ranking", "int", "");

            this.add("ts_created", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
            this.add("version_number", "chr", "");
        }

        /// <summary>
        /// 主表
        /// </summary>
        public long Software_id
        {
            set { this["software_id"] = Int64.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
            get { return Int64.Parse(this["software_id"]); }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public String Filename
        {
            set { this["filename"] = value; }
            get { return this["filename"]; }
        }

        /// <summary>
        /// 排名
        /// </summary>
        public int Ranking
        {
            // Stores the value as decimal text; the getter parses it with Int32.Parse.
            set { this["ranking"] = Int32.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0"; }
            get { return Int32.Parse(this["ranking"]); }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime Ts_created
        {
            set { this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
            get { return DateTime.Parse(this["ts_created"]); }
        }

        /// <summary>
        /// 版本号
        /// </summary>
        public String Version_number
        {
            set { this["version_number"] = value; }
            get { return this["version_number"]; }
        }

        /// <summary>
        /// No empty-result shortcut is needed: with no rows the numbering loop simply runs zero
        /// times.
        /// </summary>
        static public IDictionary<long, DatabaseObject_DesktopFile> GetFiles(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> rows = DatabaseObject._GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_DesktopFile> objects = new Dictionary<long, DatabaseObject_DesktopFile>();

            foreach (var item in DatabaseObject.BuildMultiple(typeof(DatabaseObject_DesktopFile).ToString(), rows))
            {
                objects.Add(item.Key, (DatabaseObject_DesktopFile)item.Value);
            }

            long i = 1;
            foreach (var item in objects)
            {
                // IsIndex counts from 1 in enumeration order.
                objects[item.Key].IsIndex = i;
                i++;
            }

            return objects;
        }

        /// <summary>
        /// Loads nothing extra after a row is read.
        /// </summary>
        protected override bool postLoad()
        {
            return true;
        }

        public static string FromMenuName
        {
            get { return GetFromMenuName(TABLE_NAME); }
        }
    }
}
