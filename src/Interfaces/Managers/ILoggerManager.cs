/*
 * Declares logging calls for start and end, info, warning, error, fatal and debug, wrapping a
 * Serilog Logger supplied through Initialize. Most calls use CallerMemberName and CallerFilePath
 * so the calling method and file path fill in automatically; Debug takes only a message.
 */
using System.Runtime.CompilerServices;

namespace ZalreTia.Interfaces.Managers;

public interface ILoggerManager
{
    void Initialize(Serilog.Core.Logger logger);
    void Start([CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    /// <summary>
    /// The optional id comes before the caller-info parameters, so a single positional string fills
    /// id and not methodName.
    /// </summary>
    void End(string id = "", [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    void Info(string message = "", [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    void InvestigationTempInfo(string message = "", [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    void Warning(string message, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    /// <summary>
    /// The Error overloads differ by which of a message, an Exception and a Guid token they take;
    /// Error(ex) and Error(token, "text") each resolve by argument type. The file-path parameter is
    /// named path here but className in some overloads; both receive the caller's file path.
    /// </summary>
    void Error(string message, [CallerMemberName] string methodName = "", [CallerFilePath] string path = "");
    void Error(Exception exception, [CallerMemberName] string methodName = "", [CallerFilePath] string path = "");
    void Error(string message, Exception exception, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    void Error(Guid token, Exception exception, [CallerMemberName] string methodName = "", [CallerFilePath] string path = "");
    void Error(Guid token, string message, Exception exception = null, [CallerMemberName] string methodName = "", [CallerFilePath] string path = "");
    /// <summary>
    /// Fatal takes the exception first and the message second, the reverse of the Error(string,
    /// Exception) overload.
    /// </summary>
    void Fatal(Exception exception, string message, [CallerMemberName] string methodName = "", [CallerFilePath] string path = "");
    void Debug(string message);
}
