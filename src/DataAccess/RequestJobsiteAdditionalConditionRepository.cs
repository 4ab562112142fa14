/*
 * Keeps an in-memory list on the shared app data container in step with the stored
 * additional-condition rows. Each insert, update or delete runs the base repository operation
 * first and touches the list only when that returned true. An update with IsDeleted set drops the
 * cached item instead of copying onto it. Updates and deletes look up the cached copy with Single,
 * so one item with the matching Id must already be loaded.
 */
using AutoMapper;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using SQLite;

namespace ZalreTia.DataAccess;

public class RequestJobsiteAdditionalConditionRepository : Repository<RequestJobsiteAdditionalConditionModel>,
    IRequestJobsiteAdditionalConditionRepository
{
    /// <summary>
    /// Shared container whose RequestJobsiteAdditionalConditionModels list mirrors the stored rows.
    /// </summary>
    private readonly IAppDataContainer _appDataContainer;
    private readonly IMapper _mapper;

    public RequestJobsiteAdditionalConditionRepository(IFileHelper fileHelper, IDbManager dbManager,
        ILoggerManager loggerManager, IAppDataContainer appDataContainer, IMapper mapper) : base(fileHelper,
        dbManager, loggerManager)
    {
        _appDataContainer = appDataContainer;
        _mapper = mapper;
    }

    public override async Task<bool> InsertAsync(RequestJobsiteAdditionalConditionModel model)
    {
        LoggerManager.Start();

        var answer = await base.InsertAsync(model);
        if (answer)
            _appDataContainer.RequestJobsiteAdditionalConditionModels.Add(model);

        LoggerManager.End();

        return answer;
    }

    public override async Task<bool> UpdateAsync(RequestJobsiteAdditionalConditionModel model)
    {
        LoggerManager.Start();

        var answer = await base.UpdateAsync(model);
        if (answer)
        {
            var appDataContainerModel =
                _appDataContainer.RequestJobsiteAdditionalConditionModels.Single(x => x.Id.Equals(model.Id));
            // A soft-deleted model leaves the list. Otherwise AutoMapper copies its values onto
            // the existing cached instance, so code holding that reference sees the change.
            if (model.IsDeleted)
                _appDataContainer.RequestJobsiteAdditionalConditionModels.Remove(appDataContainerModel);
            else
                _mapper.Map(model, appDataContainerModel);
        }

        LoggerManager.End();

        return answer;
    }

    public override async Task<bool> DeleteAsync(string id)
    {
        LoggerManager.Start();

        var answer = await base.DeleteAsync(id);
        if (answer)
        {
            var appDataContainerModel = _appDataContainer.RequestJobsiteAdditionalConditionModels.Single(x => x.Id.Equals(id));

            // The result turns false if the cached item could not be removed, even though the
            // database delete succeeded.
            answer &= _appDataContainer.RequestJobsiteAdditionalConditionModels.Remove(appDataContainerModel);
        }

        LoggerManager.End();

        return answer;
    }
}
