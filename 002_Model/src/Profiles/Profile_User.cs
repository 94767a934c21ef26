/*
 * Maps the users profile table, selected by a user_id filter. It exposes a first name as text and
 * an agency id as a long, parsed from the stored string.
 */
namespace Model.Profiles {
    using Infrastructure;
    using Model.DatabaseObjects;
    using System.Collections.Generic;
    public class Profile_User : Profile {
        public const string TABLE_NAME = "users_profile";
        public static string CONNECTIONSTRING = "evdenexweb";

        public Profile_User(long user_id = 0) {
            __construct(Profile_User.CONNECTIONSTRING, Profile_User.TABLE_NAME);
            if (user_id > 0) {
                setId(user_id);
                }
            }

        public Profile_User() {
            __construct(Profile_User.CONNECTIONSTRING, Profile_User.TABLE_NAME);
            }

        /// <summary>
        /// This overwrites any previous filter with just user_id.
        /// </summary>
        public void setId(long user_id) {
            _filters = new Dictionary<string, string>() { { "user_id", user_id.ToString() } };
            }

        public string First_name {
           get { try { return this["first_name"]; } catch { return ""; } }
            set { this["first_name"] =value; }
            }
        public long Agency {
            // Any exception, such as a missing column or non-numeric text, reads as 0.
            get { try { return long.Parse(this["agency"]); } catch { return 0; } }
            // The type code is set to "long" before the write, just as ProfileField does for
            // numeric labels.
            set { valueFieldtype = "long"; this["agency"] = value.ToString(); }
            }
        }
    }
