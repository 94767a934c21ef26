/*
 * Hosts the SMA chart detail panel; MEF supplies its view model as the DataContext, and one shared
 * instance serves every import. After loading, it records its hosting window and closes that
 * window when Escape is pressed anywhere inside the panel.
 */
using Infrastructure.Behaviors;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace View.RowDetailRegion
{
    /// <summary>
    /// Interaction logic for StockSmaChartDetailView.xaml
    /// </summary>
    [ViewExport("StockSmaChartDetailView")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class StockSmaChartDetailView : UserControl
    {
        /// <summary>
        /// Returns the same caption as the CJDX data-analysis view.
        /// </summary>
        public string Title
        {
            get
            {
                return "数据分析";
            }
        }
        public StockSmaChartDetailView()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(WarningDetailView_Loaded);
        }

        [Import]
        ViewModel.RowDetailRegion.StockSmaChartDetailViewModel ViewModel
        {
            set { this.DataContext = value; }
        }

        private Window parentWindow = null;
        private void WarningDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Parent is only available after the control is placed in a window, which is why the
            // lookup waits for Loaded.
            this.parentWindow = Window.GetWindow(this.Parent);

            this.PreviewKeyDown += new KeyEventHandler(StockChartDetailView_PreviewKeyDown);
        }
        private void StockChartDetailView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The preview (tunneling) event catches Escape before any focused child control inside
            // the panel can handle it.
            if (e.Key == Key.Escape)
            {
                parentWindow.Close();


            }
        }
        private void ParentWindow_Closed(object sender, EventArgs e)
        {
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
