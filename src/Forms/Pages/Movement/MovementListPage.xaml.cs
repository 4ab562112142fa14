using CommonServiceLocator;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Movement.MovementListPage;

namespace ZalreTia.Forms.Pages.Movement;

/// <summary>
/// This class represents a form to show a list of Movements.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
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
