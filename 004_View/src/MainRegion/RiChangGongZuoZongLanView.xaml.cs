/*
 * Overview view whose double-click on a list row passes the row's task id to the view model. It
 * does this by writing the id into a hidden-purpose TextBlock, then pushing that text through the
 * TextBlock's binding by hand.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using Infrastructure.Interfaces;
using Model.DatabaseObjects;
using ViewModel.MainRegion;

namespace View.MainRegion
{
    /// <summary>
    /// RiChangGongZuoZongLanView.xaml 的交互逻辑
    /// </summary>
    [Export("RiChangGongZuoZongLanView",typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class RiChangGongZuoZongLanView : UserControl, IMainsView
    {
        public RiChangGongZuoZongLanView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is wired to each ListViewItem in the XAML, so the sender is the clicked row
        /// container and not the list.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Both casts yield null when the sender is not a ListViewItem or the row holds some
            // other type.
            var data = (sender as ListViewItem)?.Content as DatabaseObject_TaskWorkplan;
            // Clicks on rows without a task plan are ignored, so no binding update fires.
            if (data == null)
            {
                return;
            }

            // Only the id crosses to the view model, as text; for example, id 42 becomes "42".
            setId.Text = data.GetId.ToString();
            // 绑定为 Explicit：同一 id 再次双击也写回 Task_id，重新打开
            this.setId.GetBindingExpression(TextBlock.TextProperty).UpdateSource();
        }

        /// <summary>
        ///     Injection
        /// </summary>
        [Import]
        RiChangGongZuoZongLanViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
