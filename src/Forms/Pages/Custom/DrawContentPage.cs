using System.Windows.Input;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using ZalreTia.Forms.Controls;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Custom;

/// <summary>
/// Base page for drawing (signatures): shows the image at Source under a drawing pad and hands
/// the drawing over as image bytes through DrawingBitmapData (one way to source), as
/// PieceWorkSignaturePage does. Undo/redo with a done button, and the paint tools, can be hidden.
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
    private readonly Stack<IDrawingLine> _redoStack = new Stack<IDrawingLine>();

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
        _drawingView.DrawingLineCompleted += (s, e) => _redoStack.Clear();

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

        var undoRedoMenu = BuildUndoRedoMenu();
        var paintTools = BuildPaintTools();

        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            }
        };
        grid.Add(undoRedoMenu, 0, 0);
        grid.Add(drawingArea, 0, 1);
        grid.Add(paintTools, 0, 2);

        Content = grid;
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

    /// <summary>
    /// Undo, redo and done, laid out as in ImageWithDrawingCanvas.
    /// </summary>
    private StackLayout BuildUndoRedoMenu()
    {
        var stackLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.End
        };
        stackLayout.SetBinding(IsVisibleProperty, new Binding(nameof(ShowUndoRedo), source: this));

        stackLayout.Add(CreateToolButton(Icon.FA_undo, new Command(Undo)));
        stackLayout.Add(CreateToolButton(Icon.FA_redo, new Command(Redo)));

        var doneButton = CreateToolButton(Icon.FA_check, null);
        doneButton.SetBinding(Button.CommandProperty, new Binding(nameof(DoneCommand), source: this));
        stackLayout.Add(doneButton);

        return stackLayout;
    }

    /// <summary>
    /// The pad draws in one pen, so the only paint tool is the eraser that clears the drawing.
    /// </summary>
    private StackLayout BuildPaintTools()
    {
        var stackLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            VerticalOptions = LayoutOptions.End
        };
        stackLayout.SetBinding(IsVisibleProperty, new Binding(nameof(ShowPaintTools), source: this));

        stackLayout.Add(CreateToolButton(Icon.FA_trash_alt, new Command(Clear)));

        return stackLayout;
    }

    private static FontAwesomeButton CreateToolButton(string icon, ICommand command)
    {
        return new FontAwesomeButton
        {
            FontSize = 20,
            Padding = new Thickness(10, 0),
            Text = icon,
            TextColor = MauiConsts.Colors.Coral.Color,
            Background = MauiConsts.Colors.Transparent,
            Command = command
        };
    }

    private async void Undo()
    {
        if (_drawingView.Lines.Count > 0)
        {
            var lastLine = _drawingView.Lines[^1];
            _drawingView.Lines.RemoveAt(_drawingView.Lines.Count - 1);
            _redoStack.Push(lastLine);
            await RenderDrawing();
        }
    }

    private async void Redo()
    {
        if (_redoStack.Count > 0)
        {
            _drawingView.Lines.Add(_redoStack.Pop());
            await RenderDrawing();
        }
    }

    private void Clear()
    {
        _drawingView.Lines.Clear();
        _redoStack.Clear();
        // Nothing drawn is handed over as null, as before the first stroke.
        _drawingView.BitmapData = null;
    }

    /// <summary>
    /// Renders the remaining lines as the drawing view does after a stroke; no lines means nothing
    /// drawn.
    /// </summary>
    private async Task RenderDrawing()
    {
        if (_drawingView.Lines.Count == 0)
        {
            _drawingView.BitmapData = null;
            return;
        }

        using var stream = await DrawingView.GetImageStream(_drawingView.Lines, new Size(_drawingView.Width, _drawingView.Height), MauiConsts.Colors.White);
        using var reader = new BinaryReader(stream);
        _drawingView.BitmapData = reader.ReadBytes((int)stream.Length);
    }
}
