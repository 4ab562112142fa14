/*
 * Declares translation key handling: building a composite key from an ErrorCode, mapping a key to
 * a user-friendly key, and checking composite key format.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Helpers;

public interface ITranslationHelper
{
    string GetCompositeKey(ErrorCode errorCode);
    string GetUserFriendlyKey(string key);
    bool IsCompositeKeyFormatCorrect(string compositeKey);
}
