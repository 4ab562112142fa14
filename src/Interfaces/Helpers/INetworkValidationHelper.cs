/*
 * Declares two asynchronous yes/no checks: IsUrlValid for a given URL and CheckServerConnection.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface INetworkValidationHelper
{
    Task<bool> IsUrlValid(string url);
    Task<bool> CheckServerConnection();
}
