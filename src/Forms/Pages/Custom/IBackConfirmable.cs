namespace ZalreTia.Forms.Pages.Custom;

/// <summary>
/// TelvavikPathContentPage implements this and skips the call while the operation helper is busy.
/// </summary>
public interface IBackConfirmable
{
    Task OnBackButton();
}
