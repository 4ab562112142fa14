/*
 * Barcode-scan page view model that keeps every behavior of BarcodeScanPageViewModel and hands all
 * its services to the base constructor. Only the back button is overridden.
 */
using System.Threading.Tasks;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.BarcodeScan;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage
{
    public class ScaffoldDetailBarcodeScanPageViewModel : BarcodeScanPageViewModel
    {
        public ScaffoldDetailBarcodeScanPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, ZalreTia.Interfaces.IOperationHelper operation, IThreadManager threadManager)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation, threadManager)
        {
        }

        public override async Task OnBackButton()
        {
            _loggerManager.Start(nameof(OnBackButton));
            // Back goes straight to the navigation root, not one page back, and true is passed
            // through unchanged. The end log entry is written only after that navigation has been
            // awaited.
            await NavigationService.GoBackToRootAsync(true);
            _loggerManager.End("9921868", nameof(OnBackButton));
        }
    }
}
