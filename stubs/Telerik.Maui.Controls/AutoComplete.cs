// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// RadAutoComplete: a text field whose suggestions (FilteredItems) are the ItemsSource items whose
// TextSearchPath value matches the typed Text; the host picks one with SelectSuggestion.
using System.Collections;
using Telerik.Maui.Controls.AutoComplete;

namespace Telerik.Maui.Controls
{
    public enum AutoCompleteCompletionMode
    {
        StartsWith,
        Contains,
    }

    public enum AutoCompleteDisplayMode
    {
        Plain,
        Tokens,
    }

    public class RadAutoComplete : View
    {
        private static readonly IReadOnlyList<object> NoItems = Array.Empty<object>();

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoComplete),
                propertyChanged: (b, o, n) => ((RadAutoComplete)b).UpdateSuggestions());

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadAutoComplete), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadAutoComplete)b).OnTextChanged((string)o, (string)n));

        public static readonly BindableProperty TextSearchPathProperty =
            BindableProperty.Create(nameof(TextSearchPath), typeof(string), typeof(RadAutoComplete),
                propertyChanged: (b, o, n) => ((RadAutoComplete)b).UpdateSuggestions());

        public static readonly BindableProperty SearchThresholdProperty =
            BindableProperty.Create(nameof(SearchThreshold), typeof(int), typeof(RadAutoComplete), 2,
                propertyChanged: (b, o, n) => ((RadAutoComplete)b).UpdateSuggestions());

        public static readonly BindableProperty CompletionModeProperty =
            BindableProperty.Create(nameof(CompletionMode), typeof(AutoCompleteCompletionMode), typeof(RadAutoComplete), AutoCompleteCompletionMode.StartsWith,
                propertyChanged: (b, o, n) => ((RadAutoComplete)b).UpdateSuggestions());

        /// <summary>
        /// DisplayMode is only stored in this stub and changes nothing, unlike Telerik's control,
        /// where Tokens shows picked items as tokens in the field.
        /// </summary>
        public static readonly BindableProperty DisplayModeProperty =
            BindableProperty.Create(nameof(DisplayMode), typeof(AutoCompleteDisplayMode), typeof(RadAutoComplete), AutoCompleteDisplayMode.Plain);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(RadAutoComplete), Keyboard.Default);

        public static readonly BindableProperty IsClearButtonVisibleProperty =
            BindableProperty.Create(nameof(IsClearButtonVisible), typeof(bool), typeof(RadAutoComplete), true);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(RadAutoComplete));

        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(RadAutoComplete));

        /// <summary>
        /// SuggestionItemTemplate is only stored in this stub, since nothing draws suggestions,
        /// whereas Telerik's control uses it to draw each suggestion.
        /// </summary>
        public static readonly BindableProperty SuggestionItemTemplateProperty =
            BindableProperty.Create(nameof(SuggestionItemTemplate), typeof(DataTemplate), typeof(RadAutoComplete));

        private IReadOnlyList<object> _filteredItems = NoItems;

        /// <summary>Raised after Text changes.</summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>Raised when a suggestion is picked (see SelectSuggestion), before Text takes its value.</summary>
        public event EventHandler<SuggestionItemSelectedEventArgs> SuggestionItemSelected;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string TextSearchPath
        {
            get => (string)GetValue(TextSearchPathProperty);
            set => SetValue(TextSearchPathProperty, value);
        }

        public int SearchThreshold
        {
            get => (int)GetValue(SearchThresholdProperty);
            set => SetValue(SearchThresholdProperty, value);
        }

        public AutoCompleteCompletionMode CompletionMode
        {
            get => (AutoCompleteCompletionMode)GetValue(CompletionModeProperty);
            set => SetValue(CompletionModeProperty, value);
        }

        public AutoCompleteDisplayMode DisplayMode
        {
            get => (AutoCompleteDisplayMode)GetValue(DisplayModeProperty);
            set => SetValue(DisplayModeProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public bool IsClearButtonVisible
        {
            get => (bool)GetValue(IsClearButtonVisibleProperty);
            set => SetValue(IsClearButtonVisibleProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public Color PlaceholderColor
        {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }

        public DataTemplate SuggestionItemTemplate
        {
            get => (DataTemplate)GetValue(SuggestionItemTemplateProperty);
            set => SetValue(SuggestionItemTemplateProperty, value);
        }

        /// <summary>
        /// The suggestions on show: the ItemsSource items whose TextSearchPath value starts with or
        /// contains Text (per CompletionMode, ignoring case), once Text has SearchThreshold
        /// characters; empty after HideSuggestions until Text changes again.
        /// </summary>
        public IReadOnlyList<object> FilteredItems
        {
            get => _filteredItems;
            private set
            {
                _filteredItems = value;
                OnPropertyChanged(nameof(FilteredItems));
            }
        }

        /// <summary>The text shown for an item: its TextSearchPath value, or the item itself.</summary>
        public string GetDisplayText(object item) => PropertyPath.GetText(item, TextSearchPath);

        /// <summary>
        /// What a tap on a suggestion does: raises SuggestionItemSelected, sets Text to the item's
        /// text and hides the suggestions.
        /// </summary>
        public void SelectSuggestion(object item)
        {
            SuggestionItemSelected?.Invoke(this, new SuggestionItemSelectedEventArgs(item));
            Text = GetDisplayText(item);
            HideSuggestions();
        }

        public void HideSuggestions()
        {
            if (_filteredItems.Count > 0)
            {
                FilteredItems = NoItems;
            }
        }

        private void OnTextChanged(string oldValue, string newValue)
        {
            // The suggestions are brought up to date first, so a TextChanged handler may hide them.
            UpdateSuggestions();
            TextChanged?.Invoke(this, new TextChangedEventArgs(oldValue, newValue));
        }

        private void UpdateSuggestions()
        {
            var text = Text ?? string.Empty;
            var source = ItemsSource;
            if (source == null || text.Length == 0 || text.Length < SearchThreshold)
            {
                HideSuggestions();
                return;
            }

            var contains = CompletionMode == AutoCompleteCompletionMode.Contains;
            var matches = new List<object>();
            foreach (var item in source)
            {
                var itemText = GetDisplayText(item);
                if (contains
                    ? itemText.Contains(text, StringComparison.OrdinalIgnoreCase)
                    : itemText.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                {
                    matches.Add(item);
                }
            }

            FilteredItems = matches;
        }
    }
}

namespace Telerik.Maui.Controls.AutoComplete
{
    public class SuggestionItemSelectedEventArgs : EventArgs
    {
        public SuggestionItemSelectedEventArgs(object dataItem)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; }
    }
}
