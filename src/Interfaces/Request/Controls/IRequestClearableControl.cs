/*
 * Request control contract extended with a bindable ClearCommand ICommand.
 */
using System.Windows.Input;

namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestClearableControl : IRequestControl
{
    ICommand ClearCommand { get; }
}
