// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// RadDatePicker and RadTimePicker on a common RadPickerBase: the picked value is a nullable
// property; the popup is the host's to show, which calls Accept with what was picked.
using System.Windows.Input;

namespace Telerik.Maui.Controls;

public abstract class RadPickerBase : TemplatedView
{
    public static readonly BindableProperty PopupSettingsProperty =
        BindableProperty.Create(nameof(PopupSettings), typeof(PickerPopupSettings), typeof(RadPickerBase),
            propertyChanged: (b, o, n) => ((RadPickerBase)b).OnPopupSettingsChanged((PickerPopupSettings)n));

    /// <summary>
    /// The appearance properties from here through IsClearButtonVisible are only stored in this
    /// stub and nothing reads them, whereas Telerik's picker draws its placeholder, shown value,
    /// spinner header, border and clear button from them.
    /// </summary>
    public static readonly BindableProperty PlaceholderProperty =
        BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(RadPickerBase));

    public static readonly BindableProperty PlaceholderTemplateProperty =
        BindableProperty.Create(nameof(PlaceholderTemplate), typeof(ControlTemplate), typeof(RadPickerBase));

    public static readonly BindableProperty DisplayTemplateProperty =
        BindableProperty.Create(nameof(DisplayTemplate), typeof(ControlTemplate), typeof(RadPickerBase));

    public static readonly BindableProperty SpinnerHeaderStyleProperty =
        BindableProperty.Create(nameof(SpinnerHeaderStyle), typeof(Style), typeof(RadPickerBase));

    public static readonly BindableProperty PlaceholderLabelStyleProperty =
        BindableProperty.Create(nameof(PlaceholderLabelStyle), typeof(Style), typeof(RadPickerBase));

    public static readonly BindableProperty BorderColorProperty =
        BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RadPickerBase));

    public static readonly BindableProperty IsClearButtonVisibleProperty =
        BindableProperty.Create(nameof(IsClearButtonVisible), typeof(bool), typeof(RadPickerBase), true);

    /// <summary>Raised whenever the picked value changes.</summary>
    public event EventHandler SelectionChanged;

    public PickerPopupSettings PopupSettings
    {
        get => (PickerPopupSettings)GetValue(PopupSettingsProperty);
        set => SetValue(PopupSettingsProperty, value);
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    public ControlTemplate PlaceholderTemplate
    {
        get => (ControlTemplate)GetValue(PlaceholderTemplateProperty);
        set => SetValue(PlaceholderTemplateProperty, value);
    }

    public ControlTemplate DisplayTemplate
    {
        get => (ControlTemplate)GetValue(DisplayTemplateProperty);
        set => SetValue(DisplayTemplateProperty, value);
    }

    public Style SpinnerHeaderStyle
    {
        get => (Style)GetValue(SpinnerHeaderStyleProperty);
        set => SetValue(SpinnerHeaderStyleProperty, value);
    }

    public Style PlaceholderLabelStyle
    {
        get => (Style)GetValue(PlaceholderLabelStyleProperty);
        set => SetValue(PlaceholderLabelStyleProperty, value);
    }

    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set => SetValue(BorderColorProperty, value);
    }

    public bool IsClearButtonVisible
    {
        get => (bool)GetValue(IsClearButtonVisibleProperty);
        set => SetValue(IsClearButtonVisibleProperty, value);
    }

    protected void RaiseSelectionChanged() => SelectionChanged?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// The popup's OK button: runs PopupSettings.AcceptCommand when one is set (its parameter is
    /// the picked value).
    /// </summary>
    protected void RunAcceptCommand(object value)
    {
        var command = PopupSettings?.AcceptCommand;
        if (command != null && command.CanExecute(value))
        {
            command.Execute(value);
        }
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (PopupSettings != null)
        {
            SetInheritedBindingContext(PopupSettings, BindingContext);
        }
    }

    private void OnPopupSettingsChanged(PickerPopupSettings settings)
    {
        if (settings != null)
        {
            SetInheritedBindingContext(settings, BindingContext);
        }
    }
}

/// <summary>Settings of a picker's popup; it takes the picker's BindingContext.</summary>
public class PickerPopupSettings : BindableObject
{
    public static readonly BindableProperty AcceptCommandProperty =
        BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(PickerPopupSettings));

    public ICommand AcceptCommand
    {
        get => (ICommand)GetValue(AcceptCommandProperty);
        set => SetValue(AcceptCommandProperty, value);
    }
}

public class RadDatePicker : RadPickerBase
{
    public static readonly BindableProperty DateProperty =
        BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(RadDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadDatePicker)b).RaiseSelectionChanged());

    public static readonly BindableProperty MinimumDateProperty =
        BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(RadDatePicker), new DateTime(1900, 1, 1));

    public static readonly BindableProperty MaximumDateProperty =
        BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(RadDatePicker), new DateTime(2100, 12, 31));

    public static readonly BindableProperty DefaultHighlightedDateProperty =
        BindableProperty.Create(nameof(DefaultHighlightedDate), typeof(DateTime?), typeof(RadDatePicker));

    public DateTime? Date
    {
        get => (DateTime?)GetValue(DateProperty);
        set => SetValue(DateProperty, value);
    }

    public DateTime MinimumDate
    {
        get => (DateTime)GetValue(MinimumDateProperty);
        set => SetValue(MinimumDateProperty, value);
    }

    public DateTime MaximumDate
    {
        get => (DateTime)GetValue(MaximumDateProperty);
        set => SetValue(MaximumDateProperty, value);
    }

    /// <summary>The date the popup shows first while Date is null.</summary>
    public DateTime? DefaultHighlightedDate
    {
        get => (DateTime?)GetValue(DefaultHighlightedDateProperty);
        set => SetValue(DefaultHighlightedDateProperty, value);
    }

    /// <summary>
    /// What OK in the popup does: Date takes the picked date (not checked against Minimum/MaximumDate,
    /// the popup offers only dates within them), then PopupSettings.AcceptCommand runs.
    /// </summary>
    public void Accept(DateTime? date)
    {
        Date = date;
        RunAcceptCommand(date);
    }
}

public class RadTimePicker : RadPickerBase
{
    public static readonly BindableProperty TimeProperty =
        BindableProperty.Create(nameof(Time), typeof(TimeSpan?), typeof(RadTimePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadTimePicker)b).RaiseSelectionChanged());

    public TimeSpan? Time
    {
        get => (TimeSpan?)GetValue(TimeProperty);
        set => SetValue(TimeProperty, value);
    }

    /// <summary>What OK in the popup does: Time takes the picked time, then PopupSettings.AcceptCommand runs.</summary>
    public void Accept(TimeSpan? time)
    {
        Time = time;
        RunAcceptCommand(time);
    }
}
