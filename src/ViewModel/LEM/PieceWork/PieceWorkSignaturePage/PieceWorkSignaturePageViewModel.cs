/*
 * Runs a page for capturing a piecework signature. It takes the work package id and file path from
 * the first SignatureInfo message sent by the signature manage page view model, then lets the user
 * either save the drawn bitmap or leave. Saving writes SignBitmapData through the storage service
 * under that id and then navigates back. Leaving asks for confirmation only when bitmap data
 * exists. SaveSignAndBack relies on that message having arrived first; until then the id it passes
 * is null.
 */
using ZalreTia.Interfaces.Services;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.PieceWork;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZalreTia.ViewModel.LEM.PieceWork.PieceWorkSignaturePage
{
    public class PieceWorkSignaturePageViewModel : PageViewModel
    {
        private readonly IPieceworkSignatureStorageService _pieceworkSignatureStorageService;

        private ICommand _saveSignCommand;
        private ICommand _backCommand;
        /// <summary>
        /// A non-null value means a signature has been captured; both the save path and the back
        /// path branch on this.
        /// </summary>
        private byte[] _signBitmapData;
        private bool _isLoadingData;
        private string _source;
        /// <summary>
        /// Key under which the signature is saved; LoadPage copies it from SignatureInfo.Id.
        /// </summary>
        private string _pieceworkWorkPackageId;

        public PieceWorkSignaturePageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            IPieceworkSignatureStorageService pieceworkSignatureStorageService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _pieceworkSignatureStorageService = pieceworkSignatureStorageService;

            // The handler wraps LoadPage in Operation.Exec between the logger's Start and End
            // calls.
            MessagingHelper.Subscribe<PieceWorkSignatureManagePageViewModel, SignatureInfo>(this, MessagesTypes.PieceworkToSign, (sender, signatureInfo) =>
            {
                _loggerManager.Start();
                Operation.Exec(() =>
                {
                    LoadPage(signatureInfo);
                });
                _loggerManager.End("5013360");
            });
        }

        public string Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        public byte[] SignBitmapData
        {
            get => _signBitmapData;
            set => SetProperty(ref _signBitmapData, value);
        }

        public bool IsLoadingData
        {
            get => _isLoadingData;
            set => SetProperty(ref _isLoadingData, value);
        }

        public IPieceWorkTabComponent TabComponent { get; }

        /// <summary>
        /// Created on first access and cached. The command starts SaveSignAndBack through
        /// Operation.UserActionAsync and does not await it.
        /// </summary>
        public ICommand SaveSignCommand => _saveSignCommand ?? (_saveSignCommand = CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(SaveSignAndBack);
        }));

        public ICommand BackCommand => _backCommand ?? (_backCommand = CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(Back);
        }));

        private void LoadPage(SignatureInfo signatureInfo)
        {
            _pieceworkWorkPackageId = signatureInfo.Id;
            // A null file path becomes an empty string, so bindings on Source never receive null.
            Source = signatureInfo.FilePath ?? string.Empty;
            // Unsubscribing here means only the first PieceworkToSign message sets the id and
            // Source; later messages are ignored.
            MessagingHelper.Unsubscribe<PieceWorkSignatureManagePageViewModel, SignatureInfo>(this, MessagesTypes.PieceworkToSign);
        }

        /// <summary>
        /// The system back button takes the same path as BackCommand, including the discard
        /// confirmation.
        /// </summary>
        public override async Task OnBackButton()
        {
            _loggerManager.Start();
            await Back();
            _loggerManager.End("9313343");
        }

        private async Task SaveSignAndBack()
        {
            _loggerManager.Start();
            // The busy flag stays set through both the save and the navigation, and is cleared
            // only after GoBack returns.
            IsLoadingData = true;

            // With no captured bitmap, nothing is saved and the page only navigates back.
            if (SignBitmapData != null)
            {
                _pieceworkSignatureStorageService.SaveSignature(_pieceworkWorkPackageId, SignBitmapData);
            }

            await GoBack();
            IsLoadingData = false;
            _loggerManager.End("5333196");
        }

        private async Task Back()
        {
            _loggerManager.Start();

            if (SignBitmapData != null)
            {
                // Navigates back only if the user confirms; cancelling keeps the page and its
                // unsaved signature.
                if (await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Main;key:PieceworkSignaturePage_Message_Back_Confirmation"),
                    TranslationService.GetText("group:Mobile_Main;key:PieceworkSignaturePage_Message_Back_GoBackAndLooseChanges"),
                    TranslationService.GetText("group:Mobile_Main;key:PieceworkSignaturePage_Message_Back_OK"),
                    TranslationService.GetText("group:Mobile_Main;key:PieceworkSignaturePage_Message_Back_Cancel")))
                {
                    await GoBack();
                }
            }
            else
            {
                await GoBack();
            }

            _loggerManager.End("3657455");
        }

        /// <summary>
        /// Shared exit used by both the save path and the back path.
        /// </summary>
        private async Task GoBack()
        {
            _loggerManager.Start();
            await NavigationService.NavigateBackAsync(true);
            _loggerManager.End("1978127");
        }
    }
}
