/*
 * Exercises the data layer and the server-facing helpers on the shared jobsite 1 database:
 * repository CRUD, applying downloaded sync data, removing a jobsite's files, mapping to wire
 * DTOs, sync-date bookkeeping and the continuation helper's error translation. All tests share one
 * database and one settings store through AppCollection, so each works on separate ids.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Communication.ContainerDtos;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Communication.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using static ZalreTia.Tests.AppFixture;

namespace ZalreTia.Tests;

[Collection(nameof(AppCollection))]
public class DataAndCommunicationTests
{
    [Fact]
    public async Task RepositoryWritesReadsAndDeletesInTheShippedDatabase()
    {
        var projects = Get<IRepositorySet>().ProjectRepository;

        // Each repository call reports success as true, and GetAsync returns null once the row is
        // deleted.
        Assert.True(await projects.InsertAsync(new ProjectModel { Id = "_901", Label = "HEX" }));
        Assert.Equal("HEX", (await projects.GetAsync("_901")).Label);
        Assert.True(await projects.UpdateAsync(new ProjectModel { Id = "_901", Label = "HEX-2" }));
        Assert.Equal("HEX-2", (await projects.GetAsync("_901")).Label);
        Assert.True(await projects.DeleteAsync("_901"));
        Assert.Null(await projects.GetAsync("_901"));
    }

    [Fact]
    public async Task DownloadUpsertsRowsAndReplacesLinkTables()
    {
        var executor = Get<IDataSyncExecutor>();
        await executor.UpdateAfterDownload(new SyncDto
        {
            Jobsite = [new JobsiteModel { Id = JobsiteId, Label = "HEX jobsite" }],
            Projects = [new ProjectModel { Id = "801", Label = "A" }],
            ScaffoldStatusLogic = [new ScaffoldStatusLogicModel { Id = "1", ParentStatusId = "1", ChildStatusId = "2" }, new ScaffoldStatusLogicModel { Id = "2", ParentStatusId = "2", ChildStatusId = "3" }],
            RequestList = []
        });
        // Project 801 comes in both downloads, so the second one updates its label to B. The
        // status-logic table is replaced whole, leaving only row 3 from the second download.
        await executor.UpdateAfterDownload(new SyncDto
        {
            Jobsite = [new JobsiteModel { Id = JobsiteId, Label = "HEX jobsite" }],
            Projects = [new ProjectModel { Id = "801", Label = "B" }],
            ScaffoldStatusLogic = [new ScaffoldStatusLogicModel { Id = "3", ParentStatusId = "1", ChildStatusId = "3" }],
            RequestList = []
        });

        var repositories = Get<IRepositorySet>();
        Assert.Equal("B", (await repositories.ProjectRepository.GetAsync("801")).Label);
        Assert.Equal(["3"], (await repositories.ScaffoldStatusLogicRepository.GetAllAsync()).Select(x => x.Id));
    }

    [Fact]
    public void RemovingAJobsitesFilesLeavesThoseOfAJobsiteWhoseIdContainsIt()
    {
        var files = Get<IFileHelper>();
        // The two file names share the prefix 7, which checks that removal matches the jobsite id
        // as a whole and not as a substring.
        files.WriteAllBytes(files.GetLocalDbPath("7.db3"), [1]);
        files.WriteAllBytes(files.GetLocalDbPath("77.db3"), [1]);

        files.RemoveAllFilesForJobsite("7");

        Assert.False(files.CheckLocalDbExists("7.db3"));
        Assert.True(files.CheckLocalDbExists("77.db3"));
        // Removes the other file as well, so it does not stay behind for later tests.
        files.RemoveAllFilesForJobsite("77");
    }

    [Fact]
    public void LocalIdsAndTicksGoOutAsNumbers()
    {
        var mapper = Get<ICommunicationAutoMapperService>();

        // Tick strings go out as longs, and the local id _42 goes out as the number 42, with team
        // 7 as 7.
        var dates = (SyncDatesDtoCommunication)mapper.MapObject(new SyncDatesDto { LastSyncDateUtcTicks = "638400000000000000", UpcomingInspectionSyncDateUtcTicks = "0", SyncDataRetentionPeriodDateUtcTicks = "0" });
        var lem = (UploadLemDataDtoCommunication)mapper.MapObject(new UploadLemDataDto { Lem = new LemModel { Id = "_42", TeamId = "7", Label = "0", Date = "2024-03-07" }, WorkPackages = [], WorkerHours = [] });

        Assert.Equal(638400000000000000L, dates.LastSyncDateUtcTicks);
        Assert.Equal(42L, lem.Lem.Id);
        Assert.Equal(7L, lem.Lem.TeamId);
    }

    [Fact]
    public async Task SyncDatesStartAtTheBeginningAndFollowTheLastDownload()
    {
        var retention = Get<IDataRetentionHelper>();
        var settings = Get<IAppSettingsHelper>();
        var consts = Get<IConstService>();
        // With the stored last sync date cleared, GetSyncDatesDto falls back to the ticks of
        // DateTime.MinValue.
        settings.ClearSetting(consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS);
        Assert.Equal(DateTime.MinValue.Ticks.ToString(), (await retention.GetSyncDatesDto()).LastSyncDateUtcTicks);

        var download = new DateTime(2026, 3, 15, 10, 0, 0, DateTimeKind.Utc);
        await retention.SaveSyncDates(download);
        var dates = await retention.GetSyncDatesDto();

        Assert.Equal(download.Ticks.ToString(), dates.LastSyncDateUtcTicks);
        // After SaveSyncDates, the retention date lies SyncDataRetentionPeriodInDays before the
        // download, and the upcoming-inspection date lies SyncUpcomingInspectionTasksInDays after
        // it; both day counts are read from the returned DTO.
        Assert.Equal(download.AddDays(-dates.SyncDataRetentionPeriodInDays).Ticks.ToString(), dates.SyncDataRetentionPeriodDateUtcTicks);
        Assert.Equal(download.AddDays(dates.SyncUpcomingInspectionTasksInDays).Ticks.ToString(), dates.UpcomingInspectionSyncDateUtcTicks);
    }

    [Theory]
    [InlineData(ForbiddenReason.InvalidVersion, ErrorCode.InvalidVersion)]
    [InlineData(ForbiddenReason.WrongPassCode, ErrorCode.WrongPassCode)]
    [InlineData(ForbiddenReason.PassCodeExpired, ErrorCode.PassCodeExpired)]
    [InlineData(ForbiddenReason.UserIsNotRegistered, ErrorCode.UserIsNotRegistered)]
    [InlineData(ForbiddenReason.UserRemovedFromJobsite, ErrorCode.UserRemovedFromJobsite)]
    [InlineData(ForbiddenReason.MobileLoggingDisabled, ErrorCode.Forbidden)]
    public async Task EachServerRefusalBecomesItsErrorCode(ForbiddenReason reason, ErrorCode expected)
    {
        // Every refusal is thrown with ErrorCode.Forbidden, so the result's code must come from
        // the reason. MobileLoggingDisabled has no code of its own and stays Forbidden.
        var result = await Get<IContinuationHelper>().ContinueOnErrorStructAsync<bool>(() => throw new ForbiddenException(ErrorCode.Forbidden, reason));

        Assert.False(result.Success);
        Assert.Equal(expected, result.ErrorCode);
    }

    [Fact]
    public async Task TimeoutsAndCancelsAreCaughtAndSuccessCarriesTheValue()
    {
        var continuation = Get<IContinuationHelper>();

        // Timeouts and cancellations come back as failed results carrying their codes instead of
        // throwing, and a successful call carries its value in Value.
        Assert.Equal(ErrorCode.Timeout, (await continuation.ContinueOnErrorAsync(() => throw new TimeoutException())).ErrorCode);
        Assert.Equal(ErrorCode.OperationCancelled, (await continuation.ContinueOnErrorAsync(() => throw new OperationCanceledException())).ErrorCode);
        Assert.True((await continuation.ContinueOnErrorStructAsync(() => Task.FromResult(true))).Value);
    }
}
