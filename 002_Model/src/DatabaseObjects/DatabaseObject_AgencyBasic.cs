/*
 * Maps one row of agency_basics onto a field dictionary kept by the DatabaseObject base and keeps
 * a companion Profile_AgencyBasic in step with it. Typed properties convert to and from the stored
 * strings. The base's insert, update, delete and load hooks forward each change to the profile, so
 * the profile shares the row's id. GetBasics reads many rows at once, joining the profile table,
 * then loads all matching profiles in one batch and attaches them by id.
 */
using System;
using System.Collections.Generic;

namespace Model.DatabaseObjects
{
    public class DatabaseObject_AgencyBasic : DatabaseObject
    {
        /// <summary>
        /// Connection name passed to the base and to the batch profile load, so rows and profiles
        /// are read from the same database.
        /// </summary>
        public static String CONNECTIONSTRING = "evdenexweb";
        public const string TABLE_NAME = "agency_basics";
        private const String ID_FIELD = "basic_id";

        private readonly string STATUS_DRAFT = "D";
        private readonly string STATUS_LIVE = "L";
        private readonly string STATUS_DEL = "S";

        public DatabaseObject_AgencyBasic() : base()
        {

            // Registers the connection, table and key column; the add calls that follow attach
            // fields to this setup, so they run after it.
            this.__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            this.add("url", "chr", "");

            // New objects default to the current timestamp, already in the "yyyy-MM-dd HH:mm:ss"
            // text form the Ts_created getter parses back.
            this.add("ts_created", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

            this.add("user_id", "long", "");
            this.add("status", "chr", STATUS_LIVE);
            
            // Every instance starts with its own empty profile, so the hooks below never touch a
            // null Profile.
            this.Profile = new Profiles.Profile_AgencyBasic();
        }

        public Profiles.Profile_AgencyBasic Profile { get; set; }

        /// <summary>
        /// 记录URL
        /// </summary>
        public String Url
        {
            set { this["url"] = value; }
            get { return this["url"]; }
        }

        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime Ts_created
        {
            set { this["ts_created"] = DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
            // Parses the stored text on each read; text that is not a valid date throws here.
            get { return DateTime.Parse(this["ts_created"]); }
        }
        /// <summary>
        /// 添加人
        /// </summary>
        public long User_id
        {
            // Stores the number as decimal text; the getter parses it back with Int64.Parse.
            set { this["user_id"] = Int64.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
            get { return Int64.Parse(this["user_id"]); }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public String Status
        {
            set { this["status"] = value; }
            get { return this["status"]; }
        }

        protected override bool preInsert() { return true; }

        protected override bool preUpdate() { return true; }

        protected override bool postInsert()
        {
            // The profile's update stamp is stored as Unix time in text form, unlike the formatted
            // date strings of this row.
            this.Profile.Ts_update = WcfClient.UnixTimeConverter.ConvertDateTimeInt(DateTime.Now).ToString();
            // The profile takes the row's id only after the insert, since that id does not exist
            // before; it must be set before the profile is saved.
            this.Profile.setId(this.GetId);
            this.Profile.Save(false);
            return true;
        }

        protected override bool postUpdate()
        {
            this.Profile.Ts_update = WcfClient.UnixTimeConverter.ConvertDateTimeInt(DateTime.Now).ToString();
            this.Profile.Save(false);
            return true;
        }

        protected override bool preDelete()
        {
            // Removes the profile before the row itself is deleted.
            this.Profile.delete();
            return true;
        }

        protected override bool postLoad()
        {
            // The id must be set before load so the profile reads the record that matches this
            // row.
            this.Profile.setId(this.GetId);
            this.Profile.load();
            return true;
        }

        static public IDictionary<long, DatabaseObject_AgencyBasic> GetBasics(Dictionary<string, List<string>> options)
        {
            // When the caller supplies no join, the profile join and a group by on basic_id are
            // added; this changes the caller's options dictionary. A caller-supplied join gets no
            // group by.
            if (!options.ContainsKey("inner join"))
            {
                options.Add("inner join", new List<string>() { "agency_basics_profile ON agency_basics.basic_id=agency_basics_profile.basic_id" });
                options.Add("group by", new List<string>() { "agency_basics.basic_id" });
            }

            IList<Dictionary<string, string>> rows = DatabaseObject._GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_AgencyBasic> objects = new Dictionary<long, DatabaseObject_AgencyBasic>();

            foreach (var item in DatabaseObject.BuildMultiple(typeof(DatabaseObject_AgencyBasic).ToString(), rows))
            {
                objects.Add(item.Key, (DatabaseObject_AgencyBasic)item.Value);
            }

            // With no rows there are no ids, so the batch profile query is skipped.
            if (objects.Count == 0)
            {
                return objects;
            }

            long i = 1;

            var ProfilekeyValuePairs = new List<long>();
            foreach (var item in objects.Keys)
            {
                ProfilekeyValuePairs.Add(item);
            }

            IDictionary<string, Profiles.Profile_AgencyBasic> ProfileObjects = new Dictionary<string, Profiles.Profile_AgencyBasic>();

            // One batch query fetches the profiles for all collected ids; its results are keyed by
            // the id's string form.
            foreach (var item in Model.Profile.BuildMultiple(CONNECTIONSTRING, typeof(Profiles.Profile_AgencyBasic).ToString(), new Dictionary<string, List<long>>() { { ID_FIELD, ProfilekeyValuePairs } }, ID_FIELD))
            {
                ProfileObjects.Add(item.Key, (Profiles.Profile_AgencyBasic)item.Value);
            }
            foreach (var item in objects)
            {
                // Rows without a matching profile keep the empty one from the constructor, but
                // that profile still receives the row id below.
                if (ProfileObjects.ContainsKey(item.Key.ToString()))
                {
                    if (ProfileObjects[item.Key.ToString()] != null)
                    {
                        objects[item.Key].Profile = ProfileObjects[item.Key.ToString()];
                    }
                }

                objects[item.Key].Profile.setId(item.Key);

                // Numbers the objects from 1 in enumeration order; for ids 5, 9 and 12 that gives
                // 1, 2 and 3.
                objects[item.Key].IsIndex = i;

                i++;
            }

            return objects;
        }

        public static string FromMenuName
        {
            get { return GetFromMenuName(TABLE_NAME); }
        }
    }
}
