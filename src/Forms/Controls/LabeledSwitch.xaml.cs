/*
 * Shows a label next to a switch and keeps both in step with a LabeledSwichViewModel in both
 * directions. Assigning Model moves the PropertyChanged subscription from the old model to the new
 * one and copies Label, Value and IsEnabled into the controls. After that, each model event
 * updates only the matching control. User toggles are written back to Model.Value, and a tap on
 * the row flips the switch only while it is enabled.
 */
using System.ComponentModel;
using ZalreTia.ViewModel.Common;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Controls;

public partial class LabeledSwitch : ContentView
{
    public LabeledSwitch()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The change callback gets both the old and the new model, so the event subscription can be
    /// moved from one to the other.
    /// </summary>
    public static readonly BindableProperty ModelProperty =
        BindableProperty.Create(nameof(Model), typeof(LabeledSwichViewModel), typeof(LabeledSwitch), null, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) => ((LabeledSwitch)bindableObject).ModelPropertyChanged((LabeledSwichViewModel)oldValue, (LabeledSwichViewModel)newValue));

    public LabeledSwichViewModel Model
    {
        get
        {
            return (LabeledSwichViewModel)GetValue(ModelProperty);
        }

        set
        {
            SetValue(ModelProperty, value);
        }
    }

    /// <summary>
    /// Property names not listed here are ignored. With no model, the label is cleared and the
    /// switch shows off and disabled.
    /// </summary>
    private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(LabeledSwichViewModel.Label):
                LabelControl.Text = Model?.Label;
                break;
            case nameof(LabeledSwichViewModel.Value):
                SwitchControl.IsToggled = Model?.Value ?? false;
                break;
            case nameof(LabeledSwichViewModel.IsEnabled):
                SwitchControl.IsEnabled = Model?.IsEnabled ?? false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs after the bindable value has been stored, so Model already returns newValue inside this
    /// method.
    /// </summary>
    private void ModelPropertyChanged(LabeledSwichViewModel oldValue, LabeledSwichViewModel newValue)
    {
        if (oldValue != null)
        {
            oldValue.PropertyChanged -= ModelPropertyChanged;
        }

        if (newValue != null)
        {
            // Removing before adding keeps one subscription even if the same instance is assigned
            // again. The old model is unsubscribed above, so it stops updating this control after
            // being replaced.
            Model.PropertyChanged -= ModelPropertyChanged;
            Model.PropertyChanged += ModelPropertyChanged;

            LabelControl.Text = newValue.Label;
            SwitchControl.IsToggled = Model?.Value ?? false;
            SwitchControl.IsEnabled = Model?.IsEnabled ?? false;
        }
    }

    /// <summary>
    /// Pushes the switch state into the model. While Model is null, a toggle changes only the
    /// visible switch.
    /// </summary>
    void Switch_OnToggled(object sender, ToggledEventArgs e)
    {
        if (Model != null)
        {
            Model.Value = e.Value;
        }

    }

    /// <summary>
    /// Setting IsToggled raises the switch's Toggled event just as a finger toggle does. A tap on a
    /// disabled switch is ignored.
    /// </summary>
    void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        if (SwitchControl.IsEnabled)
        {
            SwitchControl.IsToggled = !SwitchControl.IsToggled;
        }
    }
}
