/*
 * Declares a page view model whose asynchronous OnLoading takes no arguments.
 */
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.LEM.PeoplePage {
    public interface IPeoplePageViewModel {
        Task OnLoading();
    }
}
