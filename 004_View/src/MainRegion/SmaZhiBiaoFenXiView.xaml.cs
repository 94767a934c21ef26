/*
 * Shared MEF IMainsView export named SmaZhiBiaoFenXiView, bound to the imported
 * SmaZhiBiaoFenXiViewModel. Double-clicking a DatabaseObject_StockSma row hands its id to that
 * view model by writing setId and then updating its binding source.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Infrastructure.Interfaces;
using ViewModel.MainRegion;
using Model.DatabaseObjects;

namespace View.MainRegion
{
    [Export("SmaZhiBiaoFenXiView", typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SmaZhiBiaoFenXiView : UserControl, IMainsView
    {
        public SmaZhiBiaoFenXiView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF composition calls this setter once the view exists, which makes the view model the
        /// root for every binding.
        /// </summary>
        [Import]
        private SmaZhiBiaoFenXiViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }

        private void ListViewItem_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DatabaseObject_StockSma data = ((ListViewItem)sender).Content as DatabaseObject_StockSma;
            if(data == null)
            {
                return;
            }

            // setId holds the id as text before UpdateSource pushes it; for example, 12 becomes
            // "12".
            this.setId.Text = data.GetId.ToString();
            // 绑定为 Explicit：同一 id 再次双击也写回 Task_id，重新打开
            this.setId.GetBindingExpression(TextBlock.TextProperty).UpdateSource();
        }
    }
}
