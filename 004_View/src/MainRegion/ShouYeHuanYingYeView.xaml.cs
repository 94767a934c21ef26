/*
 * Exported to MEF as a shared IMainsView named ShouYeHuanYingYeView, this view only shows whatever
 * its XAML binds from the imported ShouYeHuanYingYeViewModel.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Infrastructure.Interfaces;
using ViewModel.MainRegion;

namespace View.MainRegion
{
    [Export("ShouYeHuanYingYeView", typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ShouYeHuanYingYeView : UserControl, IMainsView
    {
        public ShouYeHuanYingYeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF's import assigns the view model as DataContext after construction.
        /// </summary>
        [Import]
        private ShouYeHuanYingYeViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }

    }
}
