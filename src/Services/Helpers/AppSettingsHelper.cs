/*
 * Persists string key/value settings in a JSON library file that holds a single Settings
 * dictionary, and offers typed accessors for particular keys built on that store. Each read or
 * write first calls InitFile so the file exists with an empty dictionary, then reads and
 * deserializes the whole file; writes serialize and rewrite the whole file, and nothing is cached
 * between calls. The per-jobsite readers instead open a file named after the jobsite id and fall
 * back to the default when it does not exist. Typed values go through JSON serialization, while a
 * few accessors store plain strings.
 */
using Newtonsoft.Json;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Services.Helpers;

public class AppSettingsHelper : IAppSettingsHelper
{
    private readonly IConstService _consts;
    private readonly IFileHelper _fileHelper;
    private string _settingsFileName;
    /// <summary>
    /// Always yields the same fixed name; the getter reassigns the backing field on each read, so
    /// the field never holds anything else.
    /// </summary>
    public string SettingsFileName
    {
        get
        {
            _settingsFileName = "currentJobsiteAppSettings.json";
            return _settingsFileName;
        }
    }

    public AppSettingsHelper(IConstService consts, IFileHelper fileHelper)
    {
        _consts = consts;
        _fileHelper = fileHelper;
    }



    public bool AppSettingExists(string settingName)
    {
        InitFile();

        var fileJson = _fileHelper.ReadLibraryJsonFile(SettingsFileName);

        // Relies on InitFile having written a Settings dictionary. Only presence is checked, so a
        // key saved with an empty string still counts as existing.
        var settings = JsonConvert.DeserializeObject<FileSettings>(fileJson).Settings;

        return settings.ContainsKey(settingName);
    }

    private void InitFile()
    {
        // Seeding an empty Settings object means later reads of a fresh install deserialize to a
        // real, empty dictionary.
        if (!_fileHelper.CheckLibraryJsonFileExists(SettingsFileName))
        {
            var settings = new FileSettings { Settings = new Dictionary<string, string>() };
            var json = JsonConvert.SerializeObject(settings);
            _fileHelper.WriteLibraryJsonFile(SettingsFileName, json);
        }
    }

    public void ClearSetting(string settingName)
    {
        InitFile();

        var fileJson = _fileHelper.ReadLibraryJsonFile(SettingsFileName);

        var settingsFile = JsonConvert.DeserializeObject<FileSettings>(fileJson);

        // The file is rewritten only when the key was present, so clearing a missing key costs
        // just the read.
        if (settingsFile.Settings.ContainsKey(settingName))
        {
            settingsFile.Settings.Remove(settingName);

            var settingsJson = JsonConvert.SerializeObject(settingsFile);
            _fileHelper.WriteLibraryJsonFile(SettingsFileName, settingsJson);
        }
    }

    public void ClearLastSyncDate()
    {
        InitFile();

        var fileJson = _fileHelper.ReadLibraryJsonFile(SettingsFileName);

        var settingsFile = JsonConvert.DeserializeObject<FileSettings>(fileJson);

        // The inspection sync key is removed only together with the last-sync key: if only the
        // inspection key is present, nothing changes and the file is not rewritten.
        if (settingsFile.Settings.ContainsKey(_consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS))
        {
            settingsFile.Settings.Remove(_consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS);
            settingsFile.Settings.Remove(_consts.AppSettings.INSPECTION_SYNC_DATE_UTC_TICKS);

            var settingsJson = JsonConvert.SerializeObject(settingsFile);
            _fileHelper.WriteLibraryJsonFile(SettingsFileName, settingsJson);
        }
    }

    public string GetAppSettingOrDefault(string settingName, string defaultValue = "")
    {
        InitFile();

        var fileJson = _fileHelper.ReadLibraryJsonFile(SettingsFileName);

        var settings = JsonConvert.DeserializeObject<FileSettings>(fileJson).Settings;

        settings.TryGetValue(settingName, out string value);

        // A stored empty string is treated like a missing key, so the caller's default comes back
        // in both cases.
        if (!string.IsNullOrEmpty(value))
            return value;

        return defaultValue;
    }

    public string GetAppSettingOrDefaultForJobsite(string jobsiteId, string settingName, string defaultValue = "")
    {
        // Reads a per-jobsite copy of the settings file without calling InitFile, so a jobsite
        // that was never stored yields the default and no file is created.
        var filename = jobsiteId + ".json";

        if (_fileHelper.CheckLibraryJsonFileExists(filename))
        {
            var fileJson = _fileHelper.ReadLibraryJsonFile(filename);

            var settings = JsonConvert.DeserializeObject<FileSettings>(fileJson).Settings;

            settings.TryGetValue(settingName, out string value);

            if (!string.IsNullOrEmpty(value))
                return value;

            return defaultValue;
        }

        return defaultValue;
    }

