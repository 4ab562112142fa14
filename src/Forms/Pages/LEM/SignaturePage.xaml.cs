/*
 * Passes the page view model to the DrawContentPage base, then loads the XAML-declared layout
 * through InitializeComponent.
 */
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.LEM;

public partial class SignaturePage : DrawContentPage
{
    public SignaturePage( PageViewModel pageViewModel ) : base( pageViewModel )
    {
        InitializeComponent();
    }
}
