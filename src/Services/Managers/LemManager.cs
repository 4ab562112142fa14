/*
 * Keeps track of the LEM being edited and stores, reads and deletes LEM records for the signed-in
 * user. The current id and the new, read-only and dirty flags live in _memoryService, not in this
 * class. The last opened id is saved in app settings under a key for each user. Create and Edit
 * set both ids. GetCurrent, Save and DeleteCurrent then act on that current id. Writes that touch
 * several rows go through _transation, whose callback gets a SQLite connection and must commit or
 * roll back itself. GetLocalLemsData gathers local LEMs and the movements, piecework and worker
 * hours that belong to them into one SyncDto.
 */
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using System.Runtime.CompilerServices;
using ZalreTia.CommonNoninjectables.Classes;
using System.Transactions;

namespace ZalreTia.Services.Managers;


public class LemManager : ILemManager
{
    private readonly IQueryDb _queryDb;
    private readonly IMemoryService _memoryService;
    private readonly ILoggerManager _loggerManager;
    private readonly IRepositorySet _repositorySet;
    private readonly IUserManager _userManager;
    /// <summary>
    /// Backs LastLemId and ResetLast, which read, write and clear the per-user last-LEM setting.
    /// </summary>
    private readonly IAppSettingsHelper _appSettings;
    private readonly IConstService _consts;
    private readonly IMovementDataService _movementDataService;
    /// <summary>
    /// Used by SaveAndUpdateMovementDates and Delete. Inside the callback, writes go straight to
    /// the connection, so the callback ends by calling Commit, or Rollback and then throwing.
    /// </summary>
    private readonly ISQLiteDbTransation _transation;
    private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
    private readonly IAppSettingsHelper _appSettingsHelper;
    private readonly IWorkPackageManager _workPackageManager;
    private readonly IPieceworkDataService _pieceworkDataService;
    private readonly ILemSignatureStorageService _lemSignatureStorageService;
    private readonly IDataRetentionHelper _dataRetention;

    //ctor
    public LemManager(
        IMemoryService memoryService
        , IRepositorySet repositorySet
        , ILoggerManager loggerManager
        , IQueryDb iQueryDb
        , IUserManager userManager
        , IAppSettingsHelper appSettings
        , IConstService consts
        , IMovementDataService movementDataService
        , ISQLiteDbTransation transation
        , IArticlesOfMovementDataService articlesOfMovementDataService
        , IAppSettingsHelper appSettingsHelper
        , IWorkPackageManager workPackageManager
        , IPieceworkDataService pieceworkDataService
        , ILemSignatureStorageService lemSignatureStorageService
        , IDataRetentionHelper dataRetention)
    {
        _memoryService = memoryService;
        _repositorySet = repositorySet;
        _loggerManager = loggerManager;
        _queryDb = iQueryDb;
        _userManager = userManager;
        _appSettings = appSettings;
        _consts = consts;
        _movementDataService = movementDataService;
        _transation = transation;
        _articlesOfMovementDataService = articlesOfMovementDataService;
        _appSettingsHelper = appSettingsHelper;
        _workPackageManager = workPackageManager;
        _pieceworkDataService = pieceworkDataService;
        _lemSignatureStorageService = lemSignatureStorageService;
        _dataRetention = dataRetention;
    }

    //methods
    //public
    #region IMemoryService LEM

    public string CurrentLemId => _memoryService.CurrentLemId;

    public bool IsNewLem
    {
        get => _memoryService.IsNewMode;
        set => _memoryService.IsNewMode = value;
    }

    public bool IsLemReadOnly
    {
        get => _memoryService.IsLemReadOnlyMode;
        set => _memoryService.IsLemReadOnlyMode = value;
    }
    
    public bool IsLemDirty
    {
        get => _memoryService.IsLemDirty;
        set => _memoryService.IsLemDirty = value;
    }

    /// <summary>
    /// True only when there is a current id and it starts with '_'. For example "_a1" gives true,
    /// while "a1" and null give false.
    /// </summary>
    public bool IsLocalOnly => _memoryService.CurrentLemId != null && _memoryService.CurrentLemId.StartsWith('_');

    public string LastLemId
    {
        // An unset value reads as "", and the setter stores null as "", so LastExists treats both
        // as having no last LEM. The key is LAST_LEM_ID + "_" + the current user's Id, so user 7
        // gets "<LAST_LEM_ID>_7". With no current user the key ends in "_", and every such case
        // shares that one key.
        get => _appSettings.GetAppSettingOrDefault(_lastLemSettingName, "");
        set => _appSettings.SaveAppSetting(_lastLemSettingName, value ?? "");
    }

