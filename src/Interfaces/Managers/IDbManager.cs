/*
 * Declares per-jobsite database operations (path lookup, existence check, initial creation) plus
 * selecting a test database by resource name.
 */
namespace ZalreTia.Interfaces.Managers;

public interface IDbManager
{
    string GetDbPath(string jobsiteId);
    bool DatabaseExists(string jobsiteId);
    void CreateInitialDatabase(string jobsiteId);
    void SetTestDatabase(string uiTestDbResourceName);
}
