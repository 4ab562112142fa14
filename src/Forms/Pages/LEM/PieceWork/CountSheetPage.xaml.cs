using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.LEM.PieceWork;

public partial class CountSheetPage : TelvavikPathContentPage
{
    /// <summary>
    /// The view model is handed to the base page, which sets it as the binding context.
    /// </summary>
    public CountSheetPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();
    }
}
