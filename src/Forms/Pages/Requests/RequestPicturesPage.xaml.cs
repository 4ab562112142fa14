using CommonServiceLocator;
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Requests;

namespace ZalreTia.Forms.Pages.Requests;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RequestPicturesPage : TelvavikPathContentPage
{
    /// <summary>
    /// Called by the navigation service's string forms, which invoke the first constructor
    /// without arguments; the view model comes from the service locator.
    /// </summary>
    public RequestPicturesPage() : this(ServiceLocator.Current.GetInstance<RequestPicturesPageViewModel>())
    {
    }

    public RequestPicturesPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