    /// <summary>
    /// We retrieve this setting name using the hard coded last lem id key and add the current user id for faster lookup
    /// </summary>
    private string _lastLemSettingName => _consts.AppSettings.LAST_LEM_ID + "_" + _userManager.CurrentUser?.Id;

    /// <summary>
    /// The caller attributes are passed on to the logger, so the log names the method that changed
    /// the id rather than SetCurrentId.
    /// </summary>
    public void SetCurrentId(string value, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        _loggerManager.Info($"Current lem id value: {value}", methodName, className);
        _memoryService.SetCurrentLemId(value);
    }

    #endregion //IMemoryService

    #region LEM
    // Add, Create, Edit, Get, Save, Delete

    /// <summary>
    /// Creates Lem with auto-generated Id and
    /// Sets currently edited to the created Lem
    /// </summary>
    public async Task Create(string teamId)
    {
        _loggerManager.Start();

        // Rejects a missing team id before any id is generated or row inserted.
        if (string.IsNullOrEmpty(teamId))
        {
            throw new ArgumentNullException(nameof(teamId));
        }

        var lemModel = new LemModel();
        // The model generates its own id, so the caller never supplies one.
        lemModel.Id = lemModel.CreateNewId();
        lemModel.TeamId = teamId;

        var lemCreated = await _repositorySet.LemRepository.InsertAsync(lemModel);

        // Current and last ids move only if the insert reports success. On failure the previous
        // current LEM stays selected and the caller is not told.
        if (lemCreated)
        {
            SetCurrentId(lemModel.Id);
            LastLemId = lemModel.Id;
        }

        _loggerManager.End();
    }

    public async Task<LemModel?> GetCurrent()
    {
        _loggerManager.Start();

        // With no current LEM this returns null without querying the repository.
        if (string.IsNullOrEmpty(CurrentLemId))
        {
            _loggerManager.End();
            return null;
        }

        var lem = await _repositorySet.LemRepository.GetAsync(CurrentLemId);

        _loggerManager.End();
        return lem;
    }

    public async Task<LemModel?> Get(string id)
    {
        _loggerManager.Start();

        if (string.IsNullOrEmpty(id))
        {
            _loggerManager.End();
            return null;
        }

        var lem = await _repositorySet.LemRepository.GetAsync(id);

        _loggerManager.End();
        return lem;
    }

    public async Task<List<LemListItemDto>> GetListItemDtoList(bool showUploaded)
    {
        _loggerManager.Start();
        var dataRetentionDate = await _dataRetention.GetDataRetentionDate();
        // A current user must be set because its PersonId is read directly. The retention date is
        // turned into SQLite's date text format for the query.
        var lemList = await _queryDb.Query<LemListItemDto>(_userManager.CurrentUser.PersonId, dataRetentionDate.ToSqLiteDateFormat());

        // Filter
        if (!showUploaded)
        {
            // When uploaded items are hidden, only rows whose DTO reports IsLocalOnly are kept.
            lemList = lemList.Where(x => x.IsLocalOnly).ToList();
        }

        _loggerManager.End();
        return lemList;
    }

    public async Task<int> Count(bool localOnly = false, bool filteredByDataRetentionDate = true)
    {
        _loggerManager.Start();
        // Loads the whole filtered list and counts it, so the count always matches what GetAll
        // returns for the same arguments.
        var list = await GetAll(localOnly, filteredByDataRetentionDate);
        _loggerManager.End();
        return list.Count;
    }

    public async Task<List<LemModel>> GetAll(bool localOnly = false, bool filteredByDataRetentionDate = true)
    {
        _loggerManager.Start();
        List<LemModel> lemList;
        if (filteredByDataRetentionDate)
        {
            var dataRetentionDate = await _dataRetention.GetDataRetentionDate();
            // Filters by LastLoggedInUserId, unlike the list DTO query, which uses
            // CurrentUser.PersonId.
            lemList = await _queryDb.GetLems(_userManager.LastLoggedInUserId, localOnly, dataRetentionDate);
        }
        else
        {
            // Passes null where the retention date would go.
            lemList = await _queryDb.GetLems(_userManager.LastLoggedInUserId, localOnly, null);
        }

        _loggerManager.End();
        return lemList;
    }

    /// <summary>
    /// Sets currently edited to the Lem with supplied Id 
    /// </summary>
    /// <param name="id">Lem Id we are editing now</param>
    public void Edit(string id)
    {
        _loggerManager.Start();

        // An empty id is ignored, and the current LEM and flags stay as they were.
        if (string.IsNullOrEmpty(id))
        {
            _loggerManager.End();
            return;
        }

        SetCurrentId(id);
        // Editing an existing LEM clears new mode and also makes it the last opened LEM for this
        // user.
        IsNewLem = false;
        LastLemId = id;

        _loggerManager.End();
    }

