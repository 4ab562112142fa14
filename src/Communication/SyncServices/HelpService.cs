/*
 * Opens the web help page in the device browser. It first checks that the server is reachable and
 * does nothing if it is not. It then gets a token from the user sync service and builds the help
 * address from the configured server URL, with every "api/" removed, followed by the help path and
 * the token as a query parameter.
 */
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using System;
using System.Threading.Tasks;
using ZalreTia.Interfaces.Communication;

namespace ZalreTia.Communication.SyncServices
{
    public class HelpService : CancelableProcessBaseSyncService, IHelpService
    {
        private readonly IDeviceHelper _deviceHelper;
        private readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IConstService _consts;
        private readonly IUserSyncService _userSyncService;
        private readonly INetworkValidationHelper _networkValidationHelper;
        
        public HelpService(IDeviceHelper deviceHelper, IAppSettingsHelper appSettingsHelper, ILoggerManager loggerManager, IConstService consts, IUserSyncService userSyncService, INetworkValidationHelper networkValidationHelper) : base(appSettingsHelper, loggerManager)
        {
            _deviceHelper = deviceHelper;
            _appSettingsHelper = appSettingsHelper;
            _consts = consts;
            _userSyncService = userSyncService;
            _networkValidationHelper = networkValidationHelper;
        }

        public async Task View()
        {
            // A false result ends the call silently, so no token is requested and no browser is
            // opened.
            if (await _networkValidationHelper.CheckServerConnection())
            {
                var uri = await GetHelpUri();
                _deviceHelper.OpenBrowser(uri);
            }
        }

        private async Task<Uri> GetHelpUri()
        {
            var token = await _userSyncService.AuthenticateHelpUser();
            // Removing "api/" means a server URL ending in that segment has the help path appended
            // to the site root instead.
            return new Uri(_appSettingsHelper.GetServerUrl().Replace("api/","") + _consts.ApiEndpoints.MobileHelp + "?token=" + token);
        }
    }
}
