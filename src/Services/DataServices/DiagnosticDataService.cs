/*
 * Keeps a rolling set of diagnostics timing rows and averages their new-data check timings. Save
 * trims one row before each insert once the table is over its limit. The average is computed only
 * when enough rows exist.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.DataServices;

public class DiagnosticDataService : IDiagnosticDataService
{
    private readonly ILoggerManager _loggerManager;
    private readonly IRepositorySet _repositorySet;

    /// <summary>
    /// Once more than 20 rows exist, each save deletes one row before inserting, so the row count
    /// stops growing; with 21 rows, for example, a save leaves 21.
    /// </summary>
    private readonly int MAX_STORAGE_COUNT = 20;
    /// <summary>
    /// Fewer rows than this make GetConnectionTimingsAverage return -1.
    /// </summary>
    private readonly int MIN_DIAGNOSTICS_FOR_USABLE_AVG = 5;

    public DiagnosticDataService(ILoggerManager loggerManager, IRepositorySet repositorySet)
    {
        _loggerManager = loggerManager;
        _repositorySet = repositorySet;
    }


    /**
     * To retain 'X' number of data object,
     * If Count >  X, 
     *      Delete one from top
     * End
     * 
     * Store a diagnostic object with timings
     */
    public async Task Save(DiagnosticsModel timing)
    {
        _loggerManager.Start();

        var diagnosticObjects = await _repositorySet.DiagnosticRepository.GetAllAsync();
        if (diagnosticObjects.Count > MAX_STORAGE_COUNT)
        {
            // The row removed is the one the repository's GetFirstOrDefault returns, and the new
            // timing is added afterwards in every case.
            var diagnosticsModel = await _repositorySet.DiagnosticRepository.GetFirstOrDefault();
            await _repositorySet.DiagnosticRepository.DeleteAsync(diagnosticsModel);
        }

        await _repositorySet.DiagnosticRepository.InsertAsync(timing);

        _loggerManager.End();
    }

    public async Task<int> GetConnectionTimingsAverage()
    {
        _loggerManager.Start();

        var diagnosticObjects = await _repositorySet.DiagnosticRepository.GetAllAsync();
        // -1 marks too little data and is not a real average, so callers must check for it before
        // using the value.
        if (diagnosticObjects.Count < MIN_DIAGNOSTICS_FOR_USABLE_AVG)
        {
            _loggerManager.End();
            return -1;
        }

        // The average is computed as a double and cast to int, dropping the fraction: timings 100,
        // 100, 100, 100 and 101 average 100.2 and yield 100.
        int average = (int)diagnosticObjects.Select(x => x.CheckNewDataTiming).ToList().Average();

        _loggerManager.End();

        return average;
    }
}
