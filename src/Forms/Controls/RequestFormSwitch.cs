/*
 * A Switch whose UserInteracting event fires only when RaiseOnUserInteracting is called.
 */
namespace ZalreTia.Forms.Controls;
public class RequestFormSwitch : Switch
{
    public event EventHandler UserInteracting;

    public virtual void RaiseOnUserInteracting()
    {
        UserInteracting?.Invoke(this, EventArgs.Empty);
    }
}
