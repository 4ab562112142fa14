/*
 * Clearable control whose value is a nullable DateTime, so it can hold no date.
 */
namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestPlannedDate : IRequestClearableControl
{
    DateTime? GetValue();
    void SetValue(DateTime? value);
}
