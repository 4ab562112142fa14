using System.Transactions;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Services.Managers;
using SQLite;

namespace ZalreTia.Services.Managers;

/// <summary>
/// Manages work packages in the local SQLite database, together with their worker-hour rows,
/// movement, piecework and images. The "current" package id is kept in the memory service, not in
/// this class.
/// </summary>
public class WorkPackageManager : IWorkPackageManager
{
    private readonly IMemoryService _memoryService;
    private readonly ILoggerManager _loggerManager;

    private readonly IRepositorySet _repositorySet;
    private readonly IQueryDb _queryDb;
    private readonly IUserManager _userManager;
    private readonly IImageStorageService _imageStorageService;
    private readonly ISQLiteDbTransation _transation;
    private readonly IMovementDataService _movementDataService;
    private readonly IPieceworkDataService _pieceworkDataService;

    public WorkPackageManager(
        IMemoryService memoryService,
        ILoggerManager loggerManager,
        ISQLiteDbTransation transation,
        IQueryDb iQueryDb,
        IUserManager userManager,
        IRepositorySet repositorySet,
        IImageStorageService imageStorageService,
        IMovementDataService movementDataService,
        IPieceworkDataService pieceworkDataService
        )
    {
        _memoryService = memoryService;
        _loggerManager = loggerManager;
        _repositorySet = repositorySet;
        _queryDb = iQueryDb;
        _userManager = userManager;
        _imageStorageService = imageStorageService;
        _transation = transation;
        _movementDataService = movementDataService;
        _pieceworkDataService = pieceworkDataService;
    }

    /// <summary>
    /// Reads the shared memory service each time, so a change made through SetCurrentId or
    /// elsewhere is seen at once.
    /// </summary>
    public string CurrentId => _memoryService.CurrentWorkPackageId;

    public void SetCurrentId(string value, [System.Runtime.CompilerServices.CallerMemberName] string methodName = "", [System.Runtime.CompilerServices.CallerFilePath] string className = "")
    {
        _loggerManager.Info($"Current lem id value: {value}", methodName, className);
        _memoryService.SetCurrentWorkPackageId(value);
    }

    /// <summary>
    /// Gets the current WorkPackage
    /// </summary>
    /// <returns>A WorkPackage object containing all information about the current WorkPackage, or null if it cannot be found</returns>
    public async Task<WorkPackageModel?> GetCurrent()
    {
        _loggerManager.Start();

        // A missing current id gives null without touching the database.
        // GetWorkTypeFromCurrentWorkPackage throws in the same case instead.
        if (string.IsNullOrEmpty(CurrentId))
        {
            _loggerManager.End("7125774");
            return null;
        }

        var current = await _repositorySet.WorkPackageRepository.GetAsync(CurrentId);

        _loggerManager.End("3151294");
        return current;
    }

    /// <summary>
    /// Gets a workPackage by a Id.
    /// </summary>
    /// <param name="id">WorkpackageId</param>
    /// <returns>A workpackage object containing all information, or null if a workpackage can not be found</returns>
    /// <exception cref="ArgumentException">Thown when the Id is null or empty</exception>
    public async Task<WorkPackageModel?> Get(string id)
    {
        _loggerManager.Start();
        if (string.IsNullOrEmpty(id))
        {
            throw new ArgumentException("WorkPackage id is null or empty");
        }

        var workPackage = await _repositorySet.WorkPackageRepository.GetAsync(id);

        _loggerManager.End("5701260");
        return workPackage;
    }

