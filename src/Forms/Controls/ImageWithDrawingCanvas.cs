/*
 * A MAUI grid that shows a bound SkiaSharp image and lets the user draw freehand strokes over it,
 * with undo, redo, three brush sizes and a colour palette. Touch input builds an SKPath that is
 * committed to an undo stack on release. Each repaint composes the image and all committed strokes
 * onto an offscreen surface, then copies that surface to the screen. The check button snapshots
 * the offscreen surface and hands it to SaveImageCommand. The paint object is replaced, never
 * mutated, whenever size or colour changes, so strokes already committed keep their own look.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using GalaSoft.MvvmLight.Command;
using ZalreTia.ViewModel.Common;
using System.Windows.Input;

namespace ZalreTia.Forms.Controls
{
    /// <summary>
    /// Lays out three rows: a 50-unit undo/redo/save bar, a star-sized drawing area and a 50-unit
    /// brush and palette toolbar.
    /// </summary>
    public class ImageWithDrawingCanvas : Grid
    {
        #region Bindable Properties

        /// <summary>
        /// Setting Image resizes the canvas to the image's pixel size and triggers a repaint
        /// through OnImagePropertyChanged.
        /// </summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(
            propertyName: "Image",
            returnType: typeof(SKImage),
            declaringType: typeof(ImageWithDrawingCanvas),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ImageWithDrawingCanvas)bindable).OnImagePropertyChanged((SKImage)newValue));

        /// <summary>
        /// OneWayToSource, so the control pushes its dirty state out to the bound source: true on
        /// any touch, false after saving.
        /// </summary>
        public static readonly BindableProperty IsDirtyProperty =
          BindableProperty.Create("IsDirty", typeof(bool), typeof(ImageWithDrawingCanvas), defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource
            );

        /// <summary>
        /// Receives the SKImage snapshot (or null) when the check button is pressed.
        /// </summary>
        public static readonly BindableProperty SaveImageCommandProperty =
          BindableProperty.Create("SaveImageCommand", typeof(ICommand), typeof(ImageWithDrawingCanvas), defaultValue: null,
            defaultBindingMode: BindingMode.OneWay
            );
        #endregion

        #region Locals 
        private SKCanvasView _canvasView;
        /// <summary>
        /// Holds the composed image plus strokes; it is recreated whenever the canvas pixel size
        /// changes and is the source for saving.
        /// </summary>
        private SKSurface _offscreenSurface;
        /// <summary>
        /// The stroke currently under the finger, or null when no touch is in progress.
        /// </summary>
        private SKPath _currentPath;
        /// <summary>
        /// Paint for the next stroke; committed strokes keep a reference to the instance that was
        /// current when they were drawn.
        /// </summary>
        private SKPaint _currentPaint;
        /// <summary>
        /// Committed strokes, most recent on top; these are what gets drawn.
        /// </summary>
        private readonly Stack<LineInfo> _undoStack = new Stack<LineInfo>();
        /// <summary>
        /// Strokes removed by Undo; cleared whenever a new stroke is committed.
        /// </summary>
        private readonly Stack<LineInfo> _redoStack = new Stack<LineInfo>();

        private readonly SolidColorBrush _initColor = MauiConsts.Colors.Black;

        private const int _palleteSpacing = 3;

        private Dictionary<string, SolidColorBrush> _colorPallete;
        private StackLayout _palleteStackLayout;
        private List<StackLayout> _brushWrapperList;
        /// <summary>
        /// Wrapper of the brush whose button is tinted with the current colour; SetColor recolours
        /// its button.
        /// </summary>
        private StackLayout _selectedBrush;
        #endregion

        #region Image Drawing
        public ImageWithDrawingCanvas()
        {
            var row1 = new RowDefinition { Height = 50 };
            var row2 = new RowDefinition { Height = GridLength.Star };
            var row3 = new RowDefinition { Height = 50 };

            AddRowDefinition(row1);
            AddRowDefinition(row2);
            AddRowDefinition(row3);

            var undoRedoMenu = BuildUndoRedoMenu();

            _canvasView = new SKCanvasView
            {
                EnableTouchEvents = true,
            };

            _canvasView.Touch += OnTouch;
            _canvasView.PaintSurface += OnPaintSurface;

            _canvasView.VerticalOptions = LayoutOptions.Start;
            _canvasView.HorizontalOptions = LayoutOptions.Center;

            // Must exist before BuildToolsFrame runs, because SetBrushSize reads its colour while
            // the default brush is set up.
            _currentPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
            };

            var content = new ContentView
            {
                Content = _canvasView,
            };


            // Builds the palette before the brush toolbox, which the default selection in
            // SetDefaultValues relies on.
            var toolBox = BuildToolsFrame();

            Children.Add(undoRedoMenu);
            Children.Add(content);
            Children.Add(toolBox);


            SetRow((BindableObject)undoRedoMenu, 0);
            SetRow((BindableObject)content, 1);
            SetRow((BindableObject)toolBox, 2);
        }

        public SKImage Image
        {
            get { return (SKImage)GetValue(ImageProperty); }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            set
            {
                SetValue(IsDirtyProperty, value);
            }
        }

        public ICommand SaveImageCommand
        {
            get { return (ICommand)GetValue(SaveImageCommandProperty); }
            set
            {
                SetValue(SaveImageCommandProperty, value);
            }
        }

        /// <summary>
        /// Dividing pixel size by display density gives device-independent units, so the canvas
        /// ends up with one canvas pixel per image pixel; a 1080-pixel-wide image at density 3 gets
        /// WidthRequest 360. A null image leaves the size as it was but still repaints.
        /// </summary>
        private void OnImagePropertyChanged(SKImage image)
        {
            var density = DeviceDisplay.MainDisplayInfo.Density;

            if (image != null)
            {
                _canvasView.WidthRequest = (image.Width) / density;
                _canvasView.HeightRequest = (image.Height) / density;
            }

            _canvasView.InvalidateSurface();
        }

        /// <summary>
        /// Composes everything on the offscreen surface first, then copies it to the screen
        /// surface, so the saved snapshot matches what is shown.
        /// </summary>
        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var width = e.Info.Width;
            var height = e.Info.Height;

            // Recreates the offscreen surface if the canvas pixel size differs from the last one.
            InitializeOffscreenSurface(width, height);

            var canvas = _offscreenSurface.Canvas;

            if (Image != null)
            {
                // Clearing and redrawing the image resets the surface before strokes are drawn
                // again, so undone strokes disappear.
                canvas.Clear();
                canvas.DrawImage(Image, new SKPoint(), null);
                // Rescales and repositions the view on every paint while an image is set.
                FitToScreen();
            }

            // A Stack enumerates from top to bottom, so Reverse draws strokes oldest first and
            // newer strokes cover older ones.
            foreach (var lineInfo in _undoStack.Reverse())
            {
                canvas.DrawPath(lineInfo.Path, lineInfo.Paint);
            }

            // Draws the in-progress stroke on top of committed ones with the current paint.
            if (_currentPath != null)
            {
                canvas.DrawPath(_currentPath, _currentPaint);
            }

            var surfaceCanvas = e.Surface.Canvas;
            surfaceCanvas.Clear();
            surfaceCanvas.DrawSurface(_offscreenSurface, 0, 0);
        }

        private void InitializeOffscreenSurface(int width, int height)
        {
            // Compares the existing surface's clip bounds to the requested size; for example, a
            // rotation that changes the canvas from 1080x720 to 720x1080 creates a new surface.
            if (_offscreenSurface == null || (_offscreenSurface.Canvas.DeviceClipBounds.Width != width || _offscreenSurface.Canvas.DeviceClipBounds.Height != height))
            {
                var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
                _offscreenSurface = SKSurface.Create(info);
                // Fills the new surface immediately with the image and committed strokes.
                UpdateOffscreenSurface();
            }
        }

        private void UpdateOffscreenSurface()
        {
            if (_offscreenSurface != null)
            {
                var canvas = _offscreenSurface.Canvas;
                canvas.Clear();

                if (Image != null)
                    canvas.DrawImage(Image, new SKPoint(), null);

                foreach (var lineInfo in _undoStack.Reverse())
                {
                    canvas.DrawPath(lineInfo.Path, lineInfo.Paint);
                }
            }
        }

        /// <summary>
        /// Pressed starts a path, Moved extends it and repaints, Released commits it to the undo
        /// stack.
        /// </summary>
        private void OnTouch(object sender, SKTouchEventArgs e)
        {
            // Any touch, including one that draws nothing, marks the control dirty.
            IsDirty = true;

            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                    _currentPath = new SKPath();
                    // No repaint here; the stroke first appears on the next Moved event.
                    _currentPath.MoveTo(e.Location);
                    break;

                case SKTouchAction.Moved:
                    if (_currentPath != null)
                    {
                        _currentPath.LineTo(e.Location);
                        _canvasView.InvalidateSurface();
                    }
                    break;

                case SKTouchAction.Released:
                    if (_currentPath != null)
                    {
                        // Stores the current paint instance with the path; later size or colour
                        // changes build a new SKPaint, so this stroke keeps its look.
                        _undoStack.Push(new LineInfo { Paint = _currentPaint, Path = _currentPath });
                        // A new stroke ends the redo history, matching the usual undo model.
                        _redoStack.Clear();
                        _currentPath = null;
                        _canvasView.InvalidateSurface();
                    }
                    break;
            }

            // Marking the event handled keeps SkiaSharp delivering the following Moved and
            // Released events for this touch.
            e.Handled = true;
        }

        private void FitToScreen()
        {
            ScaleToScreen();
            PositionOnScreen();
        }

        /// <summary>
        /// Picks the smaller of the width and height ratios so the whole canvas fits; with a
        /// 1080x2400 screen (height 1850 after decor) and a 2160x1440 canvas, widthScale is 0.5 and
        /// heightScale about 1.28, so the scale is 0.5.
        /// </summary>
        private void ScaleToScreen()
        {
            var width = DeviceDisplay.MainDisplayInfo.Width;
            var imageWidth = _canvasView.CanvasSize.Width;
            var widthScale = width / imageWidth;

            var height = GetScreenHeight();
            var imageHeight = _canvasView.CanvasSize.Height;
            var heightScale = height / imageHeight;

            var scale = widthScale > heightScale ? heightScale : widthScale;
            _canvasView.Scale = scale;
        }

        private double GetScreenHeight()
        {
            var decorSpace = 550; // this space is used for header, drawing toolbar displaying  
            // Works in physical pixels, like the display width used in ScaleToScreen.
            var height = DeviceDisplay.MainDisplayInfo.Height - decorSpace;
            return height;
        }

        /// <summary>
        /// Shifts the scaled view horizontally (and on iOS vertically) so it sits centred; bounds
        /// and screen width here are in device-independent units.
        /// </summary>
        private void PositionOnScreen()
        {
            var imageSize = _canvasView.Bounds;
            var scale = _canvasView.Scale;
            var scaledWidth = imageSize.Width * scale;
            var scaledHeight = imageSize.Height * scale;
            var screenWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android only the layout offset of the view is cancelled.
                _canvasView.TranslationX = -imageSize.X;
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS the gap between the unscaled and scaled size is halved and subtracted on
                // each axis, offsetting the view by half the shrink.
                var horizontalGap = (imageSize.Width - scaledWidth) / 2;
                var verticalGap = (imageSize.Height - scaledHeight) / 2;

                _canvasView.TranslationX = -imageSize.X - horizontalGap;
                _canvasView.TranslationY = -verticalGap;
            }

            // Half the free horizontal space; with a 360-unit screen and a 300-unit scaled width,
            // 30 is added to the translation. Nothing is added when the view is as wide as the
            // screen or wider.
            var x = (screenWidth - scaledWidth) / 2;

            if (x > 0)
            {
                _canvasView.TranslationX += x;

            }
        }

        #endregion

        #region Undo Redo Menu 

        /// <summary>
        /// Right-aligned undo, redo and save buttons.
        /// </summary>
        private StackLayout BuildUndoRedoMenu()
        {
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,

            };

            stackLayout.Add(new FontAwesomeButton
            {
                FontSize = 20,
                Padding = new Thickness(10, 0),
                Text = Icon.FA_undo,
                TextColor = MauiConsts.Colors.Coral.Color,
                Background = MauiConsts.Colors.Transparent,
                Command = new Command(() => Undo()),
            });

            stackLayout.Add(new FontAwesomeButton
            {
                FontSize = 20,
                Padding = new Thickness(10, 0),
                Text = Icon.FA_redo,
                TextColor = MauiConsts.Colors.Coral.Color,
                Background = MauiConsts.Colors.Transparent,
                Command = new Command(() => Redo()),
            });

            stackLayout.Add(new FontAwesomeButton
            {
                FontSize = 20,
                Padding = new Thickness(10, 0),
                Text = Icon.FA_check,
                TextColor = MauiConsts.Colors.Coral.Color,
                Background = MauiConsts.Colors.Transparent,
                Command = new RelayCommand(() =>
                {
                    // Snapshots the offscreen surface, so the saved image holds the image and all
                    // committed strokes; it is null if no paint has happened yet.
                    var image = _offscreenSurface?.Snapshot();
                    SaveImageCommand.Execute(image);
                    IsDirty = false;
                })

            });

            return stackLayout;
        }

        /// <summary>
        /// Moves the newest stroke to the redo stack and repaints; an empty stack does nothing.
        /// </summary>
        private void Undo()
        {
            if (_undoStack.Count > 0)
            {
                var lastItem = _undoStack.Pop();
                _redoStack.Push(lastItem);
                _canvasView.InvalidateSurface();
            }
        }

        /// <summary>
        /// Moves the most recently undone stroke back onto the undo stack and repaints; an empty
        /// stack does nothing.
        /// </summary>
        private void Redo()
        {
            if (_redoStack.Count > 0)
            {
                var lastItem = _redoStack.Pop();
                _undoStack.Push(lastItem);
                _canvasView.InvalidateSurface();
            }
        }
        #endregion

        #region Tools

        private StackLayout BuildToolsFrame()
        {
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
            };

            // Assigned to the field before CreateBrushToolBox runs, because SetDefaultValues
            // searches this layout for the initial colour button.
            _palleteStackLayout = CreatePalleteStackLayout();

            var palleteScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = _palleteStackLayout,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50
            };

            stackLayout.Children.Add(CreateBrushToolBox());
            stackLayout.Children.Add(palleteScroll);

            return stackLayout;
        }

        private StackLayout CreateBrushToolBox()
        {

            StackLayout brushToolBoxStackLayout = new StackLayout
            {
                Spacing = 3,
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal
            };

            // Button sizes 10, 17 and 24 give corner radii 5, 8 and 12 through integer halving,
            // and those radii become the stroke widths.
            _brushWrapperList = new List<StackLayout>()
            {
              CreateBrush(10,new Thickness(0,0,6,0), OnBrushTap),
              CreateBrush(17,new Thickness(6,0,6,0), OnBrushTap),
              CreateBrush(24,new Thickness(6,0,0,0), OnBrushTap),
            };

            foreach (var button in _brushWrapperList)
            {
                brushToolBoxStackLayout.Children.Add(button);
            }

            SetDefaultValues();

            return brushToolBoxStackLayout;
        }

        /// <summary>
        /// Selects the smallest brush, tints it black, sets stroke width 5 from its corner radius,
        /// then applies the palette button whose background equals the initial colour.
        /// </summary>
        private void SetDefaultValues()
        {
            _selectedBrush = _brushWrapperList.First();

            var brushButton = GetBrushFromWrapper(_selectedBrush);
            brushButton.Background = _initColor;

            SetBrushSize(Convert.ToSingle(brushButton.CornerRadius));

            // Palette buttons take their background straight from the palette dictionary, so the
            // black entry matches _initColor.
            if (_palleteStackLayout.Children.FirstOrDefault(x => Equals(((Button)x).Background, _initColor)) is Button initColorButton)
            {
                SetColor(initColorButton.Background);
            }
        }   
        /// <summary>
        /// Builds a new paint rather than changing the old one, keeping the colour and only
        /// changing the width.
        /// </summary>
        private void SetBrushSize(float size)
        {
            var color = _currentPaint.Color;
            _currentPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = size,
                Color = color
            };
        }

        /// <summary>
        /// Builds a new paint, keeping the width; the brush is cast to SolidColorBrush, which every
        /// palette button uses.
        /// </summary>
        private void SetBrushColor(Brush color)
        {
            var size = _currentPaint.StrokeWidth;
            _currentPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = size,
                Color = ((SolidColorBrush)color).Color.ToSKColor()
            };
        }

        /// <summary>
        /// Wraps the round button in a StackLayout with a tap recogniser; tapping either the button
        /// or its wrapper runs the same command, which passes the wrapper to onBrushTap.
        /// </summary>
        private StackLayout CreateBrush(int size, Thickness margin, Action<StackLayout> onBrushTap)
        {
            StackLayout wrapper = new StackLayout();

            ICommand command = new Command(() => { onBrushTap(wrapper);});

            // CornerRadius is half the size, which makes the button round and also stores the
            // stroke width for this brush.
            var brushButton = new FontAwesomeButton
            {
                Margin = margin,

                WidthRequest = size,
                HeightRequest = size,
                CornerRadius = size / 2,
                BackgroundColor = MauiConsts.Colors.DarkGray.Color,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Command = command,
            };

            wrapper.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = command
            });

            wrapper.Children.Add(brushButton);
            return wrapper;
        }


        /// <summary>
        /// Tints only the tapped brush with the current colour and greys the rest, then takes the
        /// stroke width from its corner radius. A wrapper not in the list gives index -1 and every
        /// brush is greyed.
        /// </summary>
        private void OnBrushTap(StackLayout selectedBrushWrapper)
        {
           int tappedBrushIndex = _brushWrapperList.IndexOf(selectedBrushWrapper);

            for (int i = 0; i < _brushWrapperList.Count; i++)
            {

                var wrapper = _brushWrapperList[i];
                FontAwesomeButton brush = GetBrushFromWrapper(wrapper);

                if (tappedBrushIndex == i)
                {
                    brush.Background = new SolidColorBrush(_currentPaint.Color.ToMauiColor());
                }
                else
                {
                    brush.Background = MauiConsts.Colors.DarkGray;
                }
            }

            var selecteBrush = GetBrushFromWrapper(selectedBrushWrapper);
            SetBrushSize(Convert.ToSingle(selecteBrush.CornerRadius));

            _selectedBrush = selectedBrushWrapper;
        }

        /// <summary>
        /// Each wrapper holds exactly one child, the brush button added in CreateBrush.
        /// </summary>
        private FontAwesomeButton GetBrushFromWrapper(StackLayout brushWrapper)
        {
            return (FontAwesomeButton)brushWrapper.Children.First();
        }


        #endregion

        #region Pallete 

        /// <summary>
        /// One bordered 40-unit button is created per palette entry; the lazy Select is enumerated
        /// once by the loop, so each button is built once.
        /// </summary>
        private StackLayout CreatePalleteStackLayout()
        {
            BuildColorPallete();

            var paletteLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 5),
                Spacing = _palleteSpacing,
                Orientation = StackOrientation.Horizontal,
            };

            IEnumerable<Button> buttons = _colorPallete.Select(color =>
            {
                return new Button
                {
                    Background = color.Value,
                    BorderColor = MauiConsts.Colors.DarkGray.Color,
                    BorderWidth = 1,
                    WidthRequest = 40,
                };
            });

            foreach (var palleteButton in buttons)
            {
                palleteButton.Clicked += OnButtonClicked;
                paletteLayout.Children.Add(palleteButton);
            }

            return paletteLayout;
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            if (sender is Button button)
            {
                SetColor(button.Background);
            }

        }

        /// <summary>
        /// Updates the paint colour and shows it on the selected brush so the brush doubles as a
        /// colour indicator.
        /// </summary>
        private void SetColor(Brush color)
        {
            SetBrushColor(color);
            var brushButton = GetBrushFromWrapper(_selectedBrush);

            if(brushButton != null)
            {
                brushButton.Background = color;
            }
        }

        /// <summary>
        /// Black is bound to _initColor itself, which lets SetDefaultValues find its button by
        /// equality.
        /// </summary>
        private void BuildColorPallete()
        {
            _colorPallete = new Dictionary<string, SolidColorBrush>()
            {
                {"Black", _initColor},
                {"Yellow",MauiConsts.Colors.Yellow},
                {"White",  MauiConsts.Colors.White },
                {"Aqua", MauiConsts.Colors.Aqua },
                {"Blue", MauiConsts.Colors.Blue },
                {"Navy", MauiConsts.Colors.Navy },
                {"Lime",  MauiConsts.Colors.Lime },
                {"Green", MauiConsts.Colors.Green },
                {"Teal",  MauiConsts.Colors.Teal },
                {"Olive", MauiConsts.Colors.Olive },
                {"Fuchsia", MauiConsts.Colors.Fuchsia },
                {"Red", MauiConsts.Colors.Red },
                {"Purple", MauiConsts.Colors.Purple },
                {"Maroon", MauiConsts.Colors.Maroon },
                {"Gray", MauiConsts.Colors.Gray },
                {"Silver" , MauiConsts.Colors.Silver }
            };
        }

        #endregion
    }
}
