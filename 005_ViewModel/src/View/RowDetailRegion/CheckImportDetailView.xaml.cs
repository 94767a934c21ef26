/*
 * A modal confirmation window with its own title bar. Submit and cancel set DialogResult to true
 * or false, and ShowDialog then returns that value to the caller.
 */
using System.Windows;
using System.Windows.Input;

namespace View.RowDetailRegion
{
    /// <summary>
    /// CheckImportDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckImportDetailView : Window
    {
        public CheckImportDetailView()
        {
            InitializeComponent();
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires that the window was opened with ShowDialog; otherwise
            // WPF throws InvalidOperationException.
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
            // DragMove lets the custom title bar move the window, and it works only during a
            // left-button press, which this handler provides.
            this.DragMove();
        }
    }
}
