/*
 * Stores request models through the base repository and mirrors each successful change in the app
 * data container's RequestModels list. Inserts add the model. Updates copy onto the cached
 * instance, or remove it when IsDeleted is set. Deletes remove it by Id. The two-argument update
 * lets callers tolerate a request that is not loaded in the container.
 */
using System.Xml.Linq;
using AutoMapper;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using SQLite;

namespace ZalreTia.DataAccess;

public class RequestRepository : Repository<RequestModel>, IRequestRepository
{
    private readonly IAppDataContainer _appDataContainer;
    private readonly IMapper _mapper;

    public RequestRepository(IFileHelper fileHelper, IDbManager dbManager, ILoggerManager loggerManager, IAppDataContainer appDataContainer, IMapper mapper) : base(
        fileHelper, dbManager, loggerManager)
    {
        _appDataContainer = appDataContainer;
        _mapper = mapper;
    }

    public override async Task<bool> InsertAsync(RequestModel model)
    {
        LoggerManager.Start();

        var answer = await base.InsertAsync(model);
        if (answer)
            _appDataContainer.RequestModels.Add(model);

        LoggerManager.End();

        return answer;
    }

    public override async Task<bool> UpdateAsync(RequestModel model)
    {
        LoggerManager.Start();

        var answer = await base.UpdateAsync(model);
        if (answer)
        {
            // Single throws when no cached request has this Id, or when more than one does.
            var appDataContainerModel = _appDataContainer.RequestModels.Single(x => x.Id.Equals(model.Id));
            if (model.IsDeleted)
                _appDataContainer.RequestModels.Remove(appDataContainerModel);
            else
                _mapper.Map(model, appDataContainerModel);
        }

        LoggerManager.End();

        return answer;
    }

    public async Task<bool> UpdateAsync(RequestModel model, bool possibleNullInAppDataContainer)
    {
        LoggerManager.Start();

        var answer = await base.UpdateAsync(model);
        if (answer)
        {
            // Without the flag, control passes to the one-argument override, which runs the store
            // update again and then requires the cached copy. End is logged here first because
            // that override calls its own Start and End.
            if (!possibleNullInAppDataContainer)
            {
                LoggerManager.End();
                return await UpdateAsync(model);
            }

            // SingleOrDefault yields null for a missing item, which is then skipped. A duplicate
            // Id still throws.
            var appDataContainerModel = _appDataContainer.RequestModels.SingleOrDefault(x => x.Id.Equals(model.Id));
            if (appDataContainerModel != null)
            {
                if (model.IsDeleted)
                    _appDataContainer.RequestModels.Remove(appDataContainerModel);
                else
                    _mapper.Map(model, appDataContainerModel);
            }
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
            var appDataContainerModel = _appDataContainer.RequestModels.Single(x => x.Id.Equals(id));

            answer &= _appDataContainer.RequestModels.Remove(appDataContainerModel);
        }

        LoggerManager.End();

        return answer;
    }
}
