/*
 * Hosts the CJDX data-analysis detail panel; MEF supplies its view model as the DataContext, and
 * one shared instance serves every import. Once loaded, it records the window that contains it and
 * listens for keys in the tunneling phase, so pressing Escape anywhere inside the panel closes
 * that window.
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
    /// Interaction logic for DataAnalyzeCjdxDetailView.xaml
    /// </summary>
    [ViewExport("DataAnalyzeCjdxDetailView")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class DataAnalyzeCjdxDetailView : UserControl
    {
        private Window parentWindow = null;

        public string Title
        {
            get
            {
                return "数据分析";
            }
        }
        public DataAnalyzeCjdxDetailView()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(WarningDetailView_Loaded);
        }
        [Import]
        ViewModel.RowDetailRegion.DataAnalyzeCjdxDetailViewModel ViewModel
        {
            set { this.DataContext = value; }
        }

        private void WarningDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // The parent is only set once the control has been placed in a window, so the lookup
            // waits for Loaded rather than running in the constructor.
            this.parentWindow = Window.GetWindow(this.Parent);

            this.PreviewKeyDown += new KeyEventHandler(DataAnalyzeDetailView_PreviewKeyDown);
        }
        private void DataAnalyzeDetailView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels from the root down, so Escape is seen here even when a
            // focused child control would otherwise handle it.
            if (e.Key == Key.Escape)
            {
                parentWindow.Close();
                
            }
        }
        private void ParentWindow_Closed(object sender, EventArgs e)
        {
            this.lowhost = null;
            this.midhost = null;
            this.highhost = null;

        }
    }
}
