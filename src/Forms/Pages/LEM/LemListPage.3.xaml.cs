/*
 * Toggles select mode on the page's view model and flips the sync button's visibility.
 */
using ZalreTia.ViewModel.LEM.LemListPage;

namespace ZalreTia.Forms.Pages.LEM;

public partial class LemListPage
{
    private void OnToggleSelectMode(object? sender, EventArgs e)
    {
        ((LemListPageViewModel)BindingContext).ToggleSelectMode();
        // Inverting the current visibility keeps the button in step only if every mode toggle
        // passes through this handler.
        syncLemBtn.IsVisible = !syncLemBtn.IsVisible;
    }
}
