using Microsoft.Maui.Controls.Xaml;
using ZalreTia.Forms.Pages.Custom;

namespace ZalreTia.Forms.Pages.Movement
{
    /// <summary>
    /// This class represents a form to show a list of Movements.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MovementListPage : TelvavikPathContentPage
    { }
}
