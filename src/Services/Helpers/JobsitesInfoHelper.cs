/*
 * Keeps the current jobsite id and the list of jobsite infos in a separate JSON library file,
 * using private copies of the AppSettingsHelper read-modify-write pattern: ensure the file exists,
 * read and deserialize the whole Settings dictionary, change it, and rewrite it. It also switches
 * jobsites by copying the whole current app-settings file to a file named after a jobsite id and
 * back; that copy is the file AppSettingsHelper's per-jobsite readers open.
 */
using Newtonsoft.Json;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Services.Helpers;

public class JobsitesInfoHelper : IJobsitesInfoHelper
{
    private readonly IConstService _consts;
    private readonly IFileHelper _fileHelper;
    private readonly IAppSettingsHelper _appSettings;
    /// <summary>
    /// Instance copy of the static name; static fields are initialized before any instance exists,
    /// so it is set by the time instance code runs.
    /// </summary>
    private readonly string _jobsitesInfoFileName = JobsitesInfoFileName;

    public static readonly string JobsitesInfoFileName = "jobsitesInfo.json";

    public JobsitesInfoHelper(IConstService consts, IFileHelper fileHelper, IAppSettingsHelper appSettings)
    {
        _consts = consts;
        _fileHelper = fileHelper;
        _appSettings = appSettings;
    }

    private bool AppSettingExists(string settingName)
    {
        InitFile();

        var fileJson = _fileHelper.ReadLibraryJsonFile(_jobsitesInfoFileName);

        var settings = JsonConvert.DeserializeObject<FileSettings>(fileJson).Settings;

        return settings.ContainsKey(settingName);
    }

    /// <summary>
    /// The fileName parameter allows seeding another file, but every call in this class passes
    /// none, so the jobsites info file is used.
    /// </summary>
    private void InitFile(string fileName = null)
    {
        if (string.IsNullOrEmpty(fileName))
            fileName = _jobsitesInfoFileName;

        if (!_fileHelper.CheckLibraryJsonFileExists(fileName))
        {
            var settings = new FileSettings { Settings = new Dictionary<string, string>() };
            var json = JsonConvert.SerializeObject(settings);
            _fileHelper.WriteLibraryJsonFile(fileName, json);
        }
    }

    private void ClearSetting(string settingName)
    {
        InitFile();

        var fileJson = _fileHelper.ReadLibraryJsonFile(_jobsitesInfoFileName);

        var settingsFile = JsonConvert.DeserializeObject<FileSettings>(fileJson);

        // The file is rewritten only when the key existed.
        if (settingsFile.Settings.ContainsKey(settingName))
        {
            settingsFile.Settings.Remove(settingName);

            var settingsJson = JsonConvert.SerializeObject(settingsFile);
            _fileHelper.WriteLibraryJsonFile(_jobsitesInfoFileName, settingsJson);
        }
    }

    private string GetAppSettingOrDefault(string settingName, string defaultValue = "")
    {
        InitFile();

        var fileJson = _fileHelper.ReadLibraryJsonFile(_jobsitesInfoFileName);

        var settings = JsonConvert.DeserializeObject<FileSettings>(fileJson).Settings;

        settings.TryGetValue(settingName, out string value);

        if (!string.IsNullOrEmpty(value))
            return value;

        return defaultValue;
    }

    private T GetAppSettingOrDefault<T>(string settingName, T defaultValue = default(T))
    {
        var fileSettingValue = GetAppSettingOrDefault(settingName);

        // The stored text is deserialized even when the key is missing and the empty default was
        // returned.
        var obj = JsonConvert.DeserializeObject<T>(fileSettingValue);

        if (obj != null)
            return obj;

        return defaultValue;
    }

    private void SaveAppSetting<T>(string settingName, T obj)
    {
        var settingValue = JsonConvert.SerializeObject(obj);

        SaveAppSetting(settingName, settingValue);
    }

    private void SaveAppSetting(string settingName, string settingValue)
    {
        InitFile();

        var fileJson = _fileHelper.ReadLibraryJsonFile(_jobsitesInfoFileName);

        var settingsFile = JsonConvert.DeserializeObject<FileSettings>(fileJson);

        if (!settingsFile.Settings.ContainsKey(settingName))
            settingsFile.Settings.Add(settingName, settingValue);
        else
            settingsFile.Settings[settingName] = settingValue;

        var settingsJson = JsonConvert.SerializeObject(settingsFile);
        _fileHelper.WriteLibraryJsonFile(_jobsitesInfoFileName, settingsJson);
    }

    public int? ParseCurrentJobsiteId()
    {
        // Returns null both when no id is stored and when the stored text is not an integer: "42"
        // gives 42, "abc" gives null.
        var currentJobsiteId = GetAppSettingOrDefault(_consts.AppSettings.CURRENT_JOBSITE, "");

        if (string.IsNullOrEmpty(currentJobsiteId))
            return null;

        if (int.TryParse(currentJobsiteId, out var parsedJobsiteId))
            return parsedJobsiteId;

        return null;
    }

    public string GetCurrentJobsiteId()
    {
        return GetAppSettingOrDefault(_consts.AppSettings.CURRENT_JOBSITE);
    }

    public void SaveCurrentJobsiteId(string jobsiteId)
    {
        SaveAppSetting(_consts.AppSettings.CURRENT_JOBSITE, jobsiteId);
    }

    public void ClearCurrentJobsiteId()
    {
        ClearSetting(_consts.AppSettings.CURRENT_JOBSITE);
    }

    public List<JobsitesInfo> GetJobsitesInfos()
    {
        // SaveJobsitesInfos stores the list as JSON through the generic SaveAppSetting, so it
        // round-trips through Newtonsoft serialization.
        var jobsitesInfos = GetAppSettingOrDefault<List<JobsitesInfo>>(_consts.AppSettings.JOBSITES_INFO);

        return jobsitesInfos;
    }

    public void SaveJobsitesInfos(List<JobsitesInfo> jobsitesInfos)
    {
        SaveAppSetting(_consts.AppSettings.JOBSITES_INFO, jobsitesInfos);
    }

    public bool JobsitesInfoExists()
    {
        return AppSettingExists(_consts.AppSettings.JOBSITES_INFO);
    }

    public void StoreCurrentJobsitesSettings(string jobsiteId)
    {
        // Copies the current app-settings file verbatim to "<jobsiteId>.json", overwriting any
        // earlier copy; no InitFile runs first, so nothing creates the app-settings file before it
        // is read.
        var json = _fileHelper.ReadLibraryJsonFile(_appSettings.SettingsFileName);
        var filename = jobsiteId + ".json";
        _fileHelper.WriteLibraryJsonFile(filename, json);
    }

    public void RestoreStoreJobsitesSettings(string jobsiteId)
    {
        // Overwrites the current app-settings file with the stored jobsite copy, so every setting,
        // register code and installation id included, takes that copy's value and keys absent from
        // it disappear.
        var filename = jobsiteId + ".json";
        var json = _fileHelper.ReadLibraryJsonFile(filename);
        _fileHelper.WriteLibraryJsonFile(_appSettings.SettingsFileName, json);
    }
}
