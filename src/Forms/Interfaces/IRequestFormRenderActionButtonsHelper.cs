/*
 * Places action buttons beside a request form control inside a Grid, optionally with a custom
 * clear command. It later refreshes their visibility from the enabled state and an optional
 * mandatory flag.
 */
using System.Windows.Input;

namespace ZalreTia.Forms.Interfaces;

public interface IRequestFormRenderActionButtonsHelper
{
    void RenderContentWithActionButtons(View abstractControl, Grid layoutContainer, View innerControl);
    void RenderContentWithCustomClearButton(View abstractControl, Grid layoutContainer, View innerControl, ICommand command);
    void RefreshActionButtonsVisibility(Grid layoutContainer, View innerControl, bool isEnabled, bool? isMandatory = null);
}
