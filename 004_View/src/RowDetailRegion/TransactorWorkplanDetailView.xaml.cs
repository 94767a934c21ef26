/*
 * Row-detail view for the main staff on a work plan, exported by name through ViewExport, with a
 * fixed caption and an injected view model as its DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Behaviors;
using ViewModel.RowDetailRegion;

namespace View.RowDetailRegion
{
    [ViewExport("TransactorWorkplanDetailView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TransactorWorkplanDetailView : UserControl
    {
        public TransactorWorkplanDetailView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Unlike the annex detail view's Title, this one is static, so it is read through the type
        /// and not through a view instance.
        /// </summary>
        public static string Title
        {
            get { return "主要办事人员"; }
        }
        [Import]
        TransactorWorkplanDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
