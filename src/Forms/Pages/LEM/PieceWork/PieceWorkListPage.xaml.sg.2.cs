using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Pages.LEM.PieceWork {
    public partial class PieceWorkListPage : TelvavikPathContentPage {
        private sealed partial class SourceGen_LoadDataTemplate_Case19Controls_sg54sg {
            /// <summary>
            /// Builds one accessory row: item name, unit and article number, then a quantity shown
            /// either as text or as an input, and a delete icon. The caller supplies the
            /// parentValues used for resource lookup and the name scopes searched by FindReference.
            /// </summary>
            internal object LoadDataTemplate() {
                var itemGrid = new Grid();
                // Each row gets its own name scope, so names inside one row cannot clash with
                // another row or with the page.
                NameScope.SetNameScope(itemGrid, new NameScope());
                itemGrid.AutomationId = "ListViewItem";
                // The fallback values "white" and "0.7" apply only when the binding cannot produce
                // a value, for example before the row has a binding context.
                itemGrid.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvPrimaryColor"), "white"));
                itemGrid.SetBinding(VisualElement.OpacityProperty,
                    new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvBoolToOpacity"), "0.7"));
                // The name column takes the remaining width, and the quantity and delete columns
                // size to their content. This keeps the delete icon pinned to the right edge.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var descriptionGrid = new Grid();
                Grid.SetColumn(descriptionGrid, 0);
                descriptionGrid.Padding = new Thickness(4);
                descriptionGrid.Margin = new Thickness(10, 0, 0, 0);
                descriptionGrid.RowDefinitions.Add(new RowDefinition());
                descriptionGrid.RowDefinitions.Add(new RowDefinition());

                var nameLabel = new Label();
                nameLabel.AutomationId = "Label";
                nameLabel.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
                nameLabel.SetBinding(Label.FontAttributesProperty,
                    new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvItalicFont")));
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                nameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                nameLabel.VerticalOptions = LayoutOptions.Center;
                descriptionGrid.Children.Add(nameLabel);

                var detailsStack = new StackLayout();
                // No column is set, so this sits in column 0 under the name label, which keeps the
                // default row 0.
                Grid.SetRow(detailsStack, 1);
                detailsStack.HorizontalOptions = LayoutOptions.StartAndExpand;
                detailsStack.Orientation = StackOrientation.Horizontal;

                var measureIcon = new FontAwesomeLabel();
                measureIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_ruler_vertical);
                measureIcon.TextColor = (Color)FindResource("disabled");
                measureIcon.VerticalOptions = LayoutOptions.Center;
                measureIcon.VerticalTextAlignment = TextAlignment.Center;
                measureIcon.HorizontalTextAlignment = TextAlignment.Center;
                measureIcon.FontSize = 14;
                measureIcon.Margin = new Thickness(0, 0, 6, 0);
                detailsStack.Children.Add(measureIcon);

                var measureUnitLabel = new Label();
                measureUnitLabel.HorizontalOptions = LayoutOptions.Start;
                measureUnitLabel.SetBinding(Label.TextProperty, new Binding("MeasureUnit"));
                measureUnitLabel.VerticalOptions = LayoutOptions.Center;
                // Device.GetNamedSize picks a platform-dependent size, so the unit and article
                // number text can differ in height between platforms.
                measureUnitLabel.FontSize = Device.GetNamedSize(NamedSize.Small, measureUnitLabel.GetType());
                measureUnitLabel.TextColor = (Color)FindResource("disabled");
                measureUnitLabel.LineBreakMode = LineBreakMode.TailTruncation;
                detailsStack.Children.Add(measureUnitLabel);

                var articleNumberLabel = new Label();
                articleNumberLabel.AutomationId = "ArticleNumber";
                articleNumberLabel.SetBinding(Label.TextProperty, new Binding("ArticleNumber", BindingMode.OneWay));
                articleNumberLabel.SetBinding(Label.FontAttributesProperty,
                    new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvItalicFont")));
                articleNumberLabel.VerticalOptions = LayoutOptions.Center;
                articleNumberLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                articleNumberLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, articleNumberLabel.GetType());
                articleNumberLabel.Margin = new Thickness(6, 0, 6, 0);
                articleNumberLabel.LineBreakMode = LineBreakMode.TailTruncation;
                detailsStack.Children.Add(articleNumberLabel);

                descriptionGrid.Children.Add(detailsStack);
                itemGrid.Children.Add(descriptionGrid);

                // The read-only label and the numeric input share column 1. Their IsVisible
                // bindings read the same IsReadOnly flag, one directly and one inverted, so only
                // one of them is shown at a time.
                var readOnlyQuantityLabel = new Label();
                Grid.SetColumn(readOnlyQuantityLabel, 1);
                readOnlyQuantityLabel.Margin = new Thickness(0, 0, 10, 0);
                readOnlyQuantityLabel.AutomationId = "ReadOnlyQuantity";
                readOnlyQuantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity", BindingMode.OneWay));
                // The source is the element named "accessoryList", not the row item, so the lock
                // state comes from the list's own binding context and applies to every row. If the
                // lookup returns null, the binding falls back to the row's own context, where no
                // IsReadOnly path is shown.
                readOnlyQuantityLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("BindingContext.IsReadOnly", source: FindReference("accessoryList")));
                readOnlyQuantityLabel.SetBinding(Label.FontAttributesProperty,
                    new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvItalicFont")));
                readOnlyQuantityLabel.VerticalOptions = LayoutOptions.Center;
                readOnlyQuantityLabel.LineBreakMode = LineBreakMode.TailTruncation;
                itemGrid.Children.Add(readOnlyQuantityLabel);

                var quantityInput = new CustomRadNumericInput();
                quantityInput.AutomationId = "QuantityValue";
                Grid.SetColumn(quantityInput, 1);
                // The minimum of 0 stops negative quantities. Precision comes from each item, so
                // different rows can allow different numbers of decimal places.
                quantityInput.SetValue(RadNumericInput.MinimumProperty, 0d);
                quantityInput.Margin = new Thickness(10);
                quantityInput.MinimumWidthRequest = 150;
                quantityInput.SetBinding(CustomRadNumericInput.PrecisionProperty, new Binding("Precision"));
                // The two-way binding writes edits straight back to the item's Quantity.
                quantityInput.SetBinding(RadNumericInput.ValueProperty, new Binding("Quantity", BindingMode.TwoWay));
                quantityInput.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("BindingContext.IsReadOnly", converter: (IValueConverter)FindResource("cnvInverseBoolean"),
                        source: FindReference("accessoryList")));
                // Damaged items keep a visible but disabled input, so their quantity can be seen
                // but not changed.
                quantityInput.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotHarmed"));
                itemGrid.Children.Add(quantityInput);

                var removeButton = new FontAwesomeLabel();
                Grid.SetColumn(removeButton, 2);
                removeButton.AutomationId = "RemoveAccessoryButton";
                removeButton.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_trash_alt);
                // The colour binding uses IsNotHarmed, while the row background uses IsHarmed with
                // the same converter.
                removeButton.SetBinding(Label.TextColorProperty,
                    new Binding("IsNotHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvPrimaryColor"), "white"));
                removeButton.VerticalOptions = LayoutOptions.Center;
                removeButton.VerticalTextAlignment = TextAlignment.Center;
                removeButton.HorizontalTextAlignment = TextAlignment.Center;
                removeButton.HeightRequest = 45;
                removeButton.WidthRequest = 45;
                removeButton.FontSize = 20;
                removeButton.Margin = new Thickness(10);
                removeButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("BindingContext.IsReadOnly", converter: (IValueConverter)FindResource("cnvInverseBoolean"),
                        source: FindReference("accessoryList")));
                // The command lives on the list's context, and the row item itself is passed as
                // the parameter through Binding("."). This lets one command remove whichever row
                // was tapped.
                removeButton.SetBinding(FontAwesomeLabel.CommandProperty,
                    new Binding("BindingContext.AccessoryDeleteCommand", BindingMode.OneWay, source: FindReference("accessoryList")));
                removeButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
                itemGrid.Children.Add(removeButton);

                return itemGrid;
            }

            /// <summary>
            /// Searches the ancestors in parentValues in order, so the nearest match wins, and then
            /// falls back to the application resources. It returns null when nothing is found, and
            /// the casts at the call sites then pass null through.
            /// </summary>
            private object FindResource(string key) {
                foreach (var parent in parentValues) {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }

            private object FindReference(string name) {
                // Scopes are searched from the innermost outward. Null scopes are skipped, and the
                // first match wins.
                foreach (INameScope scope in new[] { _scope37, _scope25, _scope24, _scope18, _scope0 }) {
                    var element = scope?.FindByName(name);
                    if (element != null)
                        return element;
                }
                return null;
            }
        }
    }
}
