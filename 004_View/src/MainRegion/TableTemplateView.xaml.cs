/*
 * Shared MEF-exported view whose imported view model becomes its DataContext; double-clicking a
 * template row pushes that row's id through a text block binding.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using Infrastructure.Interfaces;
using Model.DatabaseObjects;
using ViewModel.MainRegion;

namespace View.MainRegion
{
    [Export("TableTemplateView", typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TableTemplateView : UserControl, IMainsView
    {
        public TableTemplateView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setter only: MEF composition assigns the view model here, so the bindings resolve only
        /// after import.
        /// </summary>
        [Import]
        private TableTemplateViewModel ViewModel { set => this.DataContext = value; }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DatabaseObject_TaskTableTemplate obj = ((ListViewItem)sender).Content as DatabaseObject_TaskTableTemplate;
            // Rows holding any other content are ignored.
            if(obj == null)
            {
                return;
            }
            // The text must be set first, because the explicit update below reads it.
            setId.Text = obj.GetId.ToString();
            // 绑定为 Explicit：同一 id 再次双击也写回 Task_id，重新打开
            this.setId.GetBindingExpression(TextBlock.TextProperty).UpdateSource();
        }
    }
}
