/*
 * Copies the assembly list in Settings.MainGetAllAssembly into the inherited GetAllAssembly
 * property when constructed.
 */
using Infrastructure;
using System.ComponentModel.Composition;

namespace ViewModel.SecondaryRegion
{
    [Export(typeof(AboutViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AboutViewModel : CustomViewModelAction
    {
        public AboutViewModel()
        {
            GetAllAssembly = Settings.MainGetAllAssembly;
        }
    }
}