    public T GetAppSettingOrDefault<T>(string settingName, T defaultValue = default(T))
    {
        // A missing key yields "", so the default is returned. A
        // value saved as raw text that is not valid JSON makes DeserializeObject throw.
        var fileSettingValue = GetAppSettingOrDefault(settingName);

        if (string.IsNullOrEmpty(fileSettingValue))
            return defaultValue;

        var obj = JsonConvert.DeserializeObject<T>(fileSettingValue);

        if (obj != null)
            return obj;

        return defaultValue;
    }

    public void SaveAppSetting<T>(string settingName, T obj)
    {
        // The value is stored as JSON text, so true becomes "true" and a string gains surrounding
        // quotes; read it back through the generic GetAppSettingOrDefault.
        var settingValue = JsonConvert.SerializeObject(obj);

        SaveAppSetting(settingName, settingValue);
    }

    public void SaveAppSetting(string settingName, string settingValue)
    {
        InitFile();

        var fileJson = _fileHelper.ReadLibraryJsonFile(SettingsFileName);

        var settingsFile = JsonConvert.DeserializeObject<FileSettings>(fileJson);

        // Either branch leaves settingName mapped to settingValue, overwriting any earlier value.
        if (!settingsFile.Settings.ContainsKey(settingName))
            settingsFile.Settings.Add(settingName, settingValue);
        else
            settingsFile.Settings[settingName] = settingValue;

        var settingsJson = JsonConvert.SerializeObject(settingsFile);
        _fileHelper.WriteLibraryJsonFile(SettingsFileName, settingsJson);
    }

    public string GetRegisterCode()
    {
        return GetAppSettingOrDefault(_consts.AppSettings.REGISTER_CODE);
    }

    public void SaveRegisterCode(string registerCode)
    {
        // Stored lowercased as a plain string, not JSON, so GetRegisterCode returns it exactly as
        // written.
        SaveAppSetting(_consts.AppSettings.REGISTER_CODE, registerCode.ToLower());
    }

    public void ClearRegisterCode()
    {
        ClearSetting(_consts.AppSettings.REGISTER_CODE);
    }

    public Dictionary<int, int> GetUnsyncItemsSummary(string jobsiteId)
    {
        Dictionary<int, int> summary = new();

        var filename = jobsiteId + ".json";

        if (_fileHelper.CheckLibraryJsonFileExists(filename))
        {
            var fileJson = _fileHelper.ReadLibraryJsonFile(filename);

            var settings = JsonConvert.DeserializeObject<FileSettings>(fileJson).Settings;

            settings.TryGetValue(_consts.AppSettings.UNSYNC_ITEMS_SUMMARY, out string value);

            if (!string.IsNullOrEmpty(value))
            {
                // Expects text such as "1=5,2=0,3=2,4=0,5=1,6=0": split on commas with empty parts
                // dropped, then each part on '=' into key and value. A part without '=' throws
                // IndexOutOfRangeException, a repeated key makes ToDictionary throw, and a
                // non-integer makes int.Parse throw.
                Dictionary<string, string> dict = value
                                                      .Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                                      .Select(part => part.Split('='))
                                                      .ToDictionary(split => split[0], split => split[1]);

                // Any entry count other than six, including the empty string saved by
                // SaveUnsyncItemsSummary, leaves the summary empty.
                if (dict.Count == 6)
                {
                    foreach (var item in dict)
                    {
                        summary.Add(int.Parse(item.Key), int.Parse(item.Value));
                    }
                }
            }
        }

        return summary;
    }

    public void SaveUnsyncItemsSummary(Dictionary<int, int> summary)
    {
        var value = string.Empty;

        // Only a six-entry summary is written out; null or any other size saves an empty string,
        // which GetUnsyncItemsSummary reads back as an empty dictionary.
        if (summary != null && summary.Count == 6)
        {
            value = string.Join(",", summary.Select(kv => kv.Key + "=" + kv.Value).ToArray());
        }

        SaveAppSetting(_consts.AppSettings.UNSYNC_ITEMS_SUMMARY, value);
    }

    public string GetInstallationId()
    {
        return GetAppSettingOrDefault(_consts.AppSettings.INSTALLATION_ID);
    }

    public string GetShortInstallationId()
    {
        // Takes the first eight characters; Substring throws ArgumentOutOfRangeException when the
        // stored id is shorter, including when it is missing and the empty default comes back.
        return GetAppSettingOrDefault(_consts.AppSettings.INSTALLATION_ID).Substring(0, 8);
    }

    public void SaveRegistrationProcessSuccess()
    {
        // Saved through the generic overload, so the stored text is "true";
        // IsRegistrationProcessSuccess only checks that the key exists.
        SaveAppSetting(_consts.AppSettings.REGISTRATION_PROCESS_SUCCESS, true);
    }

    public void ClearRegistrationProcessSuccess()
    {
        ClearSetting(_consts.AppSettings.REGISTRATION_PROCESS_SUCCESS);
    }

    public bool IsRegistrationProcessSuccess()
    {
        return AppSettingExists(_consts.AppSettings.REGISTRATION_PROCESS_SUCCESS);
    }

    public string GetServerUrl()
    {
        string serverUrl = GetAppSettingOrDefault(_consts.AppSettings.SERVER_URL);

        return serverUrl;
    }
}
