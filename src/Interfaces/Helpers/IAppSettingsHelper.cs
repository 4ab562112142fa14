/*
 * Declares storage of named app settings, either as strings or as generic typed values. It adds
 * dedicated accessors for the register code, a registration-success flag, the server URL,
 * installation ids and an unsynced-items summary.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Helpers;

public interface IAppSettingsHelper
{
    string SettingsFileName { get; }
    /// <summary>
    /// The default is an empty string. The generic overload below defaults to default(T), which is
    /// null for reference types and zero for numeric types.
    /// </summary>
    string GetAppSettingOrDefault(string settingName, string defaultValue = "");
    string GetAppSettingOrDefaultForJobsite(string jobsiteId, string settingName, string defaultValue = "");
    void SaveAppSetting(string settingName, string settingValue);
    bool AppSettingExists(string settingName);
    void ClearSetting(string settingName);
    void ClearLastSyncDate();
    string GetRegisterCode();
    void SaveRegisterCode(string registerCode);
    void ClearRegisterCode();
    T GetAppSettingOrDefault<T>(string settingName, T defaultValue = default);
    void SaveAppSetting<T>(string settingName, T obj);
    void SaveRegistrationProcessSuccess();
    void ClearRegistrationProcessSuccess();
    bool IsRegistrationProcessSuccess();
    string GetServerUrl();
    /// <summary>
    /// The summary maps int keys to int values. The getter takes a jobsite id, but
    /// SaveUnsyncItemsSummary does not.
    /// </summary>
    Dictionary<int, int> GetUnsyncItemsSummary(string jobsiteId);
    void SaveUnsyncItemsSummary(Dictionary<int, int> summary);
    string GetInstallationId();
    string GetShortInstallationId();
}
