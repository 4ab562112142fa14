/*
 * Declares running an async delegate through BeginInvokeOnMainThreadAsync, with or without a
 * result of type T. The calling member and file path are captured through CallerMemberName and
 * CallerFilePath.
 */
using System.Runtime.CompilerServices;

namespace ZalreTia.Interfaces.Managers;

public interface IThreadManager
{
    Task BeginInvokeOnMainThreadAsync(Func<Task> task,
        [CallerMemberName] string methodName = "",
        [CallerFilePath] string className = "");

    Task<T> BeginInvokeOnMainThreadAsync<T>(Func<Task<T>> task,
        [CallerMemberName] string methodName = "",
        [CallerFilePath] string className = "");
}
