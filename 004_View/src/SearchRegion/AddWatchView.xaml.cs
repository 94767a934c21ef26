/*
 * Wires a search text box to two bound fields in the search region. When the box raises OnSearch,
 * the chosen section and the typed keyword are copied into _section and _keyword. The box's text
 * binding is then pushed to the view model. Only one section exists, and it doubles as the
 * fallback when none is selected.
 */
using ChartControls;
using Infrastructure.Behaviors;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace View.SearchRegion
{
    /// <summary>
    /// Interaction logic for AddWatchView.xaml
    /// </summary>
    [ViewExport(RegionName = "SearchRegion")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class AddWatchView : UserControl
    {
        private List<string> sections;
        public AddWatchView()
        {
            this.InitializeComponent();

            // This list feeds the box's section choices and supplies the default section name in
            // the search handler.
            sections = new List<string>() { "搜案卷" };
            m_txtTest.SectionsList = sections;
               m_txtTest.SectionsStyle = SearchTextBox.SectionsStyles.UseRadioButton;
            m_txtTest.OnSearch += new RoutedEventHandler(m_txtTest_OnSearch);
        }

        void m_txtTest_OnSearch(object sender, RoutedEventArgs e)
        {
            SearchEventArgs args = e as SearchEventArgs;

            // With several selected sections, the loop leaves only the last one in _section; with
            // none, the first entry of sections is used.
            if (args.Sections.Count > 0)
            {
                foreach (string v in args.Sections)
                {
                    _section.Text = v;
                }
            }
            else
            {
                _section.Text = sections[0];
            }
            _keyword.Text = args.Keyword;
            // 回车才把关键字交给视图模型的 KeyWord（它一经设置就搜索）
            m_txtTest.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        [Import]
        ViewModel.SearchRegion.AddWatchViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
