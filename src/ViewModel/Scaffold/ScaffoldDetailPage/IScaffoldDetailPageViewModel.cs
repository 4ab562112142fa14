/*
 * Declares the scaffold detail page view model: a read-only Downloading flag and an asynchronous
 * OnLoading taking a ScaffoldDetailTabPageViewModel.
 */
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage {
    public interface IScaffoldDetailPageViewModel {
        bool Downloading { get; }

        Task OnLoading( ScaffoldDetailTabPageViewModel scaffoldDetailTabPageViewModel );
    }
}
