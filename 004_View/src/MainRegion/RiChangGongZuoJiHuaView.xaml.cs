/*
 * Code-behind for a main-region view that MEF registers under a fixed contract name as an
 * IMainsView; with Shared creation, one instance serves every import from that container.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Interfaces;
using ViewModel.MainRegion;

namespace View.MainRegion
{
    /// <summary>
    /// RiChangGongZuoJiHuaView.xaml 的交互逻辑
    /// </summary>
    [Export("RiChangGongZuoJiHuaView", typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class RiChangGongZuoJiHuaView : UserControl, IMainsView
    {
        public RiChangGongZuoJiHuaView()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Injection
        /// </summary>
        [Import]
        RiChangGongZuoJiHuaViewModel ViewModel
        {
            // MEF fills this import after construction, and the setter only passes the view model
            // on as the DataContext behind the XAML bindings.
            set { DataContext = value; }
        }

     
    }
}
