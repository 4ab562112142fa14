using CommonServiceLocator;
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.ArticleOfMovementPage;

namespace ZalreTia.Forms.Pages.Movement;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ArticleOfMovementPage : TelvavikPathContentPage
{
    /// <summary>
    /// Called by the navigation service's string forms, which invoke the first constructor
    /// without arguments; the view model comes from the service locator.
    /// </summary>
    public ArticleOfMovementPage() : this(ServiceLocator.Current.GetInstance<ArticleOfMovementPageViewModel>())
    {
    }

    public ArticleOfMovementPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