    /// <summary>
    /// Updates existing Lem or Inserts new one
    /// It is assumed that this Lem already has an Id (auto generated upon creation/create or supplied smh) 
    /// </summary>
    public async Task<bool> Save(LemModel lemModel)
    {
        _loggerManager.Start();

        // A null model or one without a TeamId returns false without writing anything.
        if (lemModel?.TeamId == null)
        {
            _loggerManager.End();
            return false;
        }

        var result = await _repositorySet.LemRepository.UpdateAsync(lemModel);

        _loggerManager.End();
        return result;
    }

    public async Task SaveAndUpdateMovementDates(LemModel lem)
    {
        _loggerManager.Start();
        // Movements are read before the transaction starts, so the loop below works on this
        // snapshot.
        var movementModels = await _movementDataService.GetAll(lem.Id);

        //begin transaction
        await _transation.Run(connection =>
        {
            // Starts true, and each Write ANDs in whether Update changed exactly one row. If the
            // LEM update returns 1 but one movement update returns 0, the flag ends false,
            // everything is rolled back and an exception is thrown.
            bool transactionSuccess = true;
            Write(connection, lem);
            foreach (var movementModel in movementModels)
            {
                // Only movements whose date differs are rewritten. Their in-memory objects are
                // changed before the write.
                if (lem.Date != movementModel.Date)
                {
                    movementModel.Date = lem.Date;
                    Write(connection, movementModel);
                }
            }

            if (!transactionSuccess)
            {
                connection.Rollback();
                throw new TransactionException("Transaction operation failed");
            }
            connection.Commit();

            // Local function that captures transactionSuccess, so every update in the callback
            // adds to the same flag.
            void Write(SQLite.SQLiteConnection connection, object model)
            {
                transactionSuccess &= connection.Update(model) == 1;
            }
        });
        _loggerManager.End();
    }

    /// <summary>
    /// Deletes currently edited Lem,
    /// Sets currently edited Lem to "None"
    /// </summary>
    public async Task DeleteCurrent()
    {
        _loggerManager.Start();

        // The result of Delete is not checked, so the current id is cleared even when Delete
        // returns false. If Delete throws, the id is not cleared.
        await Delete(CurrentLemId);
        SetCurrentId(null!);

        _loggerManager.End();
    }

    public async Task DeleteAllIfNoRights()
    {
        _loggerManager.Start();
        // Only users without LEM access lose their data. Otherwise nothing is deleted.
        if (!_userManager.HasLemAccess)
        {
            // Asks for local-only LEMs with the retention filter turned off, so local LEMs older
            // than the retention date are deleted too.
            var lemList = await GetAll(true, false); 
            // Cant justify including delayed data here as we delete all when there is no rights, so unsent data should not exist anyways
            
            foreach (var lem in lemList)
            {
                // Each LEM's work packages are deleted before the LEM itself, and each call runs
                // on its own rather than in one shared transaction.
                await _workPackageManager.DeleteAllForLem(lem.Id, true);
                await Delete(lem.Id);
            }
        }

        _loggerManager.End();
    }
    /// <summary>
    /// Deletes Lem with specified Id
    /// </summary>
    /// <param name="id">Lem Id we are deleting</param>
    /// <param name="withPicturesAndSignatures">do we want to delete all related Images and Signatures too? Default:true otherwise depends how we use it</param>
    public async Task<bool> Delete(string id, bool withPicturesAndSignatures = true)
    {
        _loggerManager.Start();

        // An empty id returns false without opening a transaction.
        if (string.IsNullOrEmpty(id))
        {
            _loggerManager.End();
            return false;
        }

        var transactionSuccess = true;

        await _transation.Run(connection =>
        {
            // First throws when no row has this id, so a missing LEM comes out as an exception,
            // not as a false result.
            var lem = connection.Table<LemModel>().First(x => x.Id == id);
            transactionSuccess &= connection.Delete(lem) == 1;

            if (withPicturesAndSignatures)
            {
                // Signatures are found by LEM id and removed by their own id and type through the
                // storage service, not through the connection. This happens after the row delete
                // is issued and before the commit.
                var otData = _lemSignatureStorageService.GetSignatureInfoList(id);
                foreach (var ot in otData)
                {
                    _lemSignatureStorageService.RemoveSignature(ot.Id, ot.LemSignatureType);
                }
            }
            
            // If the row delete did not affect exactly one row, the whole callback is rolled back
            // and an exception is thrown.
            if (!transactionSuccess)
            {
                connection.Rollback();
                throw new TransactionException("Transaction operation failed");
            }

            connection.Commit();
        });

        _loggerManager.End();
        return transactionSuccess;
    }

