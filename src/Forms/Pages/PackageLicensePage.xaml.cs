using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages;

public partial class PackageLicensePage : TelvavikPathContentPage
{
    /// <summary>
    /// The view model is handed to the base page, which sets it as the binding context.
    /// </summary>
    public PackageLicensePage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
