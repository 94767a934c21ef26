/*
 * Dialog that shows a list of DbSelectIdItem rows and returns the Ids of the selected ones. The
 * caller assigns DbSelectIdItems before showing it. Loaded binds that collection to the list box,
 * and submit gathers the Ids of the selected rows into SelectItems.
 */
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;


namespace Model
{
    /// <summary>
    /// SelectIdDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SelectIdDialog : Window
    {
        public GetAllAssembly GetAllAssembly { get; set; }
        public ObservableCollection<DbSelectIdItem> DbSelectIdItems { get; set; }
        /// <summary>
        /// Starts empty and is replaced only on submit, so after a cancel it still holds its
        /// earlier contents.
        /// </summary>
        public List<long> SelectItems = new List<long>();

        public SelectIdDialog()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this._listBox.ItemsSource = this.DbSelectIdItems;
        }
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Ids follow the collection's order. A null DbSelectIdItems makes Where throw
            // ArgumentNullException, so the collection must be set before submit.
            this.SelectItems = this.DbSelectIdItems.Where(w => w.IsSelected).ToList().Select(s => s.Id).ToList();
            this.DialogResult = true;
            this.Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        private void titleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            //调用程序或完成一个进程开启
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));

            //告诉运行环境用户请求的导航已经被处理过可不再处理
            e.Handled = true;
        }
    }
}
