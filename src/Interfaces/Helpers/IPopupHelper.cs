/*
 * Declares asynchronous dialogs. These are plain messages, confirmations, action sheets with
 * callbacks or a returned choice, and two fixed version messages.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface IPopupHelper
{
    /// <summary>
    /// buttonText defaults to "OK", so a one-button message needs only a title and a message.
    /// </summary>
    Task ShowMessageAsync(string title, string message, string buttonText = "OK");
    Task<bool> ShowConfirmAsync(string title, string message, string okText, string cancelText);
    /// <summary>
    /// Calls to this callback overload raise a build warning through Obsolete. A call passing only
    /// the first four arguments binds to the bool-returning overload above, because that overload
    /// needs no defaulted parameters.
    /// </summary>
    [Obsolete("Please use Task<bool> ShowConfirmAsync")]
    Task ShowConfirmAsync(string title, string message, string okText, string cancelText, Func<Task> onOkCallback = null, Func<Task> onCancelCallback = null);
    /// <summary>
    /// The two callback overloads differ by a second option and its callback. Every callback is a
    /// Func&lt;Task&gt; that defaults to null.
    /// </summary>
    Task ShowActionSheetAsync(string message, string okText, string cancelText, string optionText, Func<Task> onOkCallback = null, Func<Task> onCancelCallback = null, Func<Task> onOptionCallback = null);
    Task ShowActionSheetAsync(string message, string okText, string cancelText, string optionText, string option2Text, Func<Task> onOkCallback = null, Func<Task> onCancelCallback = null, Func<Task> onOptionCallback = null, Func<Task> onOption2Callback = null);
    /// <summary>
    /// Action sheet with any number of options; returns the text of the tapped one, the cancel
    /// text, or null when dismissed.
    /// </summary>
    Task<string> ShowActionSheetAsync(string title, string cancelText, List<string> options);
    Task ShowInvalidVersionMessageAsync();
    Task ShowNewVersionDetectedMessageAsync();
}
