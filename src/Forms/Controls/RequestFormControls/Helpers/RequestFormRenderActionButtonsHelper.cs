/*
 * Lays out a form control inside a one-row grid, with the inner content in a star-sized first
 * column and optional barcode and clear buttons in auto-sized columns to its right. Which buttons
 * appear depends on whether the outer control implements the barcode interface, the clearable
 * interface or both. The column definitions are added in that same order, so each button's column
 * index lines up. Each button is a tappable stack layout wrapping an icon label, and the
 * visibility refresh later toggles those stack layouts.
 */
using ZalreTia.Forms.Controls.RequestFormControls.Helpers;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.ViewModel.Common;
using System.Linq;

namespace ZalreTia.Forms.Controls.RequestFormControls.Helpers
{
    public class RequestFormRenderActionButtonsHelper : IRequestFormRenderActionButtonsHelper
    {
        public void RenderContentWithActionButtons(View abstractControl, Grid layoutContainer, View innerControl)
        {
            // This must run first, because it clears the grid's children and adds the columns the
            // buttons are placed into.
            PrepareContainerSplit(abstractControl, layoutContainer);
            Grid.SetRow(innerControl, 0);
            Grid.SetColumn(innerControl, 0);
            innerControl.VerticalOptions = LayoutOptions.Center;
            layoutContainer.Children.Add(innerControl);
            if (abstractControl is IRequestBarCodeControl abstractBarCodeControl)
            {
                StackLayout barcodeButton = PrepareButton(abstractBarCodeControl.BarcodeCommand, Icon.FA_barcode, "BarCodeButton");
                Grid.SetRow(barcodeButton, 0);
                Grid.SetColumn(barcodeButton, 1);
                layoutContainer.Children.Add(barcodeButton);
            }

            if (abstractControl is IRequestClearableControl clearableControl)
            {
                StackLayout clearButton = PrepareButton(clearableControl.ClearCommand, Icon.FA_Solid_times, "ClearButton");
                Grid.SetRow(clearButton, 0);
                // The clear button shifts right when a barcode button occupies column 1. A control
                // with both interfaces gets columns 0, 1 and 2, while a control that is only
                // clearable gets 0 and 1.
                Grid.SetColumn(clearButton, abstractControl is IRequestBarCodeControl ? 2 : 1);
                layoutContainer.Children.Add(clearButton);
            }
        }

        private void PrepareContainerSplit(View abstractControl, Grid layoutContainer)
        {
            layoutContainer.RowSpacing = 0;
            layoutContainer.ColumnSpacing = 0;
            layoutContainer.Children.Clear();
            layoutContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layoutContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            if (abstractControl is IRequestBarCodeControl)
            {
                layoutContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }

            if (abstractControl is IRequestClearableControl)
            {
                layoutContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
        }

        private StackLayout PrepareButton(System.Windows.Input.ICommand command, string tag, string automationId)
        {
            // When no "disabled" resource exists, res stays null and the text color falls back to
            // light gray.
            Application.Current.Resources.TryGetValue("disabled", out var res);
            FontAwesomeLabel buttonLabel = new FontAwesomeLabel
            {
                AutomationId = automationId,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                IconAwesomeTag = tag,
                Margin = new Thickness(4, 0, 0, 0),
                TextColor = (Color)res ?? MauiConsts.Colors.LightGray.Color
            };
            buttonLabel.FontSize = Device.GetNamedSize(NamedSize.Large, buttonLabel);
            // The command is set on the label and also on a tap recognizer of the wrapping layout,
            // so taps on the padding around the icon run it as well.
            buttonLabel.Command = command;
            StackLayout stackLayout = new StackLayout
            {
                Padding = new Thickness(6, 4, 4, 4),
                VerticalOptions = LayoutOptions.Center,
            };
            stackLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = command });
            stackLayout.Children.Add(buttonLabel);
            return stackLayout;
        }

        public void RenderContentWithCustomClearButton(View abstractControl, Grid layoutContainer, View innerControl, System.Windows.Input.ICommand command)
        {
            // The columns come from the control's interfaces, while the custom clear button always
            // goes into column 1.
            PrepareContainerSplit(abstractControl, layoutContainer);
            Grid.SetRow(innerControl, 0);
            Grid.SetColumn(innerControl, 0);
            innerControl.VerticalOptions = LayoutOptions.Center;
            layoutContainer.Children.Add(innerControl);
            StackLayout clearButton = PrepareButton(command, Icon.FA_Solid_times, "CustomClearButton");
            Grid.SetRow(clearButton, 0);
            Grid.SetColumn(clearButton, 1);
            layoutContainer.Children.Add(clearButton);
        }

        public void RefreshActionButtonsVisibility(Grid layoutContainer, View innerControl, bool isEnabled, bool? isMandatory = null)
        {
            // When isMandatory is given, buttons show only for a control that is enabled and not
            // mandatory, so enabled and mandatory gives hidden. Without isMandatory, visibility
            // follows isEnabled alone.
            bool isVisible = isMandatory.HasValue ? (isEnabled && !isMandatory.Value) : isEnabled;
            // The button wrappers from PrepareButton are StackLayouts, so this selects them, and
            // any other StackLayout child of the grid is toggled too.
            var actionButtonsContainers = layoutContainer.Children.OfType<StackLayout>();
            foreach (var buttonContainer in actionButtonsContainers)
            {
                buttonContainer.IsVisible = isVisible;
            }
        }

    }
}
