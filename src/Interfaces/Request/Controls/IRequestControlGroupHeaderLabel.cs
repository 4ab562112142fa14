/*
 * Group header label contract: text, visibility, layout and visibility refresh.
 */
namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestControlGroupHeaderLabel
{
    string Text { get; set; }
    bool IsVisible { get; set; }
    void SetLayout();
    void UpdateVisibility();
}
