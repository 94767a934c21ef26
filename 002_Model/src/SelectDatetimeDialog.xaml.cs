/*
 * Dialog that lets the user pick either one date or a start date and a stop date. The caller sets
 * Symbol and the three nullable dates before showing it. On Loaded these are pushed into the date
 * controls, and Symbol decides which panels are visible. Submit copies the controls' selections
 * back into the properties for the caller to read; cancel leaves them untouched.
 */
using Infrastructure;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Model
{
    /// <summary>
    /// SelectDatetimeDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDatetimeDialog : Window
    {
        public GetAllAssembly GetAllAssembly { get; set; }
        public string Symbol { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? StopDateTime { get; set; }
        public DateTime? CurrentDateTime { get; set; }


        public SelectDatetimeDialog()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this._startDateTime.SelectedDate = this.StartDateTime;
            // DisplayDate cannot hold null, so an unset date falls back to DateTime.Now while
            // SelectedDate stays null.
            this._startDateTime.DisplayDate = this.StartDateTime == null ? DateTime.Now : (DateTime)this.StartDateTime;
            this._currentDateTime.SelectedDate = this.CurrentDateTime;
            this._currentDateTime.DisplayDate = this.CurrentDateTime == null ? DateTime.Now : (DateTime)this.CurrentDateTime;
            this._stopDateTime.SelectedDate = this.StopDateTime;
            this._stopDateTime.DisplayDate = this.StopDateTime == null ? DateTime.Now : (DateTime)this.StopDateTime;

            // Only the exact string BETWEEN shows the start and stop panels. Every other symbol,
            // NOT BETWEEN included, shows the single current-date panel.
            if (this.Symbol == "BETWEEN")
            {
                this._startdt.Visibility = Visibility.Visible;
                this._currentdt.Visibility = Visibility.Collapsed;
                this._stopdt.Visibility = Visibility.Visible;
            }
            else
            {
                this._startdt.Visibility = Visibility.Collapsed;
                this._currentdt.Visibility = Visibility.Visible;
                this._stopdt.Visibility = Visibility.Collapsed;
            }
        }
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // All three dates are copied back whether or not their panels were visible, so the
            // caller must read the ones that match Symbol.
            this.StartDateTime = this._startDateTime.SelectedDate;
            this.CurrentDateTime = this._currentDateTime.SelectedDate;
            this.StopDateTime = this._stopDateTime.SelectedDate;
            // Setting DialogResult works only on a window opened with ShowDialog; otherwise WPF
            // throws InvalidOperationException.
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
            // DragMove needs the left button held down, which this handler guarantees.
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
