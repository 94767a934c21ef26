/*
 * Maps a row of the test table that declares only a ts_update column, stored as yyyy-MM-dd
 * HH:mm:ss text and set to the current timestamp on creation. GetFromMenuName returns the matching
 * table info's TableComment, or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infrastructure;
using Infrastructure.Attribute;
using WcfClient;
using Model.Profiles;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_WebTest : DatabaseObject
    {
        public const string TABLE_NAME = "test";
        private const string ID_FIELD = "id";

        public DatabaseObject_WebTest()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            add("ts_update", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        #region Database fields
        public DateTime Ts_update
        {
            get { return DateTime.Parse(this["ts_update"]); }
            set { this["ts_update"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }



        protected override bool postLoad()
        {
            return true;
        }
        #endregion


        /// <summary>
        /// The constructor reads this each time an object is created, so a change affects only
        /// objects created later.
        /// </summary>
        public static string CONNECTIONSTRING = "evdenexweb";


        public static string GetFromMenuName()
        {
            List<DatabaseObject_TableInfo> tbi = _InitLoginDatabaseObjects.TableInfos.Where(w => w.TableName == TABLE_NAME).ToList();
            if (tbi.Count > 0)
                return tbi.FirstOrDefault().TableComment;

            return "";
        }
    }
}