    /// <summary>
    /// Determines whether last LEM exists in the DB or not: Verifies null of the Id and then calls LemRepository.ExistsAsync()
    /// If Id is null or empty - returns false
    /// </summary>
    /// <returns>true/false if last lem exists in database</returns>
    public async Task<bool> LastExists()
    {
        _loggerManager.Start();

        // With no stored last id this returns false without querying the repository.
        if (string.IsNullOrEmpty(LastLemId))
        {
            _loggerManager.End();
            return false;
        }

        var isLemExists = await _repositorySet.LemRepository.ExistsAsync(LastLemId);

        _loggerManager.End();
        return isLemExists;
    }


    public void ResetLast()
    {
        _loggerManager.Start();
        // Clears only the current user's key, after which LastLemId reads as "".
        _appSettings.ClearSetting(_lastLemSettingName);
        _loggerManager.End();
    }

    /// <summary>
    /// This method gives you all LEM related data for just local lems
    /// </summary>
    /// <returns>populated SyncDto with LEM related data for sync</returns>
    public async Task<SyncDto> GetLocalLemsData()
    {
        _loggerManager.Start();
        // This retention date filters worker hours. GetAll below applies the same filter to LEMs,
        // while the work package query gets no date.
        var dataRetentionDate = await _dataRetention.GetDataRetentionDate();
        var localLemList = await GetAll(localOnly: true); // filtered by data retention
        var localWorkPackageList = await _queryDb.GetWorkPackages(_userManager.CurrentUser.PersonId, localOnly: true);
        var localWorkerHoursList = await _queryDb.GetWorkerHoursList(_userManager.CurrentUser.PersonId, localOnly: true, dataRetentionDate);
        // Statuses are all non-deleted ones, not limited to the local LEMs.
        var statusModelList = await _repositorySet.ScaffoldStatusRepository.GetAllAsync(x => !x.IsDeleted);

        var movementModelList = new List<MovementModel>();
        var pieceworkWorkPackageModelList = new List<PieceworkWorkPackageModel>();
        var pieceworkWorkPackageModeleDetailsList = new List<PieceworkWorkPackageDetailsModel>();
        // Each LEM costs three separate awaited queries, for movements, piecework work packages
        // and piecework details. Ten LEMs therefore mean thirty calls.
        foreach (var lem in localLemList)
        {
            lem.Label = "0"; //zero out label number so we don't send it, server will send it just in case it is a new LEM, so we don't want to duplicate it 
            var movList = await _movementDataService.GetAll(lem.Id);
            movementModelList.AddRange(movList);
            var piecworkWorkPackageList = await _pieceworkDataService.GetAllByLem(lem.Id);
            pieceworkWorkPackageModelList.AddRange(piecworkWorkPackageList);
            var pieceworkWorkPackageModel = await _pieceworkDataService.GetAllPieceworkWorkPackageDetailsFromLem(lem.Id);
            pieceworkWorkPackageModeleDetailsList.AddRange(pieceworkWorkPackageModel);
        }

        var movementDetailsModels = new List<MovementDetailsModel>();
        var articlesOfMovementModels = new List<ArticlesOfMovementModel>();
        foreach (var movement in movementModelList)
        {
            // Each movement adds exactly one detail entry, so MovementDetailList has as many items
            // as MovementList, while article lists are combined into one flat list.
            var movementDetailsModel = await _repositorySet.MovementDetailsRepository.GetByMovement(movement.Id);
            movementDetailsModels.Add(movementDetailsModel);
            
            var articlesOfMovementModel = await _articlesOfMovementDataService.GetAll(movement.Id);
            articlesOfMovementModels.AddRange(articlesOfMovementModel);
        }

        _loggerManager.End();
        // Every list comes from the queries above, and the LEM objects in it carry the zeroed
        // labels.
        return new SyncDto
        {
            Lems = localLemList,
            WorkPackages = localWorkPackageList,
            WorkerHours = localWorkerHoursList,
            ScaffoldStatuses = statusModelList,
            MovementList = movementModelList,
            MovementDetailList = movementDetailsModels,
            ArticlesOfMovementList = articlesOfMovementModels,
            PieceworkWorkPackageList = pieceworkWorkPackageModelList,
            PieceworkWorkPackageDetailsList = pieceworkWorkPackageModeleDetailsList
        };
    }
    #endregion // LEM

}
