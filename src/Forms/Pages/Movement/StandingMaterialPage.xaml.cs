/*
 * Page whose layout is compiled from XAML and whose binding context is a
 * StandingMaterialPageViewModel taken from the service locator.
 */
using CommonServiceLocator;
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.StandingMaterial;
using System.Diagnostics.CodeAnalysis;

namespace ZalreTia.Forms.Pages.Movement;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StandingMaterialPage : TelvavikPathContentPage
{
    public StandingMaterialPage()
    {
        InitializeComponent();

        // Assigned after InitializeComponent so the XAML-created elements exist and inherit this
        // context; the service locator must be set up before this page is constructed.
        BindingContext = ServiceLocator.Current.GetInstance<StandingMaterialPageViewModel>();
    }
}
