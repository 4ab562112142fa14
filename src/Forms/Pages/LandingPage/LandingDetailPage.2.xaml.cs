using Microsoft.Maui.Controls;
using Telerik.Maui;
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Pages.LandingPage;

public partial class LandingDetailPage : ContentPage
{
}
