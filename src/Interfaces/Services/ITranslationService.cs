/*
 * Current culture and its text dictionary, with lookups by string key or ErrorCode, culture change
 * and initialization.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Services;

public interface ITranslationService
{
    string CurrentCulture { get; }
    string GetText(string key);
    Task ChangeCurrentCulture(string culture);
    Dictionary<string, string> Texts { get; }
    string GetText(ErrorCode errorCode);
    Task InitCulture();
}
