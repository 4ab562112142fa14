using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages;

public partial class PrivacyPolicyPage : TelvavikPathContentPage
{
    /// <summary>
    /// The view model is handed to the base page, which sets it as the binding context.
    /// </summary>
    public PrivacyPolicyPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
