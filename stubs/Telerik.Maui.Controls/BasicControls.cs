// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// The simple controls, built on the MAUI controls they look like.
namespace Telerik.Maui.Controls;

/// <summary>A text entry: a MAUI Entry.</summary>
public class RadEntry : Entry
{
}

/// <summary>A button: a MAUI Button with a border given per side and a vertical content alignment.</summary>
public class RadButton : Button
{
    public static readonly BindableProperty BorderThicknessProperty =
        BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadButton), default(Thickness));

    public static readonly BindableProperty VerticalContentAlignmentProperty =
        BindableProperty.Create(nameof(VerticalContentAlignment), typeof(TextAlignment), typeof(RadButton), TextAlignment.Center);

    public Thickness BorderThickness
    {
        get => (Thickness)GetValue(BorderThicknessProperty);
        set => SetValue(BorderThicknessProperty, value);
    }

    public TextAlignment VerticalContentAlignment
    {
        get => (TextAlignment)GetValue(VerticalContentAlignmentProperty);
        set => SetValue(VerticalContentAlignmentProperty, value);
    }
}

/// <summary>A border around one piece of content, with a corner radius given per corner.</summary>
public class RadBorder : ContentView
{
    public static readonly BindableProperty CornerRadiusProperty =
        BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(RadBorder), default(Thickness));

    public Thickness CornerRadius
    {
        get => (Thickness)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }
}

/// <summary>An image editor; here it only holds the image it shows.</summary>
public class RadImageEditor : View
{
    public static readonly BindableProperty SourceProperty =
        BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(RadImageEditor));

    public ImageSource Source
    {
        get => (ImageSource)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }
}