    /// <summary>
    /// Gets all WorkPackages for a specific LocationEntryModel.
    /// </summary>
    /// <param name="lemId">LocationEntryId</param>
    /// <returns>The list of WorkPackages</returns>
    /// <exception cref="ArgumentException">Thrown when the LocationEntryId to search for is null or empty</exception>
    public async Task<List<WorkPackageModel>> GetAll(string lemId)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(lemId))
        {
            throw new ArgumentException("lemId is null or empty");
        }

        var workPackages = await _repositorySet.WorkPackageRepository.GetWorkPackages(lemId);

        _loggerManager.End("4852774");
        return workPackages;
    }

    public async Task<List<WorkPackageModel>> GetAll(bool localOnly = false)
    {
        _loggerManager.Start();

        // Scoped to the signed-in user's PersonId, so CurrentUser must be set before this is
        // called.
        var workPackages = await _queryDb.GetWorkPackages(_userManager.CurrentUser.PersonId, localOnly);

        _loggerManager.End("6285497");
        return workPackages;
    }

    /// <summary>
    /// Save or update the workpackage, workpackage workers and scaffold records in the local database
    /// </summary>
    /// <param name="workPackageModel">Workpackage to be saved/updated in the local database</param>
    /// <param name="scaffoldModel">Scaffold to be saved/updated in the local database</param>
    /// <param name="isNewAddWorkersAutomatically">defines to implement a new business logic when workers are automatically added to the new Workpackage or a previous implementation</param>
    /// <exception cref="ArgumentException">threw when workPackageModel is null</exception>
    /// <exception cref="TransactionException">threw when the database transation fails</exception>

    public async Task Save(WorkPackageModel workPackageModel, ScaffoldModel? scaffoldModel, bool isNewAddWorkersAutomatically)
    {
        _loggerManager.Start();
        if (workPackageModel == null)
        {
            throw new ArgumentException("workPackageModel is null");
        }

        // The flag picks the path. Only the "with workers" path adds the team's workers, and it
        // always inserts. The other path decides between update and insert by checking whether the
        // Id already exists.
        if (isNewAddWorkersAutomatically)
        {
            await SaveWorkpackageWithWorkers(workPackageModel, scaffoldModel);
        }
        else
        {
            await SaveWorkpackageWithoutWorkers(workPackageModel, scaffoldModel);
        }

        // Runs after the save because a new package only gets its Id inside the save methods. The
        // new Id then becomes the current package.
        SetCurrentId(workPackageModel.Id);

        _loggerManager.End("3442566");
    }

    /// <summary>
    /// Save the workpackage record with workers additions in the local database
    /// </summary>
    /// <param name="workPackageModel">Workpackage to be saved in the local database</param>
    /// <param name="scaffoldModel">Scaffold to be save in the local database</param>
    private async Task SaveWorkpackageWithWorkers(WorkPackageModel workPackageModel, ScaffoldModel? scaffoldModel)
    {
        _loggerManager.Start();

        // Read before the transaction starts, so the team is taken as it stands at this moment. It
        // is keyed on the current LEM id, so that id must already be set.
        var workerList = await _queryDb.GetAllWorkersAssignToTeam(_memoryService.CurrentLemId!);

        // Fetched outside the transaction so that its DefaultRegularHours can be copied into each
        // worker row below.
        var workType = await GetWorkType(workPackageModel.WorkTypeId);

        await _transation.Run(connection =>
        {
            // The package is always tied to the current LEM, and any LemId already on the model is
            // overwritten.
            workPackageModel.LemId = _memoryService.CurrentLemId;

            // Create a new ID for record if it's new
            if (string.IsNullOrEmpty(workPackageModel.Id))
            {
                workPackageModel.Id = workPackageModel.CreateNewId();
            }

            // This path always inserts and never updates, so it is meant only for packages not yet
            // in the database.
            connection.Insert(workPackageModel);

            // attach the workers to the current workpackage
            workerList.ForEach(x =>
            {
                // Every team worker starts with the work type's default regular hours and zero
                // overtime and double time. For example, with 3 workers and a default of 8, three
                // rows of 8 standard hours each are written.
                var hours = new WorkerHoursModel
                {
                    DoubleTime = 0,
                    Overtime = 0,
                    StandardHours = workType!.DefaultRegularHours,
                    WorkPackageId = workPackageModel.Id,
                    PersonId = x.Id
                };

                // Generate new Id
                hours.Id = hours.CreateNewId();

                connection.Insert(hours);
            });

            //update scaffold
            if (scaffoldModel is not null)
            {
                // Skipped when no scaffold is given, so a save without a scaffold still succeeds.
                connection.Update(scaffoldModel);
            }
        });

        _loggerManager.End("4312397");
    }

    /// <summary>
    /// Save or update the workpackage record without workers additions in the local database
    /// </summary>
    /// <param name="workPackageModel">Workpackage to be saved/updated in the local database</param>
    /// <param name="scaffoldModel">Scaffold to be saved/updated in the local database</param>

    private async Task SaveWorkpackageWithoutWorkers(WorkPackageModel workPackageModel, ScaffoldModel? scaffoldModel)
    {
        _loggerManager.Start();

        // check if it's new
        if (await _repositorySet.WorkPackageRepository.ExistsAsync(workPackageModel.Id))
        {
            await _transation.Run(connection =>
            {
                //update workpackage
                connection.Update(workPackageModel);

                //update scaffold
                connection.Update(scaffoldModel);
            });
        }
        else
        {
            // Set before the transaction runs. The update branch above leaves LemId as it is.
            workPackageModel.LemId = _memoryService.CurrentLemId;

            await _transation.Run(connection =>
            {
                // Create a new ID for record if it's new
                if (string.IsNullOrEmpty(workPackageModel.Id))
                {
                    workPackageModel.Id = workPackageModel.CreateNewId();
                }

                //save workpackage
                connection.Insert(workPackageModel);

                //update scaffold
                connection.Update(scaffoldModel);
            });
        }
        _loggerManager.End("4862583");
    }

    /// <summary>
    /// Deletes a WorkPackage from the local SQLite database.
    /// </summary>
    /// <param name="workPackageId">WorkPackageId</param>
    /// <param name="withPictures">Flag to determine if associated images should be removed when deleteing</param>
    /// <returns>True if deleted or false if there is a problem with the Id, problem deleting, or no WorkPackage can be found</returns>
    /// <exception cref="ArgumentException">threw when a workPackage Id is null or empty</exception>
    public async Task<bool> Delete(string workPackageId, bool withPictures = true)
    {
        _loggerManager.Start();
        if (string.IsNullOrEmpty(workPackageId))
        {
            throw new ArgumentException("workPackageId is null or empty");
        }

        // Starts true and is ANDed with each step, so one failed step makes the result false. The
        // remaining steps still run after a failure.
        var success = true;

        var wp = await _repositorySet.WorkPackageRepository.GetAsync(workPackageId);

        if (wp != null)
        {
            // Dependent records are removed before and around the package row itself. Movement,
            // worker hours and piecework are all looked up by the package id.
            var movement = await _movementDataService.GetByWorkpackageId(workPackageId);

            if (movement != null)
            {
                success &= await _movementDataService.Delete(movement.Id);
            }

            //WorkPackage workers
            var workerHourEntries = await _repositorySet.WorkerHoursRepository.GetAllAsync(w => w.WorkPackageId == wp.Id);

            // Each worker-hours row is deleted in its own call, not inside one transaction. A
            // failure partway through leaves the earlier deletions in place.
            foreach (var whe in workerHourEntries)
            {
                success &= await _repositorySet.WorkerHoursRepository.DeleteAsync(whe.Id);
            }

            success &= await _repositorySet.WorkPackageRepository.DeleteAsync(wp.Id);

            // Pieceworks
            success &= await _pieceworkDataService.DeletePieceworkWorkPackageByWorkPackageId(wp.Id);

            if (withPictures)
            {
                // Images are removed whenever the flag is set, whether or not the database deletes
                // above succeeded.
                _imageStorageService.DeleteImages(ImageType.WorkPackageImage, workPackageId);
            }
        }
        _loggerManager.End("6576859");
        return success;
    }

    /// <summary>
    /// Deletes locally all workpackages attached with the Id.
    /// </summary>
    /// <param name="lemId">LocationEntryId</param>
    /// <returns>True if succeeds or false if fails</returns>
    /// <exception cref="ArgumentException">threw when a lemId is null or empty</exception>
    public async Task<bool> DeleteAllForLem(string lemId, bool withPictures = true)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(lemId))
        {
            throw new ArgumentException("lemId is null or empty");
        }

        var success = true;

        // Each package goes through Delete, so its movement, worker hours, piecework and images
        // are removed as well.
        var workPackages = await _repositorySet.WorkPackageRepository.GetWorkPackages(lemId);

        //workepackages
        foreach (var wp in workPackages)
        {
            // The loop does not stop on a failure. The combined result is false if any package
            // failed.
            success &= await Delete(wp.Id, withPictures);
        }
        _loggerManager.End("9779329");
        return success;
    }

    /// <summary>
    /// Gets a WorkType based on what Id is passed in
    /// </summary>
    /// <param name="id">WorkTypeId</param>
    /// <returns>A WorkType Object or null if there is no WorkType</returns>
    public async Task<WorkTypeModel?> GetWorkType(string id)
    {
        _loggerManager.Start();

        var workType = await _repositorySet.WorkTypeRepository.GetAsync(id);

        _loggerManager.End("7357420");
        return workType;
    }

    /// <summary>
    /// Gets the WorkType of the current WorkPackage
    /// </summary>
    /// <returns>A WorkType</returns>
    public async Task<WorkTypeModel?> GetWorkTypeFromCurrentWorkPackage()
    {
        _loggerManager.Start();

        // Unlike GetCurrent, a missing current id is treated as an error here.
        if (string.IsNullOrEmpty(CurrentId))
        {
            throw new ArgumentException("CurrentId is null or empty");
        }

        WorkTypeModel? result = null;

        var workPackage = await _repositorySet.WorkPackageRepository.GetAsync(CurrentId);

        if (workPackage != null)
        {
            result = await _repositorySet.WorkTypeRepository.GetAsync(workPackage.WorkTypeId);
        }

        _loggerManager.End("8179201");
        return result;
    }

    /// <summary>
    /// Gets all WorkTypes from the database
    /// </summary>
    /// <returns>List of WorkTypes</returns>
    public async Task<List<WorkTypeModel>> GetWorkTypeList(bool notDeleted = false)
    {
        _loggerManager.Start();

        // With notDeleted set, only work types that are both not deleted and active are returned.
        // Otherwise every row is returned.
        var workTypeList = notDeleted
        ? await _repositorySet.WorkTypeRepository.GetAllAsync(x => !x.IsDeleted && x.IsActive)
        : await _repositorySet.WorkTypeRepository.GetAllAsync();

        _loggerManager.End("6781785");
        return workTypeList;
    }

    /// <summary>
    /// Gets a list of WorkPackageListItemDto
    /// </summary>
    /// <param name="lemId">LocationEntryId</param>
    /// <returns>List of WorkPackageListItemDtos or empty if none found</returns>
    /// <exception cref="ArgumentException">Thrown when LocationEntryId is null or empty</exception>
    public async Task<List<WorkPackageListItemDto>> GetListItemDtoList(string lemId)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(lemId))
        {
            throw new ArgumentException("lemId is null or empty");
        }

        var list = await _queryDb.GetWorkPackageListItemDto(lemId);

        _loggerManager.End("9103722");
        return list;
    }

    /// <summary>
    /// Calculates the minimum possible completion for the work package
    /// </summary>
    /// <param name="workPackageId">work package id</param>
    /// <param name="scaffoldId">scaffold id</param>
    /// <param name="requisitionId">requisition id</param>
    /// <param name="lemDate">lem date</param>
    public async Task<int> GetMinPossibleCompletion(string workPackageId, string scaffoldId, string requisitionId, string lemDate)
    {
        _loggerManager.Start();

        // DateTime.Parse uses the current culture and throws FormatException for a string it
        // cannot parse.
        var min = await _queryDb.GetMinPossibleWorkPackagesCompletion(workPackageId, scaffoldId, requisitionId, DateTime.Parse(lemDate));

        _loggerManager.End("9103782");
        return min;
    }

    /// <summary>
    /// Calculates the maximum possible completion for the work package
    /// </summary>
    /// <param name="workPackageId">work package id</param>
    /// <param name="scaffoldId">scaffold id</param>
    /// <param name="requisitionId">requisition id</param>
    /// <param name="lemDate">lem date</param>
    public async Task<int> GetMaxPossibleCompletion(string workPackageId, string scaffoldId, string requisitionId, string lemDate)
    {
        _loggerManager.Start();

        // Parsed the same way as in GetMinPossibleCompletion, so both bounds are computed for the
        // same date.
        var max = await _queryDb.GetMaxPossibleWorkPackagesCompletion(workPackageId, scaffoldId, requisitionId, DateTime.Parse(lemDate));

        _loggerManager.End("9103792");
        return max;
    }

    public async Task UpdateWorkerList(List<string> workersIdsToInsert, List<string> workersIdsToDelete)
    {
        _loggerManager.Start();

        // A snapshot of the current package's worker rows taken before the transaction. Both loops
        // below check against this list and not against rows added inside the transaction.
        var hoursList = await _repositorySet.WorkerHoursRepository.GetAllAsync(wh => wh.WorkPackageId.Equals(this.CurrentId));

        await _transation.Run(connection =>
        {
            var success = true;

            foreach (string personIdToInsert in workersIdsToInsert)
            {
                // A person who already has a row on this package is skipped, so existing hours are
                // not reset.
                var existentWorkerIsSelected = hoursList.FirstOrDefault(wh => wh.PersonId.Equals(personIdToInsert));

                if (existentWorkerIsSelected is null)
                {
                    // First throws if the current package or its work type is missing. That
                    // exception ends the transaction callback.
                    var workPackage = connection.Table<WorkPackageModel>().First(wp => wp.Id == this.CurrentId);
                    var workType = connection.Table<WorkTypeModel>().First(wt => wt.Id == workPackage.WorkTypeId);

                    var workerToInsert = new WorkerHoursModel()
                    {
                        WorkPackageId = this.CurrentId!,
                        PersonId = personIdToInsert
                    };
                    workerToInsert.Id = workerToInsert.CreateNewId();
                    // A worker added later gets the same default regular hours as workers added
                    // when the package was created.
                    workerToInsert.StandardHours = workType.DefaultRegularHours;

                    // Updates the local database
                    success &= connection.Insert(workerToInsert) == 1;
                }
            }

            foreach (string personIdToDelete in workersIdsToDelete)
            {
                // Only people found in the snapshot can be deleted. Ids with no row are ignored.
                var workerToDelete = hoursList.FirstOrDefault(wh => wh.PersonId.Equals(personIdToDelete));

                if (workerToDelete is not null)
                {
                    success &= connection.Delete(workerToDelete) == 1;
                }
            }

            // Failures are collected across both loops and then raised once. The
            // TransactionException propagates out of Run to the caller.
            if (!success)
            {
                throw new TransactionException("Transaction operation failed");
            }
        });
        _loggerManager.End("0060243");
    }

    public async Task MarkAllWorkPackageAsNotOverwritten(string lemId)
    {
        _loggerManager.Start();

        var workPackages = await _repositorySet.WorkPackageRepository.GetWorkPackages(lemId);

        foreach (var workPackage in workPackages)
        {
            // Only packages whose flag is set are written. Each update is a separate call, not one
            // transaction.
            if (workPackage.IsOverwritten)
            {
                workPackage.IsOverwritten = false;
                await _repositorySet.WorkPackageRepository.UpdateAsync(workPackage);
            }
        }
        _loggerManager.End("6427945");
    }
}
