/*
 * Code-behind for an XAML-compiled page; the constructor gives the view model to the base page,
 * then builds the layout.
 */
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Scaffold;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ScaffoldSearchPage : TelvavikPathContentPage
{
    public ScaffoldSearchPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
