/*
 * Code-behind for a detail-region user control, exported to MEF under its own class name as an
 * IDetailContentsView; the NonShared policy gives every import a new instance.
 */
namespace View.DetailsRegion
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.ComponentModel.Composition;
    using View;
    using ViewModel.DetailsRegion;

    /// <summary>
    /// AsRiChangGongZuoJiHuaView.xaml 的交互逻辑
    /// </summary>
    [Export("AsRiChangGongZuoJiHuaView", typeof(IDetailContentsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AsRiChangGongZuoJiHuaView : UserControl, IDetailContentsView
    {
        public AsRiChangGongZuoJiHuaView()
        {
            // Only loads the XAML markup, which holds all of the control's content.
            InitializeComponent();

        }
    }
}
