/*
 * Icon-font label with a tap gesture that routes through TapCommand to the bindable Command and
 * CommandParameter. Triggers on IsEnabled set opacity to 1 or 0.5, and IsCollapsed hides or fades
 * the label in the same way as FontAwesomeButton. The class also holds the icon font family name
 * that the other controls here use.
 */
using System.Windows.Input;
using ZalreTia.Interfaces;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.Forms.Controls
{
    public class FontAwesomeLabel : Label
    {
        /// <summary>
        /// Font family name used by this label, FontAwesomeButton, CustomTabViewItem and
        /// CustomToolBarItem. It is returned by GetFontFamily.
        /// </summary>
        public static readonly string _fontAwesomePro6Light = "FontAwesome6ProLight";

        public static readonly BindableProperty IsCollapsedProperty =
             BindableProperty.Create(nameof(IsCollapsed), typeof(bool), typeof(FontAwesomeLabel),
            default(bool), BindingMode.OneWay, null, OnCollapsedChanged);

        public static readonly BindableProperty CommandParameterProperty =
             BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(FontAwesomeLabel),
            default(object), BindingMode.OneWay, null, null);

        public static readonly BindableProperty CommandProperty =
                 BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FontAwesomeLabel),
                default(ICommand), BindingMode.OneWay, null, null);

        public static readonly BindableProperty CurvedCornerRadiusProperty =
             BindableProperty.Create(nameof(CurvedCornerRadius), typeof(double), typeof(FontAwesomeLabel),
            12d, BindingMode.OneWay, null, null);

        /// <summary>
        /// The default here is White, but the constructor sets Transparent, so a new label starts
        /// transparent unless the property is set again.
        /// </summary>
        public static readonly BindableProperty CurvedBackgroundColorProperty =
         BindableProperty.Create(nameof(CurvedBackgroundColor), typeof(Color), typeof(FontAwesomeLabel),
             Colors.White, BindingMode.OneWay);

        public static readonly BindableProperty IconAwesomeTagProperty = BindableProperty.Create(nameof(IconAwesomeTag), typeof(string), typeof(FontAwesomeLabel));


        public static readonly BindableProperty DisplayTextProperty =
            BindableProperty.Create(
                propertyName: nameof(DisplayText),
                    returnType: typeof(string),
                    declaringType: typeof(FontAwesomeLabel)
                );
        private readonly IOperationHelper _operation;
        private readonly ICommandFactory _commandFactory;
        private FontType _fontType;
        private ICommand _tapCommand;
        /// <summary>
        /// Cleared while Command executes, so a tap that arrives during a synchronous Execute does
        /// not start a second run.
        /// </summary>
        private bool _canExecute = true;

        public FontAwesomeLabel()
        {
            // Both services must be resolved before AttachCommand, because TapCommand is created
            // through _commandFactory and later runs through _operation.
            _operation = CommonServiceLocator.ServiceLocator.Current.GetInstance<IOperationHelper>();
            _commandFactory = CommonServiceLocator.ServiceLocator.Current.GetInstance<ICommandFactory>();

            // The FontType setter already assigns FontFamily, so the assignment that follows sets
            // the same value again.
            FontType = FontType.ProLight;
            FontFamily = GetFontFamily(FontType);
            CurvedBackgroundColor = Color.Parse("Transparent");
            Padding = new Thickness(1);


            AttachCommand();
            AttachTriggers();
        }

        public bool IsCollapsed
        {
            get => (bool)GetValue(IsCollapsedProperty);
            set => SetValue(IsCollapsedProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public double CurvedCornerRadius
        {
            get => (double)GetValue(CurvedCornerRadiusProperty);
            set => SetValue(CurvedCornerRadiusProperty, value);
        }
        public Color CurvedBackgroundColor
        {
            get => (Color)GetValue(CurvedBackgroundColorProperty);
            set => SetValue(CurvedBackgroundColorProperty, value);
        }
        /// <summary>
        /// Setting a font type re-derives FontFamily. GetFontFamily returns the same name for every
        /// type, so any FontType gives the light icon font.
        /// </summary>
        public FontType FontType
        {
            get { return _fontType; }
            set
            {
                _fontType = value;
                FontFamily = GetFontFamily(_fontType);
            }
        }

        public string IconAwesomeTag
        {
            get { return (string)GetValue(IconAwesomeTagProperty); }
            set { SetValue(IconAwesomeTagProperty, value); }
        }

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }
        public string FontName { get; set; }
        public ICommand TapCommand
        {
            // Created lazily on first read, which happens in AttachCommand. Its CanExecute reports
            // IsEnabled, so a disabled label does not run the command.
            get { return _tapCommand ??= _commandFactory.CreateCommand(() =>
            {
                if (_canExecute)
                {
                    _operation.Exec(() =>
                    {
                        // A null Command gives a null canExecute, so the tap does nothing.
                        // Otherwise Execute runs only if CanExecute returns true for
                        // CommandParameter.
                        var canExecute = Command?.CanExecute(CommandParameter);

                        if (canExecute.HasValue && canExecute.Value)
                        {
                            _canExecute = false;
                            Command?.Execute(CommandParameter);
                            _canExecute = true;
                        }
                    });
                }
            }, () => IsEnabled); }
        }

        /// <summary>
        /// Same as the button's version: collapsing hides the label at once at opacity 0, and
        /// expanding shows it and fades it to full opacity over 400 ms without awaiting the fade.
        /// </summary>
        static void OnCollapsedChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is FontAwesomeLabel fontAwesomeLabel)
            {
                if ((bool)newvalue)
                {
                    fontAwesomeLabel.FadeTo(0, 0);
                    fontAwesomeLabel.IsVisible = false;
                }
                else
                {
                    fontAwesomeLabel.FadeTo(1, 400);
                    fontAwesomeLabel.IsVisible = true;
                }
            }
        }


        private void AttachCommand()
        {
            // The recognizer holds the single lazy TapCommand instance, so every tap goes through
            // the re-entry guard and the IsEnabled check.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = TapCommand });
        }

        /// <summary>
        /// Two triggers on IsEnabled drive opacity: 1 when enabled, 0.5 when disabled. This gives a
        /// dimmed look without any code in the setter.
        /// </summary>
        private void AttachTriggers()
        {
            var visibleTrigger = new Trigger(typeof(FontAwesomeLabel))
            {
                Property = IsEnabledProperty,
                Value = true,
                Setters =
                {
                    new Setter {Property = OpacityProperty, Value = 1}
                }
            };

            var hiddenTrigger = new Trigger(typeof(FontAwesomeLabel))
            {
                Property = IsEnabledProperty,
                Value = false,
                Setters =
                {
                    new Setter {Property = OpacityProperty, Value = 0.5}
                }
            };

            Triggers.Add(visibleTrigger);
            Triggers.Add(hiddenTrigger);
        }

        /// <summary>
        /// The argument is ignored, null included, so every call returns the light icon font name.
        /// </summary>
        public static string GetFontFamily(FontType? fontType)
        {
            return _fontAwesomePro6Light;
        }
    }
}
