/*
 * Checks server URLs and tells the user through translated popups when a check fails. Both methods
 * pass the remote check through the continuation helper, which returns an OperationResultStruct
 * carrying Success, Value and an ErrorCode. IsUrlValid checks a candidate URL from settings input,
 * while CheckServerConnection checks the URL already stored in app settings. Each method returns
 * false only after showing a popup.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.ViewModel.Common
{
    public class NetworkValidationHelper : INetworkValidationHelper
    {
        private readonly ITranslationService _translationService;
        private readonly IContinuationHelper _continuationHelper;
        private readonly ICheckServerUrlValidService _checkServerUrlValidService;
        private readonly IPopupHelper _popupHelper;
        private readonly IAppSettingsHelper _appSettings;
        private readonly IConstService _consts;
        private readonly ILoggerManager _loggerManager;

        public NetworkValidationHelper(ITranslationService translationService,
            IContinuationHelper continuationHelper,
            ICheckServerUrlValidService checkServerUrlValidService,
            IPopupHelper popupHelper,
            IAppSettingsHelper appSettings,
            IConstService consts,
            ILoggerManager loggerManager)
        {
            _continuationHelper = continuationHelper;
            _checkServerUrlValidService = checkServerUrlValidService;
            _popupHelper = popupHelper;
            _appSettings = appSettings;
            _consts = consts;
            _loggerManager = loggerManager;

            _translationService = translationService;
        }

        /// <summary>
        /// Outcomes are as follows. If the format is bad, a generic failure popup is shown and
        /// false is returned. If the check succeeds, true is returned. NetworkNotEnabled shows its
        /// own popup and returns false. Cancellation, timeout, internet and HTTP problems show the
        /// generic popup and return false. Any other error code returns true with no popup.
        /// </summary>
        public async Task<bool> IsUrlValid(string url)
        {
            _loggerManager.Start();

            if (_checkServerUrlValidService.IsUrlFormatCorrect(url))
            {
                OperationResultStruct<bool> _isUrlCheckSuccess =
                    await _continuationHelper.ContinueOnErrorStructAsync(async () => await _checkServerUrlValidService.ValidateServerUrlAsync(url));

                // Success alone decides this branch, and the returned Value is not read here,
                // unlike in CheckServerConnection.
                if (_isUrlCheckSuccess.Success)
                {
                    _loggerManager.End();
                    return true;
                }
                else if (_isUrlCheckSuccess.ErrorCode == ErrorCode.NetworkNotEnabled)
                {
                    await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_Information"),
                                                        _translationService.GetText("group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_NoNetworkCantValidateUrlTheValueWillBeResetToThePrevious"),
                                                        _translationService.GetText("group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_OK"));
                    _loggerManager.End();
                    return false;
                }
                else if (_isUrlCheckSuccess.ErrorCode != ErrorCode.OperationCancelled && _isUrlCheckSuccess.ErrorCode != ErrorCode.Timeout
                    && _isUrlCheckSuccess.ErrorCode != ErrorCode.InternetConnectionProblem && _isUrlCheckSuccess.ErrorCode != ErrorCode.HttpRequestProblem)
                {
                    _loggerManager.End();
                    return true;
                }
            }

            // Reached when the format check fails or when the error is one of the four
            // connection-type codes above.
            await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_Validation"),
                                                _translationService.GetText("group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_ValidationHasFailedOrWasNotPossiblePleaseTryAgainLater"),
                                                 _translationService.GetText("group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_OK"));

            _loggerManager.End();
            return false;
        }

        /// <summary>
        /// Throws ArgumentException before any network call when SERVER_URL is not stored.
        /// Otherwise it returns true only when the check both succeeds and yields true, and shows
        /// an unreachable-server popup in every other case.
        /// </summary>
        public async Task<bool> CheckServerConnection()
        {
            _loggerManager.Start();

            bool ret = false;

            if (!_appSettings.AppSettingExists(_consts.AppSettings.SERVER_URL))
                throw new ArgumentException("No server URL available in the settings while checking server connection.");

            // The empty default cannot apply here, because a missing setting has already thrown
            // above.
            string url = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SERVER_URL, "");


            OperationResultStruct<bool> _isUrlCheckSuccess =
                await _continuationHelper.ContinueOnErrorStructAsync(async () => await _checkServerUrlValidService.ValidateServerUrlAsync(url));

            if (_isUrlCheckSuccess.Success && _isUrlCheckSuccess.Value)
                ret = true;
            else
                await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Main;key:Mobile_Main_Message_ServerNotReachable"),
                                                    _translationService.GetText("group:Mobile_Main;key:Mobile_Main_Message_ServerNotReachable_PleaseTryAgainLater"),
                                                    _translationService.GetText("group:Mobile_Main;key:Mobile_Main_Message_ServerNotReachable_OK"));

            _loggerManager.End();
            return ret;
        }
    }
}
