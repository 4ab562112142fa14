/*
 * Stores and reads inspection tasks and their criteria rows in a local SQLite store, through
 * repositories for plain reads and single-row updates and through a transaction runner for writes
 * that check row counts. A "current" inspection id lives in the shared memory service: Save sets
 * it, and GetCurrent and GetInspectionState read it when no task is passed in. GetInspectionState
 * sorts a task into an InspectionTaskState from its IsLocalOnly flag, its ScaffoldTag and its
 * criteria rows, and GetAll uses that state to drop tagged tasks. List reads are limited by the
 * data retention date, compared against PlannedInspectionDate, unless the caller turns that off.
 */
using System.Runtime.CompilerServices;
using System.Transactions;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.DataServices;

public class InspectionDataService : IInspectionDataService
{
    public InspectionDataService(ILoggerManager loggerManager,
        ISQLiteDbTransation transaction,
        IRepositorySet repositorySet,
        IMemoryService memoryService,
        IImageStorageService imageStorageService,
        IInspectionSignatureStorageService inspectionSignatureStorageService,
        IAppSettingsHelper appSettingsHelper,
        IUserManager userManager,
        IDataRetentionHelper dataRetention)
    {
        _loggerManager = loggerManager;
        _transaction = transaction;
        _repositorySet = repositorySet;
        _memoryService = memoryService;
        _imageStorageService = imageStorageService;
        _inspectionSignatureStorageService = inspectionSignatureStorageService;
        _appSettingsHelper = appSettingsHelper;
        _userManager = userManager;
        _dataRetention = dataRetention;
    }

    /// <summary>
    /// Reads and writes go straight to the memory service, so every holder of that service sees the
    /// same id; outside callers change it through SetCurrentId, which also logs the change.
    /// </summary>
    public string CurrentId
    {
        get => _memoryService.CurrentInspectionId;
        private set => _memoryService.SetCurrentInspectionId(value);
    }

    /// <summary>
    /// The caller attributes fill methodName and className with the calling member and its source
    /// file, so the log line names the code that changed the id; when Save calls this, methodName
    /// is "Save".
    /// </summary>
    public void SetCurrentId(string value, [CallerMemberName] string methodName = "",
        [CallerFilePath] string className = "")
    {
        _loggerManager.Info($"Current lem id value: {value}", methodName, className);

        _memoryService.SetCurrentInspectionId(value);
    }

