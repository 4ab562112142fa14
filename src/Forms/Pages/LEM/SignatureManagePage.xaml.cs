/*
 * Code-behind for a XAML-defined content view; construction only loads its markup.
 */
namespace ZalreTia.Forms.Pages.LEM;

public partial class SignatureManagePage : ContentView
{
    public SignatureManagePage()
    {
        // Builds the XAML-declared children; named elements are unset before this runs.
        InitializeComponent();
    }
}
