/*
 * Reads cultures and translated texts through the repository set and the query object. Each method
 * calls the logger manager's Start before the read, and most call End with a fixed code after it.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.FENSALIX.Services;

public class TranslationDataService : ITranslationDataService
{
    private readonly IQueryDb _queryDb;
    private readonly ILoggerManager _loggerManager;
    private readonly IRepositorySet _repositorySet;
    
    public TranslationDataService(IQueryDb queryDb, IRepositorySet repositorySet, ILoggerManager loggerManager)
    {
        _queryDb = queryDb;
        _loggerManager = loggerManager;
        _repositorySet = repositorySet;
    }
    
    public async Task<bool> IsDefaultLanguageDownloaded(string culture)
    {
        _loggerManager.Start();
        var culturesAmount = await _repositorySet.CultureRepository.GetAllAsync();
            
        // An empty culture returns true if any culture exists; otherwise the code must match
        // exactly, with case-sensitive Equals.
        return string.IsNullOrEmpty(culture) ? culturesAmount.FirstOrDefault() != null : culturesAmount.FirstOrDefault(c => c.Code.Equals(culture)) != null;
    }
    
    public async Task<List<CultureModel>> GetCultureList()
    {
        _loggerManager.Start();
        var result = await _repositorySet.CultureRepository.GetAllAsync();
        _loggerManager.End("3019862");

        return result;
    }

    public async Task<CultureModel> GetDefaultCultureForSubscription()
    {
        _loggerManager.Start();
        // First throws when no culture has IsDefaultForSubscription set.
        var query = (await _repositorySet.CultureRepository.GetAllAsync()).First(x => x.IsDefaultForSubscription);
        _loggerManager.End("5452158");

        return query;
    }

    public async Task<Dictionary<string, string>> GetTexts(string culture)
    {
        _loggerManager.Start();
        var infos = await _queryDb.GetTranslationDtoList(culture);

        // Maps each CompositeKey to its phrase; ToDictionary throws if two entries share a
        // CompositeKey.
        var query = infos.ToDictionary(key => key.CompositeKey, value => value.Phrase);
        _loggerManager.End("1521493");

        return query;
    }
}
