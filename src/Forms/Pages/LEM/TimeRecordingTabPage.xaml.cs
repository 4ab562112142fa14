/*
 * Page that passes its view model to the base page, then loads its XAML-declared controls.
 */
using ZalreTia.Forms.Behaviours;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.LEM;
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Pages.LEM;

public partial class TimeRecordingTabPage : TelvavikPathContentPage
{
    public TimeRecordingTabPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        // Without this call none of the XAML-declared controls would be created.
        InitializeComponent();
    }
}
