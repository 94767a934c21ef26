/*
 * Code-behind for a details panel whose imported view model becomes its data context and whose
 * imported command proxy binds the four bulk buttons. Setting MainView looks up the matching menu,
 * which later drives the add button; clicking add scrolls the list to the bottom and publishes an
 * add-task event when the menu reports it is saved.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infrastructure;
using Microsoft.Practices.Prism.Events;
using Model;
using Model.DatabaseObjects;
using ViewModel.ActionRegion;
using ViewModel.DetailsRegion;
using WcfClient;

namespace View.ActionRegion
{
    [Export(typeof(IDetailsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]

    public partial class DetailsView : UserControl, IDetailsView
    {
        public DetailsView()
        {
            this.InitializeComponent();
            ((System.Collections.Specialized.INotifyCollectionChanged)DetailsListBox.Items).CollectionChanged += ListBox_CollectionChanged;
        }

        void ListBox_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        string mainView;
        public string MainView {
            get { return mainView; }
            set
                {
                mainView = value;
                // Menu is reassigned on every set to the first menu whose MainView matches, so
                // AddButton_Click always works with the menu for the latest value.
                this.Menu = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == this.MainView ).FirstOrDefault();
                if (this.Menu.Name == "设备检／维修记录")
                    {
                    // The role check is made against the child menu named 记录人 under the current
                    // menu, matched by Parent_id, not against the menu itself.
                    DatabaseObject_Menu MemberRecord = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == Menu.GetId && w.Name == "记录人").FirstOrDefault();
                    if (FormProcessor.ValidateDuserRoleForItem(_InitLoginDatabaseObjects.Duser.GetId, MemberRecord))
                    {
                        // This setter only ever makes the buttons visible and never hides them.
                        AddButton.Visibility = Visibility.Visible;
                        AllButton.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        [Import]
        public DetailsViewModel ViewModel
            {
        	set { this.DataContext = value; }
        }

        /// <summary>
        /// 全部删除/保存/提交/取消：执行 DetailsController 把各细单命令登记进去的复合命令
        /// </summary>
        [Import]
        public CommandProxy CommandProxy
        {
            set
            {
                DeleteAllButton.Command = value.DeleteAllDetailsCommand;
                SaveAllButton.Command = value.SaveAllDetailsCommand;
                SubmitAllButton.Command = value.SubmitAllDetailsCommand;
                CancelAllButton.Command = value.CancelAllDetailsCommand;
            }
        }
        
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            //滚动条滚动到底部,的方法
            ScrollViewer scrollviewer = (ScrollViewer)DetailsListBox.Template.FindName("scrollViewer", DetailsListBox);
            scrollviewer.ScrollToBottom();

            // The scroll above runs whether or not this saved check passes.
            if (Menu.isSaved())
            {
                // The payload is the same MainView string that selected this menu in the MainView
                // setter.
                EventAggregatorRepository.EventAggregator.GetEvent<AddTaskDetailsViewEvent>().Publish(this.Menu.MainView);
            }
            
        }

        /// <summary>
        /// Stays null until MainView is first assigned.
        /// </summary>
        public DatabaseObject_Menu Menu
        {
            get;
            set;
        }
    }
}
