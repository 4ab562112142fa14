/*
 * Extends the Telerik autocomplete so that the typed text and a bound DropDownViewModel
 * SelectedItem follow each other in both directions. OnTextChanged looks for exactly one item
 * whose Label matches the whole text, ignoring case. If it finds one, it first rewrites the text
 * to the label's casing, which re-enters OnTextChanged, and only then sets SelectedItem; in every
 * other case it clears the selection. Setting SelectedItem pushes its label back into Text, raises
 * SelectedItemChanged once the text already matches, and restyles the background and placeholder.
 * Picking a suggestion sets _dropDownIsClosing, so the next selection change also raises
 * SelectionChangedAfterDropDownClosing and hides the keyboard.
 */
using CommonServiceLocator;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using System.Collections;
using System.Linq;
using Telerik.Maui.Controls.AutoComplete;

namespace ZalreTia.Forms.Controls
{
    public class CustomRadAutoComplete : RadAutoComplete
    {
        /// <summary>
        /// Two-way flag that marks the field as required; any change reruns
        /// SetBackgroundAndPlaceholder.
        /// </summary>
        public static readonly BindableProperty IsMandatoryProperty = BindableProperty.Create(nameof(IsMandatory), typeof(bool), typeof(CustomRadAutoComplete), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) => ((CustomRadAutoComplete)bindableObject).IsMandatoryPropertyChanged((bool)oldValue, (bool)newValue));

        /// <summary>
        /// Two-way selection that hides the base control's property of the same name; every change
        /// is routed to OnSelectedItemChanged to sync Text.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(DropDownViewModel), typeof(CustomRadAutoComplete), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) => ((CustomRadAutoComplete)bindableObject).OnSelectedItemChanged(oldValue as DropDownViewModel, newValue as DropDownViewModel));

        private readonly ITranslationService _translationService;
        /// <summary>
        /// Set by OnSuggestionItemSelected, then read and reset by the next OnSelectedItemChanged.
        /// </summary>
        private bool _dropDownIsClosing = false;

        public CustomRadAutoComplete()
        {
            _translationService = ServiceLocator.Current.GetInstance<ITranslationService>();
            TextChanged += OnTextChanged;
            SuggestionItemSelected += OnSuggestionItemSelected;
            // If the "disabled" key is missing, disabled stays null and the null-coalescing
            // fallback below uses LightGray.
            Application.Current.Resources.TryGetValue("disabled", out object disabled);
            PlaceholderColor = (Color)disabled ?? MauiConsts.Colors.LightGray.Color;
        }

        public event EventHandler SelectedItemChanged;

        public event EventHandler SelectionChangedAfterDropDownClosing;

        public bool IsMandatory
        {
            get => (bool)GetValue(IsMandatoryProperty);
            set => SetValue(IsMandatoryProperty, value);
        }

        public DropDownViewModel SelectedItem
        {
            get => (DropDownViewModel)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // if user removes all text, remove selected item
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                ClearSelectedItem();
                return;
            }

            // find all items that match searchbar text
            var itemsSource = ((IEnumerable)ItemsSource).Cast<DropDownViewModel>().ToList();
            // The match is on the whole label, not a prefix: "abc" matches a label "ABC" but not
            // "ABCD". Two items with the same label give a count of 2 and clear the selection.
            itemsSource = itemsSource.Where(x => string.Equals(x.Label, Text, StringComparison.OrdinalIgnoreCase)).ToList();

            // if only one item is found, select/update it
            if (itemsSource.Count == 1)
            {
                // Text is displayed incorrectly when user entry does not match the exact character case of the label
                if (Text != itemsSource[0].Label)
                {
                    // Assigning Text raises TextChanged again. Typing "abc" for the label "ABC"
                    // rewrites the text to "ABC", and that second pass takes the branch below and
                    // selects the item.
                    Text = itemsSource[0].Label;
                }
                // synchronize SelectedItem with selected item from dropdown list
                else if (SelectedItem == null || SelectedItem.Label != itemsSource[0].Label)
                {
                    // Reassigning is skipped when the selection already carries this label, so
                    // OnSelectedItemChanged does not run again for the same choice.
                    SelectedItem = itemsSource[0];
                }

                HideSuggestions();
            }
            else
            {
                // No match or several matches: partial text such as "AB" drops any earlier
                // selection.
                ClearSelectedItem();
            }
        }

        private void OnSuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            // Only records the pick; the event and keyboard handling wait until SelectedItem has
            // actually changed.
            _dropDownIsClosing = true;
        }

        private void ClearSelectedItem()
        {
            // The keyboard is hidden only when a selection is really removed; with nothing
            // selected, this does nothing.
            if (SelectedItem != null)
            {
                SelectedItem = null;
                var keyboardHelper = ServiceLocator.Current.GetInstance<IKeyboardHelper>();
                keyboardHelper.HideKeyboard();
            }
        }

        private void OnSelectedItemChanged(DropDownViewModel oldValue, DropDownViewModel newValue)
        {
            // when user selects an item, synchronize SearchBar text
            if (newValue != null && Text != newValue.Label)
            {
                // Re-enters OnTextChanged, which finds SelectedItem already holding this label and
                // does not set it again. This branch does not raise SelectedItemChanged.
                Text = newValue.Label;
            }
            else
            {
                // handles situation when user clears selected item and then goes back without making new selection,
                // since if SelectedItem is not changed as a result of new selection then OnTextChanged will clear SelectedItem again 
                if (newValue == null)
                {
                    // Emptying Text runs OnTextChanged, but ClearSelectedItem does nothing there
                    // because SelectedItem is already null.
                    Text = string.Empty;
                }

                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }

            SetBackgroundAndPlaceholder();

            // If user presses "OK" button in dropdown list
            if (_dropDownIsClosing)
            {
                SelectionChangedAfterDropDownClosing?.Invoke(this, EventArgs.Empty);
                var keyboardHelper = ServiceLocator.Current.GetInstance<IKeyboardHelper>();
                keyboardHelper.HideKeyboard();
                // Reset after use, so later selection changes that do not come from a suggestion
                // pick don't raise the event.
                _dropDownIsClosing = false;
            }
        }

        private void IsMandatoryPropertyChanged(bool oldValue, bool newValue)
        {
            SetBackgroundAndPlaceholder();
        }

        /// <summary>
        /// The background is yellow only while the field is mandatory, enabled and empty. For the
        /// placeholder, a disabled control or an existing selection shows nothing, focus shows the
        /// start-typing prompt, and otherwise the required text shows only when mandatory.
        /// </summary>
        private void SetBackgroundAndPlaceholder()
        {
            // Background color
            BackgroundColor = IsMandatory && IsEnabled && SelectedItem == null ? MauiConsts.Colors.LightYellow.Color : MauiConsts.Colors.Transparent.Color;

            // Placeholder
            if (!IsEnabled || SelectedItem != null)
            {
                Placeholder = string.Empty;
            }
            else if (IsFocused)
            {
                Placeholder = _translationService.GetText("group:Mobile_Main;key:Control_StartTyping");
            }
            else
            {
                Placeholder = IsMandatory ? _translationService.GetText("group:Mobile_Main;key:ControlMandatory_IsRequired") : string.Empty;
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Focus is included because it changes the placeholder text.
            if (propertyName == SelectedItemProperty.PropertyName
                || propertyName == IsEnabledProperty.PropertyName
                || propertyName == IsFocusedProperty.PropertyName)
            {
                SetBackgroundAndPlaceholder();
            }
        }
    }
}
