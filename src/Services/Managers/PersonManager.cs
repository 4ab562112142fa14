/*
 * Serves reads and edits of persons, teams and worker hours. Single records come from the
 * repository set, and filtered lists come from the query service. Each public method logs a start
 * entry, checks its id argument where it has one, fetches or updates, logs an end entry tagged
 * with a literal, and returns. A failed argument check throws ArgumentException after the start
 * entry but before the end entry, so no end line is written for that call. Worker-hours lists
 * depend on the last logged-in user and a retention date. The single-field update methods load a
 * record, change one value and save it back, and return false when the record does not exist.
 */
using System.Linq.Expressions;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.Managers;

public class PersonManager : IPersonManager
{
    private readonly IDataRetentionHelper _dataRetention;
    private readonly IAppSettingsHelper _appSettingsHelper;
    private readonly ILoggerManager _loggerManager;
    private readonly IRepositorySet _repositorySet;
    private readonly IQueryDb _queryDb;
    private readonly IUserManager _userManager;

    public PersonManager(ILoggerManager loggerManager, IQueryDb iQueryDb, IUserManager userManager, IRepositorySet repositorySet,
        IAppSettingsHelper appSettingsHelper, IDataRetentionHelper dataRetention)
    {
        _loggerManager = loggerManager;
        _repositorySet = repositorySet;
        _queryDb = iQueryDb;
        _userManager = userManager;
        _appSettingsHelper = appSettingsHelper;
        _dataRetention = dataRetention;
    }

    public async Task<PersonModel> Get(string id)
    {
        _loggerManager.Start();

        // An empty id is rejected before the repository is touched. For an unknown id, whatever
        // the repository returns is passed through unchanged.
        if (string.IsNullOrEmpty(id)) throw new ArgumentException("personId is null or empty");

        var response = await _repositorySet.PersonRepository.GetAsync(id);

        // The literal passed to End only tags the closing log line.
        _loggerManager.End("7814427");

        return response;
    }

