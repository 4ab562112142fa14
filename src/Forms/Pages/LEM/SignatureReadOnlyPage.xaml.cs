/*
 * The view model goes to the TelvavikPathContentPage base constructor, which runs before
 * InitializeComponent builds the XAML-declared layout.
 */
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.LEM;

public partial class SignatureReadOnlyPage : TelvavikPathContentPage
{
	public SignatureReadOnlyPage(PageViewModel pageViewModel): base(pageViewModel)
    {
        InitializeComponent();
	}
}
