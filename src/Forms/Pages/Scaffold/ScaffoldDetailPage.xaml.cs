/*
 * A reusable MAUI content view whose controls are built from compiled XAML.
 */
using Microsoft.Maui.Controls.Xaml;

namespace ZalreTia.Forms.Pages.Scaffold;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ScaffoldDetailPage : ContentView
{
    public ScaffoldDetailPage()
    {
        // Builds the XAML-declared children; without it the view would stay empty.
        InitializeComponent();
    }
}
