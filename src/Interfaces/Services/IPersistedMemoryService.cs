/*
 * Settable current UserModel and JobsiteModel, plus a read-only last-user id.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Services;

public interface IPersistedMemoryService
{
    UserModel CurrentUser { get; set; }
    string LastLoggedInUserId { get; }
    JobsiteModel CurrentJobsiteModel { get; set; }
}
