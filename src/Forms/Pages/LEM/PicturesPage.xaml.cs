/*
 * Code-behind for a compiled XAML page that passes its page view model to the
 * TelvavikPathContentPage base, then builds its XAML-declared layout.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Converters;
using ZalreTia.ViewModel.Common;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.Forms.Interfaces;

namespace ZalreTia.Forms.Pages.LEM
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicturesPage : TelvavikPathContentPage
    {
        public PicturesPage(PageViewModel pageViewModel) : base(pageViewModel)
        {
            // The base constructor has already received the view model when this builds the XAML
            // elements.
            InitializeComponent();
        }
    }
}
