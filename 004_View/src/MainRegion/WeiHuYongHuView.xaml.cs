/*
 * Code-behind for a main-region user-maintenance view, exported to MEF as a Shared IMainsView,
 * whose Edit button passes the selected user to the view model's EditCommand.
 */
namespace View.MainRegion
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using ViewModel.MainRegion;
    using System.ComponentModel.Composition;
    using Infrastructure.Interfaces;

    /// <summary>
    /// WeiHuYongHuView.xaml 的交互逻辑
    /// </summary>
    [Export("WeiHuYongHuView", typeof(IMainsView)), PartCreationPolicy(CreationPolicy.Shared)]
    public partial class WeiHuYongHuView : UserControl, IMainsView
    {
        public WeiHuYongHuView()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// MEF injects the view model through this setter, making it the DataContext that the XAML
        /// bindings and the Edit handler read.
        /// </summary>
        [Import]
        private WeiHuYongHuViewModel ViewModel
        {
            set { this.DataContext = value;  }
        }

        /// <summary>
        /// 修改用户：EditCommand 要的参数是 [id, MainView, DetailViewName, DetailViewModelName]
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            WeiHuYongHuViewModel vm = this.DataContext as WeiHuYongHuViewModel;
            // Without a view model or a selected user the click does nothing.
            if (vm == null || vm.SelectedDuser == null)
            {
                return;
            }
            vm.EditCommand.Execute(new System.Collections.Generic.List<string>() { vm.SelectedDuser.GetId.ToString(), vm.MainView, vm.DetailViewName, vm.DetailViewModelName });
        }
    }


}
