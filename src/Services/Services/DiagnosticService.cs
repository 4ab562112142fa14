/*
 * Manages diagnostic logging. It builds a Serilog logger that writes each session to a new
 * timestamped text file in a Logs folder under the documents folder, and also to an in-memory
 * sink. It then exposes parsed views of the current and previous session. InitializeLoggerManager
 * must run before logging is used: it applies the configured level, prunes older files and hands
 * the logger to the logger manager. Error detection scans the log files, the in-memory events and
 * a backup log, and caches the result in a flag. The service also times one server round trip
 * against stored timings and filters parsed logs by level for upload.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

using Serilog;
using Serilog.Core;
using Serilog.Events;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using ZalreTia.Services.Helpers;

namespace ZalreTia.Services.Services;

public class DiagnosticService : IDiagnosticService
{
	#region Private protected fields

	private readonly IFileHelper _fileHelper;
	private readonly IAppSettingsHelper _appSettings;
	private readonly IOperationHelper _operation;
	private readonly IConstService _consts;
	private readonly IUserManager _userManager;
	private readonly IDiagnosticDataService _diagnosticDataService;
	private readonly ISyncWebClient _syncWebClient;
	private readonly IContinuationHelper _continuationHelper;
	private readonly ILogParser _logParser;
	private readonly IDataRetentionHelper _dataRetention;
	private readonly InMemorySink _inMemorySink;
	private readonly LoggingLevelSwitch _loggingLevelSwitch;
	private readonly string _logFolder;
	private bool _hasErrorOccuredDuringLastSession;
	private readonly ILoggerManager _loggerManager;
	#endregion
	#region Public properties

	/// <summary>
	/// Parses only the events the in-memory sink holds since its last ClearEvents, tagged with the
	/// current user's id and the short installation id.
	/// </summary>
	public List<LogDto> CurrentLogContent {
		get {
			return this._logParser.Parse(this._inMemorySink.Events.ToArray(), this._userManager.CurrentUser.MobileAppUserId, this._appSettings.GetShortInstallationId());
		}
	}

	public List<LogDto> LastLogContent {
		get {
			List<string> sortedFilePathList = GetSortedFilePathList();
			// Index 0 is treated as the running session's file and index 1 as the previous one, so
			// with fewer than two files this returns null.
			if (sortedFilePathList.Count > 1)
			{
				string filePath = _fileHelper.PathCombine(_logFolder, sortedFilePathList[1]);
				var content = _fileHelper.ReadAllText(filePath);
				return this._logParser.Parse(content, this._userManager.CurrentUser.MobileAppUserId, this._appSettings.GetShortInstallationId());
			}
			else
				return null;
		}
	}

	#endregion

	#region	Constructor
	public DiagnosticService(
		IFileHelper fileHelper,
		IAppSettingsHelper appSettings,
		ILoggerManager loggerManager,
		IOperationHelper operation,
		IConstService consts,
		IUserManager userManager,
		IDiagnosticDataService diagnosticDataService,
		ISyncWebClient syncWebClient,
		IContinuationHelper continuationHelper,
		ILogParser logParser,
		IDataRetentionHelper dataRetention)
	{
		this._fileHelper = fileHelper;
		this._appSettings = appSettings;
		this._loggerManager = loggerManager;
		this._operation = operation;
		this._consts = consts;
		this._userManager = userManager;
		this._diagnosticDataService = diagnosticDataService;
		this._syncWebClient = syncWebClient;
		this._continuationHelper = continuationHelper;
		this._logParser = logParser;
		// The logger reads this switch, so SetLoggingLevel changes the level at runtime without
		// rebuilding the logger.
		this._loggingLevelSwitch = new LoggingLevelSwitch(LogEventLevel.Information);
		this._logFolder = _fileHelper.PathCombine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Logs");
		// The sink is created once and reused by every InitializeLoggerManager call, which clears
		// it.
		this._inMemorySink = new InMemorySink(this._logParser.LogFormatDefinition);
		this._dataRetention = dataRetention;
	}
	#endregion
	#region Public methods

	public void InitializeLoggerManager()
	{
		int defaultLogLevel = (int)LogEventLevel.Information;
		// The default is the numeric text of Information, so a missing setting yields that level.
		string level = _appSettings.GetAppSettingOrDefault(this._consts.AppSettings.LOG_LEVEL, defaultLogLevel.ToString());
		this.SetLoggingLevel(int.Parse(level));

		if(!this._fileHelper.DirectoryExists(this._logFolder))
		{
			this._fileHelper.CreateDirectory(this._logFolder);
		}

		// Log files of earlier sessions beyond the newest 30 are removed, so with the new file at
		// most 31 session files remain.
		var existingLogFiles = GetSortedFilePathList();
		// With 35 files, indices 30 to 34 are deleted, and the empty catch skips any file whose
		// deletion fails.
		for (int i = 30; i < existingLogFiles.Count; i++)
		{
			try
			{
				this._fileHelper.DeleteFile(_fileHelper.PathCombine(this._logFolder, existingLogFiles[i]));
			}
			catch (Exception)
			{
			}
		}

		// Clearing here makes CurrentLogContent reflect only the new session.
		this._inMemorySink.ClearEvents();

		// The fixed-width, year-first format with dashes instead of colons is valid in file names
		// and sorts alphabetically in time order.
		string fileName = (DateTime.UtcNow.ToString("yyyy-MM-ddTHH-mm-ss-fff"));
		string logFilePath = _fileHelper.PathCombine(this._logFolder, fileName + ".txt");
		// Appending EndMarker to each entry lets the parser split entries. A file past
		// 1,073,741,824 bytes (1 GiB) rolls to a further file, and Serilog keeps at most 31 of its
		// rolled files.
		var customLogger = new LoggerConfiguration()
			.MinimumLevel.ControlledBy(this._loggingLevelSwitch)
			.WriteTo.File(
				path: logFilePath,
				outputTemplate: this._logParser.LogFormatDefinition + this._logParser.EndMarker,
				retainedFileCountLimit: 31,
				fileSizeLimitBytes: 1_073_741_824,
				rollOnFileSizeLimit: true
			)
			.WriteTo.Sink(_inMemorySink)
			.CreateLogger();

		this._loggerManager.Initialize(customLogger);
		this._loggerManager.Info("Creating new log file", "InitializeLoggerManager");
	}

	/// <summary>
	/// Returns boolean stating if there was any error with the Log file from the previous session
	/// </summary>
	public bool GetErrorOccuredDuringLastSession()
	{
		return _hasErrorOccuredDuringLastSession;
	}

	/// <summary>
	/// Resets or recalculates whether an error occured during the last session
	/// </summary>
	public void SetErrorOccuredDuringLastSession(bool reset = false)
	{
		if (reset)
		{
			_hasErrorOccuredDuringLastSession = false;
		}
		else
		{
			_hasErrorOccuredDuringLastSession = CheckIfErrorOccured();
		}
	}

	public void ClearMemSink()
	{
		this._inMemorySink.ClearEvents();
	}

	public LogEventLevel GetLogLevel()
	{
		return this._loggingLevelSwitch.MinimumLevel;
	}

	public void SetLoggingLevel(int level)
	{
		try
		{
			// Casting an int to LogEventLevel does not check the range, so a value such as 9
			// passes unchanged. The fallback applies only if the assignment itself throws.
			this._loggingLevelSwitch.MinimumLevel = (LogEventLevel)level;
		}
		catch
		{
			this._loggingLevelSwitch.MinimumLevel = LogEventLevel.Information;
		}
	}

	public async Task<bool> IsServerConnectionOfLowQualilty()
	{
		_loggerManager.Start();
		//Get the average of the stored connection timings
		int average = await _diagnosticDataService.GetConnectionTimingsAverage();

		//If not available, we are cancelling the test
		if(average < 0)
		{
			_loggerManager.End("5560015");
			return false;
		}

		Stopwatch stopWatch = new();
		stopWatch.Start();
		//We are now contacting server to retrive any new data
		await this._continuationHelper.ContinueOnErrorAsync(async () =>
		{
			var request = await this._dataRetention.GetSyncDatesDto();
			//We are setting diagnostic mode to true in order to get a response immediately
			request.DiagnosticMode = true;
			await this._syncWebClient.Post<CommunicationDto<bool>>(_consts.ApiEndpoints.NewDataExists, request);
		});

		stopWatch.Stop();

		//We are calculating how slow the connection was
		//If current connection is slower than average connection speed then user might be experiencing long data syncs
		if(stopWatch.Elapsed.TotalMilliseconds > average*3)
		{
			_loggerManager.End("6947086");
			return true;
		}
		//Connection speed is within the normal range
		_loggerManager.End("1656448");
		return false;
	}

	public List<string> GetAllLogs()
	{
		_loggerManager.Start();
		var currentFilesList = new List<string>();
		var sortedList = GetSortedFilePathList();
		// Starting at 1 leaves out the running session's file. The entries are file names from the
		// folder listing, while the backup added below is a full path.
		for (int i = 1; i < sortedList.Count; i++)
		{
			currentFilesList.Add(sortedList[i]);
		}

		var oldLogFile = GetBackupLogFilePathIfExist();
		if (!string.IsNullOrEmpty(oldLogFile))
			currentFilesList.Add(oldLogFile);
		_loggerManager.End("1812762");
		return currentFilesList;
	}
	#endregion

	#region private methods
	private bool CheckIfErrorOccured()
	{
		_loggerManager.Start();
		var filePathList = GetSortedFilePathList();
		// Matches the bracketed error and fatal level tokens in the written log text.
		var logErrorRegex = @"\[ERR\]|\[FTL\]";
		foreach (var filePath in filePathList)
		{
			if(filePath.EndsWith("txt") &&
				Regex.IsMatch(this._fileHelper.ReadAllText(filePath), logErrorRegex))
			{
				_loggerManager.End("9137241");
				return true;
			}
		}
		// The in-memory events are checked only when no listed file matched.
		bool found = Regex.IsMatch(string.Concat(this._inMemorySink.Events), logErrorRegex);

		var old_log_file = GetBackupLogFilePathIfExist();
		string log_content = string.Empty;
		if(!string.IsNullOrEmpty(old_log_file))
		{
			log_content = this._fileHelper.ReadAllText(old_log_file);
		}
		_loggerManager.End("6286605");
		// When memory holds no error token, the mere presence of a non-empty backup log counts as
		// an error; an empty or absent backup gives false.
		if (!found)
		{
			return !string.IsNullOrEmpty(log_content);
		}
		return found;
	}

	private List<string> GetSortedFilePathList()
	{
		return _fileHelper.GetSortedFilesPathList(this._logFolder);
	}

	private string GetBackupLogFilePathIfExist()
	{
		// The backup log sits directly in the documents folder, outside Logs, so pruning and
		// rolling never touch it.
		var oldLog = this._fileHelper.PathCombine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),"backup_log.txt");
		if (this._fileHelper.FileExists(oldLog))
			return oldLog;
		return string.Empty;
	}

	public List<LogDto> SelectLogDtoToUpload(List<LogDto> logDtoList, LogLevel logLevel)
	{
		var result = new List<LogDto>();
		// Keeps every LogLevel member whose numeric value is at least the threshold's. For a
		// threshold of 3, members valued 3 and above are kept.
		var levelDesc = ((LogLevel[])Enum.GetValues(typeof(LogLevel))).Cast<int>().Where(x=> x >= (int)logLevel).Cast<LogLevel>().ToList();
		foreach (var log in logDtoList)
		{
			// A log matches by comparing its Level text with each kept member's description, so a
			// level text matching no description is dropped.
			if(levelDesc.Any(x=> x.GetDescription()==log.Level))
			{
				result.Add(log);
			}
		}
		return result;
	}
	#endregion
}
