using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using ZalreTia.Forms.Pages.Custom;
using Telerik.Maui;
using Telerik.Maui.Controls;


namespace ZalreTia.Forms.Pages.Inspections;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InspectionCheckListPage_iOS : TelvavikPathContentPage
{
    private static DataTemplate CreateCheckListItemTemplate()
    {
        // The factory runs for each item view, so every item gets its own marker and label bound
        // to that item.
        return new DataTemplate(() =>
        {
            var itemLayout = new HorizontalStackLayout
            {
                Padding = new Thickness(6)
            };

            var answerMarker = new BoxView
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 10,
                HeightRequest = 10
            };
            // String binding paths fail silently: renaming AnswerColor leaves the square
            // uncoloured, with no error.
            answerMarker.SetBinding(VisualElement.BackgroundColorProperty, "AnswerColor");
            itemLayout.Children.Add(answerMarker);

            var itemLabel = new Label
            {
                Margin = new Thickness(6, 0)
            };
            itemLabel.SetBinding(Label.TextProperty, "ShortTextWithIndex");
            itemLayout.Children.Add(itemLabel);

            return itemLayout;
        });
    }
}
