/*
 * A detail view exported under the contract name "AsTongZhiView" with type IDetailContentsView, so
 * lookups find it by that name. NonShared creation gives each import its own instance.
 */
namespace View.DetailsRegion
{
    using System.Windows.Controls;
    using System.ComponentModel.Composition;
    using ViewModel.DetailsRegion;

    /// <summary>
    /// AsTongZhiView.xaml 的交互逻辑
    /// </summary>
    [Export("AsTongZhiView", typeof(IDetailContentsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AsTongZhiView : UserControl, IDetailContentsView
    {
        /// <summary>
        /// 通知细单视图，每次打开得到新的实例
        /// </summary>
        public AsTongZhiView()
        {
            InitializeComponent();
        }
    }
}
