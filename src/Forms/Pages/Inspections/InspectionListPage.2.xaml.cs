using ZalreTia.Forms.Pages.Custom;
using ZalreTia.Interfaces;
using ZalreTia.ViewModel;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Inspections;

public partial class InspectionListPage : TelvavikPathContentPage
{
    public InspectionListPage()
    {
        // Builds the XAML tree, creating inspectionList, whose BindingContext supplies row
        // commands.
        InitializeComponent();
    }
}
