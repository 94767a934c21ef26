/*
 * Code-behind for a detail-region work order user control, exported to MEF by its class name as an
 * IDetailContentsView; NonShared creation gives each import its own instance.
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
    /// AsRiChangGongZuoPaiGongDanView.xaml 的交互逻辑
    /// </summary>
    [Export("AsRiChangGongZuoPaiGongDanView", typeof(IDetailContentsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AsRiChangGongZuoPaiGongDanView : UserControl, IDetailContentsView
    {
        public AsRiChangGongZuoPaiGongDanView()
        {
            // Loads the XAML markup; no other setup happens here.
            InitializeComponent();

        }
    }
}
