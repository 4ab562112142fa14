/*
 * Runs an asynchronous delegate and turns a fixed set of exception types into an OperationResult
 * carrying the exception and an ErrorCode, so callers branch on a result instead of catching.
 * Three overloads cover delegates with no result, a reference-type result and a value-type result;
 * a successful call is wrapped with no error. Most handled exceptions are logged at info level
 * with a short message, while forbidden errors are mapped and logged through GetErrorCode.
 * Exception types not listed propagate to the caller unchanged.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using System.Net;

namespace ZalreTia.Services.Helpers;

public class ContinuationHelper : IContinuationHelper
{
    private readonly ILoggerManager _loggerManager;

    public ContinuationHelper(ILoggerManager loggerManager)
    {
        _loggerManager = loggerManager;
    }

    public async Task<OperationResult> ContinueOnErrorAsync(Func<Task> func)
    {
        try
        {
            // Catch clauses are tested top to bottom and the first matching type wins;
            // TaskCanceledException derives from OperationCanceledException, so a canceled or
            // timed-out HttpClient call lands in the OperationCancelled branch, not Timeout.
            await func.Invoke();

            return new OperationResult();
        }
        catch (ForbiddenException forbiddenException)
        {
            // No log call here; GetErrorCode writes the log line while choosing the code.
            return new OperationResult(forbiddenException, GetErrorCode(forbiddenException.ForbiddenReason));
        }
        catch (NetworkException networkEx)
        {
            _loggerManager.Info("Network exception");

            // The code is taken from the exception itself rather than fixed, as in the
            // ContinuationException branch.
            return new OperationResult(networkEx, networkEx.ErrorCode);
        }
        catch (ContinuationException contEx)
        {
            // Logs the full exception text, stack trace included, unlike the fixed messages of the
            // other branches.
            _loggerManager.Info(contEx.ToString());

            return new OperationResult(contEx, contEx.ErrorCode);
        }
        catch (OperationCanceledException opCancelledEx)
        {
            _loggerManager.Info("Operation canceled");

            return new OperationResult(opCancelledEx, ErrorCode.OperationCancelled);
        }
        catch (TimeoutException toEx)
        {
            _loggerManager.Info("Timeout");

            return new OperationResult(toEx, ErrorCode.Timeout);
        }
        catch (HttpRequestException httpEx)
        {
            _loggerManager.Info("HttpRequest exception");

            return new OperationResult(httpEx, ErrorCode.HttpRequestProblem);
        }
        catch (WebException webEx)
        {
            _loggerManager.Info("Web exception");

            // WebException maps to the same code as HttpRequestException; this catch exists only
            // in this overload, so in the other two a WebException propagates.
            return new OperationResult(webEx, ErrorCode.HttpRequestProblem);
        }
    }

    /// <summary>
    /// T must be a class with a parameterless constructor; the awaited result is handed to
    /// OperationResult&lt;T&gt; as returned.
    /// </summary>
    public async Task<OperationResult<T>> ContinueOnErrorAsync<T>(Func<Task<T>> func) where T : class, new()
    {
        try
        {
            var res = await func.Invoke();

            return new OperationResult<T>(res);
        }
        catch (ForbiddenException forbiddenException)
        {
            return new OperationResult<T>(forbiddenException, GetErrorCode(forbiddenException.ForbiddenReason));
        }
        catch (NetworkException networkEx)
        {
            _loggerManager.Info("Network exception");

            return new OperationResult<T>(networkEx, networkEx.ErrorCode);
        }
        catch (ContinuationException contEx)
        {
            _loggerManager.Info(contEx.ToString());

            return new OperationResult<T>(contEx, contEx.ErrorCode);
        }
        catch (OperationCanceledException opCancelledEx)
        {
            _loggerManager.Info("Operation canceled");

            return new OperationResult<T>(opCancelledEx, ErrorCode.OperationCancelled);
        }
        catch (TimeoutException toEx)
        {
            _loggerManager.Info("Timeout");

            return new OperationResult<T>(toEx, ErrorCode.Timeout);
        }
        catch (HttpRequestException httpEx)
        {
            _loggerManager.Info("HttpRequest exception");

            return new OperationResult<T>(httpEx, ErrorCode.HttpRequestProblem);
        }
    }

    /// <summary>
    /// Value-type counterpart of the overload above, with the same set of catches.
    /// </summary>
    public async Task<OperationResultStruct<T>> ContinueOnErrorStructAsync<T>(Func<Task<T>> func) where T : struct
    {
        try
        {
            var res = await func.Invoke();

            return new OperationResultStruct<T>(res);
        }
        catch (ForbiddenException forbiddenException)
        {
            return new OperationResultStruct<T>(forbiddenException, GetErrorCode(forbiddenException.ForbiddenReason));
        }
        catch (NetworkException networkEx)
        {
            _loggerManager.Info("Network exception");

            return new OperationResultStruct<T>(networkEx, networkEx.ErrorCode);
        }
        catch (ContinuationException contEx)
        {
            _loggerManager.Info(contEx.ToString());

            return new OperationResultStruct<T>(contEx, contEx.ErrorCode);
        }
        catch (OperationCanceledException opCancelledEx)
        {
            _loggerManager.Info("Operation canceled");

            return new OperationResultStruct<T>(opCancelledEx, ErrorCode.OperationCancelled);
        }
        catch (TimeoutException toEx)
        {
            _loggerManager.Info("Timeout");

            return new OperationResultStruct<T>(toEx, ErrorCode.Timeout);
        }
        catch (HttpRequestException httpEx)
        {
            _loggerManager.Info("HttpRequest exception");

            return new OperationResultStruct<T>(httpEx, ErrorCode.HttpRequestProblem);
        }
    }

    /// <summary>
    /// Maps each known forbidden reason to its error code and log message; any reason without a
    /// case falls to the generic Forbidden code.
    /// </summary>
    private ErrorCode GetErrorCode(ForbiddenReason forbiddenReason)
    {
        ErrorCode code;
        string logMessage;
        switch (forbiddenReason)
        {
            case ForbiddenReason.InvalidVersion:
                logMessage = "Invalid version";
                code = ErrorCode.InvalidVersion;
                break;
            case ForbiddenReason.WrongPassCode:
                logMessage = "Wrong pass code";
                code = ErrorCode.WrongPassCode;
                break;
            case ForbiddenReason.PassCodeExpired:
                logMessage = "Pass code expired";
                code = ErrorCode.PassCodeExpired;
                break;
            case ForbiddenReason.UserIsNotRegistered:
                logMessage = "User is not registered";
                code = ErrorCode.UserIsNotRegistered;
                break;
            case ForbiddenReason.UserRemovedFromJobsite:
                logMessage = "User removed from jobsite";
                code = ErrorCode.UserRemovedFromJobsite;
                break;
            default:
                logMessage = "Forbidden exception";
                code = ErrorCode.Forbidden;
                break;
        }

        // Exactly one log line is written per forbidden exception, after the switch has chosen the
        // message.
        _loggerManager.Info(logMessage);
        return code;
    }
}
