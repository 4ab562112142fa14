/*
 * Builds, checks and shortens the composite translation keys, which take the form
 * group:...;key:..., that the translation service uses for lookups.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;
using System.Linq;
using System.Text.RegularExpressions;


namespace ZalreTia.FENSALIX.Helpers
{
    public class TranslationHelper : ITranslationHelper
    {
        public string GetCompositeKey(ErrorCode errorCode)
        {
            // For an error code whose numeric value is 5 and whose name is X, this gives
            // "group:Mobile_Messages;key:ErrorCode5_X".
            return $"group:Mobile_Messages;key:ErrorCode{(int)errorCode}_{errorCode}";
        }

        public string GetUserFriendlyKey(string compositeKey)
        {
            // Trace: "group:Mobile_Main;key:LoginPage_Username" splits to "LoginPage_Username",
            // then the last '_' part is "Username", and the result is "<Username>".
            string textKeyPath = compositeKey.Split(";key:").Last();
            string shortKey = textKeyPath.Split('_').Last();

            return $"<{shortKey}>";
        }

        public bool IsCompositeKeyFormatCorrect(string compositeKey)
        {
            // Case is ignored, the group must start with "Mobile_", and both the group remainder
            // and the key must have at least one character.
            string pattern = "^group:Mobile_.+;key:.+$";
            return Regex.Match(compositeKey, pattern, RegexOptions.IgnoreCase).Success;
        }
    }
}
