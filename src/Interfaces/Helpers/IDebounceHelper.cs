/*
 * Invoke takes an action and a delay in milliseconds that defaults to 1000, which is one second.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface IDebounceHelper
{
    void Invoke(Action action, int milliseconds = 1000);
}
