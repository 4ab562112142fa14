namespace ZalreTia.Forms.Pages.LEM;

public partial class MetadataPage : ContentView
{
    /// <summary>
    /// Code-behind only loads XAML; bindings expect the tab page's context exposing
    /// MetadataPageViewModel.
    /// </summary>
    public MetadataPage()
    {
        InitializeComponent();
    }
}
