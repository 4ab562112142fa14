using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Behaviors;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Common;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.LEM.WeatherViewModels;
using ZalreTia.ViewModel.LEM.WorkerViewModels;


namespace ZalreTia.Forms.Pages.LEM;

public partial class WeatherPage
{
    /// <summary>
    /// Code-behind only builds the XAML tree; bindings and commands come from the inherited
    /// BindingContext.
    /// </summary>
    public WeatherPage()
    {
        // Must run first, since named elements like slider and CommentEntry exist only afterwards.
        InitializeComponent();
    }
}
