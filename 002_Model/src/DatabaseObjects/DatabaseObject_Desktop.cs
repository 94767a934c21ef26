/*
 * Maps one softwares row, with its code, name, content, owner, timestamp and status, onto the
 * DatabaseObject field store. After a load it fetches its DatabaseObject_DesktopFile rows by
 * software_id into Files. ComparisonVersion compares two dotted version strings.
 */
using System;
using System.Collections.Generic;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_Desktop : DatabaseObject
    {
        /// <summary>
        /// Reads from the same named connection as DatabaseObject_DesktopFile, which holds the file
        /// rows.
        /// </summary>
        public static String CONNECTIONSTRING = "evdenexweb";
        public const string TABLE_NAME = "softwares";
        private const String ID_FIELD = "software_id";

        private readonly string STATUS_DRAFT = "D";
        private readonly string STATUS_LIVE = "L";
        private readonly string STATUS_DEL = "S";

        public DatabaseObject_Desktop() : base()
        {

            this.__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            this.add("user_id", "long", "");
            this.add("code", "text", "");
            this.add("name", "chr", "");
            this.add("content", "text", "");

            this.add("ts_created", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
            this.add("status", "chr", STATUS_LIVE);
        }

        /// <summary>
        /// 添加人
        /// </summary>
        public long User_id
        {
            set { this["user_id"] = Int64.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
            get { return Int64.Parse(this["user_id"]); }
        }

        /// <summary>
        /// 代码
        /// </summary>
        public String Code
        {
            set { this["code"] = value; }
            get { return this["code"]; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public String Name
        {
            set { this["name"] = value; }
            get { return this["name"]; }
        }

        /// <summary>
        /// 说明
        /// </summary>
        public String Content
        {
            set { this["content"] = value; }
            get { return this["content"]; }
        }

        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime Ts_created
        {
            set { this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
            get { return DateTime.Parse(this["ts_created"]); }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public String Status
        {
            set { this["status"] = value; }
            get { return this["status"]; }
        }

        /// <summary>
        /// 附件
        /// </summary>
        public ICollection<DatabaseObject_DesktopFile> Files
        {
            // Plain auto-property; it stays null until postLoad fills it.
            set;
            get;
        }

        protected override bool postLoad()
        {
            // Loads the files whose software_id equals this row's id.
            this.Files = DatabaseObject_DesktopFile.GetFiles(new Dictionary<string, List<string>>(){ { "where", new List<string>() { "softwares_files.software_id=" + this.GetId.ToString() } } }).Values;
            return true;
        }

        /// <summary>
        /// 版本号比较
        /// </summary>
        /// <param name="dbString">数据库版本</param>
        /// <param name="selfString">本机版本</param>
        public bool ComparisonVersion(string dbString, string selfString)
        {
            // Both strings need at least four dot-separated parts, or indexing throws; a
            // non-numeric part throws FormatException.
            string[] dbStringArr = dbString.Split('.');
            string[] selfStringArr = selfString.Split('.');

            for (int i = 0; i < 4; i++)
            {
                if (int.Parse(dbStringArr[i]) > int.Parse(selfStringArr[i]))
                {
                    return true;
                }
                else if (int.Parse(dbStringArr[i]) < int.Parse(selfStringArr[i]))
                {

                    return false;
                }
            }
            return false;
        }

        public static string FromMenuName
        {
            get { return GetFromMenuName(TABLE_NAME); }
        }
    }
}
