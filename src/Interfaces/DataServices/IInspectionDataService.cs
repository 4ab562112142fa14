/*
 * Inspection task operations: reading and saving InspectionTaskModel records, their criteria
 * lists, the upload queue and deletion. CurrentId and SetCurrentId hold a selected task id, and
 * GetCurrent takes no id at all. Criteria come from two model types: per-task
 * InspectionTaskCriteriaModel lists, and InspectionCriteriaByJobsiteModel defaults that
 * GetDefaultCriteriaList turns into task criteria.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using System.Runtime.CompilerServices;

namespace ZalreTia.Interfaces.DataServices;

public interface IInspectionDataService
{
    string CurrentId { get; }
    /// <summary>
    /// The CallerMemberName and CallerFilePath attributes make the compiler fill methodName and
    /// className from the calling member and its source file, so callers pass only id. className
    /// receives a file path, not a class name.
    /// </summary>
    void SetCurrentId(string id, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    Task<InspectionTaskModel> GetCurrent();
    Task Save(InspectionTaskModel inspectionTaskModel);
    Task<InspectionTaskModel> Get(string id);
    Task<int> LocalOnlyCount();
    /// <summary>
    /// With both defaults, GetAll() means taggedAndUploaded false and filteredByDataRetentionDate
    /// true, so a bare call applies the retention filter.
    /// </summary>
    Task<List<InspectionTaskModel>> GetAll(bool taggedAndUploaded = false, bool filteredByDataRetentionDate = true);
    Task<bool> IsAnyToUpload();
    Task<List<InspectionTaskModel>> GetAllToUpload();
    /// <summary>
    /// Defaults are withPicturesAndSignatures true and removeOnlyRelatedData false, so a call with
    /// only an id takes the fullest delete.
    /// </summary>
    Task<bool> Delete(string id, bool withPicturesAndSignatures = true, bool removeOnlyRelatedData = false);
    Task<bool> DeleteCriteriaList(string inspectionTaskId, bool localOnly = false);
    Task DeleteAllIfNoRights();
    Task<List<InspectionCriteriaByJobsiteModel>> GetDefaultInspectionCriteriaForJobsite();
    Task SaveInspectionCriteria(InspectionTaskCriteriaModel inspectionTaskCriteria);
    Task SaveInspectionCriteriaList(List<InspectionTaskCriteriaModel> inspectionTaskCriteriaList);
    Task<List<InspectionTaskCriteriaModel>> GetCriteriaList(InspectionTaskModel inspection);
    Task<bool> IsCriteriaListFullyAnswered(InspectionTaskModel inspection);
    /// <summary>
    /// Synchronous, unlike its neighbours. It takes the defaults as an argument, of the same list
    /// type that GetDefaultInspectionCriteriaForJobsite returns.
    /// </summary>
    List<InspectionTaskCriteriaModel> GetDefaultCriteriaList(InspectionTaskModel inspection, List<InspectionCriteriaByJobsiteModel> defaultCriteriaList);
    Task UpdateInspectionTask(InspectionTaskModel inspectionTask);
    Task<bool> IsCriteriaListLocalOnly(InspectionTaskModel inspectionTaskModel);
    Task<bool> IsAnyCriteriaAssigned(InspectionTaskModel inspectionTaskModel);
    /// <summary>
    /// inspectionTaskModel defaults to null, so the state can be asked for with isNew alone.
    /// </summary>
    Task<InspectionTaskState> GetInspectionState(bool isNew, InspectionTaskModel inspectionTaskModel = null);
}
