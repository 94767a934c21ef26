/*
 * An About view exported as "AboutView" with no RegionName, so region creation never adds it on
 * its own. Its popup title comes from Title, and its DataContext from the imported view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Infrastructure.Behaviors;
using ViewModel.SecondaryRegion;

namespace View.SecondaryRegion
{
    /// <summary>
    /// 关于：工具栏“关于”导航到 SecondaryRegion 的 "/AboutView"
    /// </summary>
    [ViewExport("AboutView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WindowRegion's title binding reads this property for the popup window.
        /// </summary>
        public string Title
        {
            get
            {
                return "关于";
            }
        }

        /// <summary>
        /// Set-only import used only to assign DataContext.
        /// </summary>
        [Import]
        public AboutViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
