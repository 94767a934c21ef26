/*
 * Represents one numbered, selectable result row of a search. It pairs the menu the search came
 * from with a Profile_SearchItem holding that row's field values. SearchQuery.GetListStu creates
 * these, fills the profile fields and then overwrites Search_id with a running number.
 */
using Infrastructure.Attribute;
using Model.DatabaseObjects;
using Model.Profiles;
using System;
using System.Collections.Generic;

namespace Model
{
    public class FormProcessor_SearchItem : FormProcessor
    {
        public Profile_SearchItem Profile { get; set; }
        private long search_id;
        private bool isSelected;

        /// <summary>
        /// Search_id and IsSelected raise change notifications on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        [CnColumnName("序号")]
        public long Search_id { 
            get { return search_id; } 
            set 
            {
                search_id = value;
                this.RaisePropertyChanged(() => this.Search_id);
            } 
        }
        [CnColumnName("选中")]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                this.RaisePropertyChanged(() => this.IsSelected);
            }
        }
        private Model.DatabaseObjects.DatabaseObject_Menu tableMenu;
        public Model.DatabaseObjects.DatabaseObject_Menu TableMenu
        {
            get { return tableMenu; }
            set
            {
                tableMenu = value;
                this.RaisePropertyChanged(() => this.TableMenu);
            }
        }
        /// <summary>
        /// Writes the backing field directly, so no notification is raised for the initial id. The
        /// same id becomes the profile's search_id filter, and ProfileFields names the profile's
        /// fields.
        /// </summary>
        public FormProcessor_SearchItem(Model.DatabaseObjects.DatabaseObject_Menu menu,long search_id,List<String> ProfileFields)
        {
            this.search_id = search_id;
            this.Profile = new Profile_SearchItem();
            Profile.setId(search_id, ProfileFields);
            TableMenu = menu;
        }
        /// <summary>
        /// Always reports success without doing any work.
        /// </summary>
        public override bool process()
        {
            return true;
        }
    }
}
