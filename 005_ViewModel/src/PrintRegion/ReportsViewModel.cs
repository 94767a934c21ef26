/*
 * Supplies the fixed header text "PRINT" through a single MEF-exported view model that all
 * importers share.
 */
using Infrastructure;
using System.ComponentModel.Composition;

namespace ViewModel.PrintRegion
{
    [Export(typeof(ReportsViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ReportsViewModel : CustomViewModelAction
    {
        public ReportsViewModel()
        {

        }
        public string HeaderInfo
        {
            get
            {
                return "PRINT";
            }
        }
    }
}
