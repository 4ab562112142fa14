using Microsoft.Maui.Controls;
using ZalreTia.Forms.Controls;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Pages.Requests;

namespace ZalreTia.Forms.Pages.Requests
{
    public partial class RequestListPage : Custom.TelvavikPathContentPage
    {
    }
}
