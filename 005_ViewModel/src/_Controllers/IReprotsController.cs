/*
 * Supplies the print command reused by AsTongZhiViewModel, and its untyped-parameter handler.
 */
namespace ViewModel._Controllers
{
    using Microsoft.Practices.Prism.Commands;

    public interface IReprotsController
    {
        DelegateCommand<object> PrintCommand { get; }

        void OnPrintExecuted(object Id_HeaderInfoIsSelfMainView_DetailViewName);
    }
}
