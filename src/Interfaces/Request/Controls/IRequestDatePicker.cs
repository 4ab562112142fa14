/*
 * Clearable request control that also carries a settable IsValid flag.
 */
namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestDatePicker : IRequestClearableControl
{
    bool IsValid { get; set; }
}
