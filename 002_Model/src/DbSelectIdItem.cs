/*
 * Holds one selectable row: an Id, a display Name and an IsSelected flag. Each property setter
 * raises a Prism change notification, so bound views refresh when a value is reassigned.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace Model
{
    public class DbSelectIdItem : NotificationObject
    {
        /// <summary>
        /// Assigns the backing fields directly, so construction raises no change notifications.
        /// </summary>
        public DbSelectIdItem(long id,string name,bool isSelected)
        {
            this.id = id;
            this.name = name;
            this.isSelected = isSelected;
        }
        private long id;
        public long Id
        {
            get { return id; }
            set { id = value;RaisePropertyChanged(() => this.Id); }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged(() => this.Name); }
        }
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged(() => this.IsSelected); }
        }
    }
}
