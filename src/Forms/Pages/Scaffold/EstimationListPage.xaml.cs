/*
 * XAML-compiled page code-behind that hands its view model to the base page.
 */
namespace ZalreTia.Forms.Pages.Scaffold;

using Controls;
using Custom;
using ViewModel.Common;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EstimationListPage : TelvavikPathContentPage
{
    public EstimationListPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        // Builds the controls declared in the XAML.
        InitializeComponent();
    }
}
