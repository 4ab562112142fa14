/*
 * Declares a page view model whose asynchronous OnLoading receives a
 * TimeRecordingTabPageViewModel.
 */
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.LEM.MetadataPage {
    public interface IMetadataPageViewModel {
        Task OnLoading( TimeRecordingTabPageViewModel timeRecordingTabPageViewModel );
    }
}
