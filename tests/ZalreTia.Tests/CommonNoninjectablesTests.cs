/*
 * Checks the plain model and helper types, which need no app services: local ids, the tick clock,
 * decimal-hour and SQLite date formatting, OperationResult success, and how worker-hour errors
 * roll up into a LEM's ready-to-sync state.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.SyncResult;

namespace ZalreTia.Tests;

public class CommonNoninjectablesTests
{
    [Fact]
    public void NewIdIsLocalAndUniqueWhileServerIdIsNot()
    {
        var model = new LemModel();
        // A thousand ids are made in parallel from one model, so the uniqueness check also covers
        // concurrent calls to CreateNewId.
        var ids = Enumerable.Range(0, 1000).AsParallel().Select(_ => model.CreateNewId()).ToList();

        Assert.Equal(ids.Count, ids.Distinct().Count());
        Assert.All(ids, id => Assert.True(LemModel.IsLocal(id)));
        Assert.True(new WorkPackageModel { Id = ids[0] }.IsLocalOnly);
        // A purely numeric id such as 12345 counts as a server id: it is neither local nor
        // local-only.
        Assert.False(new WorkPackageModel { Id = "12345" }.IsLocalOnly);
        Assert.False(LemModel.IsLocal("12345"));
    }

    [Fact]
    public void HiResTicksStrictlyIncreaseAndDoNotFallBehindTheClock()
    {
        long before = DateTime.UtcNow.Ticks;
        long first = HiResDateTime.UtcNowTicks;
        long second = HiResDateTime.UtcNowTicks;

        Assert.True(first >= before);
        // The second of two back-to-back reads must be strictly greater, so the clock has to
        // advance even within a single DateTime tick.
        Assert.True(second > first);
    }

    [Fact]
    public void DecimalHoursBecomeTimeSpanAndDatesBecomeSqliteDays()
    {
        Assert.Equal(new TimeSpan(1, 30, 0), 1.5m.ToTimeSpan());
        // The time of day is dropped, so 15:45 on a day becomes midnight of that day in the SQLite
        // text form.
        Assert.Equal("2024-03-07 00:00:00", new DateTime(2024, 3, 7, 15, 45, 0).ToSqLiteDateFormat());
        Assert.Equal("05", 5.WithZeroLeading());
    }

    [Fact]
    public void CopiedOperationResultIsAlwaysAFailure()
    {
        var failure = new OperationResult(new TimeoutException(), ErrorCode.Timeout);
        // A result built by copying another one is a failure, even when its source is a
        // default-constructed result.
        var copy = new OperationResult(new OperationResult());

        Assert.False(failure.Success);
        Assert.False(copy.Success);
        Assert.True(new OperationResult<string>("x").Success);
        Assert.Equal(ErrorCode.Timeout, new OperationResultStruct<bool>(failure.Exception, ErrorCode.Timeout).ErrorCode);
    }

    [Fact]
    public void WorkerHourErrorsAccumulateUntilNoneClearsThem()
    {
        var worker = new WorkerReadyToSyncValidationResult("w1");
        worker.CheckError(new WorkerHoursTimeValidateResult(WorkerHoursTimeValidateResultCode.TooManyHours, TimeSpan.FromHours(1)));
        worker.CheckError(new WorkerHoursTimeValidateResult(WorkerHoursTimeValidateResultCode.TimeFrameExceeded));
        Assert.True(worker.TooManyHours && worker.TimeFrameExceeded);

        var workPackage = new WorkPackageReadyToSyncValidationResult("wp1") { HoursAreFilled = true };
        workPackage.WorkerReadyToSyncValidationResults.Add(worker);
        var lem = new LemReadyToSyncValidationResult("lem1");
        lem.WorkPackageReadyToSyncValidationResults.Add(workPackage);
        Assert.False(lem.IsReadyToSync);

        // An empty validation result clears both worker flags at once, which makes the LEM ready
        // again; setting the package's IsPieceworkSigned to false afterwards blocks it again.
        worker.CheckError(new WorkerHoursTimeValidateResult());
        Assert.True(lem.IsReadyToSync);

        workPackage.IsPieceworkSigned = false;
        Assert.False(lem.IsReadyToSync);
    }
}
