/*
 * Supplies the view logic shared by the delivery and return movement pages. It exposes flags read
 * from the jobsite and the current user, tests which selection caused a page change, and looks up
 * the scaffold behind a selected requisition. Its main work is deciding whether a requisition or a
 * scaffold overlaps a retention window. It does this by building a date span for each from
 * requisition dates and scaffold timeline entries in the app data container. Dates are held as
 * strings and parsed with Convert.ToDateTime, and DateTime.MinValue or DateTime.MaxValue marks a
 * missing bound, so an open-ended span overlaps any window on that side.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic;

public class MovementViewLogicHelper : IMovementViewLogicHelper
{
    /// <summary>
    /// Protected so derived helpers can query the same container and service; the date helpers read
    /// these collections afresh on every call.
    /// </summary>
    protected readonly IAppDataContainer _data;
    protected readonly IAppDataContainerService _appDataContainerService;
    private readonly IPersistedMemoryService _persistedMemory;

    public MovementViewLogicHelper(
        IAppDataContainer data,
        IAppDataContainerService appDataContainerService,
        IPersistedMemoryService persistedMemory)
    {
        _data = data;
        _appDataContainerService = appDataContainerService;
        _persistedMemory = persistedMemory;
    }

    /// <summary>
    /// Is requisition enabled on jobsite?
    /// </summary>
    public bool IsRequisitionOnJobsiteEnabled => _data.Jobsite.IsRequisitionEnabled;

    /// <summary>
    /// Is requisition for logged in user enabled?
    /// </summary>
    public bool IsRequisitionForUserEnabled => _persistedMemory.CurrentUser.Requestor;

    /// <summary>
    /// Is requisition selection change source?
    /// </summary>
    public bool IsRequisitionChangeSource(DeliveryAndReturnMovementPageState pageState) => pageState.ChangeSource == MovementChangeSource.SelectedRequisition;

    /// <summary>
    /// Is selected date change source?
    /// </summary>
    public bool IsDateChangeSource(DeliveryAndReturnMovementPageState pageState) => pageState.ChangeSource == MovementChangeSource.SelectedDate;

    /// <summary>
    /// Is selected scaffold change source?
    /// </summary>
    public bool IsScaffoldChangeSource(DeliveryAndReturnMovementPageState pageState) => pageState.ChangeSource == MovementChangeSource.SelectedScaffold;

    /// <summary>
    /// Is load page change source?
    /// </summary>
    public bool IsLoadPageChangeSource(DeliveryAndReturnMovementPageState pageState) => pageState.ChangeSource == MovementChangeSource.LoadPage;

    /// <summary>
    /// Get scaffold by requisition
    /// </summary>
    public ScaffoldModel? GetScaffoldModelByRequisition(DeliveryAndReturnMovementPageState pageState)
    {
        // With no requisition selected there is nothing to resolve, so null is returned without
        // calling the service.
        if (pageState.SelectedRequisition != null)
            return _appDataContainerService.GetScaffoldByRequisitionId(pageState.SelectedRequisition.Id);
        return null;
    }

    /* START: Is in retention period checks */
    /// <summary>
    /// Is requisition in retention period?
    /// </summary>
    public bool IsRequisitionInRetentionPeriod(
        RequisitionModel requisitionModel,
        string movementType,
        DateTime minRetentionDate,
        DateTime maxRetentionDate)
    {
        // Both ends start unbounded: MinValue and MaxValue stay in place whenever neither the
        // requisition nor its scaffold supplies a date.
        var RequisitionMinDate = DateTime.MinValue;
        var RequisitionMaxDate = DateTime.MaxValue;

        var scaffoldMinDate = GetScaffoldMinDate(requisitionModel.ScaffoldId, movementType);
        var scaffoldMaxDate = GetScaffoldMaxDate(requisitionModel.ScaffoldId, movementType);
        var reqMinDate = GetRequisitionMinDate(requisitionModel);
        var reqMaxDate = GetRequisitionMaxDate(requisitionModel);

        // START: Get requisition min date
        if (reqMinDate != DateTime.MinValue)
        {
            RequisitionMinDate = reqMinDate;
        }
        else
        {
            // The scaffold's earliest date is only a fallback, used when the requisition has
            // neither an actual date nor a planned date.
            if (scaffoldMinDate != DateTime.MinValue)
                RequisitionMinDate = scaffoldMinDate;
        }

        // START: Get requisition max date
        if (reqMaxDate != DateTime.MaxValue)
        {
            RequisitionMaxDate = reqMaxDate;
        }
        else
        {
            // Likewise the scaffold's latest fully booked date is used only when the requisition
            // has no 100 percent timeline entry of its own.
            if (scaffoldMaxDate != DateTime.MaxValue)
                RequisitionMaxDate = scaffoldMaxDate;
        }

        // Standard interval overlap test. Span 1 Mar to 10 Mar against window 5 Mar to 31 Mar
        // gives 1 Mar <= 31 Mar and 10 Mar >= 5 Mar, so true; an unbounded end always passes its
        // side.
        return (RequisitionMinDate <= maxRetentionDate && RequisitionMaxDate >= minRetentionDate);
    }

    /// <summary>
    /// Is scaffold in retention period?
    /// </summary>
    public bool IsScaffoldInRetentionPeriod(
        string scaffoldId,
        string movementType,
        DateTime minRetentionDate,
        DateTime maxRetentionDate)
    {
        // START: Get scaffold min date and max date
        var scaffoldMinDate = GetScaffoldMinDate(scaffoldId, movementType);
        var scaffoldMaxDate = GetScaffoldMaxDate(scaffoldId, movementType);

        // Same overlap test with no requisition-level dates. A scaffold with no matching
        // requisitions gets MinValue and MaxValue, so it counts as inside every window.
        return (scaffoldMinDate <= maxRetentionDate && scaffoldMaxDate >= minRetentionDate);
    }

    /// <summary>
    /// Get requisition min date
    /// </summary>
    public DateTime GetRequisitionMinDate(RequisitionModel requisitionModel)
    {
        var reqMinDate = DateTime.MinValue;
        // Convert.ToDateTime turns a null string into DateTime.MinValue, which is how a missing
        // date falls into the "not set" checks below.
        DateTime reqActualDate = Convert.ToDateTime(requisitionModel.ActualDate);
        DateTime reqDate = Convert.ToDateTime(requisitionModel.Date);
        // When only one date is set, that date is used; when both are set, the earlier wins
        // (actual 12 Mar, planned 10 Mar gives 10 Mar); when neither is set, MinValue is kept.
        if (reqActualDate != DateTime.MinValue && reqDate == DateTime.MinValue)
        {
            reqMinDate = reqActualDate;
        }
        else if (reqActualDate == DateTime.MinValue && reqDate != DateTime.MinValue)
        {
            reqMinDate = reqDate;
        }
        else if (reqActualDate != DateTime.MinValue && reqDate != DateTime.MinValue)
        {
            reqMinDate = (Convert.ToDateTime(reqActualDate) < Convert.ToDateTime(reqDate)) ? reqActualDate : reqDate;
        }
        return reqMinDate;
    }

    /// <summary>
    /// Get requisition max date
    /// </summary>
    public DateTime GetRequisitionMaxDate(RequisitionModel requisitionModel)
    {
        DateTime reqMaxDate = DateTime.MaxValue;
        // Finds this requisition's timeline entries at 100 percent and keeps the first one,
        // ordered by the booking-date string.
        var reqMaxTimelineDate = _data.ScaffoldTimelineModels
                    .Where(t => t.SourceRequisitionId == requisitionModel.Id && t.Percent == 100)
                    .OrderBy(t => t.BookingDate)
                    .Select(t => t.BookingDate)
                    .FirstOrDefault();
        // Without any completed timeline entry, the requisition's end stays MaxValue, meaning it
        // is still open.
        if (!string.IsNullOrEmpty(reqMaxTimelineDate))
        {
            reqMaxDate = Convert.ToDateTime(reqMaxTimelineDate);
        }
        return reqMaxDate;
    }

    /// <summary>
    /// Get scaffold min date
    /// </summary>
    public DateTime GetScaffoldMinDate(string scaffoldId, string movementType)
    {
        var scaffoldMinDate = DateTime.MinValue;
        var delvMinDate = DateTime.MinValue;
        // These are the requisition types linked to the given movement type; only requisitions of
        // these types count toward the scaffold's span.
        var defaultMovementTypeModels = _data.DefaultMovementTypeModels.Where(x => x.MovementTypeId == movementType).ToList();
        // Earliest planned Date among the scaffold's matching requisitions, taken as a string
        // before parsing.
        var minDeliveryDate = _data.RequisitionModels
                .Where(r =>
                    r.ScaffoldId == scaffoldId &&
                    defaultMovementTypeModels.Any(z => z.RequisitionTypeId == r.RequisitionTypeId))
                .OrderBy(r => r.Date)
                .Select(r => r.Date)
                .FirstOrDefault();
        if (!string.IsNullOrEmpty(minDeliveryDate))
        {
            delvMinDate = Convert.ToDateTime(minDeliveryDate);
        }

        var actualMinReturnDate = DateTime.MinValue;
        // Earliest non-empty ActualDate among the same requisitions; empty values are filtered out
        // first so they cannot be chosen.
        var minReturnDate = _data.RequisitionModels
                .Where(r =>
                    r.ScaffoldId == scaffoldId &&
                    defaultMovementTypeModels.Any(z => z.RequisitionTypeId == r.RequisitionTypeId))
                .Where(r => !string.IsNullOrEmpty(r.ActualDate))
                .OrderBy(r => r.ActualDate)
                .Select(r => r.ActualDate)
                .FirstOrDefault();
        if (!string.IsNullOrEmpty(minReturnDate))
        {
            actualMinReturnDate = Convert.ToDateTime(minReturnDate);
        }
        // Combines the two candidates by the same rule as GetRequisitionMinDate: the earlier of
        // the two if both exist, the single one if only one exists, otherwise MinValue.
        if (actualMinReturnDate != DateTime.MinValue && delvMinDate == DateTime.MinValue)
        {
            scaffoldMinDate = actualMinReturnDate;
        }
        else if (actualMinReturnDate == DateTime.MinValue && delvMinDate != DateTime.MinValue)
        {
            scaffoldMinDate = delvMinDate;
        }
        else if (actualMinReturnDate != DateTime.MinValue && delvMinDate != DateTime.MinValue)
        {
            scaffoldMinDate = (delvMinDate > actualMinReturnDate) ? actualMinReturnDate : delvMinDate;
        }
        return scaffoldMinDate;
    }

    /// <summary>
    /// Get scaffold max return date
    /// </summary>
    public DateTime GetScaffoldMaxDate(string scaffoldId, string movementType)
    {
        DateTime scaffoldMaxDate = DateTime.MaxValue;
        var defaultMovementTypeModels = _data.DefaultMovementTypeModels.Where(x => x.MovementTypeId == movementType).ToList();
        var requisitions = _data.RequisitionModels
            .Where(requisition =>
                requisition.ScaffoldId == scaffoldId &&
                defaultMovementTypeModels.Any(z => z.RequisitionTypeId == requisition.RequisitionTypeId))
            .ToList();
        // Left-joins each matching requisition to its timeline entries, and a requisition with no
        // entry is scored 0 percent. If any requisition's highest percent is below 100, the
        // scaffold is still open. For example, A has entries at 50 and 100 while B has none, so B
        // scores 0 and the end stays MaxValue.
        if (requisitions
                .GroupJoin(
                    _data.ScaffoldTimelineModels,
                    requisition => requisition.Id,
                    timeline => timeline.SourceRequisitionId,
                    (requisition, leftJoinTimelines) => new { requisition, leftJoinTimelines })
                .SelectMany(a => a.leftJoinTimelines.DefaultIfEmpty(), (a, t) => new { a, t })
                 .GroupBy(a => new { a.a.requisition.Id }, a => a.t)
                 .Select(g => new { MaxPercent = g.Max(x => x != null ? x.Percent.GetValueOrDefault() : 0) })
                 .Any(x => x.MaxPercent < 100))
        {
            scaffoldMaxDate = DateTime.MaxValue;
        }
        else
        {
            // Reached when every requisition is complete, or when there are none. It takes the
            // latest 100 percent booking among them; with no requisitions nothing is found and
            // MaxValue is kept.
            var maxReturnDate = _data.ScaffoldTimelineModels
                    .Join(requisitions, timeline => timeline.SourceRequisitionId, requisition => requisition.Id, (timeline, requisition) => new { timeline, requisition })
                    .Where(a => a.timeline.Percent == 100)
                    .Select(a => a.timeline)
                    .OrderByDescending(t => t.BookingDate)
                    .FirstOrDefault();
            // A matched entry with an empty booking date leaves the end unbounded rather than
            // being parsed.
            if (maxReturnDate != null && !string.IsNullOrEmpty(maxReturnDate.BookingDate))
            {
                scaffoldMaxDate = Convert.ToDateTime(maxReturnDate.BookingDate);
            }
        }
        return scaffoldMaxDate;
    }
    /* END: Is in retention period checks */
}
