using System.Windows.Input;
using ZalreTia.Forms.Controls;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Custom;

/// <summary>
/// Base page for drawing (signatures): shows the image at Source under a drawing pad and hands
/// the drawing over as image bytes through DrawingBitmapData (one way to source), as
/// PieceWorkSignaturePage does. The pad draws in one pen; ShowUndoRedo and ShowPaintTools are kept
/// for the pages that set them, and there are no such tools to show.
/// </summary>
public class DrawContentPage : TelvavikPathContentPage
{
    public static readonly BindableProperty SourceProperty =
        BindableProperty.Create(nameof(Source), typeof(string), typeof(DrawContentPage));

    public static readonly BindableProperty DrawingBitmapDataProperty =
        BindableProperty.Create(nameof(DrawingBitmapData), typeof(byte[]), typeof(DrawContentPage), null, BindingMode.OneWayToSource);

    public static readonly BindableProperty ActivityIndicatorRunProperty =
        BindableProperty.Create(nameof(ActivityIndicatorRun), typeof(bool), typeof(DrawContentPage), false);

    public static readonly BindableProperty DoneCommandProperty =
        BindableProperty.Create(nameof(DoneCommand), typeof(ICommand), typeof(DrawContentPage));

    public static readonly BindableProperty BackCommandProperty =
        BindableProperty.Create(nameof(BackCommand), typeof(ICommand), typeof(DrawContentPage));

    public static readonly BindableProperty ShowUndoRedoProperty =
        BindableProperty.Create(nameof(ShowUndoRedo), typeof(bool), typeof(DrawContentPage), true);

    public static readonly BindableProperty ShowPaintToolsProperty =
        BindableProperty.Create(nameof(ShowPaintTools), typeof(bool), typeof(DrawContentPage), true);

    private readonly DrawableImageView _drawingView;

    public DrawContentPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        // The back arrow comes first; the done tick is added by the page's own XAML after it.
        var backItem = new CustomToolBarItem { AutomationId = "BackButton", Glyph = Icon.FA_arrow_left };
        backItem.SetBinding(MenuItem.CommandProperty, new Binding(nameof(BackCommand), source: this));
        ToolbarItems.Add(backItem);

        var image = new Image { Aspect = Aspect.AspectFit };
        image.SetBinding(Image.SourceProperty, new Binding(nameof(Source), source: this));

        _drawingView = new DrawableImageView { AutomationId = "SignatureView" };
        // The drawing view reports its bytes after each stroke; they are passed on to the binding.
        _drawingView.OnBitmapPropertyChanged = data => DrawingBitmapData = data;

        var activityIndicator = new ActivityIndicator
        {
            AutomationId = "ActivityIndicator",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(ActivityIndicatorRun), source: this));
        activityIndicator.SetBinding(IsVisibleProperty, new Binding(nameof(ActivityIndicatorRun), source: this));
        if (Application.Current?.Resources.TryGetValue("primary", out var primary) == true)
        {
            activityIndicator.Color = (Color)primary;
        }

        var drawingArea = new Grid { BackgroundColor = MauiConsts.Colors.White.Color };
        drawingArea.Children.Add(image);
        drawingArea.Children.Add(_drawingView);
        drawingArea.Children.Add(activityIndicator);

        Content = drawingArea;
    }

    public string Source
    {
        get => (string)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public byte[] DrawingBitmapData
    {
        get => (byte[])GetValue(DrawingBitmapDataProperty);
        set => SetValue(DrawingBitmapDataProperty, value);
    }

    public bool ActivityIndicatorRun
    {
        get => (bool)GetValue(ActivityIndicatorRunProperty);
        set => SetValue(ActivityIndicatorRunProperty, value);
    }

    public ICommand DoneCommand
    {
        get => (ICommand)GetValue(DoneCommandProperty);
        set => SetValue(DoneCommandProperty, value);
    }

    public ICommand BackCommand
    {
        get => (ICommand)GetValue(BackCommandProperty);
        set => SetValue(BackCommandProperty, value);
    }

    public bool ShowUndoRedo
    {
        get => (bool)GetValue(ShowUndoRedoProperty);
        set => SetValue(ShowUndoRedoProperty, value);
    }

    public bool ShowPaintTools
    {
        get => (bool)GetValue(ShowPaintToolsProperty);
        set => SetValue(ShowPaintToolsProperty, value);
    }
}
