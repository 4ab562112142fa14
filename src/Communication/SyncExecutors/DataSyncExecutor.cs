/*
 * Writes a downloaded SyncDto into the local SQLite database and keeps related app state in step
 * with it. UpdateAfterDownload opens a connection to the local database file and hands it to the
 * shared transaction object. It then upserts every collection of the DTO inside one
 * _transation.Run call, records the first-download flag and passes the ids of all stored scaffolds
 * to the image service. InsertDefaultLanguage upserts only the four translation collections
 * through the same transaction object, on whatever connection it already holds. Each row is
 * written by trying an update first and inserting when no row changed, while link tables are
 * emptied before being refilled.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.Models.Base;
using ZalreTia.Communication.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using Newtonsoft.Json;

namespace ZalreTia.Communication.SyncExecutors;

public class DataSyncExecutor : IDataSyncExecutor
{
    private readonly ILoggerManager _loggerManager;
    private readonly IDbManager _dbManager;
    private readonly IFileHelper _fileHelper;
    private readonly ISQLiteDbTransation _transation;
    private readonly IImageStorageService _imageService;
    private readonly IRequestDataService _requestDataService;
    private readonly IPersistedMemoryService _persistedMemoryService;
    private readonly IAppSettingsHelper _appSettings;
    private readonly IConstService _consts;

    public DataSyncExecutor(
        ILoggerManager loggerManager, 
        IDbManager dbManager, 
        IFileHelper fileHelper, 
        ISQLiteDbTransation transation,
        IImageStorageService imageService, 
        IDataInconsistencyCheckerService dataInconsistencyCheckerService, 
        IRequestDataService requestDataService, 
        IPersistedMemoryService persistedMemoryService,
        IAppSettingsHelper appSettings, 
        IConstService constService)
    {
        _loggerManager = loggerManager;
        _dbManager = dbManager;
        _fileHelper = fileHelper;
        // _transation is shared state: UpdateDatabaseWithDictionaries replaces its Connection, and
        // that connection stays assigned after the call returns.
        _transation = transation;
        _imageService = imageService;
        _requestDataService = requestDataService;
        _persistedMemoryService = persistedMemoryService;
        _appSettings = appSettings;
        _consts = constService;
    }

    public async Task UpdateAfterDownload(SyncDto syncData)
    {
        _loggerManager.Start();
        // A new connection is opened for each download, at the resolved local database path;
        // storeDateTimeAsTicks makes DateTime values be stored as tick counts.
        var connection = new SQLiteAsyncConnection(_fileHelper.ResolvePath(_fileHelper.GetLocalDbPath()), storeDateTimeAsTicks: true);
        // The data is written before the flag and the image pruning, so the scaffold ids read in
        // RemoveInvalidImages already include the downloaded scaffolds.
        await UpdateDatabaseWithDictionaries(connection, syncData);
        // The flag is true only when the setting did not exist yet: on the first download
        // AppSettingExists returns false and true is saved; on every later call the setting exists
        // and false is saved.
        _appSettings.SaveAppSetting(_consts.AppSettings.IS_FIRST_DOWNLOAD, !_appSettings.AppSettingExists(_consts.AppSettings.IS_FIRST_DOWNLOAD));
        await RemoveInvalidImages(connection);
        _loggerManager.End();
    }

    public async Task InsertDefaultLanguage(SyncDto syncData)
    {
        _loggerManager.Start();

        // No Connection is assigned here, so Run works with whatever connection the transaction
        // object already has; a failing item rethrows from InsertOrUpdateAll and stops the
        // remaining collections.
        await _transation.Run(connection =>
        {
            InsertOrUpdateAll(connection, syncData.Cultures);
            InsertOrUpdateAll(connection, syncData.TranslationGroups);
            InsertOrUpdateAll(connection, syncData.TranslationKeys);
            InsertOrUpdateAll(connection, syncData.TranslationPhrases);
        });

        _loggerManager.End();
    }

    private async Task RemoveInvalidImages(SQLiteAsyncConnection connection)
    {
        _loggerManager.Start();

        // Reads every ScaffoldModel row after the upsert and keeps only the ids, so the whole
        // table is loaded into memory to get them.
        var allScaffoldIds = (await connection.Table<ScaffoldModel>().ToListAsync()).Select(o => o.Id).ToList();

        // The full id list is handed over; which images count as invalid is decided by the image
        // service.
        _imageService.RemoveInvalidImages(allScaffoldIds);

        _loggerManager.End();
    }

    private async Task UpdateDatabaseWithDictionaries(SQLiteAsyncConnection connection, SyncDto data)
    {
        _loggerManager.Start();
        // The connection must be set before Run so the writes below go to the database file opened
        // in UpdateAfterDownload.
        _transation.Connection = connection;
        // All collections are written in one Run callback on the synchronous innerConnection, in
        // the listed order; an exception from any item ends the callback and the later collections
        // are not written.
        await _transation.Run(innerConnection =>
        {
            InsertOrUpdateAll(innerConnection, data.Cultures);
            InsertOrUpdateAll(innerConnection, data.TranslationGroups);
            InsertOrUpdateAll(innerConnection, data.TranslationKeys);
            InsertOrUpdateAll(innerConnection, data.TranslationPhrases);
            InsertOrUpdateAll(innerConnection, data.CostCodes1);
            InsertOrUpdateAll(innerConnection, data.CostCodes2);
            InsertOrUpdateAll(innerConnection, data.CostCodes3);
            InsertOrUpdateAll(innerConnection, data.Jobsite);
            InsertOrUpdateAll(innerConnection, data.Projects);
            InsertOrUpdateAll(innerConnection, data.Areas);
            InsertOrUpdateAll(innerConnection, data.Disciplines);
            InsertOrUpdateAll(innerConnection, data.ScaffoldStatuses);
            // Link-table collections are cleared and rewritten rather than merged, so rows absent
            // from the download are removed.
            InsertOrUpdateAllInLinkTable(innerConnection, data.ScaffoldStatusLogic);
            InsertOrUpdateAll(innerConnection, data.Scaffolds);
            InsertOrUpdateAll(innerConnection, data.Persons);
            InsertOrUpdateAll(innerConnection, data.Teams);
            InsertOrUpdateAll(innerConnection, data.Lems);
            InsertOrUpdateAll(innerConnection, data.WorkTypes);
            InsertOrUpdateAll(innerConnection, data.Requisitions);
            InsertOrUpdateAll(innerConnection, data.Estimations);
            InsertOrUpdateAll(innerConnection, data.RequisitionByJobsite);
            InsertOrUpdateAll(innerConnection, data.WorkPackages);
            InsertOrUpdateAll(innerConnection, data.TeamWorkers);
            InsertOrUpdateAll(innerConnection, data.WorkerHours);
            InsertOrUpdateAll(innerConnection, data.Yards);
            InsertOrUpdateAll(innerConnection, data.Suppliers);
            InsertOrUpdateAllInLinkTable(innerConnection, data.DefaultMovementTypes);
            InsertOrUpdateAll(innerConnection, data.Articles);
            InsertOrUpdateAll(innerConnection, data.JobsiteUtilizedArticles);
            InsertOrUpdateAll(innerConnection, data.CountsheetGroups);
            InsertOrUpdateAllInLinkTable(innerConnection, data.CountsheetGroupJobsiteUtilizedArticles);
            InsertOrUpdateAll(innerConnection, data.TakeOff);
            InsertOrUpdateAll(innerConnection, data.StandingMaterials);
            InsertOrUpdateAll(innerConnection, data.MovementList);
            InsertOrUpdateAll(innerConnection, data.MovementDetailList);
            InsertOrUpdateAll(innerConnection, data.ArticlesOfMovementList);
            InsertOrUpdateAll(innerConnection, data.InspectionCriteriaByJobsiteList);
            InsertOrUpdateAll(innerConnection, data.InspectionTaskList);
            InsertOrUpdateAll(innerConnection, data.InspectionTaskCriteriaList);
            InsertOrUpdateAll(innerConnection, data.DefaultsList);
            InsertOrUpdateAll(innerConnection, data.PieceworkAccessoryList);
            InsertOrUpdateAll(innerConnection, data.PieceworkAccessoryJobsiteUtilizedArticleList);
            InsertOrUpdateAll(innerConnection, data.PieceworkCountsheetGroupList);
            InsertOrUpdateAll(innerConnection, data.PieceworkCountsheetGroupPieceworkAccessoryList);
            InsertOrUpdateAll(innerConnection, data.PieceworkWorkPackageList);
            InsertOrUpdateAll(innerConnection, data.PieceworkWorkPackageDetailsList);
            InsertOrUpdateAll(innerConnection, data.RequestFormFieldDictionary);
            InsertOrUpdateAll(innerConnection, data.JobsiteSpecificRequestFormCriteriaList);
            InsertOrUpdateAll(innerConnection, data.RequestFormTemplateList);
            InsertOrUpdateAll(innerConnection, data.RequestFormTemplateGroupList);
            InsertOrUpdateAll(innerConnection, data.RequestFormTemplateGroupJobsiteCriteriaList);
            InsertOrUpdateAll(innerConnection, data.JobsiteAdditionalConditionList);
            InsertOrUpdateAllInLinkTable(innerConnection, data.ScaffoldAdditionalConditionList);
            InsertOrUpdateAll(innerConnection, data.ModHeightScaffoldList);
            InsertOrUpdateAll(innerConnection, data.ModMobilizationDistanceList);
            InsertOrUpdateAll(innerConnection, data.ModElevationList);
            InsertOrUpdateAll(innerConnection, data.ModBuildDismantleRatioList);
            InsertOrUpdateAll(innerConnection, data.ModTypeOfScaffoldAvailableLoadClassList);
            InsertOrUpdateAll(innerConnection, data.ModTypeOfScaffoldList);
            InsertOrUpdateAll(innerConnection, data.ScaffoldStateList);
            InsertOrUpdateAll(innerConnection, data.EquipmentList);
            InsertOrUpdateAllInLinkTable(innerConnection, data.ScaffoldEquipmentList);
            // Requests are stored through the request data service instead of the generic upsert,
            // on the same inner connection.
            _requestDataService.InsertOrUpdate(innerConnection, data.RequestList);
            InsertOrUpdateAll(innerConnection, data.RequestEquipmentList);
            InsertOrUpdateAll(innerConnection, data.RequestJobsiteAdditionalConditionList);
            InsertOrUpdateAll(innerConnection, data.ScaffoldTimelineList);

            // Current Jobsite
            var jobsite = data.Jobsite?.SingleOrDefault();
            // SingleOrDefault yields null for a null or empty list and throws if the download
            // holds more than one jobsite; because this runs inside the callback, the in-memory
            // jobsite is set only after all writes above succeeded.
            if (jobsite != null)
            {
                _persistedMemoryService.CurrentJobsiteModel = jobsite;
            }
        });
        _loggerManager.End();
    }

    /// <summary>
    /// Upserts one item at a time: sqlite-net's Update matches the row by the model's primary key
    /// and returns the affected row count, and 0 means no such row exists, so the model is
    /// inserted. A null collection is skipped and an empty one writes nothing.
    /// </summary>
    private void InsertOrUpdateAll<T>(SQLiteConnection connection, IEnumerable<T>? data)
    {
        if (data == null)
        {
            return;
        }
        foreach (var model in data)
        {
            try
            {
                var updatedRows = connection.Update(model);
                    
                if (updatedRows == 0)
                {
                    connection.Insert(model);
                }
            }
            catch (Exception e)
            {
                // The failing model is serialized into the log entry, then the original exception
                // is rethrown so the failure reaches the caller of Run.
                var sb = JsonConvert.SerializeObject(model);
                _loggerManager.Error($"DataSyncExecutor.InsertOrUpdateAll - with data:{sb}", e.ToString());
                throw;
            }
        }
    }

    /// <summary>
    /// Deletes every row of T's table first, even when data is null, in which case the table is
    /// left empty. After the delete each Update finds no row and returns 0, so every item is
    /// inserted; if the data holds two items with the same key, the second Update overwrites the
    /// first, so the last one wins.
    /// </summary>
    private void InsertOrUpdateAllInLinkTable<T>(SQLiteConnection connection, IEnumerable<T> data) where T : BaseModel, new()
    {
        connection.Table<T>().Delete(x => true);
        InsertOrUpdateAll(connection, data);
    }
}
