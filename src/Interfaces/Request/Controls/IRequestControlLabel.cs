/*
 * Control label contract with text through GetValue/SetValue and an AutomationId.
 */
namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestControlLabel
{
    string AutomationId { get; set; }

    string GetValue();
    void SetValue(string text);
}
