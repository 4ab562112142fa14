/*
 * Logging diagnostics contract: current and last log content as LogDto lists and a last-session
 * error flag. It also covers level control through an int setter and a Serilog LogEventLevel
 * getter, plus a connection-quality check.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using Serilog.Events;

namespace ZalreTia.Interfaces.Services;

public interface IDiagnosticService
{
    List<LogDto> CurrentLogContent { get; }
    List<LogDto> LastLogContent { get; }
    void InitializeLoggerManager();
    bool GetErrorOccuredDuringLastSession();
    /// <summary>
    /// reset defaults to false, so the plain call needs no argument.
    /// </summary>
    void SetErrorOccuredDuringLastSession(bool reset = false);
    void ClearMemSink();
    void SetLoggingLevel(int level);
    Task<bool> IsServerConnectionOfLowQualilty();
    List<string> GetAllLogs();
    /// <summary>
    /// Takes a LogDto list and a LogLevel and returns a LogDto list for upload.
    /// </summary>
    List<LogDto> SelectLogDtoToUpload(List<LogDto> logDtoList, LogLevel logLevel);
    LogEventLevel GetLogLevel();
}
