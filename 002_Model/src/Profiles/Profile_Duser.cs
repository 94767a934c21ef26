/*
 * Maps one record of the dusers_profile table, in the database named by the desktop setting, onto
 * typed properties. Each constructor passes that connection and table name to the base
 * __construct. setId then narrows the record to one duser_id filter. Every property reads and
 * writes a string field through the base indexer, and returns an empty string or false when the
 * read throws.
 */
using System;
using System.Collections.Generic;

namespace Model.Profiles
{
    public class Profile_Duser : Profile
    {
        public const string TABLE_NAME = "dusers_profile";
        public Profile_Duser(long duser_id = 0)
        {
            this.__construct(CONNECTIONSTRING, TABLE_NAME);
            // An id of zero or below sets no filter.
            if(duser_id > 0)
                setId(duser_id);
        }

        public Profile_Duser()
        {
            this.__construct(CONNECTIONSTRING, TABLE_NAME);
        }

        public void setId(long duser_id)
        {
            // Replaces any earlier filters instead of adding to them.
            this._filters = new Dictionary<string, string>() { { "duser_id", duser_id.ToString() } };
        }

        public string PasswordKdy
        {
            get
            {
                try
                {
                    return this["passwordKdy"];
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                this["passwordKdy"] = value;
            }
        }

        public string PasswordValue {
            get
            {
                try
                {
                    return this["passwordValue"];
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                this["passwordValue"] = value;
            }
        }

        public bool IsSpecial {
            get {
                try
                {
                    // Only the exact text "True", which bool.ToString writes in the setter, reads
                    // as true, so "true" or "1" reads as false.
                    if (this["isSpecial"] == "True")
                        return true;
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set {
                this["isSpecial"] = value.ToString();
            }
        }
        

        public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
    }
}
