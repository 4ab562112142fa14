using System;
using System.Threading.Tasks;
#if ANDROID
using Android.App;
#endif
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
#if ANDROID
using AndroidX.Core.App;
using AndroidX.Core.Content;
#endif

namespace ZalreTia.Services.Services;

public class PermissionService : IPermissionService
{
    private readonly IPopupHelper _popupHelper;
    private readonly ITranslationService _translationService;
    private readonly ILoggerManager _loggerManager;
    private readonly IDeviceHelper _deviceHelper;
    private readonly IPermissionHelper _permissionHelper;

    public PermissionService(IPermissionHelper permissionHelper, IPopupHelper popupHelper, ITranslationService translationService, ILoggerManager loggerManager, IDeviceHelper deviceHelper)
    {
        _popupHelper = popupHelper;
        _translationService = translationService;
        _loggerManager = loggerManager;
        _deviceHelper = deviceHelper;
        _permissionHelper = permissionHelper;
    }

    public async Task<bool> CheckCameraPermissionGrantedAsync()
    {
        _loggerManager.Start();
        // Any status other than Granted, including Limited, counts as not granted.
        var result = await CheckAndRequestCameraPermission() == PermissionStatus.Granted;
        _loggerManager.End();
        return result;
    }

    public async Task<bool> CheckPhotosPermissionGrantedAsync()
    {
        _loggerManager.Start();
        var result = await CheckAndRequestPhotosPermission() == PermissionStatus.Granted;
        _loggerManager.End();
        return result;
    }

    public async Task<bool> CheckStoragePermissionGrantedAsync()
    {
        _loggerManager.Start();
        var result = await CheckAndRequestStoragePermissions() == PermissionStatus.Granted;
        _loggerManager.End();
        return result;
    }

    #region -----Private-----

#if ANDROID
    private async Task<PermissionStatus> CheckAndRequestCameraPermission()
    {
#if ANDROID
        var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
#else
        // No Android permission model here (Essentials has no Permissions on this build): the camera is reachable without asking.
        var status = PermissionStatus.Granted;
#endif

        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        // On iOS a denied permission cannot be requested again from the app, so the user is
        // offered the settings page instead.
        if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            var confirmApp = await _popupHelper.ShowConfirmAsync(_translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired"),
                _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Camera"),
                _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_OK"),
                _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Cancel"));
            if (confirmApp)
            {
                await _deviceHelper.OpenAppSettings();
            }
            return status;
        }

        var confirm = await _popupHelper.ShowConfirmAsync(_translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired"),
            _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Camera"),
            _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_OK"),
            _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Cancel"));
        if (confirm)
        {
            status = await Permissions.RequestAsync<Permissions.Camera>();
            // No rationale after a refusal means the system will not show the prompt again, so
            // settings is the only way left.
            if (status != PermissionStatus.Granted && !Permissions.ShouldShowRationale<Permissions.Camera>())
            {
                await _deviceHelper.OpenAppSettings();
            }
        }

        return status;
    }

    private async Task<PermissionStatus> CheckAndRequestPhotosPermission()
    {
#if ANDROID
        var status = await Permissions.CheckStatusAsync<Permissions.Photos>();
#else
        var status = PermissionStatus.Granted;
#endif

        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        // On iOS a Denied status only offers settings and Unknown is the only state that requests;
        // other statuses return unchanged.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            if (status == PermissionStatus.Denied)
            {
                var confirmApp = await _popupHelper.ShowConfirmAsync(_translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired"),
                    _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Photos"),
                    _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_OK"),
                    _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Cancel"));
                if (confirmApp)
                {
                    await _deviceHelper.OpenAppSettings();
                }
            }
            if (status == PermissionStatus.Unknown)
            {
                status = await Permissions.RequestAsync<Permissions.Photos>();
            }
            return status;
        }

        await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired"),
            _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Photos"),
            _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_OK"));
        // The popup before the request is informational with no cancel.
        status = await Permissions.RequestAsync<Permissions.Photos>();
        // No rationale after a refusal means the system will not show the prompt again, so
        // settings is the only way left.
        if (status != PermissionStatus.Granted && !Permissions.ShouldShowRationale<Permissions.Photos>())
        {
            await _deviceHelper.OpenAppSettings();
        }

        return status;
    }

    private async Task<PermissionStatus> CheckAndRequestStoragePermissions()
    {
#if ANDROID
        var storageReadPermission = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
        var storageWritePermission = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
#else
        var storageReadPermission = PermissionStatus.Granted;
        var storageWritePermission = PermissionStatus.Granted;
#endif
        if (storageReadPermission == PermissionStatus.Granted && storageWritePermission == PermissionStatus.Granted)
        {
            return PermissionStatus.Granted;
        }

        // Only the read status decides the iOS settings path; a denied write status alone goes to
        // the Android request.
        if (storageReadPermission == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            var confirmApp = await _popupHelper.ShowConfirmAsync(_translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired"),
                _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Storage"),
                _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_OK"),
                _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Cancel"));
            if (confirmApp)
            {
                await _deviceHelper.OpenAppSettings();
            }
            return PermissionStatus.Denied;
        }

        return await RequestPermissionAsync();
    }

    private async Task<PermissionStatus> RequestPermissionAsync()
    {
        // The Android permission calls need an activity; without one this throws instead of
        // returning a status.
        Activity activity = Platform.CurrentActivity ?? throw new NullReferenceException("Current activity is null");

        if (ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted
            && ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
        {
            return PermissionStatus.Granted;
        }

        // Above version 11 storage is reported as granted without asking, on the assumption that
        // these permissions no longer apply there.
        if (_deviceHelper.GetAndroidVersion() > 11)
        {
            return PermissionStatus.Granted;
        }

        var confirm = await _popupHelper.ShowConfirmAsync(_translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired"),
            _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Storage"),
            _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_OK"),
            _translationService.GetText("group:Mobile_Main;key:Message_PermissionRequired_Cancel"));
        if (confirm)
        {
            var result = await RequestPermissionsAsync(activity);
            if (result)
            {
                return PermissionStatus.Granted;
            }

            // The non-short-circuit OR evaluates both calls; settings opens only when neither
            // permission would show a rationale.
            var canOpenSettings = ActivityCompat.ShouldShowRequestPermissionRationale(activity, Android.Manifest.Permission.ReadExternalStorage)
                                  | ActivityCompat.ShouldShowRequestPermissionRationale(activity, Android.Manifest.Permission.WriteExternalStorage);
            if (!canOpenSettings)
            {
                await _deviceHelper.OpenAppSettings();
            }
        }

        return PermissionStatus.Denied;
    }

    private Task<bool> RequestPermissionsAsync(Activity activity)
    {
        // The completion source is set before the request so the permission result callback,
        // handled elsewhere, finds it; a second request replaces the first one's source.
        _permissionHelper.PermissionRequestTcs = new TaskCompletionSource<bool>();
        // The request code 1 has to match what the result callback expects.
        ActivityCompat.RequestPermissions(activity, [Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage], 1);
        return _permissionHelper.PermissionRequestTcs.Task;
    }
#else
    // No runtime permission model off the device: camera, photos and storage are there without asking.
    private Task<PermissionStatus> CheckAndRequestCameraPermission() => Task.FromResult(PermissionStatus.Granted);
    private Task<PermissionStatus> CheckAndRequestPhotosPermission() => Task.FromResult(PermissionStatus.Granted);
    private Task<PermissionStatus> CheckAndRequestStoragePermissions() => Task.FromResult(PermissionStatus.Granted);
#endif

    #endregion
}
