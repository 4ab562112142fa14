/*
 * Asynchronous camera, storage and photos permission checks, each returning a bool.
 */
namespace ZalreTia.Interfaces.Services;

public interface IPermissionService
{
    Task<bool> CheckCameraPermissionGrantedAsync();
    Task<bool> CheckStoragePermissionGrantedAsync();
    Task<bool> CheckPhotosPermissionGrantedAsync();
}
