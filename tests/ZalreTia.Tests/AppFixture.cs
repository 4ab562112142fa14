/*
 * Builds the app's services once for every test class in AppCollection, the way App's constructor
 * joins them, on a fresh temp data folder. HOME and the documents folder point into that folder,
 * and the device layer runs on a UI loop. Locator.Init and the logger setup run before any service
 * is resolved. Jobsite 1 is then made current and its database is created.
 */
using CommonServiceLocator;
using Microsoft.Maui.Controls.Internals;
using ZalreTia.Forms;
using ZalreTia.Host;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Tests;

/// <summary>
/// The app's services as App's constructor joins them (Locator.Init, the logger), on the host's
/// device stand-ins and a new data folder, with the empty database of jobsite "1" made by DbManager.
/// </summary>
public sealed class AppFixture
{
    public const string JobsiteId = "1";

    public AppFixture()
    {
        var data = Directory.CreateTempSubdirectory("zalretia-tests-").FullName;
        var files = Directory.CreateDirectory(Path.Combine(data, "files")).FullName;
        var cache = Directory.CreateDirectory(Path.Combine(data, "cache")).FullName;
        Environment.SetEnvironmentVariable("HOME", data);
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
        var loop = new UiLoop();
        DispatcherProvider.SetCurrent(loop);
        Essentials.Install(files, cache, new Phone(loop, TimeSpan.FromSeconds(10)), loop);

        Locator.Init();
        Get<IDiagnosticService>().InitializeLoggerManager();

        Get<IJobsitesInfoHelper>().SaveCurrentJobsiteId(JobsiteId);
        var dbManager = Get<IDbManager>();
        dbManager.CreateInitialDatabase(JobsiteId);
        var expected = new FileInfo(Path.Combine(AppContext.BaseDirectory, "Raw", "EmptyAlsaRiaDatabase.db3")).Length;
        // Waits up to ten seconds for the db file to exist with the byte size of the shipped empty
        // database, so tests start on a complete file; if the wait times out, the constructor
        // carries on anyway.
        SpinWait.SpinUntil(() => File.Exists(dbManager.GetDbPath(JobsiteId)) && new FileInfo(dbManager.GetDbPath(JobsiteId)).Length == expected, 10000);
    }

    public static T Get<T>() => ServiceLocator.Current.GetInstance<T>();
}

/// <summary>
/// Every test class marked with this collection name shares the single AppFixture instance.
/// </summary>
[CollectionDefinition(nameof(AppCollection))]
public class AppCollection : ICollectionFixture<AppFixture>
{
}
