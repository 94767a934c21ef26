/*
 * Row-detail view for task attachments, exported by name through ViewExport, with a fixed caption
 * and an injected view model as its DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Behaviors;
using ViewModel.RowDetailRegion;

namespace View.RowDetailRegion
{
    [ViewExport("TaskAnnexDetailView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TaskAnnexDetailView : UserControl
    {
        public TaskAnnexDetailView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This returns a constant caption meaning "Attachments" through an instance property;
        /// nothing here sets or changes it.
        /// </summary>
        public string Title
        {
            get { return "附件"; }
        }

        [Import]
        TaskAnnexDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