    public async Task<PersonModel> GetByWorkerHoursId(string workerHoursId)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(workerHoursId)) throw new ArgumentException("workerHoursId is null or empty");

        var workerHours = await _repositorySet.WorkerHoursRepository.GetAsync(workerHoursId);

        // An unknown id gives no worker-hours record, and then no person is returned.
        var response = workerHours == null ? null : await _repositorySet.PersonRepository.GetAsync(workerHours.PersonId);

        _loggerManager.End("1121182");

        return response;
    }

    public async Task<List<PersonModel>> GetAllAssignToTeam(string lemId)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(lemId)) throw new ArgumentException("lemId is null or empty");

        var response = await _queryDb.GetAllWorkersAssignToTeam(lemId);

        _loggerManager.End("9632206");

        return response;
    }

    public async Task<List<WorkerListItemDto>> GetAllExceptTeam(string excludedTeamId, string pattern)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(excludedTeamId)) throw new ArgumentException("excludedTeamId is null or empty");

        // pattern is not checked and goes to the query as given, including null or empty.
        var response = await _queryDb.GetWorkerOutsideTeamQuery(excludedTeamId, pattern);

        _loggerManager.End("1412065");

        return response;
    }

    public async Task<WorkerHoursModel> GetHours(string workerHoursId)
    {
        _loggerManager.Start();

        // Unlike the update methods, this has no id check, so the id goes to the repository as
        // given.
        var result = await _repositorySet.WorkerHoursRepository.GetAsync(workerHoursId);

        _loggerManager.End("9642555");

        return result;
    }

    public async Task<List<WorkerHoursModel>> GetAllHours(bool localOnly = false)
    {
        _loggerManager.Start();

        // The retention date is fetched first and passed to the query together with the last
        // logged-in user id. The null final argument is the lem filter that GetAllHoursByLem fills
        // in.
        var dataRetentionDate = await _dataRetention.GetDataRetentionDate();
        var workerHoursList = await _queryDb.GetWorkerHoursList(_userManager.LastLoggedInUserId, localOnly, dataRetentionDate, null);

        _loggerManager.End("8068812");

        return workerHoursList;
    }

    public async Task<List<WorkerHoursModel>> GetAllHoursByLem(string lemId)
    {
        _loggerManager.Start();

        var dataRetentionDate = await _dataRetention.GetDataRetentionDate();
        // This is the same query as GetAllHours, but localOnly is always false and lemId is passed
        // without a null or empty check.
        var workerHoursList = await _queryDb.GetWorkerHoursList(_userManager.LastLoggedInUserId, false, dataRetentionDate, lemId);

        _loggerManager.End("8068812");

        return workerHoursList;
    }

    public async Task<List<WorkerHoursModel>> GetAllHoursByWorkPackage(string workPackageId)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(workPackageId)) throw new ArgumentException("workPackageId is null or empty");

        // string.Equals(string) compares ordinally, so only an exact, case-sensitive WorkPackageId
        // matches.
        var result = await _repositorySet.WorkerHoursRepository.GetAllAsync(wh => wh.WorkPackageId.Equals(workPackageId));

        _loggerManager.End("8886875");

        return result;
    }

    public async Task<bool> SaveHours(WorkerHoursModel workerHours)
    {
        _loggerManager.Start();

        // Writes the model as given with no lookup first. The result is whatever UpdateAsync
        // reports.
        var result = await _repositorySet.WorkerHoursRepository.UpdateAsync(workerHours);

        _loggerManager.End("5302845");

        return result;
    }

    public async Task<bool> UpdateStandardTime(string workerHoursId, decimal standardTime)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(workerHoursId)) throw new ArgumentException("workerHoursId is null or empty");

        // Starts as false so an unknown id returns false without any write. Otherwise the result
        // is the repository's update result.
        var result = false;
        var workerHours = await _repositorySet.WorkerHoursRepository.GetAsync(workerHoursId);

        if (workerHours != null)
        {
            // Only StandardHours changes on the loaded record. All other fields are saved back
            // with the values just read.
            workerHours.StandardHours = standardTime;
            result = await _repositorySet.WorkerHoursRepository.UpdateAsync(workerHours);
        }

        _loggerManager.End("9874644");

        return result;
    }

    public async Task<bool> UpdateOverTime(string workerHoursId, decimal overTime)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(workerHoursId)) throw new ArgumentException("workerHoursId is null or empty");

        var result = false;
        var workerHours = await _repositorySet.WorkerHoursRepository.GetAsync(workerHoursId);

        if (workerHours != null)
        {
            // Same load-change-save as UpdateStandardTime, touching only Overtime.
            workerHours.Overtime = overTime;
            result = await _repositorySet.WorkerHoursRepository.UpdateAsync(workerHours);
        }

        _loggerManager.End("9874645");

        return result;
    }

    public async Task<bool> UpdateDoubleTime(string workerHoursId, decimal doubleTime)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(workerHoursId)) throw new ArgumentException("workerHoursId is null or empty");

        var result = false;
        var workerHours = await _repositorySet.WorkerHoursRepository.GetAsync(workerHoursId);

        if (workerHours != null)
        {
            // Same load-change-save as UpdateStandardTime, touching only DoubleTime.
            workerHours.DoubleTime = doubleTime;
            result = await _repositorySet.WorkerHoursRepository.UpdateAsync(workerHours);
        }

        _loggerManager.End("9874646");

        return result;
    }

    public async Task<bool> UpdateTimeFrom(string workerHoursId, int? timeFrom)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(workerHoursId)) throw new ArgumentException("workerHoursId is null or empty");

        var result = false;
        var workerHours = await _repositorySet.WorkerHoursRepository.GetAsync(workerHoursId);

        if (workerHours != null)
        {
            // timeFrom is nullable, and a null is assigned as is before saving.
            workerHours.TimeFrom = timeFrom;
            result = await _repositorySet.WorkerHoursRepository.UpdateAsync(workerHours);
        }

        _loggerManager.End("9874647");

        return result;
    }

    public async Task<bool> UpdateTimeTo(string workerHoursId, int? timeTo)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(workerHoursId)) throw new ArgumentException("workerHoursId is null or empty");

        var result = false;
        var workerHours = await _repositorySet.WorkerHoursRepository.GetAsync(workerHoursId);

        if (workerHours != null)
        {
            // Same load-change-save as UpdateTimeFrom, touching only TimeTo.
            workerHours.TimeTo = timeTo;
            result = await _repositorySet.WorkerHoursRepository.UpdateAsync(workerHours);
        }

        _loggerManager.End("9874644");

        return result;
    }

    public async Task<TeamModel> GetTeam(string teamId)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(teamId)) throw new ArgumentException("teamId is null or empty");

        var response = await _repositorySet.TeamRepository.GetAsync(teamId);

        _loggerManager.End("3216972");

        return response;
    }

    public async Task<List<TeamModel>> GetTeamList(bool notDeleted = false)
    {
        _loggerManager.Start();

        // With notDeleted true, teams flagged IsDeleted are filtered out. The default false
        // returns every team, deleted ones included.
        var response = notDeleted ? await _repositorySet.TeamRepository.GetAllAsync(x => !x.IsDeleted) : await _repositorySet.TeamRepository.GetAllAsync();

        _loggerManager.End("4507371");

        return response;
    }

    public async Task<List<TeamModel>> GetTeamList(string personId, bool notDeleted = false)
    {
        _loggerManager.Start();

        // IsNullOrWhiteSpace also rejects an id made only of spaces, which the IsNullOrEmpty
        // checks elsewhere in this class accept.
        if (string.IsNullOrWhiteSpace(personId)) throw new ArgumentException("personId is null or empty");

        var teams = await _queryDb.GetTeamsQuery(personId, notDeleted);

        _loggerManager.End("6766549");

        // ToList builds a new List from the query result to match the return type.
        return teams.ToList();
    }

    public async Task<List<PersonModel>> GetPersonList(bool notDeleted = false)
    {
        _loggerManager.Start();

        // Same deleted-flag rule as the team list above, applied to persons.
        var response = notDeleted ? await _repositorySet.PersonRepository.GetAllAsync(x => !x.IsDeleted) : await _repositorySet.PersonRepository.GetAllAsync();

        _loggerManager.End("6434645");

        return response;
    }

    public async Task<List<PersonModel>> GetInspectorList()
    {
        _loggerManager.Start();

        // Uses the current user's person id, while the worker-hours lists use LastLoggedInUserId.
        // CurrentUser therefore has to be set when this runs.
        var response = await  _queryDb.GetInspectorList(_userManager.CurrentUser.PersonId);

        _loggerManager.End("2561198");
        return response;
    }

    public async Task<List<PersonModel>> GetTeamLeaderList()
    {
        _loggerManager.Start();

        // Loads every team and every person, deleted ones included.
        var teamModelList = await _repositorySet.TeamRepository.GetAllAsync();

        // The filter runs over persons, so a person who leads several teams still appears once.
        // For example, teams led by A, A and B with persons A, B and C give [A, B]. Each person is
        // compared against every team, so the work grows with persons times teams.
        var personModels = (await _repositorySet.PersonRepository.GetAllAsync()).Where(p => teamModelList.Any(t => t.LeaderId == p.Id)).ToList();

        _loggerManager.End("1155971");

        return personModels;
    }
}
