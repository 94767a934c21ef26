/*
 * Shared MEF IMainsView export named WuXiaoYeView that has no logic of its own beyond taking the
 * imported WuXiaoYeViewModel as its DataContext.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Infrastructure.Interfaces;
using ViewModel.MainRegion;

namespace View.MainRegion
{
    [Export("WuXiaoYeView", typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class WuXiaoYeView : UserControl, IMainsView
    {
        public WuXiaoYeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this once after construction, and the XAML bindings resolve against it.
        /// </summary>
        [Import]
        private WuXiaoYeViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }

    }
}
