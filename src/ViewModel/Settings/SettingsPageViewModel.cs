/*
 * Holds the server address shown on the settings page and a command that asks for an app reset.
 * OnLoading fills ServerUrl from the stored setting. When the field loses focus, the trimmed text
 * is compared with the stored value. If it differs, the network validation helper checks it, and
 * the address is then either saved or replaced by the stored one. The reset command only sends the
 * AppReset message through the messaging helper.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Settings
{
    /// <summary>
    /// Server address, kept only once the server answers for it, and the app reset that App
    /// carries out on the AppReset message.
    /// </summary>
    public class SettingsPageViewModel : PageViewModel
    {
        #region Fields

        private readonly IAppSettingsHelper _appSettings;
        private readonly IConstService _consts;
        private readonly INetworkValidationHelper _networkValidationHelper;

        /// <summary>
        /// Both commands are created on first access and cached in these fields, so every read of
        /// the property returns the same instance.
        /// </summary>
        private ICommand _serverUrlUnfocusedCommand;
        private ICommand _resetAppCommand;

        private string _serverUrl;

        #endregion Fields

        #region Constructor

        public SettingsPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper,
            IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation,
            IAppSettingsHelper appSettings, IConstService consts, INetworkValidationHelper networkValidationHelper)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _appSettings = appSettings;
            _consts = consts;
            _networkValidationHelper = networkValidationHelper;
        }

        #endregion Constructor

        #region Properties

        public string ServerUrl
        {
            get => _serverUrl;
            set => SetProperty(ref _serverUrl, value);
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// An address the server does not confirm is put back to the stored one; the validation
        /// helper has told the user why.
        /// </summary>
        public ICommand ServerUrlUnfocusedCommand => _serverUrlUnfocusedCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            var storedUrl = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SERVER_URL);
            // A null ServerUrl gives a null url here. Trimming means an address that differs from
            // the stored one only by surrounding spaces returns early, with no server check, and
            // the field keeps the untrimmed text.
            var url = ServerUrl?.Trim();
            if (url == storedUrl)
            {
                return;
            }

            if (await _networkValidationHelper.IsUrlValid(url))
            {
                _appSettings.SaveAppSetting(_consts.AppSettings.SERVER_URL, url);
                // The trimmed form is written back so the field shows exactly what was saved.
                ServerUrl = url;
            }
            else
            {
                // The user's text is discarded, and the field goes back to the stored address.
                ServerUrl = storedUrl;
            }
        }));

        public ICommand ResetAppCommand => _resetAppCommand ??= CommandFactory.CreateCommand(() => Operation.UserAction(() =>
        {
            MessagingHelper.SendMessage(this, MessagesTypes.AppReset);
        }));

        #endregion Commands

        #region Methods

        public override async Task OnLoading()
        {
            _loggerManager.Start();
            ServerUrl = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SERVER_URL);
            await base.OnLoading();
            _loggerManager.End();
        }

        #endregion Methods
    }
}
