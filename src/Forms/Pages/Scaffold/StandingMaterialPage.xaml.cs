using Microsoft.Maui.Controls.Xaml;

namespace ZalreTia.Forms.Pages.Scaffold;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StandingMaterialPage : ContentView
{
    public StandingMaterialPage()
    {
        // Builds the XAML; bindings read StandingMaterialPageViewModel from the inherited
        // BindingContext of the scaffold detail tab page.
        InitializeComponent();
    }
}
