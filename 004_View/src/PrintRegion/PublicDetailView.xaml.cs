/*
 * Print-region detail view exported by a named ViewExport attribute rather than the IMainsView
 * contract; MEF gives it one shared view model as its DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Behaviors;
using ViewModel.PrintRegion;

namespace View.PrintRegion
{
    [ViewExport("PublicDetailView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class PublicDetailView : UserControl
    {
        public PublicDetailView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is public here, unlike the main-region views' private imports.
        /// </summary>
        [Import]
        public PublicDetailViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
