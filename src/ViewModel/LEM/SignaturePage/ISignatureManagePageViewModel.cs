/*
 * OnLoading here is synchronous, unlike the other LEM page loaders shown.
 */
namespace ZalreTia.ViewModel.LEM.SignaturePage {
    public interface ISignatureManagePageViewModel {
        void OnLoading( TimeRecordingTabPageViewModel timeRecordingTabPageViewModel );
    }
}
