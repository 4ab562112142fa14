/*
 * Saves DiagnosticsModel timing records and returns the average connection timing as an int.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.DataServices
{
    public interface IDiagnosticDataService
    {
        Task Save(DiagnosticsModel timing);
        Task<int> GetConnectionTimingsAverage();
    }
}
