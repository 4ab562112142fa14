/*
 * After a sync, copies changes in scaffolds and requisitions onto work packages that exist only
 * locally. Callers first take a snapshot of the old state with GetScaffoldDtoList or
 * GetOldRequisitionList. After the sync data is in place, they pass that snapshot with the SyncDto
 * to UpdateWithScaffold or UpdateWithRequisition. Those methods compare old and new values for
 * each non-deleted synced id, copy changed fields onto the matching local work packages and mark
 * them overwritten. Requisition old and new values both come from the app data container, so the
 * snapshot has to be taken before the container holds the synced values, or no difference is
 * found.
 */
using Newtonsoft.Json;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.DataServices;

public class WorkPackageUpdaterDataService(
    IRepositorySet repositorySet,
    ILoggerManager loggerManager,
    IScaffoldService scaffoldService,
    IAppDataContainerService appDataContainerService,
    IAppDataContainer data
) : IWorkPackageUpdaterDataService
{
    private readonly IRepositorySet _repositorySet = repositorySet;
    private readonly ILoggerManager _loggerManager = loggerManager;
    private readonly IScaffoldService _scaffoldService = scaffoldService;
    private readonly IAppDataContainer _data = data;
    private readonly IAppDataContainerService _appDataContainerService = appDataContainerService;

    /// <summary>
    /// Keeps only the requested ids that appear in the container's scaffold list, which is fetched
    /// with a null argument. Unknown ids are dropped before the full scaffold data is loaded.
    /// </summary>
    public async Task<List<ScaffoldDto>> GetScaffoldDtoList(List<string> scaffoldIdList)
    {
        _loggerManager.Start(nameof(GetScaffoldDtoList));
        var scaffoldIdsList = _appDataContainerService.GetScaffoldList(null)
            .Where(s => scaffoldIdList.Contains(s.Id))
            .Select(s => s.Id).ToList();

        var res = await _scaffoldService.GetAllFullScaffoldDataAsync(scaffoldIdsList);
        _loggerManager.End("3971215");
        return res;
    }

    public async Task UpdateWithScaffold(SyncDto syncData, List<ScaffoldDto> oldScaffoldDtoList)
    {
        _loggerManager.Start(nameof(UpdateWithScaffold));
        var listOfChangedScaffolds = new List<string>();
        // Only non-deleted synced scaffolds are considered. Distinct removes repeated ids so each
        // scaffold is handled once.
        syncData.Scaffolds.Where(x => !x.IsDeleted).ToList().ForEach(x => listOfChangedScaffolds.Add(x.Id));
        var ids = listOfChangedScaffolds.Distinct().ToList();
        var fullScaffoldDataList = await _scaffoldService.GetAllFullScaffoldDataAsync(ids);
        foreach (var id in ids)
        {
            // First throws if the service returned no data for an id. A scaffold missing from the
            // old snapshot is skipped, because there is nothing to compare it against.
            var fullScaffoldData = fullScaffoldDataList.First(sd => sd.ScaffoldModel.Id == id);
            var oldFullScaffoldData = oldScaffoldDtoList.FirstOrDefault(s => s.ScaffoldModel.Id == id);
            
            if (oldFullScaffoldData == null)
                continue;

            // The repository query selects the scaffold's non-deleted work packages. The
            // IsLocalOnly filter then runs in memory on the result.
            var workPackageModelList = (await _repositorySet.WorkPackageRepository.GetAllAsync(r => r.ScaffoldId == id && !r.IsDeleted))
                .Where(r => r.IsLocalOnly).ToList();
            foreach (var workPackageModel in workPackageModelList)
            {
                var workPackageChanged = false;
                // A change in the scaffold's UnitId is written to the work package's ProjectId
                // field.
                if (oldFullScaffoldData.UnitId != fullScaffoldData.UnitId)
                {
                    workPackageModel.ProjectId = fullScaffoldData.UnitId;
                    workPackageChanged = true;
                }

                if (oldFullScaffoldData.ScaffoldModel.AreaId != fullScaffoldData.ScaffoldModel.AreaId)
                {
                    workPackageModel.AreaId = fullScaffoldData.ScaffoldModel.AreaId;
                    workPackageChanged = true;
                }

                try
                {
                    // The package is written only if it still exists and at least one field
                    // changed. Unchanged packages are never updated.
                    if (await _repositorySet.WorkPackageRepository.ExistsAsync(workPackageModel.Id))
                    {
                        if (workPackageChanged)
                        {
                            workPackageModel.IsOverwritten = true;
                            await _repositorySet.WorkPackageRepository.UpdateAsync(workPackageModel);
                        }
                    }
                }
                catch (Exception e)
                {
                    // On failure, the package is serialized to JSON in the warning and the
                    // exception is rethrown, which stops processing of the remaining ids.
                    var json = JsonConvert.SerializeObject(workPackageModel);
                    _loggerManager.Warning("DataSyncExecutor.InsertOrUpdateAll - with data:" + json, e.ToString());
                    throw;
                }
            }
        }

        _loggerManager.End("3014487");
    }


    /// <summary>
    /// Follows the same steps as UpdateWithScaffold. Here the new values come from the in-memory
    /// RequisitionModels of the app data container instead of a service call, and the three cost
    /// code ids are compared.
    /// </summary>
    public async Task UpdateWithRequisition(SyncDto syncData, List<RequisitionModel> oldRequisitionDtoList)
    {
        _loggerManager.Start(nameof(UpdateWithRequisition));
        var listOfChangedRequisitions = new List<string>();
        syncData.Requisitions.Where(x => !x.IsDeleted).ToList().ForEach(x => listOfChangedRequisitions.Add(x.Id));
        var ids = listOfChangedRequisitions.Distinct().ToList();
        var fullRequisitionDataList = _data.RequisitionModels;
        foreach (var id in ids)
        {
            // SingleOrDefault throws if an id appears twice in either list. A requisition missing
            // from either list is skipped.
            var fullRequisitionData = fullRequisitionDataList.SingleOrDefault(sd => sd.Id == id);
            var oldFullRequisitionData = oldRequisitionDtoList.SingleOrDefault(s => s.Id == id);

            if (fullRequisitionData == null || oldFullRequisitionData == null)
                continue;


            var workPackageModelList = (await _repositorySet.WorkPackageRepository.GetAllAsync(w => w.RequisitionId == id && !w.IsDeleted))
                .Where(w => w.IsLocalOnly).ToList();

            foreach (var workPackageModel in workPackageModelList)
            {
                var workPackageChanged = false;
                // Each cost code is compared and copied on its own. For example, if only
                // CostCode2Id changed from A to B, only that field is set, and the package is
                // still marked overwritten.
                if (oldFullRequisitionData.CostCode1Id != fullRequisitionData.CostCode1Id)
                {
                    workPackageModel.CostCode1Id = fullRequisitionData.CostCode1Id;
                    workPackageChanged = true;
                }

                if (oldFullRequisitionData.CostCode2Id != fullRequisitionData.CostCode2Id)
                {
                    workPackageModel.CostCode2Id = fullRequisitionData.CostCode2Id;
                    workPackageChanged = true;
                }

                if (oldFullRequisitionData.CostCode3Id != fullRequisitionData.CostCode3Id)
                {
                    workPackageModel.CostCode3Id = fullRequisitionData.CostCode3Id;
                    workPackageChanged = true;
                }

                try
                {
                    if (await _repositorySet.WorkPackageRepository.ExistsAsync(workPackageModel.Id))
                    {
                        if (workPackageChanged)
                        {
                            workPackageModel.IsOverwritten = true;
                            await _repositorySet.WorkPackageRepository.UpdateAsync(workPackageModel);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs the failing package as JSON and rethrows, so the remaining requisitions
                    // are not processed.
                    var json = JsonConvert.SerializeObject(workPackageModel);
                    _loggerManager.Warning("DataSyncExecutor.InsertOrUpdateAll - with data:" + json, e.ToString());
                    throw;
                }
            }
        }

        _loggerManager.End("7314904");
    }

    /// <summary>
    /// Returns the container's current requisitions whose ids are in the given list. Call it before
    /// the synced data replaces them, because UpdateWithRequisition compares this list against the
    /// same container.
    /// </summary>
    public List<RequisitionModel> GetOldRequisitionList(List<string> requisitionIdList)
    {
        _loggerManager.Start(nameof(GetOldRequisitionList));
        var res = _data.RequisitionModels.Where(s => requisitionIdList.Contains(s.Id)).ToList();
        _loggerManager.End("1209585");
        return res;
    }
}
