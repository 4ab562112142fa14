/*
 * Turns log text written with the Serilog template in LogFormatDefinition into LogDto records, and
 * builds a zip file name from the first and last entries' timestamps. Entries are split on
 * EndMarker and fields on PartMarker, in the order timestamp, level, message, exception. A message
 * may carry a request token after TokenMarker. The string overload of Parse splits the text and
 * passes the pieces to the array overload.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.FENSALIX.Services;

public class LogParser : ILogParser
{
    // "" Serilog format definition => see Log Event Properties to know what you can use in here: https://github.com/serilog/serilog/wiki/Formatting-Output#log-event-properties
    public string LogFormatDefinition => "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz}|,|[{Level:u3}]|,|{Message:lj}|,|{Exception}";
    public string EndMarker => "|#|#|#|\n";
    private const string TokenMarker = "|Token|";
    private const string PartMarker = "|,|";

    public string GetZippedLogFileName(string logFileText, string shortInstallationId)
    {
        // Log filename format: shortInstallationId + "$" + FirstLogDateUtc + "#" + LastLogDateUtc + "@UTC" (or "@SendDateUTC" when the log dates can't be read)
        // Example: 3123421d" + "$" + 2020-02-15T13-50-51-220 + "#" + 2020-02-15T13-50-51-220 + "@UTC"
        DateTime firstLogDateUtc, lastLogDateUtc;
        // Kept as "@UTC" only when both dates parse; the catch swaps it for "@SendDateUTC".
        var addition = "@UTC";
        try
        {
            // RemoveEmptyEntries drops the empty piece after the trailing end marker, so logs[^1]
            // is the last real entry; empty text makes logs[0] throw and lands in the catch.
            var logs = logFileText.Split(new[] { EndMarker }, StringSplitOptions.RemoveEmptyEntries);
            var firstLogParts = logs[0].Split(new[] { PartMarker }, StringSplitOptions.None);
            var lastLogParts = logs[^1].Split(new[] { PartMarker }, StringSplitOptions.None);

            // Any failure here, such as a missing entry or an unparsable date, sends both dates to
            // the current UTC time.
            firstLogDateUtc = DateTime.Parse(firstLogParts[0]).ToUniversalTime();
            lastLogDateUtc = DateTime.Parse(lastLogParts[0]).ToUniversalTime();
        }
        catch
        {
            firstLogDateUtc = DateTime.UtcNow;
            lastLogDateUtc = firstLogDateUtc;
            addition = "@SendDateUTC";
        }
        
        // First 2020-02-15 13:50:51.220 UTC with id "abc" gives
        // "abc$2020-02-15T13-50-51-220#...@UTC"; Millisecond has no padding format, so 5 ms prints
        // as "5".
        return $"{shortInstallationId}{"$"}{firstLogDateUtc.Year}{"-"}{firstLogDateUtc.Month:00}{"-"}{firstLogDateUtc.Day:00}{"T"}{firstLogDateUtc.Hour:00}{"-"}{firstLogDateUtc.Minute:00}{"-"}{firstLogDateUtc.Second:00}{"-"}{firstLogDateUtc.Millisecond}{"#"}{lastLogDateUtc.Year}{"-"}{lastLogDateUtc.Month:00}{"-"}{lastLogDateUtc.Day:00}{"T"}{lastLogDateUtc.Hour:00}{"-"}{lastLogDateUtc.Minute:00}{"-"}{lastLogDateUtc.Second:00}{"-"}{lastLogDateUtc.Millisecond}{addition}";
    }

    public List<LogDto> Parse(string logFileText, string? mobileAppUserId = null, string? shortInstallationId = null)
    {
        // StringSplitOptions.None keeps empty pieces, such as the one after the final end marker;
        // the loop below skips them.
        var logs = logFileText.Split(new[] { EndMarker }, StringSplitOptions.None);
        return Parse(logs, mobileAppUserId, shortInstallationId);
    }

    public List<LogDto> Parse(string[] logTexts, string? mobileAppUserId = null, string? shortInstallationId = null)
    {
        var result = new List<LogDto>();

        foreach (var item in logTexts)
        {
            if (string.IsNullOrWhiteSpace(item)) continue;
            
            string message;
            var requestToken = Guid.Empty;
            // Each entry must yield at least four parts, or the indexing below throws.
            var parts = item.Split(new[] { PartMarker }, StringSplitOptions.None);
            
            if (parts[2].Contains(TokenMarker))
            {
                var msgAndToken = parts[2].Split(new[] { TokenMarker }, StringSplitOptions.None);
                message = msgAndToken[0];
                // Quotes around the token are trimmed before Guid.Parse, which throws on invalid
                // text; entries without a token keep Guid.Empty.
                requestToken = Guid.Parse(msgAndToken[1].Trim('"'));
            }
            else
            {
                message = parts[2];
            }

            var log = new LogDto
            {
                Timestamp = DateTime.Parse(parts[0]),
                Level = parts[1],
                Message = message,
                RequestToken = requestToken,
                Exception = parts[3],
                MobileAppUserId = mobileAppUserId,
                ShortInstallationId = shortInstallationId
            };

            result.Add(log);
        }

        return result;
    }
}
