/*
 * Declares wrappers that await a caller's async delegate and return an OperationResult. The
 * generic class overload needs T to be a class with a parameterless constructor, so value-type
 * results use ContinueOnErrorStructAsync.
 */
using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Helpers;

public interface IContinuationHelper
{
    Task<OperationResult> ContinueOnErrorAsync(Func<Task> func);

    Task<OperationResult<T>> ContinueOnErrorAsync<T>(Func<Task<T>> func)
        where T : class, new();

    Task<OperationResultStruct<T>> ContinueOnErrorStructAsync<T>(Func<Task<T>> func)
        where T : struct;
}
