/*
 * Keeps locally stored requests consistent with data received in a sync. GetScaffoldDtoList
 * captures a snapshot of full scaffold data, and UpdateWithScaffold compares a snapshot passed
 * back to it with freshly loaded data. It copies each changed field onto local-only requests whose
 * form template shows that field, and flags the saved requests as overwritten or broken.
 * UpdateWithChangedTemplateOrCriteria and UpdateWithDeletedTemplate react to synced form templates
 * and jobsite criteria: they clear fields a template no longer shows, mark requests whose template
 * or criteria changed, and flag requests whose template was deleted. The private helpers work out
 * which criteria belong to a request's template, and whether a request is broken because a
 * required signature is missing.
 */
using System.Linq.Expressions;
using Newtonsoft.Json;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.DataServices;

/// <summary>
/// All public methods take the SyncDto of one sync run and write through RequestRepository. Changes
/// to equipment and additional-condition lists go through the request data service instead.
/// </summary>
public class RequestDownloadUpdaterDataService : IRequestDownloadUpdaterDataService
{
    /// <summary>
    /// Injected collaborators, assigned once in the constructor and never reassigned; the class
    /// keeps no other state between calls.
    /// </summary>
    private readonly IRepositorySet _repositorySet;
    private readonly ILoggerManager _loggerManager;
    private readonly IRequestDataService _requestDataService;
    private readonly IScaffoldService _scaffoldService;
    private readonly IConstService _constService;
    private readonly IRequestSignatureStorageService _requestSignatureStorageService;
    private readonly IAppDataContainerService _appDataContainerService;
    private readonly IRequestService _requestService;

    /// <summary>
    /// Stores each injected service as given; nothing is loaded or validated at construction time.
    /// </summary>
    public RequestDownloadUpdaterDataService(
        IRepositorySet repositorySet,
        ILoggerManager loggerManager,
        IRequestDataService requestDataService,
        IScaffoldService scaffoldService,
        IConstService constService,
        IRequestSignatureStorageService requestSignatureStorageService,
        IAppDataContainerService appDataContainerService,
        IRequestService requestService)
    {
        _repositorySet = repositorySet;
        _loggerManager = loggerManager;
        _requestDataService = requestDataService;
        _scaffoldService = scaffoldService;
        _constService = constService;
        _requestSignatureStorageService = requestSignatureStorageService;
        _appDataContainerService = appDataContainerService;
        _requestService = requestService;
    }

    /// <summary>
    /// Returns full scaffold data for the requested ids. A caller can keep the result and hand it
    /// to UpdateWithScaffold as the "old" list. Differences are only found there if this snapshot
    /// was taken before the synced scaffold data was stored.
    /// </summary>
    public async Task<List<ScaffoldDto>> GetScaffoldDtoList(List<string> scaffoldIdList)
    {
        _loggerManager.Start(nameof(GetScaffoldDtoList));
        
        // Ids come from the scaffold list held in the app data container, not from the argument.
        // An id the container does not know is dropped, and the order follows the container's
        // list. For example, input ["b", "x", "a"] with container scaffolds a, b, c yields ["a",
        // "b"].
        var scaffoldIdListWithoutNull = _appDataContainerService.GetScaffoldList()
            .Where(s => scaffoldIdList.Contains(s?.Id))
            .Select(s => s?.Id)
            .ToList();

        // An empty id list is still passed through to the scaffold service; what comes back for it
        // depends on that service.
        var fullScaffoldDataList = await _scaffoldService.GetAllFullScaffoldDataAsync(scaffoldIdListWithoutNull);
        
        _loggerManager.End();

        return fullScaffoldDataList;
    }

