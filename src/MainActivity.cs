/*
 * Sets up the launcher activity that hosts the MAUI app. On creation it installs global handlers
 * for unhandled exceptions, initializes the platform, locks phones to portrait, and starts an
 * asynchronous request for the phone-state permission; the process is killed if that permission is
 * refused. The Android permission callback is turned into an awaitable result through a
 * TaskCompletionSource: request code 0 completes this activity's own source, and request code 1
 * completes one held by the permission helper. Caught exceptions go to HandleError, which logs
 * them as fatal and ends the process.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Hardware.Camera2;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using CommonServiceLocator;
using Java.Interop;
using Microsoft.Maui.ApplicationModel;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.Forms.Pages.LandingPage;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using System.Diagnostics;
using static Android.Provider.MediaStore.Audio;

namespace ZalreTia;

/// <summary>
/// Because these configuration changes are listed, rotation, theme or size changes do not recreate
/// the activity, so OnCreate and its handler registration do not run again for them.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    #region Fields

    /// <summary>
    /// OnRequestPermissionsResult completes this for request code 0. A new instance is created each
    /// time RequestPermissions must prompt, so only the latest prompt is awaited.
    /// </summary>
    private TaskCompletionSource<Permission> _permissionRequestCompletionSource;
    /// <summary>
    /// This stays null until InitApp resolves it, which is why HandleError falls back to writing a
    /// file.
    /// </summary>
    private ILoggerManager _loggerManager;

    #endregion

    #region Methods

    /// <summary>
    /// If the top page of the landing detail page's navigation stack implements IBackConfirmable,
    /// that page decides what back does; otherwise the default Android back behaviour runs.
    /// </summary>
    public override void OnBackPressed()
    {
        try
        {
            _loggerManager.Start();

            // The null-conditional chain sends a missing navigation or an empty stack to the
            // default branch.
            if (Microsoft.Maui.Controls.Application.Current.MainPage is LandingDetailPage detailPage &&
                 detailPage.Navigation?.NavigationStack?.LastOrDefault() is IBackConfirmable content)
            {
                content.OnBackButton();
            }
            else
            {
                base.OnBackPressed();
            }

            _loggerManager.End("5605300");
        }
        catch (Exception ex)
        {
            this.HandleError(ex);
        }
    }

    
    /// <summary>
    /// Logs the exception as fatal, closes the application and kills the process. If any of those
    /// steps throws, the catch writes the backup file instead and the method returns without
    /// killing the process.
    /// </summary>
    protected void HandleError(Exception ex)
    {
        try
        {
            var deviceHelper = CommonServiceLocator.ServiceLocator.Current.GetInstance<IDeviceHelper>();

            if (_loggerManager != null)
            {
                _loggerManager.Fatal(ex, "Main function");
            }
            else
            {
                // Each backup entry is a UTC timestamp in "yyyy-MM-dd HH:mm:ss.fff zzz" form, then
                // "|,|[FTL]|,|", then the exception text, ending with "|,||#|#|#|" and a newline.
                var backupFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "backup_log.txt");
                File.AppendAllText(backupFilePath, $"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff zzz}" + "|,|[FTL]|,|" + ex + "|,||#|#|#|\n");
            }

            if (deviceHelper != null)
            {
                deviceHelper.CloseApplication();
            }

            // This runs after CloseApplication, so the process is terminated whatever that call
            // did.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        catch
        {
            // This is reached when the lookup, logging or closing throws. The entry uses the same
            // format as the logger-less branch.
            var backupFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "backup_log.txt");
            File.AppendAllText(backupFilePath, $"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff zzz}" + "|,|[FTL]|,|" + ex + "|,||#|#|#|\n");
        }
    }

    protected override void OnCreate(Bundle bundle)
    {
        try
        {
            // Forces the light theme regardless of the device's dark-mode setting.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;

            // global exception handling
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
            {
                // An AggregateException wrapping an ObjectDisposedException for
                // "MobileAuthenticatedStream" is ignored; every other unhandled exception goes to
                // HandleError.
                if (!MobileAuthenticatedStreamFailed(args.Exception))
                {
                    this.HandleError(args.Exception);
                }
                // Handled is set in both branches, so the filtered exception does not bring the
                // runtime down either.
                args.Handled = true;
            };

            // Another hook for UnhandledException.
            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                // Exceptions here arrive as AggregateException, so the same filter applies. The
                // event is not marked observed.
                if (!MobileAuthenticatedStreamFailed(args.Exception))
                {
                    this.HandleError(args.Exception);
                }
            };

            // This is set before base.OnCreate, so code reaching the activity through the static
            // Instance sees this instance from here on.
            Instance = this;

            // Switching from the splash theme named in the Activity attribute must happen before
            // base.OnCreate builds the content.
            SetTheme(Resource.Style.MainTheme);
            base.OnCreate(bundle);
            Microsoft.Maui.ApplicationModel.Platform.Init(this, bundle);

            // InitApp is async void, so OnCreate does not wait for the permission prompt. The
            // orientation below is applied while the request may still be pending.
            this.InitApp(bundle);

            // Reference: https://developer.android.com/guide/topics/resources/providing-resources#AvailableQualifiers
            // Portrait only on phones (smallest width dp < 600), free orientation on tablets
            // source : https://learn.microsoft.com/en-us/xamarin/xamarin-forms/user-interface/orientation?tabs=windows
            if (Resources.Configuration.SmallestScreenWidthDp < 600)
            {
                // For example, a smallest width of 411 dp is below 600 and gets Portrait, while
                // 800 dp is left Unspecified and can rotate freely.
                RequestedOrientation = ScreenOrientation.Portrait;
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Unspecified;
            }
        }
        catch (Exception ex)
        {
            this.HandleError(ex);
        }
    }

    /// <summary>
    /// The logger is resolved first because RequestPermissions and HandleError use it. A refusal
    /// kills the process, so the End call is reached only after a grant.
    /// </summary>
    private async void InitApp(Bundle bundle)
    {
        try
        {
            _loggerManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILoggerManager>();
            _loggerManager.Start();

            var permissionStatus = await RequestPermissions();

            if (permissionStatus != Permission.Granted)
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }

            _loggerManager.End("0153283");
        }
        catch (Exception ex)
        {
            this.HandleError(ex);
        }
    }

    /// <summary>
    /// If the permission is already held, this returns Granted immediately. Otherwise it shows the
    /// system prompt with request code 0 and awaits the source until the callback supplies the
    /// first grant result.
    /// </summary>
    private async Task<Permission> RequestPermissions()
    {
        _loggerManager.Start();

        var phoneState = ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.ReadPhoneState);
        if (phoneState != Permission.Granted)
        {
            _permissionRequestCompletionSource = new TaskCompletionSource<Permission>();
            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.ReadPhoneState }, 0);

            _loggerManager.End("8825864");

            var result = await _permissionRequestCompletionSource.Task;
            return result;
        }
        else
        {
            _loggerManager.End("9680298");

            return phoneState;
        }

    }

    /// <summary>
    /// This returns true only for an AggregateException whose InnerException, which is the first
    /// inner exception, is an ObjectDisposedException named "MobileAuthenticatedStream". Anything
    /// else, including a non-aggregate exception, returns false.
    /// </summary>
    private bool MobileAuthenticatedStreamFailed(object exception)
    {
        var error = exception as AggregateException;
        if (error != null)
        {
            if (error.InnerException is ObjectDisposedException objectDisposedException)
            {
                if (objectDisposedException.ObjectName is "MobileAuthenticatedStream")
                {
                return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Export registers this method on the Java side of the activity under the given name, so Java
    /// code can call it. It returns local time formatted with the current culture.
    /// </summary>
    [Export("GetCurrentDeviceDateTime")] // Java.Interop.ExportAttribute
    public string GetCurrentDeviceDateTime() // must be a public method
    {
        return DateTime.Now.ToString();
    }

    [Export("GetAndroidVersion")] // Java.Interop.ExportAttribute
    public string GetAndroidVersion()
    {
        // SdkInt is an enum, so ToString gives the member name when the API level matches a
        // defined member and the number otherwise.
        return Build.VERSION.SdkInt.ToString();
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        // An empty grantResults array maps to Denied. TrySetResult ignores the call if the source
        // is already completed.
        if (requestCode == 0 && _permissionRequestCompletionSource != null)
        {
            _permissionRequestCompletionSource.TrySetResult(grantResults.Length > 0 ? grantResults[0] : Permission.Denied);
        }

        if (requestCode == 1)
        {

            // Request code 1 belongs to the permission helper, whose awaiting code receives true
            // or false here.
            var permissionHelper = CommonServiceLocator.ServiceLocator.Current.GetInstance<IPermissionHelper>();

            if (grantResults.Length > 0)
            {
                // For example, [Granted, Granted] yields true, while [Granted, Denied] or an empty
                // array falls through to false.
                var allPermissionsGranted = grantResults.All(r => r == Permission.Granted);
                if (allPermissionsGranted)
                {
                    // Permission granted
                    permissionHelper.PermissionRequestTcs.SetResult(true);
                    return;
                }
            }

            // Permission denied
            permissionHelper.PermissionRequestTcs.SetResult(false);

        }
    }
    #endregion

    #region Properties

    public TaskCompletionSource<Stream> PickImageTaskCompletionSource { get; set; }

    /// <summary>
    /// This holds the most recently created activity, assigned in OnCreate.
    /// </summary>
    internal static MainActivity Instance { get; private set; }

    #endregion
}
