using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using static ZalreTia.Tests.AppFixture;

namespace ZalreTia.Tests;

[Collection(nameof(AppCollection))]
public class ServerSyncTests : IClassFixture<StandIns>
{
    private readonly StandIns _standIns;

    public ServerSyncTests(StandIns standIns) => _standIns = standIns;

    [Fact]
    public async Task RegisteredDeviceDownloadsAndAnUploadComesBackUnderItsServerId()
    {
        var settings = Get<IAppSettingsHelper>();
        var consts = Get<IConstService>();
        settings.SaveAppSetting(consts.AppSettings.INSTALLATION_ID, Guid.NewGuid().ToString());
        settings.SaveAppSetting(consts.AppSettings.SERVER_URL, _standIns.ServerUrlTemplate.Replace("{}", "hex"));

        // A wrong site code must fail before the right one succeeds, and both calls use the
        // installation id saved above.
        Assert.False(await Get<IRegisterDeviceService>().Register("wrong", "test"));
        Assert.True(await Get<IRegisterDeviceService>().Register("hex-2024", "test"));
        Assert.Contains(await Get<IUserSyncService>().GetAvailableJobsiltesForUser(), jobsite => jobsite.Id == JobsiteId);
        await Get<IUserSyncService>().DownloadUserAsync();
        await Get<IPrivacyPolicyService>().Accept();
        await Get<IAppDataContainerService>().FillAsync();
        var download = Get<IDataDownloadService>();
        await Get<IDataRetentionHelper>().SaveSyncDates(await download.DownloadAsync());

        var repositories = Get<IRepositorySet>();
        var scaffold = (await repositories.ScaffoldRepository.GetAllAsync()).First();
        var task = new InspectionTaskModel { ScaffoldId = scaffold.Id, InspectorId = "100", PlannedInspectionDate = DateTime.Today.ToSqLiteDateFormat(), Description = "Test", IsActive = true, IsCreatedManually = true, IsReadyToSync = true };
        // The id is made locally before the insert. After the sync the server's copy replaces this
        // row, which the checks below rely on.
        task.Id = task.CreateNewId();
        await repositories.InspectionTaskRepository.InsertAsync(task);

        Assert.True((await Get<IDataSyncService>().SyncAsync()).Success);

        var tasks = await repositories.InspectionTaskRepository.GetAllAsync();
        Assert.DoesNotContain(tasks, t => t.Id == task.Id);
        Assert.Contains(tasks, t => !t.IsLocalOnly && t.Description == "Test");
        // A later download through the same service raises its timeout again after requests went out.
        Assert.True(await download.DownloadAsync() > DateTime.MinValue);
        // A sync data request that fails gives its own error, not a missing reply.
        settings.SaveAppSetting(consts.AppSettings.SERVER_URL, _standIns.ServerUrlTemplate.Replace("{}", "nosite"));
        await Assert.ThrowsAsync<HttpRequestException>(download.DownloadAsync);
    }
}