    /// <summary>
    /// For every scaffold touched by the sync, pushes field changes into that scaffold's local-only
    /// requests. A field is copied only when it is on the request's form template and its value
    /// differs between oldScaffoldDtoList and the current data. Requests whose scaffold has no
    /// entry in the old list are left alone.
    /// </summary>
    public async Task UpdateWithScaffold(SyncDto syncData, List<ScaffoldDto> oldScaffoldDtoList)
    {
        _loggerManager.Start(nameof(UpdateWithScaffold));

        // Collects scaffold ids from two sources: scaffold records and scaffold state records in
        // the sync. Deleted entries in either are ignored.
        var listOfChangedScaffolds = new List<string>();
        syncData.Scaffolds.Where(x => !x.IsDeleted).ToList()
            .ForEach(x => listOfChangedScaffolds.Add(x.Id));
        syncData.ScaffoldStateList.Where(x => !x.IsDeleted).ToList()
            .ForEach(x => listOfChangedScaffolds.Add(x.ScaffoldId));

        // A scaffold that changed in both its record and its state appears twice before Distinct.
        // It is processed once.
        var ids = listOfChangedScaffolds.Distinct().ToList();
        // Loads the current full data for every changed id in one call; the loop below looks
        // entries up by id.
        var fullScaffoldDataList = await _scaffoldService.GetAllFullScaffoldDataAsync(ids);

        foreach (var id in ids)
        {
            // First throws InvalidOperationException if the scaffold service returned no entry for
            // one of the ids, which aborts the whole update.
            var fullScaffoldData = fullScaffoldDataList.First(sd => sd.ScaffoldModel.Id == id);
            // The old snapshot may lack this id, for example when GetScaffoldDtoList was called
            // with a different id list.
            var oldFullScaffoldData = oldScaffoldDtoList.FirstOrDefault(s => s.ScaffoldModel.Id == id);

            // Without an old entry there is nothing to compare against, so the scaffold's requests
            // are skipped.
            if (oldFullScaffoldData is null) continue;

            // The repository query filters by scaffold and non-deleted. IsLocalOnly is applied in
            // memory afterwards, so only requests that exist solely on this device are updated.
            var requestModelList = await _repositorySet.RequestRepository.GetAllAsync(x => x.ScaffoldId == id && !x.IsDeleted);
            requestModelList = requestModelList.Where(r => r.IsLocalOnly).ToList();

            foreach (var requestModel in requestModelList)
            {
                // Set by any field copy or list replacement below. It decides whether an existing
                // request is saved and flagged.
                var requestChanged = false;
                // The criteria of the request's own template decide which fields may be copied.
                // With an empty criteria list, IsOnTemplate is false for every field and nothing
                // is copied.
                var specificRequestFormCriteriaModels = await GetRequestFormCriteria(requestModel);

                // from Scaffold
                // ----------------
                if (IsOnTemplate(RequestFormDatabaseField.ProjectControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.UnitId != fullScaffoldData.UnitId)
                {
                    // The scaffold's UnitId feeds the request's ProjectId; the other scaffold
                    // fields map onto request properties of matching meaning.
                    requestModel.ProjectId = fullScaffoldData.UnitId;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.AreaControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.AreaId != fullScaffoldData.ScaffoldModel.AreaId)
                {
                    requestModel.AreaId = fullScaffoldData.ScaffoldModel.AreaId;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.CostCode1Control, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.CostCode1Id != fullScaffoldData.ScaffoldModel.CostCode1Id)
                {
                    requestModel.CostCode1Id = fullScaffoldData.ScaffoldModel.CostCode1Id;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.CostCode2Control, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.CostCode2Id != fullScaffoldData.ScaffoldModel.CostCode2Id)
                {
                    requestModel.CostCode2Id = fullScaffoldData.ScaffoldModel.CostCode2Id;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.CostCode3Control, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.CostCode3Id != fullScaffoldData.ScaffoldModel.CostCode3Id)
                {
                    requestModel.CostCode3Id = fullScaffoldData.ScaffoldModel.CostCode3Id;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.EWPControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.Ewp != fullScaffoldData.ScaffoldModel.Ewp)
                {
                    requestModel.EWP = fullScaffoldData.ScaffoldModel.Ewp;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.FIWPControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.Fiwp != fullScaffoldData.ScaffoldModel.Fiwp)
                {
                    requestModel.FIWP = fullScaffoldData.ScaffoldModel.Fiwp;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.DisciplineControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.DisciplineId != fullScaffoldData.ScaffoldModel.DisciplineId)
                {
                    requestModel.DisciplineId = fullScaffoldData.ScaffoldModel.DisciplineId;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.NavisWorksTagNumberControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.NavisWorksTagNumber != fullScaffoldData.ScaffoldModel.NavisWorksTagNumber)
                {
                    requestModel.NavisWorksTagNumber = fullScaffoldData.ScaffoldModel.NavisWorksTagNumber;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.DesignNeededControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.DesignNeeded != fullScaffoldData.ScaffoldModel.DesignNeeded)
                {
                    requestModel.DesignNeeded = fullScaffoldData.ScaffoldModel.DesignNeeded;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.FixedErectionControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.FixedErectionDate != fullScaffoldData.ScaffoldModel.FixedErectionDate)
                {
                    requestModel.FixedErectionDate = fullScaffoldData.ScaffoldModel.FixedErectionDate;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.EngineeringControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.StructuralCalculation != fullScaffoldData.ScaffoldModel.StructuralCalculation)
                {
                    requestModel.Engineering = fullScaffoldData.ScaffoldModel.StructuralCalculation;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.DescriptionControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.Description != fullScaffoldData.ScaffoldModel.Description)
                {
                    requestModel.Description = fullScaffoldData.ScaffoldModel.Description;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.EquipmentNumberControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.EquipmentNumber != fullScaffoldData.ScaffoldModel.EquipmentNumber)
                {
                    requestModel.EquipmentNumber = fullScaffoldData.ScaffoldModel.EquipmentNumber;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ScaffoldReferenceNumberControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.ScaffoldReferenceNumber != fullScaffoldData.ScaffoldModel.ScaffoldReferenceNumber)
                {
                    requestModel.ScaffoldReferenceNumber = fullScaffoldData.ScaffoldModel.ScaffoldReferenceNumber;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ContactNameControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.ScaffoldContactName != fullScaffoldData.ScaffoldModel.ScaffoldContactName)
                {
                    requestModel.ContactName = fullScaffoldData.ScaffoldModel.ScaffoldContactName;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ContactPhoneNumberControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.ScaffoldContactPhoneNumber != fullScaffoldData.ScaffoldModel.ScaffoldContactPhoneNumber)
                {
                    requestModel.ContactPhoneNumber = fullScaffoldData.ScaffoldModel.ScaffoldContactPhoneNumber;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ContactCommentControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.ScaffoldContactComment != fullScaffoldData.ScaffoldModel.ScaffoldContactComment)
                {
                    requestModel.ContactComment = fullScaffoldData.ScaffoldModel.ScaffoldContactComment;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.NotesControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.CommentScaffold != fullScaffoldData.ScaffoldModel.CommentScaffold)
                {
                    requestModel.Notes = fullScaffoldData.ScaffoldModel.CommentScaffold;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.LocationOnJobsiteControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.LocationOnSite != fullScaffoldData.ScaffoldModel.LocationOnSite)
                {
                    requestModel.LocationOnJobsite = fullScaffoldData.ScaffoldModel.LocationOnSite;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.SpecialBuildingInstructionsControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.SpecialBuildingInstructions != fullScaffoldData.ScaffoldModel.SpecialBuildingInstructions)
                {
                    requestModel.SpecialBuildingInstructions = fullScaffoldData.ScaffoldModel.SpecialBuildingInstructions;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.DropOffLocationControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldModel.DropOffLocation != fullScaffoldData.ScaffoldModel.DropOffLocation)
                {
                    requestModel.DropOffLocation = fullScaffoldData.ScaffoldModel.DropOffLocation;
                    requestChanged = true;
                }

                // from ScaffoldState
                // --------------
                if (IsOnTemplate(RequestFormDatabaseField.TypeOfScaffoldControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.TypeOfScaffoldId != fullScaffoldData.ScaffoldStateModel.TypeOfScaffoldId)
                {
                    requestModel.ModTypeOfScaffoldId = fullScaffoldData.ScaffoldStateModel.TypeOfScaffoldId;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ScaffoldLenghtControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.Length != fullScaffoldData.ScaffoldStateModel.Length)
                {
                    // The scaffold state value is explicitly cast to double? because the request
                    // stores this measurement as a nullable double. The same cast is used for
                    // width, height, volume, linear meters, mobilization distance and elevation.
                    requestModel.ScaffoldLength = (double?)fullScaffoldData.ScaffoldStateModel.Length;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ScaffoldWidthControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.Width != fullScaffoldData.ScaffoldStateModel.Width)
                {
                    requestModel.ScaffoldWidth = (double?)fullScaffoldData.ScaffoldStateModel.Width;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ScaffoldHeightControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.Height != fullScaffoldData.ScaffoldStateModel.Height)
                {
                    requestModel.ScaffoldHeight = (double?)fullScaffoldData.ScaffoldStateModel.Height;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.VolumeControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.Volume != fullScaffoldData.ScaffoldStateModel.Volume)
                {
                    requestModel.Volume = (double?)fullScaffoldData.ScaffoldStateModel.Volume;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ManualCalculationsVolumeControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.VolumeManual != fullScaffoldData.ScaffoldStateModel.VolumeManual)
                {
                    requestModel.ManualCalculationsVolume = fullScaffoldData.ScaffoldStateModel.VolumeManual;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.NumberOfLegsControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.NoLegs != fullScaffoldData.ScaffoldStateModel.NoLegs)
                {
                    requestModel.NumberOfLegs = fullScaffoldData.ScaffoldStateModel.NoLegs;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.LinearMetersControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.LinearMeter != fullScaffoldData.ScaffoldStateModel.LinearMeter)
                {
                    requestModel.LinearMeters = (double?)fullScaffoldData.ScaffoldStateModel.LinearMeter;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ManualCalculationsLmControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.LinearMeterManual != fullScaffoldData.ScaffoldStateModel.LinearMeterManual)
                {
                    requestModel.ManualCalculationLinearMeters = fullScaffoldData.ScaffoldStateModel.LinearMeterManual;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.BuildDismantleRatioControl, specificRequestFormCriteriaModels)
                    && oldFullScaffoldData.ScaffoldStateModel.BuildDismantleRatioId != fullScaffoldData.ScaffoldStateModel.BuildDismantleRatioId)
                {
                    requestModel.ModBuildDismantleRatioId = fullScaffoldData.ScaffoldStateModel.BuildDismantleRatioId;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.HoardingControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.Hoarding != fullScaffoldData.ScaffoldStateModel.Hoarding)
                {
                    requestModel.Hoarding = fullScaffoldData.ScaffoldStateModel.Hoarding;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.InternalControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.Internal != fullScaffoldData.ScaffoldStateModel.Internal)
                {
                    requestModel.Internal = fullScaffoldData.ScaffoldStateModel.Internal;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ManwatchNeededControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.ManWatchRequired != fullScaffoldData.ScaffoldStateModel.ManWatchRequired)
                {
                    requestModel.ManwatchNeeded = fullScaffoldData.ScaffoldStateModel.ManWatchRequired;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.MobilizationDistanceControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.MobilizationDistance != fullScaffoldData.ScaffoldStateModel.MobilizationDistance)
                {
                    requestModel.MobilizationDistance = (double?)fullScaffoldData.ScaffoldStateModel.MobilizationDistance;
                    requestChanged = true;
                }
                if (IsOnTemplate(RequestFormDatabaseField.ElevationControl, specificRequestFormCriteriaModels) 
                    && oldFullScaffoldData.ScaffoldStateModel.Elevation != fullScaffoldData.ScaffoldStateModel.Elevation)
                {
                    requestModel.Elevation = (double?)fullScaffoldData.ScaffoldStateModel.Elevation;
                    requestChanged = true;
                }

                // from ScaffoldEquipmentModelList
                if (IsOnTemplate(RequestFormDatabaseField.SafetyEquipmentControl, specificRequestFormCriteriaModels))
                {
                    // SequenceEqual compares element by element in order, using the element type's
                    // Equals. Unless the model overrides Equals, that is reference equality, and
                    // lists loaded separately then count as different.
                    if (!oldFullScaffoldData.ScaffoldEquipmentModelList.SequenceEqual(fullScaffoldData.ScaffoldEquipmentModelList))
                    {
                        // The request's equipment list is replaced with one entry per scaffold
                        // equipment, keyed by request id. This write happens immediately, before
                        // the request itself is saved below.
                        await _requestDataService.UpdateRequestEquipment(
                            requestModel.Id,
                            fullScaffoldData.ScaffoldEquipmentModelList
                                .Select(x => new RequestEquipmentModel { RequestId = requestModel.Id, EquipmentId = x.EquipmentId })
                                .ToList()
                        );

                        requestChanged = true;
                    }
                }
                // from ScaffoldAdditionalCondition
                if (IsOnTemplate(RequestFormDatabaseField.AdditionalConditionsControl, specificRequestFormCriteriaModels))
                {
                    if (!oldFullScaffoldData.ScaffoldAdditionalConditionModelList.SequenceEqual(fullScaffoldData.ScaffoldAdditionalConditionModelList))
                    {
                        await _requestDataService.UpdateRequestAdditionalCondition(
                            requestModel.Id,
                            fullScaffoldData.ScaffoldAdditionalConditionModelList
                                .Select(x => new RequestJobsiteAdditionalConditionModel { RequestId = requestModel.Id, JobsiteAdditionalConditionId = x.JobsiteAdditionalConditionId })
                                .ToList()
                        );

                        requestChanged = true;
                    }
                }

                // Failures while saving are logged with the serialized request and rethrown. One
                // failing request stops the remaining requests and scaffolds.
                try
                {
                    // The request normally exists because it was just read from the same
                    // repository. Only then is it saved as an update, and only when something
                    // changed.
                    if (await _repositorySet.RequestRepository.ExistsAsync(requestModel.Id))
                    {
                        // An unchanged existing request is not written at all and keeps its flags.
                        if (!requestChanged)
                            continue;

                        // A request the request service reports as read-only is flagged IsBroken;
                        // otherwise it is flagged IsOverwritten. Exactly one of the two flags is
                        // set per saved change.
                        if (_requestService.RequestIsReadOnly(requestModel))
                            requestModel.IsBroken = true;
                        else
                            requestModel.IsOverwritten = true;

                        await _repositorySet.RequestRepository.UpdateAsync(requestModel);
                    }
                    else
                    {
                        // Reached only when ExistsAsync reports the id missing. The model is then
                        // inserted regardless of requestChanged.
                        await _repositorySet.RequestRepository.InsertAsync(requestModel);
                    }
                }
                catch (Exception e)
                {
                    // The whole request model is serialized into the warning so the failing values
                    // can be read from the log.
                    var data = JsonConvert.SerializeObject(requestModel);
                    _loggerManager.Warning("DataSyncExecutor.InsertOrUpdateAll - with data:" + data, e.ToString());
                    throw;
                }
            }

            _loggerManager.End();
        }
    }

    /// <summary>
    /// Reacts to synced form templates and jobsite criteria, for requests with IsEdited only.
    /// Template changes run first, then criteria changes. Both passes work on the same model
    /// instances, so a request can be saved twice, and the second pass sees fields already cleared
    /// by the first.
    /// </summary>
    public async Task UpdateWithChangedTemplateOrCriteria(SyncDto syncData)
    {
        _loggerManager.Start(nameof(UpdateWithChangedTemplateOrCriteria));

        // Any entry counts, including templates flagged as deleted. Deletion itself is handled
        // separately by UpdateWithDeletedTemplate.
        var anyRequestFormTemplateChanged = syncData.RequestFormTemplateList.Any();

        // Loaded once and shared by both passes, so the criteria pass sees the objects modified by
        // the template pass.
        var requestModelList = await _repositorySet.RequestRepository.GetAllAsync(x => x.IsEdited);

        if (anyRequestFormTemplateChanged)
        {
            // Selects requests whose RequestFormTemplateId matches a synced template id. With
            // templates T1 and T2 in the sync, a request on T3 is not touched here.
            var requestModelListWithChangedTemplate = requestModelList.Where(x => syncData.RequestFormTemplateList.Any(y => y.Id == x.RequestFormTemplateId)).ToList();

            foreach (var requestModel in requestModelListWithChangedTemplate)
                await UpdateRequestWithChangedTemplate(requestModel);
        }

        // Every edited request is checked, not only those on changed templates.
        // UpdateRequestWithChangedCriteria itself decides whether its template's criteria overlap
        // the synced ones.
        if (syncData.JobsiteSpecificRequestFormCriteriaList.Any()) // criteria changed
        {
            foreach (var requestModel in requestModelList)
                await UpdateRequestWithChangedCriteria(requestModel, syncData);
        }

        _loggerManager.End();
    }

    /// <summary>
    /// Flags requests whose form template arrived as deleted in the sync. Field values are not
    /// touched; only IsTemplateDeleted is set and saved.
    /// </summary>
    public async Task UpdateWithDeletedTemplate(SyncDto syncData)
    {
        _loggerManager.Start(nameof(UpdateWithDeletedTemplate));

        // When the sync contains no deleted templates, the method does no repository read at all.
        var deletedTemplateList = syncData.RequestFormTemplateList.Where(x => x.IsDeleted).ToList();

        if (deletedTemplateList.Count > 0)
        {
            // Requests already flagged are excluded, so they are not rewritten on every sync.
            var allRequestList = await _repositorySet.RequestRepository.GetAllAsync(x => !x.IsTemplateDeleted);

            var requestListWithDeletedTemplate = allRequestList.Where(x =>
                deletedTemplateList.Any(y =>
                    y.Id == x.RequestFormTemplateId))
                .ToList();

            foreach (var requestModel in requestListWithDeletedTemplate)
            {
                // The flag only ever goes from false to true here; nothing in this class clears
                // it.
                requestModel.IsTemplateDeleted = true;

                await _repositorySet.RequestRepository.UpdateAsync(requestModel);
            }
        }

        _loggerManager.End();
    }

    // -----------------------------------------------------------------------------

    private async Task UpdateRequestWithChangedTemplate(RequestModel requestModelToUpdate)
    {
        // Applies a changed template to one request: flags it, recomputes IsBroken, clears each
        // field the template no longer shows, and saves. Fields still on the template keep their
        // values.
        _loggerManager.Start(nameof(UpdateRequestWithChangedTemplate));

        // Set unconditionally, even if no field ends up cleared.
        requestModelToUpdate.IsTemplateOrCriteriaChanged = true;
        // IsBroken is overwritten, so a request flagged broken earlier becomes unbroken if its
        // signatures now satisfy the template. The check reloads the request from the repository
        // by id. It uses the stored workflow operation, not this in-memory model.
        requestModelToUpdate.IsBroken = await IsRequestBroken(requestModelToUpdate.Id);

        // Criteria are resolved from the data stored after the sync, so they describe the new
        // template.
        var specificRequestFormCriteriaModels = await GetRequestFormCriteria(requestModelToUpdate);

        // from Scaffold
        // ----------------
        if (!IsOnTemplate(RequestFormDatabaseField.ProjectControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ProjectId = null;
        // Each field absent from the template is set to null, for example AreaId when no
        // AreaControl criterion is linked to the template. The same pattern follows for every
        // mapped field.
        if (!IsOnTemplate(RequestFormDatabaseField.AreaControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.AreaId = null;
        if (!IsOnTemplate(RequestFormDatabaseField.CostCode1Control, specificRequestFormCriteriaModels))
            requestModelToUpdate.CostCode1Id = null;
        if (!IsOnTemplate(RequestFormDatabaseField.CostCode2Control, specificRequestFormCriteriaModels))
            requestModelToUpdate.CostCode2Id = null;
        if (!IsOnTemplate(RequestFormDatabaseField.CostCode3Control, specificRequestFormCriteriaModels))
            requestModelToUpdate.CostCode3Id = null;
        if (!IsOnTemplate(RequestFormDatabaseField.EWPControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.EWP = null;
        if (!IsOnTemplate(RequestFormDatabaseField.FIWPControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.FIWP = null;
        if (!IsOnTemplate(RequestFormDatabaseField.DisciplineControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.DisciplineId = null;
        if (!IsOnTemplate(RequestFormDatabaseField.NavisWorksTagNumberControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.NavisWorksTagNumber = null;
        if (!IsOnTemplate(RequestFormDatabaseField.DesignNeededControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.DesignNeeded = null;
        if (!IsOnTemplate(RequestFormDatabaseField.FixedErectionControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.FixedErectionDate = null;
        if (!IsOnTemplate(RequestFormDatabaseField.EngineeringControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.Engineering = null;
        if (!IsOnTemplate(RequestFormDatabaseField.DescriptionControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.Description = null;
        if (!IsOnTemplate(RequestFormDatabaseField.EquipmentNumberControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.EquipmentNumber = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ScaffoldReferenceNumberControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ScaffoldReferenceNumber = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ContactNameControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ContactName = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ContactPhoneNumberControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ContactPhoneNumber = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ContactCommentControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ContactComment = null;
        if (!IsOnTemplate(RequestFormDatabaseField.NotesControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.Notes = null;
        if (!IsOnTemplate(RequestFormDatabaseField.LocationOnJobsiteControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.LocationOnJobsite = null;
        if (!IsOnTemplate(RequestFormDatabaseField.SpecialBuildingInstructionsControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.SpecialBuildingInstructions = null;
        if (!IsOnTemplate(RequestFormDatabaseField.DropOffLocationControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.DropOffLocation = null;

        // from ScaffoldState
        // --------------
        if (!IsOnTemplate(RequestFormDatabaseField.TypeOfScaffoldControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ModTypeOfScaffoldId = null;
        // Measurement fields are cleared the same way as scaffold fields; a template without
        // ScaffoldLenghtControl leaves ScaffoldLength null.
        if (!IsOnTemplate(RequestFormDatabaseField.ScaffoldLenghtControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ScaffoldLength = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ScaffoldWidthControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ScaffoldWidth = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ScaffoldHeightControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ScaffoldHeight = null;
        if (!IsOnTemplate(RequestFormDatabaseField.VolumeControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.Volume = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ManualCalculationsVolumeControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ManualCalculationsVolume = null;
        if (!IsOnTemplate(RequestFormDatabaseField.NumberOfLegsControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.NumberOfLegs = null;
        if (!IsOnTemplate(RequestFormDatabaseField.LinearMetersControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.LinearMeters = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ManualCalculationsLmControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ManualCalculationLinearMeters = null;
        if (!IsOnTemplate(RequestFormDatabaseField.BuildDismantleRatioControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ModBuildDismantleRatioId = null;
        if (!IsOnTemplate(RequestFormDatabaseField.HoardingControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.Hoarding = null;
        if (!IsOnTemplate(RequestFormDatabaseField.InternalControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.Internal = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ManwatchNeededControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.ManwatchNeeded = null;
        if (!IsOnTemplate(RequestFormDatabaseField.MobilizationDistanceControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.MobilizationDistance = null;
        if (!IsOnTemplate(RequestFormDatabaseField.ElevationControl, specificRequestFormCriteriaModels))
            requestModelToUpdate.Elevation = null;

        // from ScaffoldEquipmentModelList
        if (!IsOnTemplate(RequestFormDatabaseField.SafetyEquipmentControl, specificRequestFormCriteriaModels))
            await _requestDataService.UpdateRequestEquipment(requestModelToUpdate.Id, new List<RequestEquipmentModel>());
        // from ScaffoldAdditionalCondition
        if (!IsOnTemplate(RequestFormDatabaseField.AdditionalConditionsControl, specificRequestFormCriteriaModels))
            await _requestDataService.UpdateRequestAdditionalCondition(requestModelToUpdate.Id, new List<RequestJobsiteAdditionalConditionModel>());

        // A single save writes the flags and every cleared field together. The equipment and
        // condition lists were already replaced with empty lists just above when their controls
        // are absent.
        await _repositorySet.RequestRepository.UpdateAsync(requestModelToUpdate);

        _loggerManager.End();
    }

    /// <summary>
    /// Marks one request when any criterion on its template was part of the synced criteria. Unlike
    /// the template path, no field values are cleared here.
    /// </summary>
    private async Task UpdateRequestWithChangedCriteria(RequestModel requestModel, SyncDto syncData)
    {
        _loggerManager.Start(nameof(UpdateRequestWithChangedCriteria));

        // The request's template criteria are re-resolved for each request, so each call reloads
        // the full criteria lists through the data service.
        var specificRequestFormCriteriaModels = await GetRequestFormCriteria(requestModel);

        // Matches by criterion id. A request on template T is affected only if some criterion
        // linked to T's groups appears in the sync.
        if (specificRequestFormCriteriaModels.Any(x => syncData.JobsiteSpecificRequestFormCriteriaList.Any(y => y.Id == x.Id)))
        {
            requestModel.IsTemplateOrCriteriaChanged = true;
            // As in the template path, IsBroken is recomputed from the stored request and may
            // switch from true to false.
            requestModel.IsBroken = await IsRequestBroken(requestModel.Id);

            await _repositorySet.RequestRepository.UpdateAsync(requestModel);
        }

        _loggerManager.End();
    }

    /// <summary>
    /// Resolves the jobsite-specific criteria attached to a request's form template in three steps:
    /// template to groups, groups to group-criteria links, links to criteria. The result drives
    /// IsOnTemplate; an empty template gives an empty list.
    /// </summary>
    private async Task<List<JobsiteSpecificRequestFormCriteriaModel>> GetRequestFormCriteria(RequestModel requestModel)
    {
        _loggerManager.Start(nameof(GetRequestFormCriteria));

        // Groups are looked up by the request's RequestFormTemplateId. A template with no groups
        // gives an empty list, and so no criteria at the end.
        var requestFormTemplateGroupModelList = await _requestDataService.GetFormTemplateGroupModelList(requestModel.RequestFormTemplateId);
        // All group-criteria links are loaded and filtered in memory below rather than queried per
        // group.
        var allFormTemplateGroupJobsiteCriteriaModels = await _requestDataService.GetFormTemplateGroupJobsiteCriteriaModelList(true);

        // Keeps links whose group belongs to this template. For example, groups G1 and G2 keep
        // links on G1 or G2 and drop links on G3.
        var formTemplateGroupJobsiteCriteriaModels = allFormTemplateGroupJobsiteCriteriaModels
            .Where(x => requestFormTemplateGroupModelList.Any(y => y.Id == x.RequestFormTemplateGroupId))
            .ToList();

        // All jobsite-specific criteria are loaded, again filtered in memory.
        var allJobsiteSpecificRequestFormCriteriaModels = await _requestDataService.GetJobsiteSpecificRequestFormCriteriaModelList(true);

        // Keeps criteria referenced by at least one kept link. A criterion linked from two groups
        // still appears once, since each criterion is tested once.
        var specificRequestFormCriteriaModels = allJobsiteSpecificRequestFormCriteriaModels
            .Where(x => formTemplateGroupJobsiteCriteriaModels.Any(y => x.Id == y.JobsiteSpecificRequestFormCriteriaId))
            .ToList();

        _loggerManager.End();

        return specificRequestFormCriteriaModels;
    }

    /// <summary>
    /// A field is on the template when some criterion's RequestFormFieldDictionaryId equals the
    /// enum's integer value as decimal text. If a field's value were 12, only "12" would match, not
    /// "012" or "12 ". An empty criteria list always gives false.
    /// </summary>
    private bool IsOnTemplate(RequestFormDatabaseField field, List<JobsiteSpecificRequestFormCriteriaModel> specificRequestFormCriteriaModels)
        => specificRequestFormCriteriaModels.Any(x => x.RequestFormFieldDictionaryId == ((int)field).ToString());

    /// <summary>
    /// Reloads the request by id and delegates the signature check. The stored copy, not the
    /// caller's in-memory model, is what gets evaluated.
    /// </summary>
    private async Task<bool> IsRequestBroken(string requestId)
    {
        _loggerManager.Start(nameof(IsRequestBroken));

        // A null or empty id is rejected before any repository access.
        if (string.IsNullOrEmpty(requestId))
            throw new ArgumentException("request id is null or empty");

        // If the lookup yields null, the next call throws ArgumentException.
        var requestModel = await _repositorySet.RequestRepository.GetAsync(requestId);
        var isBroken = await IsRequestBrokenByLackOfSigning(requestModel);

        _loggerManager.End();

        return isBroken;
    }

    /// <summary>
    /// A request is broken when its workflow operation needs a signature the template requires but
    /// storage lacks. Send checks the requestor signature and Approve checks the approver
    /// signature. Any other operation, or a missing template, yields false.
    /// </summary>
    private async Task<bool> IsRequestBrokenByLackOfSigning(RequestModel requestModel)
    {
        _loggerManager.Start(nameof(IsRequestBrokenByLackOfSigning));

        if (requestModel is null)
            throw new ArgumentException("request is null or empty");

        // The template is looked up by the request's RequestFormTemplateId; a template that is not
        // found makes the result false.
        var requestFormTemplateModel = await _repositorySet.RequestFormTemplateRepository.GetAsync(x => x.Id == requestModel.RequestFormTemplateId);

        if (requestFormTemplateModel != null)
        {
            // Operations are compared against the values from the const service. A request with
            // Send and a template requiring a requestor signature is broken until
            // RequestorSignatureExists returns true for its id.
            if (requestModel.WorkflowOperation == _constService.RequestWorkflowOperation.Send)
            {
                if (requestFormTemplateModel.MobileRequestorSignatureRequired
                    && !_requestSignatureStorageService.RequestorSignatureExists(requestModel.Id))
                {
                    // The logger scope is closed before each early return, so Start and End stay
                    // paired on these paths.
                    _loggerManager.End();
                    return true;
                }
            }
            else if (requestModel.WorkflowOperation == _constService.RequestWorkflowOperation.Approve
                     && requestFormTemplateModel.MobileApproverSignatureRequired
                     && !_requestSignatureStorageService.ApproverSignatureExists(requestModel.Id))
            {
                _loggerManager.End();
                return true;
            }
        }

        // Reached when no required signature is missing, when the operation is neither Send nor
        // Approve, or when no template was found.
        _loggerManager.End();

        return false;
    }
}
