/*
 * Declares async access to people, worker-hours records and teams. It covers lookups by id, by
 * worker-hours id, by LEM id or work package id, and filtered person lists. It also covers saving
 * hours and updating single time fields.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Managers;

public interface IPersonManager
{
    Task<PersonModel> Get(string id);

    Task<PersonModel> GetByWorkerHoursId(string workerHoursId);
    Task<List<PersonModel>> GetAllAssignToTeam(string lemId);
    /// <summary>
    /// Takes a team id to exclude and a pattern string, and returns WorkerListItemDto items rather
    /// than PersonModel.
    /// </summary>
    Task<List<WorkerListItemDto>> GetAllExceptTeam(string excludedTeamId, string pattern);
    Task<WorkerHoursModel> GetHours(string workerHoursId);
    Task<List<WorkerHoursModel>> GetAllHours(bool localOnly = false);
    Task<List<WorkerHoursModel>> GetAllHoursByLem(string lemId);
    Task<List<WorkerHoursModel>> GetAllHoursByWorkPackage(string workPackageId);
    Task<bool> SaveHours(WorkerHoursModel model);
    Task<TeamModel> GetTeam(string teamId);
    /// <summary>
    /// Both GetTeamList overloads default notDeleted to false. A call with no arguments can only
    /// bind to the flag-only overload, because this one requires personId.
    /// </summary>
    Task<List<TeamModel>> GetTeamList(string personId, bool notDeleted = false);
    Task<List<TeamModel>> GetTeamList(bool notDeleted = false);
    Task<List<PersonModel>> GetPersonList(bool notDeleted = false);
    Task<List<PersonModel>> GetInspectorList();
    Task<List<PersonModel>> GetTeamLeaderList();
    /// <summary>
    /// TimeFrom and TimeTo take a nullable int, so null can be passed; the three time amounts below
    /// take a decimal. Each update returns a bool.
    /// </summary>
    Task<bool> UpdateTimeFrom(string workerHoursId, int? timeFrom);
    Task<bool> UpdateTimeTo(string workerHoursId, int? timeTo);
    Task<bool> UpdateStandardTime(string workerHoursId, decimal standardTime);
    Task<bool> UpdateOverTime(string workerHoursId, decimal overTime);
    Task<bool> UpdateDoubleTime(string workerHoursId, decimal doubleTime);
}
