/*
 * Runs caller-supplied work inside a catch-all that logs any exception and then closes the
 * application through the device helper. Exec and ExecAsync add only that handling. The UserAction
 * methods also log a start, an info entry and an end around the work. The plain and async variants
 * share the IsBusy flag, so a call that arrives while another is running is dropped without
 * running. Caller attributes fill methodName with the calling member and className with the
 * caller's source file path for the log entries.
 */
using System.Runtime.CompilerServices;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.Helpers
{
    public class OperationHelper : IOperationHelper
    {
        private readonly ILoggerManager _loggerManager;
        private readonly IDeviceHelper _deviceHelper;

        public OperationHelper(ILoggerManager loggerManager, IDeviceHelper deviceHelper)
        {
            _loggerManager = loggerManager;
            _deviceHelper = deviceHelper;
        }


        /// <summary>
        /// Set only by UserAction and UserActionAsync; their finally blocks clear it on success and
        /// failure alike, so a thrown exception cannot leave later actions blocked.
        /// </summary>
        public bool IsBusy { get; private set; }

        public async Task ExecAsync(Func<Task> task, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
        {
            try
            {
                await task();
            }
            catch (Exception ex)
            {
                HandleException(ex, methodName, className);
            }
        }

        public void Exec(Action action, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                HandleException(ex, methodName, className);
            }
        }

        /// <summary>
        /// if busy ignore method call
        /// </summary>
        /// <param name="action">user action</param>
        public void UserAction(Action action, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                _loggerManager.Start(methodName, className);
                _loggerManager.Info(string.Empty, methodName, className);
                action();
                // Skipped when action throws, so a failed action logs Start and the error but no
                // End.
                _loggerManager.End(methodName, className);
            }
            catch (Exception ex)
            {
                HandleException(ex, methodName, className);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task UserActionAsync(Func<Task> task, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
        {
            // Returns a completed task without awaiting anything, so a second tap during an
            // awaited first action neither runs nor logs.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                _loggerManager.Start(methodName, className);
                _loggerManager.Info(string.Empty, methodName, className);
                await task();
                _loggerManager.End(methodName, className);
            }
            catch (Exception ex)
            {
                HandleException(ex, methodName, className);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// ignor IsBusy flag method have to know what it does
        /// </summary>
        public void UserActionIgnoreIsBusy(Action action, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
        {
            try
            {
                _loggerManager.Start(methodName, className);
                _loggerManager.Info(string.Empty, methodName, className);
                action();
                _loggerManager.End(methodName, className);
            }
            catch (Exception ex)
            {
                HandleException(ex, methodName, className);
            }
        }

        public void HandleException(Exception ex, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
        {
            // Logging comes before closing so the error is recorded before the application exits;
            // every catch in this class ends here.
            _loggerManager.Error(ex, methodName, className);
            _deviceHelper.CloseApplication();
        }
    }
}
