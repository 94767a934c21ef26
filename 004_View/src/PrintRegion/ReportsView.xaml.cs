/*
 * Report view exported by its IReportsView type rather than by a name, so an import of that
 * interface receives this single shared instance, bound to an injected ReportsViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using ViewModel.PrintRegion;
using ViewModel.ReportRegion;

namespace View.PrintRegion
{
    [Export(typeof(IReportsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ReportsView : UserControl, IReportsView
    {
        public ReportsView()
        {
            InitializeComponent();
        }

        [Import]
        public ReportsViewModel ViewModel
        {
            // The view model is only handed over as the DataContext; the view keeps no reference
            // of its own.
            set
            {
                this.DataContext = value;
            }
        }
    }
}
