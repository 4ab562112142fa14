/*
 * Declares the asynchronous work package contract: a current-id selection, lookups by id or lemId,
 * saving together with a ScaffoldModel, and deletion with optional pictures. It also covers
 * work-type queries, worker list updates and minimum and maximum completion values.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using System.Runtime.CompilerServices;

namespace ZalreTia.Interfaces.Managers;

public interface IWorkPackageManager
{
    string CurrentId { get; }
    /// <summary>
    /// CallerMemberName and CallerFilePath make the compiler fill in the calling method name and
    /// the source file path whenever callers omit them.
    /// </summary>
    void SetCurrentId(string value, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    Task<WorkPackageModel> GetCurrent();
    Task<WorkPackageModel> Get(string id);
    Task<List<WorkPackageModel>> GetAll(string lemId);
    /// <summary>
    /// localOnly defaults to false; this overload differs from GetAll(string lemId) only by
    /// parameter type.
    /// </summary>
    Task<List<WorkPackageModel>> GetAll(bool localOnly = false);
    Task<List<WorkPackageListItemDto>> GetListItemDtoList(string lemId);
    Task Save(WorkPackageModel workPackageModel, ScaffoldModel scaffoldModel, bool isNewAddWorkersAutomatically);
    /// <summary>
    /// withPictures defaults to true here and in DeleteAllForLem.
    /// </summary>
    Task<bool> Delete(string id, bool withPictures = true);
    Task<bool> DeleteAllForLem(string lemId, bool withPictures = true);
    Task<WorkTypeModel> GetWorkType(string id);
    Task<WorkTypeModel> GetWorkTypeFromCurrentWorkPackage();
    Task<List<WorkTypeModel>> GetWorkTypeList(bool notDeleted = false);
    Task UpdateWorkerList(List<string> workersToInsert, List<string> workersToDelete);
    Task<int> GetMinPossibleCompletion(string workPackageId, string scaffoldId, string requisitionId, string lemDate);
    Task<int> GetMaxPossibleCompletion(string workPackageId, string scaffoldId, string requisitionId, string lemDate);
    Task MarkAllWorkPackageAsNotOverwritten(string lemId);
}
