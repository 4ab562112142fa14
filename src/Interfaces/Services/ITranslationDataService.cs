/*
 * Asynchronous translation data per culture string: download check, key-to-text dictionary,
 * culture list and subscription default.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Services;

public interface ITranslationDataService
{
    Task<bool> IsDefaultLanguageDownloaded(string culture);
    Task<Dictionary<string, string>> GetTexts(string culture);
    Task<List<CultureModel>> GetCultureList();
    Task<CultureModel> GetDefaultCultureForSubscription();
}
