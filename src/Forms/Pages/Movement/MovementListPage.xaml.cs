using CommonServiceLocator;
using Microsoft.Maui.Controls;
using ZalreTia.Services.Settings.Interface;
using ZalreTia.ViewModel.Movement.MovementListPage;

namespace ZalreTia.Forms.Pages.Movement;

public partial class MovementListPage : ZalreTia.Forms.Pages.Custom.TelvavikPathContentPage
{
    public MovementListPage()
    {
        InitializeComponent();
        // Set after InitializeComponent so the XAML-built controls bind to the container-resolved
        // view model.
        BindingContext = ServiceLocator.Current.GetInstance<MovementListPageViewModel>();
    }
}
