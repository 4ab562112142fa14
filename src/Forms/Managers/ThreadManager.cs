/*
 * Runs asynchronous delegates on the MAUI main thread and hands their result or exception back to
 * the awaiting caller through a TaskCompletionSource. The non-generic overload logs around the
 * call and wraps the delegate so it returns true, then passes it to the generic overload. The
 * generic overload queues the work with MainThread.BeginInvokeOnMainThread and runs it inside an
 * IOperationHelper taken from the service locator. InvokeAction then completes the source. The
 * caller's member name and file path are passed on to the logger and the operation helper.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.ApplicationModel;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Forms.Managers;

public class ThreadManager : IThreadManager
{
    private readonly ILoggerManager _loggerManager;

    public ThreadManager(ILoggerManager loggerManager)
    {
        _loggerManager = loggerManager;
    }

    public async Task BeginInvokeOnMainThreadAsync(Func<Task> task, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        _loggerManager.Start(methodName, className);

        // The bool result only lets the generic path be reused; its value is discarded here.
        await BeginInvokeOnMainThreadAsync<bool>(
                                                 async () =>
                                                 {
                                                     _loggerManager.Start(nameof(BeginInvokeOnMainThreadAsync));
                                                     await task();
                                                     _loggerManager.End();

                                                     return true;
                                                 }, methodName,
                                                 className);

        _loggerManager.End(methodName, className);
    }

    public async Task<T> BeginInvokeOnMainThreadAsync<T>(Func<Task<T>> task, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
    {
        var operation = CommonServiceLocator.ServiceLocator.Current.GetInstance<IOperationHelper>();
        // The caller awaits this source rather than the queued work, because
        // BeginInvokeOnMainThread only queues the callback and can return before it has run.
        var tcs = new TaskCompletionSource<T>();
        MainThread.BeginInvokeOnMainThread(
                                           () =>
                                           {
                                               // The task returned by ExecAsync is not awaited, so
                                               // completion reaches the caller only through tcs.
                                               operation.ExecAsync(
                                                                   async () =>
                                                                   {
                                                                       await InvokeAction(task, tcs);
                                                                       return;
                                                                   }, methodName,
                                                                   className);
                                           });
        return await tcs.Task;
    }

    private async Task InvokeAction<T>(Func<Task<T>> task, TaskCompletionSource<T> tcs)
    {
        // When task throws, the exception is passed to tcs so the awaiting caller receives it.
        try
        {
            tcs.TrySetResult(await task());
        }
        catch (Exception ex)
        {
            tcs.TrySetException(ex);
            // Rethrowing after TrySetException lets the failure also leave the delegate given to
            // ExecAsync, while the caller still receives it through tcs.
            throw;
        }
    }
}
