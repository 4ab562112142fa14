/*
 * Compiled XAML page that hands its view model to the base page.
 */
namespace ZalreTia.Forms.Pages.LEM;

using ViewModel.Common;
using ViewModel.LEM;
using ZalreTia.Forms.Pages.Custom;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WorkerHoursPage : TelvavikPathContentPage
{
    public WorkerHoursPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        // Loads the compiled markup after the base constructor runs.
        InitializeComponent();
    }
}
