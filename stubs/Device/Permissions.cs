// Stand-in for the Android implementation of MAUI Essentials' Permissions, written for this build: on plain
// net10.0 every Permissions call throws and Essentials has no setter for another implementation, so the
// app's calls bind to this class of the same name (the compiler takes the one in the app, warning CS0436).
namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>
    /// A phone on which the person has allowed what the app asks for (camera, photos, storage).
    /// </summary>
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : new() => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : new() => Task.FromResult(PermissionStatus.Granted);

        public static bool ShouldShowRationale<TPermission>() where TPermission : new() => false;

        public sealed class Camera { }

        public sealed class Photos { }

        public sealed class StorageRead { }

        public sealed class StorageWrite { }
    }
}
