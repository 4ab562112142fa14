using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.LEM;

public partial class WorkPackageCrewAddWorkerPage : TelvavikPathContentPage
{
    /// <summary>
    /// The view model is handed to the base page, which sets it as the binding context.
    /// </summary>
    public WorkPackageCrewAddWorkerPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
