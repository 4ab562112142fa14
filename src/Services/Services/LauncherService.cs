/*
 * Opens another app through a fixed custom URI with the estimation id appended as a path segment,
 * so id "42" opens the base URI followed by "42/".
 */
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace ZalreTia.Services.Services
{
    public class LauncherService : ILauncherService
    {
		private string uri = "cyterex://estimationid/";
		public async Task OpenInXrApp(string estimationId)
		{
			if (string.IsNullOrEmpty(estimationId))
			{
				throw new ArgumentException("estimationId is null or empty");
			}
			// Only on iOS does CanOpenAsync check for an app to handle the scheme first; on other
			// platforms OpenAsync is called directly.
			if(DeviceInfo.Platform == DevicePlatform.iOS)
			{
				if (!await Launcher.CanOpenAsync(uri))
				{
					throw new Exception("App not installed");
				}
			}
			await Launcher.OpenAsync(uri + $"{estimationId}/");
		}
    }
}
