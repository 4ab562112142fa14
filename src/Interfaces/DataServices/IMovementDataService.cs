/*
 * Movement operations laid out like the inspection service: a current-id selection with caller
 * tracking, single reads and list reads, saving, deletion, and linking a movement to a work
 * package. Count and the parameterless GetAll share the localOnly and filteredByDataRetentionDate
 * flags, which default to false and true.
 */
using ZalreTia.CommonNoninjectables.Models;
using System.Runtime.CompilerServices;

namespace ZalreTia.Interfaces.DataServices;

public interface IMovementDataService
{
    string CurrentId { get; }
    /// <summary>
    /// As in IInspectionDataService, the compiler fills methodName and className (a file path) from
    /// the call site.
    /// </summary>
    void SetCurrentId(string id, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    Task<MovementModel> GetCurrent();
    Task<MovementDetailsModel> GetMovementDetails(string movementId);
    Task Save(MovementModel movementModel);
    Task<MovementModel> GetByWorkpackageId(string workpackageId);
    Task<MovementModel> Get(string id);
    Task<int> Count(bool localOnly = false, bool filteredByDataRetentionDate = true);
    Task<List<MovementModel>> GetAll(bool localOnly = false, bool filteredByDataRetentionDate = true);
    /// <summary>
    /// An overload keyed by a LEM id, without the flags of the other GetAll.
    /// </summary>
    Task<List<MovementModel>> GetAll(string lemId); 
    Task<List<MovementModel>> GetAllNotLinked();
    Task<string> GetDefaultMovementTypeId(string requisitionTypeId);
    Task DeleteCurrent();
    /// <summary>
    /// withPictures defaults to true. DeleteCurrent takes no id and returns no bool.
    /// </summary>
    Task<bool> Delete(string id, bool withPictures = true);
    Task DeleteAllIfNoRights();
    Task UpdateMovementWithWorkPackage(string workPackageId);
}
