using Microsoft.Maui.Controls.Xaml;


namespace ZalreTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicturePage : ZalreTia.Forms.Pages.Custom.TelvavikPathContentPage
    {
        /// <summary>AlsaRia page handling and displaying a picture.</summary>
        /// <param name="pageViewModel">Given view model for this page.</param>
        public PicturePage(ViewModel.Common.PageViewModel pageViewModel) : base(pageViewModel)
        {
            // Loads the XAML, whose bindings for the image editor, comment entry and toolbar
            // commands resolve against the given view model.
            InitializeComponent();
        }
    }
}
