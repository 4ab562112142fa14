using System.Windows.Input;

namespace ZalreTia.ViewModel.Interfaces;

/// <summary>
/// Wraps delegates as ICommand, so view models do not depend on one concrete command type.
/// </summary>
public interface ICommandFactory
{
    /// <summary>
    /// Creates a command with a parameter and a condition for execution.
    /// </summary>
    /// <typeparam name="T">Parameter type.</typeparam>
    /// <param name="executeAction">Execution action.</param>
    /// <param name="canExecuteFunc">Condition for execution.</param>
    /// <returns>The created command.</returns>
    ICommand CreateCommand<T>(Action<T> executeAction, Func<T, bool> canExecuteFunc);
    
    /// <summary>
    /// Creates a command with a parameter.
    /// </summary>
    /// <typeparam name="T">Parameter type.</typeparam>
    /// <param name="executeAction">Execution action.</param>
    /// <returns>The created command.</returns>
    ICommand CreateCommand<T>(Action<T> executeAction);
    
    /// <summary>
    /// Creates a command with a condition for execution.
    /// </summary>
    /// <param name="executeAction">Execution action.</param>
    /// <param name="canExecuteFunc">Condition for execution.</param>
    /// <returns>The created command.</returns>
    ICommand CreateCommand(Action executeAction, Func<bool> canExecuteFunc);
    
    /// <summary>
    /// Creates a new instance of an ICommand.
    /// </summary>
    /// <param name="executeAction">The action method to run</param>
    /// <returns>ICommand</returns>
    ICommand CreateCommand(Action executeAction);
}
