/*
 * Parses log text, as one file or as separate entries, into LogDto lists with optional user and
 * short installation ids. It also exposes the format definition, an end marker and a zipped file
 * name.
 */
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Services;

public interface ILogParser
{
    string EndMarker { get; }
    List<LogDto> Parse(string logFileText, string mobileAppUserId = null, string shortInstallationId = null);
    List<LogDto> Parse(string[] logTexts, string mobileAppUserId = null, string shortInstallationId = null);
    string LogFormatDefinition { get; }
    string GetZippedLogFileName(string logFileText, string shortInstallationId);
}
