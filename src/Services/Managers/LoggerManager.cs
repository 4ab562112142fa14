/*
 * Wraps a Serilog Logger so callers log with a prefix built from their own source file name and
 * member name, which the compiler fills in through the caller-info attributes. Initialize has to
 * run before anything else, because the Logger property throws while no logger is set. Each
 * prefixed method cuts the caller's file path down to a bare name. If that fails, it logs with the
 * raw path and records the failure. Any other exception raised in those try blocks goes to
 * HandleLoggerException, which appends it to a plain text file instead of the main log.
 */
using System.Runtime.CompilerServices;
using ZalreTia.Interfaces.Managers;
using Serilog.Core;

namespace ZalreTia.Services.Managers;

public class LoggerManager : ILoggerManager
{
    /// <summary>
    /// Stays null until Initialize supplies a logger, and every read goes through the Logger
    /// property.
    /// </summary>
    private Logger? _logger;

    private Logger Logger
    {
        // A read before Initialize throws here. Inside the prefixed methods, that exception
        // reaches their catch (Exception) branch and is written to the backup file.
        get => _logger ?? throw new NullReferenceException("Logger is not initialized!!!");
        set => _logger = value;
    }

    /// <summary>
    /// Must be called before any logging. A later call replaces the logger for every message that
    /// follows.
    /// </summary>
    public void Initialize(Logger logger)
    {
        Logger = logger;
    }

    /// <summary>
    /// The compiler fills methodName with the calling member and className with the full path of
    /// the caller's source file, so callers normally pass nothing. A call from Get in
    /// PersonManager.cs logs "Started PersonManager.Get" at Debug level.
    /// </summary>
    public void Start([CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            Debug($"Started {fileName}.{methodName}");
        }
        catch (ArgumentException e)
        {
            // An empty path makes GetFileNameWithoutExtension throw. The line is still written
            // with the raw value, followed by a warning that carries the exception.
            Debug($"Started {className}.{methodName}");
            Logger.Warning(e, "LoggerManager.Start");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    /// <summary>
    /// id is appended after the member name, so End("42") called from Get in PersonManager.cs logs
    /// "Ended PersonManager.Get 42".
    /// </summary>
    public void End(string id = "", [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            Debug($"Ended {fileName}.{methodName} {id}");
        }
        catch (ArgumentException e)
        {
            Debug($"Ended {className}.{methodName} {id}");
            Logger.Warning(e, "LoggerManager.End");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    public void Info(string message = "", [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            Logger.Information($"{fileName}.{methodName}: {message}");
        }
        catch (ArgumentException e)
        {
            Logger.Information($"{className}.{methodName}: {message}");
            Logger.Warning(e, "LoggerManager.Info");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    public void InvestigationTempInfo(string message = "", [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        // The caller-info values are forwarded explicitly so Info reports the original caller
        // rather than this method. The marker text is joined to the message with no separator.
        Info("InvestigationTempInfo" + message, methodName, className);
    }

    public void Warning(string message, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            Logger.Warning($"{fileName}.{methodName}: {message}");
        }
        catch (ArgumentException e)
        {
            Logger.Warning($"{className}.{methodName}: {message}");
            Logger.Warning(e, "LoggerManager.Error");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    public void Error(string message, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            Logger.Error($"{fileName}.{methodName}: {message}");
        }
        catch (ArgumentException e)
        {
            Logger.Error($"{className}.{methodName}: {message}");
            Logger.Error(e, "LoggerManager.Error");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    public void Error(Exception exception, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            Logger.Error(exception, $"{fileName}.{methodName}");
        }
        catch (ArgumentException e)
        {
            Logger.Error(exception, $"{className}.{methodName}");
            Logger.Error(e, "LoggerManager.Error");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    public void Error(string message, Exception exception, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            Logger.Error(exception, $"{fileName}.{methodName}-{message}");
        }
        catch (ArgumentException e)
        {
            Logger.Error(exception, $"{className}.{methodName}-{message}");
            Logger.Error(e, "LoggerManager.Error");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    public void Error(Guid token, Exception exception, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            // ForContext attaches Token as a structured, non-destructured property of this one
            // event. The token is also put into the text so it shows up in plain text sinks.
            var logger = Logger.ForContext("Token", token, false);

            logger.Error(exception, $"{fileName}.{methodName}|Token|{token}");
        }
        catch (ArgumentException e)
        {
            Logger.Error(exception, $"{className}.{methodName}");
            Logger.Error(e, "LoggerManager.Error");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    public void Error(Guid token, string message, Exception? exception = null, [CallerMemberName] string methodName = "",
        [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            var logger = Logger.ForContext("Token", token, false);

            // exception may be null here, and then only the message and token are logged.
            logger.Error(exception, $"{fileName}.{methodName}: {message}|Token|{token}");
        }
        catch (ArgumentException e)
        {
            Logger.Error(exception, $"{className}.{methodName}");
            Logger.Error(e, "LoggerManager.Error");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    public void Fatal(Exception exception, string message, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        try
        {
            var fileName = GetFileNameWithoutExtension(className);

            Logger.Fatal(exception, $"{fileName}.{methodName}: {message}");
        }
        catch (ArgumentException e)
        {
            Logger.Error(exception, $"{className}.{methodName}");
            Logger.Error(e, "LoggerManager.Error");
        }
        catch (Exception e)
        {
            HandleLoggerException(e);
        }
    }

    /// <summary>
    /// There is no try block here, so an uninitialized logger throws straight to the caller. Start
    /// and End call this inside their own try, so their handlers catch it.
    /// </summary>
    public void Debug(string message)
    {
        Logger.Debug(message);
    }

    private string GetFileNameWithoutExtension(string className)
    {
        // Null or empty is the only case this method rejects itself. Every caller catches the
        // ArgumentException and falls back to the raw path.
        if (string.IsNullOrEmpty(className)) throw new ArgumentException("className is null or empty");

        // Backslashes become forward slashes because Path treats a backslash as an ordinary
        // character on Unix-like systems. For example, "C:\src\Managers\PersonManager.cs" becomes
        // "C:/src/Managers/PersonManager.cs" and then "PersonManager".
        className = className.Replace("\\", "/");

        return Path.GetFileNameWithoutExtension(className);
    }

    private void HandleLoggerException(Exception? ex)
    {
        // The file sits in the user's Documents folder, and AppendAllText creates it if it does
        // not exist yet.
        var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "backup_log.txt");
        var timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");
        // Each record is the timestamp, this fixed marker, the exception text, then a fixed
        // terminator and a newline. A null exception leaves the details empty.
        const string defaultMessage = "|,|[FTL]|,|";
        var exceptionDetails = ex?.ToString() ?? "";

        // Write back up log with Exception
        File.AppendAllText(filePath, timestamp + defaultMessage + exceptionDetails + "|,||#|#|#|\n");
    }
}
