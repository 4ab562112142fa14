using CommonServiceLocator;
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.CountSheetPage;

namespace ZalreTia.Forms.Pages.Movement;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CountSheetPage : TelvavikPathContentPage
{
    /// <summary>
    /// Called by the navigation service's string forms, which invoke the first constructor
    /// without arguments; the view model comes from the service locator.
    /// </summary>
    public CountSheetPage() : this(ServiceLocator.Current.GetInstance<CountSheetPageViewModel>())
    {
    }

    public CountSheetPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
