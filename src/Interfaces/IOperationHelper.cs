/*
 * Wraps actions and async tasks, and handles exceptions, with the caller's member name and file
 * path filled in by the compiler. A busy flag lets callers skip work while an operation runs.
 * UserActionIgnoreIsBusy is the only member whose name marks it as not using that flag.
 */
using System.Runtime.CompilerServices;

namespace ZalreTia.Interfaces;

public interface IOperationHelper
{
    /// <summary>
    /// TelvavikPathContentPage reads IsBusy to drop back presses during a running operation.
    /// </summary>
    bool IsBusy { get; }

    /// <summary>
    /// className is filled by CallerFilePath, so it holds the caller's source file path, not a type
    /// name; the same holds for every member here.
    /// </summary>
    void Exec(Action action, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    void UserAction(Action action, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    Task ExecAsync(Func<Task> task, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    Task UserActionAsync(Func<Task> task, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    void HandleException(Exception ex, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
    void UserActionIgnoreIsBusy(Action action, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "");
}
