/*
 * Single asynchronous OpenInXrApp call that takes an estimation id.
 */
namespace ZalreTia.Interfaces.Services;

public interface ILauncherService
{
    Task OpenInXrApp(string estimationId);
}
