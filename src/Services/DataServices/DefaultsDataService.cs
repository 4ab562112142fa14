/*
 * Reads settings from the first row of the defaults table through the repository set, returning
 * fixed fallbacks when no row exists.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.DataServices;

public class DefaultsDataService : IDefaultsDataService
{
    private readonly ILoggerManager _loggerManager;
    private readonly IRepositorySet _repositorySet;

    public DefaultsDataService(ILoggerManager loggerManager, IRepositorySet repositorySet)
    {
        _loggerManager = loggerManager;
        _repositorySet = repositorySet;
    }

    public async Task<DefaultsModel?> GetDefaultsModel()
    {
        _loggerManager.Start();

        // Returns null when no defaults row exists, so callers must handle that case.
        var defaultsModel = await _repositorySet.DefaultsRepository.GetFirstOrDefault();

        _loggerManager.End();

        return defaultsModel;
    }

    public async Task<bool> IsAdditionalInspectorSignatureMandatory()
    {
        _loggerManager.Start();

        var defaults = await _repositorySet.DefaultsRepository.GetFirstOrDefault();

        // With no defaults row, the additional inspector signature is treated as optional; End is
        // called on this path too, so every Start is matched.
        if (defaults == null)
        {
            _loggerManager.End();
            return false;
        }

        _loggerManager.End();

        return defaults.AdditionalInspectedIsMandatory;
    }

    public async Task<int> GetDefaultSyncDataRetentionPeriodInDays()
    {
        _loggerManager.Start();

        var defaults = await _repositorySet.DefaultsRepository.GetFirstOrDefault();

        // A missing defaults row yields 0 days, the same as a stored value of zero, so callers
        // cannot tell the two apart.
        if (defaults == null)
        {
            _loggerManager.End();
            return 0;
        }

        _loggerManager.End();

        return defaults.DefaultSyncDataRetentionPeriodInDays;
    }
}
