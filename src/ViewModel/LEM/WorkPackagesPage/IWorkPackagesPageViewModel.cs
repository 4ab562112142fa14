/*
 * Declares the work packages page view model: asynchronous loading, update and delete-all, plus a
 * synchronous page-mode change notification.
 */
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.LEM.WorkPackagesPage {
    public interface IWorkPackagesPageViewModel {
        Task OnLoading( TimeRecordingTabPageViewModel timeRecordingTabPageViewModel );

        Task OnUpdate();

        void PageModeChanged();

        Task DeleteAllWorkPackages();
    }
}
