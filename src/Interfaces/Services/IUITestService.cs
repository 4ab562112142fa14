/*
 * UI test support: a network toggle, test name, database resource and settings strings, error
 * logging, and per-test database preparation and data retrieval.
 */
namespace ZalreTia.Interfaces.Services;

public interface IUITestService
{
    bool NetworkDisabled { get; set; }
    string UITestName { get; set; }
    string UITestDbResourceName { get; set; }
    string Settings { get; set; }
    void LogError();
    Task PrepareDatabaseConfigurationForUITest(string databaseFileName, string testName);
    Task<string> GetDataForUITest(string databaseFileName, string testName);
}
