// Stand-in for the Android implementations of MAUI Essentials, written for this build: plain net10.0 has
// none, so these are set through the internal setters (SetDefault/SetCurrent) by reflection.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace ZalreTia.Host;

static class Essentials
{
    public static void Install(string appData, string cache, Phone phone, UiLoop loop)
    {
        Set(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(appData, "preferences.json")));
        Set(typeof(FileSystem), "SetCurrent", new HostFileSystem(appData, cache));
        Set(typeof(Connectivity), "SetCurrent", new Online());
        Set(typeof(DeviceInfo), "SetCurrent", new Device());
        Set(typeof(DeviceDisplay), "SetCurrent", new Display());
        Set(typeof(AppInfo), "SetCurrent", new App(phone));
        Set(typeof(Launcher), "SetDefault", new HostLauncher(phone));
        Set(typeof(Browser), "SetDefault", new HostLauncher(phone));
        Set(typeof(MediaPicker), "SetDefault", new Pickers(phone));
        Set(typeof(FilePicker), "SetDefault", new Pickers(phone));
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { (Func<bool>)(() => loop.IsUiThread), (Action<Action>)loop.Post });
    }

    static void Set(Type type, string setter, object implementation) =>
        type.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { implementation });

    /// <summary>Preferences in one JSON file: shared name ("" for the default) → key → value as text.</summary>
    sealed class FilePreferences : IPreferences
    {
        readonly string _file;
        readonly Dictionary<string, Dictionary<string, string>> _values;

        public FilePreferences(string file)
        {
            _file = file;
            _values = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))
                : new();
        }

        public bool ContainsKey(string key, string sharedName = null)
        {
            lock (_values)
                return Shared(sharedName).ContainsKey(key);
        }

        public void Remove(string key, string sharedName = null)
        {
            lock (_values)
                if (Shared(sharedName).Remove(key))
                    Save();
        }

        public void Clear(string sharedName = null)
        {
            lock (_values)
            {
                Shared(sharedName).Clear();
                Save();
            }
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (_values)
            {
                if (value == null)
                    Shared(sharedName).Remove(key);
                else
                    Shared(sharedName)[key] = value switch
                    {
                        DateTime d => d.ToString("O"),
                        DateTimeOffset d => d.ToString("O"),
                        _ => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
                    };
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            string text;
            lock (_values)
                if (!Shared(sharedName).TryGetValue(key, out text))
                    return defaultValue;

            var invariant = System.Globalization.CultureInfo.InvariantCulture;
            object value = typeof(T) == typeof(DateTime) ? DateTime.Parse(text, invariant, System.Globalization.DateTimeStyles.RoundtripKind)
                : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, invariant)
                : Convert.ChangeType(text, typeof(T), invariant);
            return (T)value;
        }

        Dictionary<string, string> Shared(string sharedName)
        {
            if (!_values.TryGetValue(sharedName ?? "", out var shared))
                _values[sharedName ?? ""] = shared = new();
            return shared;
        }

        void Save()
        {
            File.WriteAllText(_file + ".new", JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(_file + ".new", _file, true);
        }
    }

    /// <summary>The app's folders under the data folder; the package files from Raw/ next to the host.</summary>
    sealed class HostFileSystem(string appData, string cache) : IFileSystem
    {
        static string PackageFile(string name) => Path.Combine(AppContext.BaseDirectory, "Raw", name);

        public string CacheDirectory => cache;
        public string AppDataDirectory => appData;
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(PackageFile(filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(PackageFile(filename)));
    }

    sealed class Online : IConnectivity
    {
        /// <summary>
        /// Always reports Wi-Fi with internet access and never raises ConnectivityChanged, so the
        /// app never sees the network drop, unlike a phone's Connectivity.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
        public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    /// <summary>A phone on Android 13; maker and model are this machine's.</summary>
    sealed class Device : IDeviceInfo
    {
        static string Dmi(string name) => File.Exists("/sys/class/dmi/id/" + name) ? File.ReadAllText("/sys/class/dmi/id/" + name).Trim() : "unknown";

        public string Model { get; } = Dmi("product_name");
        public string Manufacturer { get; } = Dmi("sys_vendor");
        public string Name => Environment.MachineName;
        public string VersionString => "13";
        public Version Version => new(13, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    /// <summary>A 1080 x 2400 phone screen held upright.</summary>
    sealed class Display : IDeviceDisplay
    {
        /// <summary>
        /// Only stored; unlike a phone, nothing keeps a screen on.
        /// </summary>
        public bool KeepScreenOn { get; set; }
        /// <summary>
        /// These values are fixed, and MainDisplayInfoChanged is never raised; a phone reports its
        /// own screen and raises the event when it rotates.
        /// </summary>
        public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    /// <summary>The app's package facts, from its assembly.</summary>
    sealed class App(Phone phone) : IAppInfo
    {
        static readonly AssemblyName Assembly = typeof(ZalreTia.MauiProgram).Assembly.GetName();

        public string PackageName => Assembly.Name;
        public string Name => Assembly.Name;
        public string VersionString => Assembly.Version.ToString(3);
        public Version Version => Assembly.Version;
        public string BuildString => Assembly.Version.Revision.ToString();
        public void ShowSettingsUI() => phone.Opened("settings of " + PackageName);
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    /// <summary>Opens nothing: tells the person what the phone would open.</summary>
    sealed class HostLauncher(Phone phone) : ILauncher, IBrowser
    {
        /// <summary>
        /// Always true, whereas the platform launcher checks whether some app can handle the
        /// address.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        /// <summary>
        /// Nothing is launched: the text goes to phone.Opened and true is returned.
        /// </summary>
        public Task<bool> OpenAsync(Uri uri) => Opened(uri.ToString());
        public Task<bool> OpenAsync(OpenFileRequest request) => Opened("file " + request.File.FullPath);
        public Task<bool> TryOpenAsync(Uri uri) => Opened(uri.ToString());
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Opened("browser " + uri);

        Task<bool> Opened(string what)
        {
            phone.Opened(what);
            return Task.FromResult(true);
        }
    }

    /// <summary>Camera and gallery: hand over the file that the person names with the photo command.</summary>
    sealed class Pickers(Phone phone) : IMediaPicker, IFilePicker
    {
        /// <summary>
        /// Capture is always reported as supported, with no check for a camera.
        /// </summary>
        public bool IsCaptureSupported => true;
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => phone.AskForFile("gallery");
        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => One(await phone.AskForFile("gallery"));
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => phone.AskForFile("camera");
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => phone.AskForFile("gallery (video)");
        public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => One(await phone.AskForFile("gallery (video)"));
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => phone.AskForFile("camera (video)");
        public Task<FileResult> PickAsync(PickOptions options = null) => phone.AskForFile("file picker");
        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) => One(await phone.AskForFile("file picker"));

        static List<FileResult> One(FileResult file) => file == null ? new() : new() { file };
    }
}
