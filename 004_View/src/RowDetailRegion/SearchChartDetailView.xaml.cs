/*
 * A WPF user control, shared as one instance per MEF container, whose XAML bindings read from a
 * view model that MEF injects into DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Behaviors;
using ViewModel.RowDetailRegion;


namespace View.RowDetailRegion
{
    [ViewExport("SearchChartDetailView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SearchChartDetailView : UserControl
    {
        public SearchChartDetailView()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return "折线图"; }
        }

        /// <summary>
        /// MEF calls this setter-only import after the constructor has run, so bindings resolve
        /// only once DataContext is assigned.
        /// </summary>
        [Import]
        private SearchChartDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
