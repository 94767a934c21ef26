/*
 * Modal detail window that shows one index record and its import date. The constructor only stores
 * the data, and the Loaded handler copies each field into its text box. The Submit and Cancel
 * buttons set DialogResult for the caller, the title bar drags the window, and hyperlinks open in
 * the system's default handler.
 */
using Model.DatabaseObjects;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace View.RowDetailRegion
{
    /// <summary>
    /// WarningImportDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class WarningImportDetailView : Window
    {
        private DatabaseObject_ShAindex shAindex;
        private DateTime importDate;
        public WarningImportDetailView(DatabaseObject_ShAindex shAindex,DateTime importDate)
        {
            InitializeComponent();
            // Subscribing before the fields are assigned is fine, because Loaded fires later, once
            // the window is shown.
            this.Loaded += WarningImportDetailView_Loaded;
            this.shAindex = shAindex;
            this.importDate = importDate;
        }

        private void WarningImportDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the date part is shown, in the format yyyy年MM月dd日.
            riqi.Text = importDate.Date.ToString("yyyy年MM月dd日");
            stock_open.Text = shAindex.StockOpen.ToString();
            stock_high.Text = shAindex.StockHigh.ToString();
            stock_low.Text = shAindex.StockLow.ToString();
            stock_close.Text = shAindex.StockClose.ToString();
            stock_volume.Text = shAindex.StockVolume.ToString();
            stock_amount.Text = shAindex.StockAmount.ToString();
            stock_quotes_change.Text = shAindex.StockQuotesChange.ToString();
            stock_currency.Text = shAindex.StockCurrency.ToString();
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // True tells the caller that opened the window as a dialog that the user confirmed;
            // Cancel sets false.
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
            this.DragMove();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The URI is passed to the shell to open. Handled stops the hyperlink from also trying
            // to navigate inside the window.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

    }
}
