using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Cancelable picture upload for a user id, plus checks for whether any pictures await upload and
/// how many.
/// </summary>
public interface IPicturesUploadSyncService : ICancelableProcessBaseSyncService
{
    Task<SyncOperationResult> UploadPicturesAsync(string userId);

    Task<bool> AnyPictureToUpload();

    Task<int> PicturesToUploadCount();
}
