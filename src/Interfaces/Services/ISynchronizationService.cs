/*
 * Reports pending uploads as an int-to-int summary dictionary, plus one asynchronous bool check
 * per item kind.
 */
namespace ZalreTia.Interfaces.Services;

public interface ISynchronizationService
{
    Task<Dictionary<int, int>> GetUnsynchronizedItemsSummary();
    Task<bool> IsAnyPictureToUpload();
    Task<bool> IsAnyLemToUpload();
    Task<bool> IsAnyMovementToUpload();
    Task<bool> IsAnyInspectionToUpload();
    Task<bool> IsAnyRequestToUpload();
    Task<bool> IsAnyScaffoldWorkLogToUpload();
}
