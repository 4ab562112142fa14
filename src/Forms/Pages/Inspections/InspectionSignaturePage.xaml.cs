using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Inspections.InspectionSummaryPage;

namespace ZalreTia.Forms.Pages.Inspections;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InspectionSignaturePage : TelvavikPathContentPage
{
    public InspectionSignaturePage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();

        // The drawing view hands over its image bytes after each stroke; the view model saves
        // them on SaveSignCommand.
        SignatureView.OnBitmapPropertyChanged = bitmapData => ((InspectionSignaturePageViewModel)pageViewModel).SignBitmapData = bitmapData;
    }
}
