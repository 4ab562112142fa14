/*
 * Code-behind for a MAUI page that hands its view model to the base page and builds its layout
 * from compiled XAML.
 */
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Scaffold;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ScaffoldDetailTabPage : TelvavikPathContentPage{
    public ScaffoldDetailTabPage(PageViewModel pageViewModel) : base(pageViewModel){
        // Creates the controls declared in XAML, so they do not exist until this call runs.
        InitializeComponent();
    }
}
