/*
 * A Profile holding a search result's values under caller-chosen field names. It is constructed
 * against the desktop database, then setId records a search_id filter and setField rebuilds the
 * field collection. FormProcessor_SearchItem calls setId once in its constructor.
 */
using Infrastructure;
using Model.DatabaseObjects;
using Model.Profiles;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Model
{
    public class Profile_SearchItem : Profile
    {
        public const string TABLE_NAME = "";
        public static string CONNECTIONSTRING = Settings.DesktopDbName;

        public Profile_SearchItem()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME);
        }

        /// <summary>
        /// Replaces any earlier filter dictionary with a single search_id entry, then rebuilds the
        /// fields.
        /// </summary>
        public void setId(long search_id,List<String> profileFields)
        {
            Dictionary<string, string> _filters = new Dictionary<string, string>() { {"search_id",search_id.ToString() } };
            this._filters = _filters;
            setField(profileFields);
        }

        /// <summary>
        /// Discards the existing fields and creates one ProfileField per name, all given the same
        /// type string. An empty list leaves an empty collection. A null list throws when Count is
        /// read.
        /// </summary>
        public void setField(List<String> profileFields)
        {
            Fields = new ObservableCollection<ProfileField>();
            if (profileFields.Count > 0)
            {
                Fields = new ObservableCollection<ProfileField>();
                foreach (var item in profileFields)
                {
                    Fields.Add(new ProfileField(this, item, "字符型"));
                }
            }
        }
    }
}
