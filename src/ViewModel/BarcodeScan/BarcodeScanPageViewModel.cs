/*
 * Receives a detected barcode from the scanner view, forwards its text to listeners through two
 * messages and navigates back. The IsScanning flag makes the page handle just one detection. Both
 * flags start true; after the first handled barcode they are both false and stay so for the life
 * of this instance. Pressing back instead sends an empty selection, so a waiting listener still
 * gets a reply.
 */
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.ViewModel.BarcodeScan
{
    public class BarcodeScanPageViewModel : PageViewModel
    {
        private ICommand _barcodeDetectedCommand;

        private bool _isAnalyzing;

        public bool IsAnalyzing
        {
            get { return _isAnalyzing; }
            set
            {
                if (_isAnalyzing != value)
                {
                    this.SetProperty(ref _isAnalyzing, value);
                }
            }
        }

        private bool _isScanning;

        public bool IsScanning
        {
            get { return _isScanning; }
            set
            {
                if (_isScanning != value)
                {
                    this.SetProperty(ref _isScanning, value);
                }
            }
        }

        private readonly IThreadManager _threadManager;

        public BarcodeScanPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper,
            ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation, IThreadManager threadManager) : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            this._threadManager = threadManager;
            // Backing fields are set directly, so no change notification is raised during
            // construction.
            _isAnalyzing = true;
            _isScanning = true;
        }

        public ICommand BarcodeDetectedCommand
        {
            get
            {
                // Built once and cached, so the view binds to the same command instance.
                if (_barcodeDetectedCommand == null)
                {
                    _barcodeDetectedCommand = CommandFactory.CreateCommand<string>(value =>
                    {
                        Operation.UserActionAsync(async () =>
                        {
                            // Only the first detection passes this check. Both flags are cleared
                            // before the messages are sent, so any later detection on this
                            // instance does nothing.
                            if (IsScanning)
                            {
                                IsAnalyzing = false;
                                IsScanning = false;
                                // The same value goes out as BarcodeResult and as
                                // ListItemSelected, so listeners of either message type receive
                                // it.
                                MessagingHelper.SendMessage(this, MessagesTypes.BarcodeResult, value);
                                MessagingHelper.SendMessage(this, MessagesTypes.ListItemSelected, value);

                                // Navigation back is marshalled onto the main thread and awaited,
                                // after both messages are sent.
                                await _threadManager.BeginInvokeOnMainThreadAsync(async () =>
                                {
                                    await NavigationService.NavigateBackAsync();
                                }, nameof(BarcodeDetectedCommand), "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/BarcodeScan/BarcodeScanPageViewModel.cs");
                            }
                        }, nameof(BarcodeDetectedCommand), "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/BarcodeScan/BarcodeScanPageViewModel.cs");
                    }
                    );
                }
                return _barcodeDetectedCommand;
            }
        }

        public async override Task OnBackButton()
        {
            _loggerManager.Start("OnBackButton", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/BarcodeScan/BarcodeScanPageViewModel.cs");
            // Sends an empty string as the selection before the base navigates back, so a listener
            // waiting for ListItemSelected learns that no barcode was read.
            MessagingHelper.SendMessage(this, MessagesTypes.ListItemSelected, string.Empty);
            await base.OnBackButton();
            _loggerManager.End("5399927", "OnBackButton", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/BarcodeScan/BarcodeScanPageViewModel.cs");
        }
    }
}
