/*
 * Code-behind for an XAML-compiled page; the constructor passes the view model to the base page,
 * then builds the layout.
 */
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Requests;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RequestPage : TelvavikPathContentPage
{
    public RequestPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
