/*
 * Code-behind for a page whose XAML is compiled at build time; it hands its view model to the base
 * page.
 */
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Pictures;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ImageDrawingViewPage : TelvavikPathContentPage
{
    public ImageDrawingViewPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
