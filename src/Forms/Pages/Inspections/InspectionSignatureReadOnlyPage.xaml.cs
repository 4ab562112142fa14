using CommonServiceLocator;
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Inspections.InspectionSummaryPage;

namespace ZalreTia.Forms.Pages.Inspections;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InspectionSignatureReadOnlyPage : TelvavikPathContentPage
{
    /// <summary>
    /// Called by the navigation service's string forms, which invoke the first constructor
    /// without arguments; the view model comes from the service locator.
    /// </summary>
    public InspectionSignatureReadOnlyPage() : this(ServiceLocator.Current.GetInstance<InspectionSignatureReadOnlyPageViewModel>())
    {
    }

    public InspectionSignatureReadOnlyPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
