/*
 * Maps a users row to typed properties and keeps a Profile_User object in step with it. After an
 * insert the profile takes the new user id and is saved; after an update it is saved again; after
 * a load it is loaded by the same id. GetUsers loads many users joined to users_profile, then
 * builds all their profiles in one BuildMultiple call keyed by user id and attaches them.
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
    public class DatabaseObject_User : DatabaseObject
    {
        public const string TABLE_NAME = "users";
        private const string ID_FIELD = "user_id";

        /// <summary>
        /// The constructor creates this empty, so the post hooks have an object to set an id on,
        /// save or load before any profile is read.
        /// </summary>
        public Model.Profiles.Profile_User Profile { get; set; }

        public DatabaseObject_User()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            add("username", "chr", "");
            add("password", "chr", "");



            add("user_type", "chr", "member");
            add("ts_created", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
            add("ts_last_login", "text", "");
            add("ts_last_ip", "chr", "");
            // Unlike ts_created, ts_update starts as empty text, so the Ts_update getter throws
            // FormatException until the column is set or loaded.
            add("ts_update", "datetime", "");


            Profile = new Profile_User();
        }

        #region Database fields
        public string Username
        {
            get { return (string)this["username"]; }
            set { this["username"] = value; }
        }

        public string Password 
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }



        public string User_type
        {
            get { return (string)this["user_type"]; }
            set { this["user_type"] = value; }
        }
        public DateTime Ts_created
        {
            get { return DateTime.Parse(this["ts_created"]); }
            set { this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }

        public string Ts_last_login
        {
            get { return (string)this["ts_last_login"]; }
            set { this["ts_last_login"] = value; }
        }

        public string Ts_last_ip
        {
            get { return (string)this["ts_last_ip"]; }
            set { this["ts_last_ip"] = value; }
        }

        public DateTime Ts_update
        {
            get { return DateTime.Parse(this["ts_update"]); }
            set { this["ts_update"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }


        public bool loadByUsername(string username)
        {
            // A null username throws at Trim; blank or whitespace-only input returns false without
            // running a query.
            username = username.Trim();

            if (StringHelper.IsNullOrWhiteSpace(username))
            {
                return false;
            }

            // Backslashes and single quotes are doubled before the value goes inside quotes, so
            // it's becomes it''s and a\b becomes a\\b.
            string safeUsername = username.Replace("\\", "\\\\").Replace("'", "''");
            string sql = String.Format("Select * from {0} where username = '{1}'", _table, safeUsername);
            return _load(sql);
        }


        protected override bool postInsert()
        {
            //Profile
            Profile.Ts_update = UnixTimeConverter.ConvertDateTimeInt(DateTime.Now).ToString();
            // After insert GetId holds the new key; postUpdate saves without setting the id again.
            Profile.setId(GetId);
            Profile.Save(false);

            return true;
        }

        protected override bool postUpdate()
        {
            //Profile
            Profile.Ts_update = UnixTimeConverter.ConvertDateTimeInt(DateTime.Now).ToString();
            Profile.Save(false);
            
            return true;
        }

        protected override bool postLoad()
        {
            Profile.setId(GetId);
            Profile.load();


            return true;
        }
        #endregion

        // new User object and load profile
        public static IDictionary<long, DatabaseObject_User> GetUsers(Dictionary<string, List<string>> options)
        {
            // Without a caller-supplied inner join, this adds the users_profile join and groups by
            // users.user_id, giving one row per user. It writes into the caller's dictionary, so a
            // caller that passed group by without inner join makes Add throw ArgumentException.
            if (!options.ContainsKey("inner join"))
            {
                options.Add("inner join", new List<string> { "users_profile On users.user_id=users_profile.user_id" });
                options.Add("group by", new List<string> { "users.user_id" });
            }

            IList<Dictionary<string, string>> list = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

            var _midt = DatabaseObject.BuildMultiple(typeof(DatabaseObject_User).ToString(), list);
            IDictionary<Int64, DatabaseObject_User> _out = new Dictionary<Int64, DatabaseObject_User>();
            foreach (var m in _midt)
                _out.Add(m.Key, (DatabaseObject_User)m.Value);
            if (_out.Count == 0)
                return _out;


            #region Profile
            List<Int64> _profileids = new List<Int64>();
            foreach (Int64 _k in _out.Keys)
                _profileids.Add(_k);
            //Profile
            IDictionary<string, Profile_User> p_out = new Dictionary<string, Profile_User>();

            // Profiles for all user ids are fetched in one call and keyed by the id as text, so
            // the lookups below convert the long key with ToString.
            foreach (var p in Model.Profile.BuildMultiple(CONNECTIONSTRING, typeof(Profile_User).ToString(), new Dictionary<string, List<Int64>> { { ID_FIELD, _profileids } }, ID_FIELD))
            {
                p_out.Add(p.Key, (Profile_User)p.Value);
            }
            //Profile
            #endregion

            Int64 tmpIndex = 1;
            foreach (var m in _out)
            {
                // A missing or null profile leaves the constructor's empty Profile in place.
                // Either way setId gives it the user's id, and IsIndex counts from 1.
                if (p_out.ContainsKey(m.Key.ToString()))
                    if (p_out[m.Key.ToString()] != null)
                        _out[m.Key].Profile = p_out[m.Key.ToString()];
                //set ID to Profile
                _out[m.Key].Profile.setId(m.Key);
                _out[m.Key].IsIndex = tmpIndex;
                tmpIndex++;
            }

            return _out;
        }


        /// <summary>
        /// Public and writable; the constructor reads it each time an object is created.
        /// </summary>
        public static string CONNECTIONSTRING = "evdenexweb";

        /// <summary>
        /// Returns the TableComment of the first table info whose TableName is users, or an empty
        /// string when none matches.
        /// </summary>
        public static string GetFromMenuName()
        {
            List<DatabaseObject_TableInfo> tbi = _InitLoginDatabaseObjects.TableInfos.Where(w => w.TableName == TABLE_NAME).ToList();
            if (tbi.Count > 0)
                return tbi.FirstOrDefault().TableComment;

            return "";
        }
    }
}
