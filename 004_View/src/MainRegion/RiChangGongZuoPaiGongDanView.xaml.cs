/*
 * Code-behind for another named IMainsView export, built once per container. Its only logic is
 * receiving the injected view model, so its behaviour lives in the XAML and the view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Interfaces;
using ViewModel.MainRegion;

namespace View.MainRegion
{
    /// <summary>
    /// RiChangGongZuoPaiGongDanView.xaml 的交互逻辑
    /// </summary>
    [Export("RiChangGongZuoPaiGongDanView", typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class RiChangGongZuoPaiGongDanView : UserControl, IMainsView
    {
        public RiChangGongZuoPaiGongDanView()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Injection
        /// </summary>
        [Import]
        RiChangGongZuoPaiGongDanViewModel ViewModel
        {
            // This is write-only, so code-behind cannot read the view model back; all interaction
            // with it goes through the DataContext bindings.
            set { DataContext = value; }
        }
    }
}
