/*
 * Exposes a DocumentViewer and a DatabaseObject_TaskAnnex as bindable properties. MEF exports one
 * shared instance, so every importer sees the same viewer and the same Post.
 */
using Infrastructure;
using Model.DatabaseObjects;
using Model.DataSource;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace ViewModel.PrintRegion
{
    [Export(typeof(PublicDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PublicDetailViewModel : CustomViewModelAction
    {
        DocumentViewer dv = new DocumentViewer();
        DatabaseObject_TaskAnnex post;
        public PublicDetailViewModel()
        {

        }
        public DocumentViewer Dv
        {
            get
            {
                return dv;
            }
            set
            {
                // PropertyChanged fires only when a different viewer instance is assigned.
                if (dv != value)
                {
                    dv = value;

                    this.RaisePropertyChanged<DocumentViewer>(() => this.Dv);
                }
            }
        }
        public DatabaseObject_TaskAnnex Post
        {
            get
            {
                return post;
            }
            set
            {

                // Post raises PropertyChanged on every assignment, even when the same object is
                // assigned again.
                post = value;

                this.RaisePropertyChanged<DatabaseObject_TaskAnnex>(() => this.Post);

            }
        }

    }
}
