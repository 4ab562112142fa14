/*
 * Checks the worker-hours rules of ILemReadyToSyncValidator. WorkerHoursTimeValidate measures
 * hours against the span from a start time to an end time and returns a result code and a
 * Difference. CheckTimeFrame marks a worker result as not ready to sync when the hours do not fit.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.Interfaces.Services;
using static ZalreTia.Tests.AppFixture;

namespace ZalreTia.Tests;

[Collection(nameof(AppCollection))]
public class LemRulesTests
{
    /// <summary>
    /// In the first row the 7–15 frame holds 8 hours, so 9.5 hours overshoot it by 1.5. The 0–17
    /// row with 8 hours expects TooManyHours with a one-hour difference. 8 hours in the 7–15 frame
    /// fit exactly, giving None and zero.
    /// </summary>
    [Theory]
    [InlineData(7, 15, 9.5, WorkerHoursTimeValidateResultCode.TimeFrameExceeded, 1.5)]
    [InlineData(0, 17, 8, WorkerHoursTimeValidateResultCode.TooManyHours, 1)]
    [InlineData(7, 15, 8, WorkerHoursTimeValidateResultCode.None, 0)]
    public void WorkerHoursMustFitTheirTimeFrame(int from, int to, double hours, WorkerHoursTimeValidateResultCode expected, double difference)
    {
        // The hours arrive as double and are cast to decimal because attribute arguments such as
        // InlineData cannot hold decimal constants.
        var result = Get<ILemReadyToSyncValidator>().WorkerHoursTimeValidate(TimeSpan.FromHours(from), TimeSpan.FromHours(to), (decimal)hours);

        Assert.Equal(expected, result.ErrorCode);
        Assert.Equal(TimeSpan.FromHours(difference), result.Difference);
    }

    [Fact]
    public void HoursAboveTheDailyMaximumOverflowEvenWithoutATimeFrame()
    {
        var validator = Get<ILemReadyToSyncValidator>();

        // With no start and no end time, 17 hours still give TotalHoursOverflow.
        Assert.Equal(WorkerHoursTimeValidateResultCode.TotalHoursOverflow, validator.WorkerHoursTimeValidate(null, null, 17).ErrorCode);
        // 2 hours cannot fit the one-hour frame from 7 to 8, so the worker result is no longer
        // ready to sync.
        var worker = validator.CheckTimeFrame(new WorkerReadyToSyncValidationResult("w1"), TimeSpan.FromHours(7), TimeSpan.FromHours(8), 2);
        Assert.False(worker.IsReadyToSync);
    }
}
