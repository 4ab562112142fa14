using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Requests.RequestPage;

namespace ZalreTia.Forms.Pages.Requests;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RequestSignaturePage : TelvavikPathContentPage
{
    public RequestSignaturePage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();

        // The drawing view hands over its image bytes after each stroke; the view model saves
        // them on SaveSignCommand.
        SignatureView.OnBitmapPropertyChanged = bitmapData => ((RequestSignaturePageViewModel)pageViewModel).SignBitmapData = bitmapData;
    }
}
