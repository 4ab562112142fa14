/*
 * Page code-behind; constructing it loads the interface declared in its XAML markup.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls;
using ZalreTia.ViewModel.Common;


namespace ZalreTia.Forms.Pages.LEM;

public partial class WeatherPage
{
    public WeatherPage()
    {
        InitializeComponent();
    }
}
