/*
 * Supplies add and edit commands together with their handlers, each of which takes one untyped
 * object parameter.
 */
namespace ViewModel._Controllers
{
    using Microsoft.Practices.Prism.Commands;

    public interface IDetailsController
    {
        DelegateCommand<object> AddCommand { get; }

        DelegateCommand<object> EditCommand { get; }

        void OnAddExecuted(object HeaderInfoIsSelfMainView_DetailViewName);

        void OnEditExecuted(object Id_HeaderInfoIsSelfMainView_DetailViewName);
    }
}
