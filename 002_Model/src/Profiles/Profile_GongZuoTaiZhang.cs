/*
 * Binds a profile row by id and builds its field list from a task table template. setId installs
 * the id filter and then calls setField, which creates one ProfileField per template column using
 * that column's name and type label. The fields then read and write through this profile's
 * indexer.
 */
namespace Model.Profiles {
    using Infrastructure;
    using Model.DatabaseObjects;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    public class Profile_GongZuoTaiZhang : Profile {
        public const string TABLE_NAME = "gongzuotaizhang_profile";
        /// <summary>
        /// Evaluated once when the type is initialized, so later changes to Settings.DesktopDbName
        /// are not picked up unless this field is reassigned.
        /// </summary>
        public static string CONNECTIONSTRING = Settings.DesktopDbName;
        public Profile_GongZuoTaiZhang(long id = 0, long template_id = 0) {
        __construct(Profile_GongZuoTaiZhang.CONNECTIONSTRING, Profile_GongZuoTaiZhang.TABLE_NAME);
        // Both ids must be positive. Otherwise neither the filter nor the Fields list is set up
        // here.
        if (id > 0 && template_id > 0) {
        setId(id, template_id);
            }
        }

        public Profile_GongZuoTaiZhang() {
        __construct(Profile_GongZuoTaiZhang.CONNECTIONSTRING, Profile_GongZuoTaiZhang.TABLE_NAME);
            }

        public void setId(long id, long template_id) {
        _filters = new Dictionary<string, string>() { { "id", id.ToString() } };
        setField(template_id) ;
            }
        public void setField(long template_id)
            {
            // Fields is reset to an empty collection first, so a failed template load or a
            // template with no columns leaves no fields rather than stale ones.
            this.Fields = new ObservableCollection<ProfileField>();
            DatabaseObject_TaskTableTemplate template = (new DatabaseObject_TaskTableTemplate());
            if (template.load(template_id, null) &&template.ZiDuans.Count>0) {
                this.Fields = new ObservableCollection<ProfileField>();
                foreach (DatabaseObject_TaskTableTemplateZiDuan ziduan in template.ZiDuans) {
                    // Fields are added in the template's ZiDuans order, which the index parameter
                    // of the sum converters relies on.
                    this.Fields.Add(new ProfileField(this, ziduan.Name, ziduan.LeiXing));
                    }
                }

            }

        }
    }
