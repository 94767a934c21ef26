/*
 * Holds one row of a published shared list for data binding. Each property keeps a backing field
 * and raises PropertyChanged through NotificationObject only when the new value differs. The class
 * holds no logic beyond this, and no property depends on another.
 */
using System;
using System.Collections.Generic;

using Model.DatabaseObjects;

namespace ViewModel.Handlers
{
    /// <summary>
    /// Prism's NotificationObject supplies RaisePropertyChanged with a lambda, so property names
    /// are checked at compile time.
    /// </summary>
    public class PublishSharedQingDan : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {

        long index;
        public long Index
        {
            get
            {
                return index;
            }
            set
            {
                // The guard skips notification when the value is unchanged, so setting the same
                // Index twice raises one event.
                if (index != value)
                {
                    index = value;
                    RaisePropertyChanged(() => Index);
                }
            }
        }

        long id;
        public long Id
        {
            get
            {
                return id;
            }
            set
            {
                if (id != value)
                {
                    id = value;
                    RaisePropertyChanged(() => Id);
                }
            }
        }

        string bianHao;
        public string BianHao
        {
            get
            {
                return bianHao;
            }
            set
            {
                // Strings are compared by value, so assigning an equal string raises nothing.
                // Changing from null to "" counts as a change.
                if (bianHao != value)
                {
                    bianHao = value;
                    RaisePropertyChanged(() => BianHao);
                }
            }
        }
        string title;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (title != value)
                {
                    title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }
        string content;
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                if (content != value)
                {
                    content = value;
                    RaisePropertyChanged(() => Content);
                }
            }
        }
        string divisionName;
        public string DivisionName
        {
            get
            {
                return divisionName;
            }
            set
            {
                if (divisionName != value)
                {
                    divisionName = value;
                    RaisePropertyChanged(() => DivisionName);
                }
            }
        }

        string publishType;
        public string PublishType
        {
            get
            {
                return publishType;
            }
            set
            {
                if (publishType != value)
                {
                    publishType = value;
                    RaisePropertyChanged(() => PublishType);
                }
            }
        }


        DateTime submitdate;
        public DateTime Submitdate
        {
            get
            {
                return submitdate;
            }
            set
            {
                // DateTime equality compares ticks, so a value with the same ticks but a different
                // Kind counts as unchanged.
                if (submitdate != value)
                {
                    submitdate = value;
                    RaisePropertyChanged(() => Submitdate);
                }
            }
        }


        string fenLeiName;
        public string FenLeiName
        {
            get
            {
                return fenLeiName;
            }
            set
            {
                if (fenLeiName != value)
                {
                    fenLeiName = value;
                    RaisePropertyChanged(() => FenLeiName);
                }
            }
        }



        Dictionary<string,string> files;
        public Dictionary<string,string> Files
        {
            get
            {
                return files;
            }
            set
            {
                // The dictionary is compared by reference. Adding or removing entries in the
                // current dictionary raises nothing. A new dictionary must be assigned for bound
                // views to refresh.
                if (files != value)
                {
                    files = value;
                    RaisePropertyChanged(() => Files);
                }
            }
        }
    }
}