    /// <summary>
    /// With no current id this returns null without querying; otherwise the repository's result
    /// comes back as is, which may also be null.
    /// </summary>
    public async Task<InspectionTaskModel?> GetCurrent()
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(CurrentId))
        {
            _loggerManager.End("0312086");
            return null;
        }

        var inspection = await _repositorySet.InspectionTaskRepository.GetAsync(CurrentId);

        _loggerManager.End("2648587");
        return inspection;
    }

    /// <summary>
    /// The criteria rows are loaded before the transaction starts, so the loop below deletes that
    /// snapshot. Each row change must report exactly one affected row: with three criteria where
    /// one delete returns 0, the flag turns false, the whole transaction is rolled back and a
    /// TransactionException is thrown.
    /// </summary>
    public async Task<bool> Delete(string id, bool withPicturesAndSignatures = true, bool removeOnlyRelatedData = false)
    {
        _loggerManager.Start();
        if (string.IsNullOrEmpty(id))
            throw new ArgumentException("inspection id is null or empty");

        var inspectionCriteriaList =
            await _repositorySet.InspectionTaskCriteriaRepository.GetAllAsync(c => c.InspectionTaskId == id);

        var transactionSuccess = true;
        await _transaction.Run(connection =>
        {
            // First needs a row with this id, so asking for an unknown id throws here instead of
            // returning false.
            var inspection = connection.Table<InspectionTaskModel>().First(x => x.Id == id);

            // Instead of removing the task, this resets it: the inspector fields, the tag and the
            // inspection date are cleared, and IsReadyToSync is set to false. As a result the
            // upload queries no longer match the task, and with no ScaffoldTag it leaves the
            // tagged states of GetInspectionState.
            if (removeOnlyRelatedData)
            {
                inspection.CommentInspector = null;
                inspection.ScaffoldTag = null;
                inspection.ActualInspectionDate = null;
                inspection.IsReadyToSync = false;
                inspection.InspectedBy = null;
                inspection.AdditionalInspectedBy = null;

                transactionSuccess &= connection.Update(inspection) == 1;
            }
            else
            {
                transactionSuccess &= connection.Delete(inspection) == 1;
            }

            // Criteria rows are deleted in both branches, so a reset task ends up with no
            // criteria.
            foreach (var criteria in inspectionCriteriaList)
            {
                transactionSuccess &= connection.Delete(criteria) == 1;
            }

            // File and signature removal is not part of the database transaction, so it runs only
            // when every row change succeeded; a rolled-back inspection keeps them.
            if (withPicturesAndSignatures && transactionSuccess)
            {
                var inspectionSignatureInfos = _inspectionSignatureStorageService.GetSignatureInfoList(inspection.Id);
                foreach (var inspectionSignatureInfo in inspectionSignatureInfos)
                {
                    _inspectionSignatureStorageService.RemoveSignature(inspectionSignatureInfo.Id,
                        inspectionSignatureInfo.InspectionSignatureType);
                }

                _imageStorageService.DeleteImages(ImageType.InspectionImage, inspection.Id);
            }

            // Rolling back before the throw means a partial set of deletes never persists.
            if (!transactionSuccess)
            {
                connection.Rollback();
                throw new TransactionException("Transaction operation failed");
            }

            connection.Commit();
        });

        _loggerManager.End("8147620");
        return transactionSuccess;
    }

    /// <summary>
    /// When localOnly is false every criteria row of the task is deleted; when it is true, only
    /// rows flagged IsLocalOnly are. A count mismatch is reported through the returned flag and is
    /// not thrown.
    /// </summary>
    public async Task<bool> DeleteCriteriaList(string inspectionTaskId, bool localOnly = false)
    {
        _loggerManager.Start();
        if (string.IsNullOrEmpty(inspectionTaskId))
            throw new ArgumentException("inspectionTaskId is null or empty");

        var inspectionCriteriaList =
            await _repositorySet.InspectionTaskCriteriaRepository.GetAllAsync(c => c.InspectionTaskId == inspectionTaskId);

        var transactionSuccess = true;
        await _transaction.Run(connection =>
        {
            foreach (var criteria in inspectionCriteriaList)
            {
                if (!localOnly || criteria.IsLocalOnly)
                {
                    transactionSuccess &= connection.Delete(criteria) == 1;
                }
            }
        });

        _loggerManager.End("3899805");
        return transactionSuccess;
    }

    /// <summary>
    /// Runs only when the user lacks inspection access. GetAll(false, false) skips the retention
    /// filter but leaves out tasks in the TaggedInspectionTask state, so those are not removed
    /// here. Each remaining task is deleted on its own, together with its pictures and signatures,
    /// in its own transaction, so a failure partway leaves the earlier deletions in place.
    /// </summary>
    public async Task DeleteAllIfNoRights()
    {
        _loggerManager.Start();

        if (!_userManager.HasInspectionAccess)
        {
            var localTasksList = await GetAll(false, false);

            foreach (var task in localTasksList)
            {
                await Delete(task.Id);
            }
        }

        _loggerManager.End("5161764");
    }

    /// <summary>
    /// An empty id throws, whereas GetCurrent answers null when no id is set.
    /// </summary>
    public async Task<InspectionTaskModel?> Get(string id)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(id))
            throw new ArgumentException("id is null");

        var inspection = await _repositorySet.InspectionTaskRepository.GetAsync(x => x.Id == id);

        _loggerManager.End("5366581");
        return inspection;
    }

    /// <summary>
    /// The repository applies the retention date and the !IsDeleted test; the IsLocalOnly test runs
    /// in memory on the loaded list, which is then counted.
    /// </summary>
    public async Task<int> LocalOnlyCount()
    {
        _loggerManager.Start();

        var filterDate = await _dataRetention.GetDataRetentionDate();

        var localInspections =
            (await _repositorySet.InspectionTaskRepository.GetAllAsyncFilteredByDataRetentionDate(filterDate,
                nameof(InspectionTaskModel.PlannedInspectionDate),
                x => !x.IsDeleted))
            .Where(x => x.IsLocalOnly)
            .ToList();

        _loggerManager.End("8988733");
        return localInspections.Count;
    }

    /// <summary>
    /// By default only tasks inside the retention window are returned. With taggedAndUploaded
    /// false, every task's state is computed, which can cost one criteria query per task, and any
    /// task in the TaggedInspectionTask state is dropped; tagged tasks whose criteria still look
    /// local are kept.
    /// </summary>
    public async Task<List<InspectionTaskModel>> GetAll(bool taggedAndUploaded = false,
        bool filteredByDataRetentionDate = true)
    {
        _loggerManager.Start();

        var inspectionTaskModelList = new List<InspectionTaskModel>();

        List<InspectionTaskModel> allInspectionTasksModelList;

        if (filteredByDataRetentionDate)
        {
            var filterDate = await _dataRetention.GetDataRetentionDate();

            allInspectionTasksModelList = await _repositorySet.InspectionTaskRepository
                .GetAllAsyncFilteredByDataRetentionDate(filterDate,
                    nameof(InspectionTaskModel.PlannedInspectionDate),
                    x => !x.IsDeleted);
        }
        else
        {
            allInspectionTasksModelList = await _repositorySet.InspectionTaskRepository
                .GetAllAsync(x =>
                    !x.IsDeleted);
        }

        if (taggedAndUploaded == false)
        {
            foreach (var inspectionTaskModel in allInspectionTasksModelList)
            {
                // Passing the model with isNew false keeps GetInspectionState from falling back to
                // the current id.
                var state = await GetInspectionState(false, inspectionTaskModel);

                if (state != InspectionTaskState.TaggedInspectionTask)
                    inspectionTaskModelList.Add(inspectionTaskModel);
            }
        }

        else //taggedAndUploaded == true
        {
            // This returns the repository's list itself, not a copy.
            inspectionTaskModelList = allInspectionTasksModelList;
        }

        _loggerManager.End("8863871");
        return inspectionTaskModelList;
    }

    /// <summary>
    /// The predicate tests only IsReadyToSync, under the same retention date and date column as
    /// GetAllToUpload, so the two agree on which tasks are pending.
    /// </summary>
    public async Task<bool> IsAnyToUpload()
    {
        _loggerManager.Start();
        var filterDate = await _dataRetention.GetDataRetentionDate();

        var result = await _repositorySet.InspectionTaskRepository
            .AnyAsyncFilteredByDataRetentionDate(filterDate,
                nameof(InspectionTaskModel.PlannedInspectionDate),
                x => x.IsReadyToSync);

        _loggerManager.End("1403396");
        return result;
    }

    public async Task<List<InspectionTaskModel>> GetAllToUpload()
    {
        _loggerManager.Start();

        var filterDate = await _dataRetention.GetDataRetentionDate();

        var result =
            await _repositorySet.InspectionTaskRepository
                .GetAllAsyncFilteredByDataRetentionDate(filterDate,
                    nameof(InspectionTaskModel.PlannedInspectionDate),
                    x => x.IsReadyToSync);

        _loggerManager.End("2748419");
        return result;
    }

    /// <summary>
    /// A task that already exists is updated through the repository with no transaction. A new task
    /// is inserted inside a transaction that requires exactly one affected row. In both cases the
    /// saved task becomes the current one.
    /// </summary>
    public async Task Save(InspectionTaskModel inspectionTaskModel)
    {
        _loggerManager.Start();

        if (inspectionTaskModel == null)
            throw new ArgumentException("inspectionTaskModel is null");

        if (await _repositorySet.InspectionTaskRepository.ExistsAsync(inspectionTaskModel.Id))
        {
            await _repositorySet.InspectionTaskRepository.UpdateAsync(inspectionTaskModel);
        }
        else
        {
            await _transaction.Run(connection =>
            {
                var transactionSuccess = true;

                // A new id is made only when the caller gave none, so ids set by the caller are
                // kept.
                if (string.IsNullOrEmpty(inspectionTaskModel.Id))
                    inspectionTaskModel.Id = inspectionTaskModel.CreateNewId();

                transactionSuccess &= connection.Insert(inspectionTaskModel) == 1;

                if (!transactionSuccess)
                {
                    connection.Rollback();
                    throw new TransactionException("Transaction operation failed");
                }

                connection.Commit();
            });
        }

        SetCurrentId(inspectionTaskModel.Id);

        _loggerManager.End("2553889");
    }

    /// <summary>
    /// Deleted defaults are filtered out and the rest are sorted by Order, ascending. Inactive
    /// entries stay in the list; GetDefaultCriteriaList skips them.
    /// </summary>
    public async Task<List<InspectionCriteriaByJobsiteModel>?> GetDefaultInspectionCriteriaForJobsite()
    {
        _loggerManager.Start();

        var result = (await _repositorySet.InspectionCriteriaByJobsiteRepository.GetAllAsync(x => !x.IsDeleted)).OrderBy(c => c.Order)
            .ToList();

        _loggerManager.End("0650966");
        return result;
    }

    /// <summary>
    /// A null task is ignored without an error, unlike in Save, which throws.
    /// </summary>
    public async Task UpdateInspectionTask(InspectionTaskModel inspectionTask)
    {
        _loggerManager.Start();

        if (inspectionTask == null)
        {
            _loggerManager.End("5521117");
            return;
        }

        await _repositorySet.InspectionTaskRepository.UpdateAsync(inspectionTask);

        _loggerManager.End("3472679");
    }

    /// <summary>
    /// This upserts by primary key inside one transaction: Find decides between Update and Insert,
    /// and either must affect exactly one row or the transaction rolls back and throws.
    /// </summary>
    public async Task SaveInspectionCriteria(InspectionTaskCriteriaModel inspectionTaskCriteria)
    {
        _loggerManager.Start();

        if (inspectionTaskCriteria == null)
            throw new ArgumentException("inspectionTaskCriteria is null");

        await _transaction.Run(connection =>
        {
            bool transactionSuccess;
            var existing = connection.Find<InspectionTaskCriteriaModel>(inspectionTaskCriteria.Id);

            if (existing != null)
            {
                transactionSuccess = connection.Update(inspectionTaskCriteria) == 1;
            }
            else
            {

                // Only rows being inserted get a generated id; an update keeps the id it was found
                // by.
                if (string.IsNullOrEmpty(inspectionTaskCriteria.Id))
                    inspectionTaskCriteria.Id = inspectionTaskCriteria.CreateNewId();

                transactionSuccess = connection.Insert(inspectionTaskCriteria) == 1;
            }

            if (!transactionSuccess)
            {
                connection.Rollback();
                throw new TransactionException("Transaction operation failed");
            }

            connection.Commit();
        });

        _loggerManager.End("5575886");
    }

    public async Task SaveInspectionCriteriaList(List<InspectionTaskCriteriaModel> inspectionTaskCriteriaList)
    {
        _loggerManager.Start();

        await _transaction.Run(connection =>
        {
            // The inserted count must equal the list size: five items with four inserted roll back
            // and throw. An empty list gives 0 == 0 and commits.
            var countEdited = connection.InsertAll(inspectionTaskCriteriaList, true);

            var transactionSuccess = countEdited == inspectionTaskCriteriaList.Count;

            if (!transactionSuccess)
            {
                connection.Rollback();
                throw new TransactionException("Transaction operation failed");
            }

            connection.Commit();
        });

        _loggerManager.End("9666465");
    }

    /// <summary>
    /// Returns every criteria row of the task, in no guaranteed order and with no null check on the
    /// task.
    /// </summary>
    public async Task<List<InspectionTaskCriteriaModel>?> GetCriteriaList(InspectionTaskModel inspection)
    {
        _loggerManager.Start();

        var criteriaList =
            await _repositorySet.InspectionTaskCriteriaRepository.GetAllAsync(c =>
                c.InspectionTaskId == inspection.Id);

        _loggerManager.End("9831605");
        return criteriaList;
    }

    /// <summary>
    /// Needs at least one row, and every row must have a non-null CriteriaState: three rows with
    /// one null state give false, and an empty list also gives false.
    /// </summary>
    public async Task<bool> IsCriteriaListFullyAnswered(InspectionTaskModel inspection)
    {
        _loggerManager.Start();

        if (inspection == null)
        {
            _loggerManager.End("1721081");
            return false;
        }

        var criteriaList =
            await _repositorySet.InspectionTaskCriteriaRepository.GetAllAsync(c =>
                c.InspectionTaskId == inspection.Id);

        var result = criteriaList.Any() && criteriaList.All(x => x.CriteriaState != null);

        _loggerManager.End("7431442");
        return result;
    }

    /// <summary>
    /// Builds new criteria rows in memory, one for each active default and none for inactive ones.
    /// Each row gets a fresh id, links to the task and to its jobsite criterion, and starts in the
    /// default's DefaultCriteriaState. Nothing is written to the database here.
    /// </summary>
    public List<InspectionTaskCriteriaModel>? GetDefaultCriteriaList(InspectionTaskModel inspection,
        List<InspectionCriteriaByJobsiteModel> defaultCriteriaList)
    {
        _loggerManager.Start();

        if (defaultCriteriaList == null)
        {
            _loggerManager.End("1884303");
            return null;
        }

        var result = new List<InspectionTaskCriteriaModel>();

        foreach (var defaultCriteria in defaultCriteriaList)
        {
            if (defaultCriteria.IsActive)
            {
                var newInspectionTaskCriteria = new InspectionTaskCriteriaModel();
                newInspectionTaskCriteria.Id = newInspectionTaskCriteria.CreateNewId();
                newInspectionTaskCriteria.InspectionTaskId = inspection.Id;
                newInspectionTaskCriteria.InspectionCriteriaByJobsiteId = defaultCriteria.Id;
                newInspectionTaskCriteria.CriteriaState = defaultCriteria.DefaultCriteriaState;
                newInspectionTaskCriteria.IsActive = true;

                result.Add(newInspectionTaskCriteria);
            }
        }

        _loggerManager.End("8510067");
        return result;
    }

    /// <summary>
    /// Gives true when the task has no criteria rows, or when any row has a null id or an id
    /// starting with "_": ids "_a" and "b" give true, ids "a" and "b" give false. A null task gives
    /// false.
    /// </summary>
    public async Task<bool> IsCriteriaListLocalOnly(InspectionTaskModel inspection)
    {
        _loggerManager.Start();

        if (inspection == null)
        {
            _loggerManager.End("9257335");
            return false;
        }

        var criteriaList =
            await _repositorySet.InspectionTaskCriteriaRepository.GetAllAsync(c =>
                c.InspectionTaskId == inspection.Id);

        if (criteriaList.Count == 0 || criteriaList.Any(c => c.Id == null || c.Id.StartsWith("_")))
        {
            _loggerManager.End("9803771");
            return true;
        }

        _loggerManager.End("3141980");
        return false;
    }

    /// <summary>
    /// An existence check on criteria rows for the task id, with no null check on the model.
    /// </summary>
    public async Task<bool> IsAnyCriteriaAssigned(InspectionTaskModel inspectionTaskModel)
    {
        _loggerManager.Start();

        var result =
            await _repositorySet.InspectionTaskCriteriaRepository.Any(c =>
                c.InspectionTaskId == inspectionTaskModel.Id);

        _loggerManager.End("2284807");
        return result;
    }

    /// <summary>
    /// The checks run in a fixed order. First IsLocalOnly; then ScaffoldTag; then the criteria
    /// checks. A local-only task with a tag is classed as tagged without its criteria being
    /// examined. A non-local, tagged task is TaggedInspectionTask only if IsCriteriaListLocalOnly
    /// is false, so with rows "a" and "b" it qualifies, but with no rows it becomes
    /// TaggedInspectionTaskWithLocalCriteria. A non-local, untagged task with any criteria row is
    /// InspectionTaskWithLocalCriteria, whatever its row ids are.
    /// </summary>
    public async Task<InspectionTaskState> GetInspectionState(bool isNew,
        InspectionTaskModel? inspectionTaskModel = null)
    {
        _loggerManager.Start();

        // With no model, isNew wins: a new task counts as local without criteria, and the current
        // id is never read. Otherwise the current task is loaded, and if none is set the state is
        // None.
        if (inspectionTaskModel == null)
        {
            if (isNew)
            {
                _loggerManager.End("8296285");
                return InspectionTaskState.LocalInspectionTaskWithoutCriteria;
            }

            inspectionTaskModel = await GetCurrent();

            if (inspectionTaskModel == null)
            {
                _loggerManager.End("7839787");
                return InspectionTaskState.None;
            }
        }

        if (inspectionTaskModel.IsLocalOnly)
        {
            if (inspectionTaskModel.ScaffoldTag != null)
            {
                _loggerManager.End("9062160");
                return InspectionTaskState.TaggedLocalInspectionTaskWithLocalCriteria;
            }

            if (await IsAnyCriteriaAssigned(inspectionTaskModel))
            {
                _loggerManager.End("8079707");
                return InspectionTaskState.LocalInspectionTaskWithCriteria;
            }

            _loggerManager.End("6041421");
            return InspectionTaskState.LocalInspectionTaskWithoutCriteria;
        }

        if (inspectionTaskModel.ScaffoldTag != null)
        {
            if (await IsCriteriaListLocalOnly(inspectionTaskModel))
            {
                _loggerManager.End("7832830");
                return InspectionTaskState.TaggedInspectionTaskWithLocalCriteria;
            }

            _loggerManager.End("1121878");
            return InspectionTaskState.TaggedInspectionTask;
        }

        if (await IsAnyCriteriaAssigned(inspectionTaskModel))
        {
            _loggerManager.End("6042643");
            return InspectionTaskState.InspectionTaskWithLocalCriteria;
        }

        _loggerManager.End("9079002");
        return InspectionTaskState.InspectionTaskWithoutCriteria;
    }

    /// <summary>
    /// Holds the current inspection id, which CurrentId, SetCurrentId and GetCurrent read and
    /// write.
    /// </summary>
    private readonly IMemoryService _memoryService;
    private readonly ILoggerManager _loggerManager;
    /// <summary>
    /// Runs the callback-based writes; those callbacks call Commit or Rollback themselves.
    /// </summary>
    private readonly ISQLiteDbTransation _transaction;
    private readonly IRepositorySet _repositorySet;
    private readonly IImageStorageService _imageStorageService;
    private readonly IInspectionSignatureStorageService _inspectionSignatureStorageService;
    private readonly IAppSettingsHelper _appSettingsHelper;
    private readonly IUserManager _userManager;
    private readonly IDataRetentionHelper _dataRetention;
}
