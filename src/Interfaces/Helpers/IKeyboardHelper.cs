/*
 * Declares one void call, HideKeyboard.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface IKeyboardHelper
{
    void HideKeyboard();
}
