/*
 * Loads XAML that is compiled at build time; the view model passed in goes straight on to the base
 * constructor.
 */
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Movement;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MovementPicturesPage : TelvavikPathContentPage
{
    public MovementPicturesPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
