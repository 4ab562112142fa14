/*
 * Runs the post-login checks for the current user: it refreshes the user through the sync service,
 * warns about password expiry, shows any pending backend message, and finally reports whether
 * login may proceed. The password expiration value read from the user manager drives both the
 * warning text and the result, so both private helpers rely on the download having run first. A
 * negative day count means the password has expired, and AuthenticateUser then returns false after
 * both popups have been shown.
 */
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IPopupHelper _popupHelper;
        private readonly IUserManager _userManager;
        private readonly ITranslationService _translationService;
        private readonly IUserSyncService _userSyncService;
        private readonly ILoggerManager _loggerManager;

        public AuthenticationService(IPopupHelper popupHelper, IUserManager userManager, ITranslationService translationService, IUserSyncService userSyncService, ILoggerManager loggerManager)
        {
            _popupHelper = popupHelper;
            _userManager = userManager;
            _translationService = translationService;
            _userSyncService = userSyncService;
            _loggerManager = loggerManager;
        }

        public async Task<bool> AuthenticateUser()
        {
            _loggerManager.Start();

            // always download user after login because things like leader may changed
            await _userSyncService.DownloadUserAsync();

            // Read after the download so it reflects the freshly synced user data.
            int passwordExpirationInDays = _userManager.GetPasswordExpirationInDays();

            await ShowPasswordExpirationMessage(passwordExpirationInDays);
            // The backend message is shown even when the password has expired, because the expiry
            // check only decides the return value afterwards.
            await ShowMessageFromBackend();

            // password expired
            if (passwordExpirationInDays < 0)
            {
                _loggerManager.End();
                return false;
            }

            _loggerManager.End();
            return true;
        }

        private async Task ShowPasswordExpirationMessage(int passwordExpirationInDays)
        {
            // Values above 5 show nothing, so 6 days left gives no popup; 5 down to 0 show a
            // countdown, and anything below 0 shows the expired text.
            if (passwordExpirationInDays <= 5)
            {
                // password expired
                if (passwordExpirationInDays < 0)
                {
                    await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Main;key:Message_PasswordExpiration_Information"),
                        _translationService.GetText("group:Mobile_Main;key:Message_PasswordExpiration_PasswordExpired"),
                        _translationService.GetText("group:Mobile_Main;key:Message_PasswordExpiration_OK"));
                }
                    
                else
                {
                    // The translated text is passed to string.Format with the day count, so for 3
                    // days left the {0} placeholder becomes 3.
                    await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Main;key:Message_PasswordExpiration_Information"),
                        string.Format(_translationService.GetText("group:Mobile_Main;key:Message_PasswordExpiration_PasswordWillExpireIn{0}"), passwordExpirationInDays),
                        _translationService.GetText("group:Mobile_Main;key:Message_PasswordExpiration_OK"));
                }             
            }
        }

        private async Task ShowMessageFromBackend()
        {
            _loggerManager.Start();

            var response = _userManager.GetMessageFromBackend(); // current user => localUser with downloaded user data
            if (!string.IsNullOrEmpty(response))
            {
                await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Main;key:Message_MessageFromBackend_Information"),
                    response,
                    _translationService.GetText("group:Mobile_Main;key:Message_MessageFromBackend_OK"));
                // set to null because we dont need it more
                 await _userSyncService.ClearMessageFromBackend();
            }

            _loggerManager.End();
        }
    }
}
