using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.LEM;

public partial class WorkPackagePage : TelvavikPathContentPage
{
    /// <summary>
    /// The view model is handed to the base page, which sets it as the binding context.
    /// </summary>
    public WorkPackagePage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
