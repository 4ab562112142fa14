/*
 * Declares a page view model loaded asynchronously from a ScaffoldDetailTabPageViewModel.
 */
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage {
    public interface IStandingMaterialPageViewModel {
        Task OnLoading( ScaffoldDetailTabPageViewModel scaffoldDetailTabPageViewModel );
    }
}
