/*
 * Keeps the signed-in user and the current jobsite in memory and mirrors them into app settings,
 * so they survive a restart. Each getter loads its value from settings on first access. Each
 * setter writes to both the memory field and settings, or clears both when given null.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services
{
    public class PersistedMemoryService : IPersistedMemoryService
    {
        private readonly IAppSettingsHelper _appSettings;
        private readonly IConstService _consts;

        /// <summary>
        /// In-memory caches. Null means either nothing is loaded yet or nothing is stored.
        /// </summary>
        private UserModel _currentUser;
        private JobsiteModel _currentJobsite;

        public PersistedMemoryService(IAppSettingsHelper appSettings, IConstService consts)
        {
            _appSettings = appSettings;
            _consts = consts;
        }

        public JobsiteModel CurrentJobsiteModel
        {
            get
            {
                // Lazy load. The settings store is only read while the cache is null and the key
                // exists. After a successful load, later reads come from the field.
                if (_currentJobsite == null && _appSettings.AppSettingExists(_consts.AppSettings.CURRENT_JOBSITE_MODEL))
                {
                    var currentJobsite = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.CURRENT_JOBSITE_MODEL, (JobsiteModel)null);
                    _currentJobsite = currentJobsite;
                }
                return _currentJobsite;
            }
            set
            {
                // Assigning null clears both the cache and the stored setting, so a later get
                // finds no key and stays null.
                if (value == null)
                {
                    _currentJobsite = null;
                    _appSettings.ClearSetting(_consts.AppSettings.CURRENT_JOBSITE_MODEL);
                }
                else
                {
                    _currentJobsite = value;
                    _appSettings.SaveAppSetting(_consts.AppSettings.CURRENT_JOBSITE_MODEL, value);
                }
            }
        }

        public UserModel CurrentUser
        {
            get
            {
                if (_currentUser == null && _appSettings.AppSettingExists(_consts.AppSettings.CURRENT_USER))
                {
                    _currentUser = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.CURRENT_USER, (UserModel)null);
                }
                return _currentUser;
            }
            set
            {
                if (value == null)
                {
                    _currentUser = null;
                    _appSettings.ClearSetting(_consts.AppSettings.CURRENT_USER);
                }
                else
                {
                    _currentUser = value;
                    _appSettings.SaveAppSetting(_consts.AppSettings.CURRENT_USER, value);
                    // The user's PersonId is also written under its own key. Clearing CurrentUser
                    // leaves this key alone, so it outlives a logout.
                    _appSettings.SaveAppSetting(_consts.AppSettings.LAST_LOGGED_IN_USER_ID, _currentUser.PersonId);
                }
            }
        }

        public string LastLoggedInUserId
        {
            get
            {
                // Reads settings on every call with no caching. It returns the default when
                // nothing has ever been stored.
                return _appSettings.GetAppSettingOrDefault(_consts.AppSettings.LAST_LOGGED_IN_USER_ID, "");
            }
        }
    }
}
