/*
 * Builds the about page from its compiled XAML, then binds it to a view model taken from the
 * global service locator.
 */
using CommonServiceLocator;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.About;
using Microsoft.Maui.Controls.Xaml;
namespace ZalreTia.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : TelvavikPathContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the bindings declared in the XAML already
            // exist when they receive this context.
            BindingContext = ServiceLocator.Current.GetInstance<AboutPageViewModel>();
        }
    }
}
