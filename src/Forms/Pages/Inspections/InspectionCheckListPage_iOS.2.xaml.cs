using Microsoft.Maui;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using ZalreTia.Forms.Pages.Custom;


namespace ZalreTia.Forms.Pages.Inspections
{
    [XamlFilePath("Forms/Pages/Inspections/InspectionCheckListPage_iOS.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionCheckListPage_iOS : TelvavikPathContentPage
    {
        private static DataTemplate CreateFirstAnswerTemplate()
        {
            // The factory runs once per displayed item, so every row gets its own marker and label
            // rather than sharing views.
            return new DataTemplate(() =>
            {
                var layout = new HorizontalStackLayout { Padding = new Thickness(6) };

                var answerMarker = new BoxView
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 10,
                    HeightRequest = 10
                };
                // Binding paths are strings resolved against each item at runtime; a renamed or
                // misspelled property leaves the marker uncoloured without any build error.
                answerMarker.SetBinding(VisualElement.BackgroundColorProperty, "AnswerColor");
                layout.Children.Add(answerMarker);

                // Thickness(6, 0) puts 6 units left and right of the text and none above or below.
                var textLabel = new Label { Margin = new Thickness(6, 0) };
                textLabel.SetBinding(Label.TextProperty, "ShortTextWithIndex");
                layout.Children.Add(textLabel);

                return layout;
            });
        }

        private static DataTemplate CreateSecondAnswerTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new HorizontalStackLayout { Padding = new Thickness(6) };

                var answerMarker = new BoxView
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 10,
                    HeightRequest = 10
                };
                answerMarker.SetBinding(VisualElement.BackgroundColorProperty, "AnswerColor");
                layout.Children.Add(answerMarker);

                var textLabel = new Label { Margin = new Thickness(6, 0) };
                textLabel.SetBinding(Label.TextProperty, "ShortTextWithIndex");
                layout.Children.Add(textLabel);

                return layout;
            });
        }
    }
}
