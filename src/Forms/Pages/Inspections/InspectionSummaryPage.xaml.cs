/*
 * Compiles its XAML at build time, loads it, and hands the view model it is given to the base
 * page.
 */
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Inspections;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InspectionSummaryPage : TelvavikPathContentPage
{
    public InspectionSummaryPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
