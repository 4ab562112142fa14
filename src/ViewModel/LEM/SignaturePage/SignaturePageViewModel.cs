/*
 * Backs the LEM signature capture page. The constructor subscribes to LemToSign messages from the
 * signature manage page. The first message sets the LEM id, signature type, title and source path,
 * then unsubscribes, so later messages are not received. Saving stores SignBitmapData under that
 * id and type when it is present, then navigates back. Backing out asks for confirmation only when
 * drawn data would be lost.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using Serilog;
using Microsoft.Maui.Controls;

namespace ZalreTia.ViewModel.LEM.SignaturePage
{
    public class SignaturePageViewModel : PageViewModel
    {
        #region Members

        private readonly ILemSignatureStorageService _lemSignatureStorageService;

        private ICommand _saveSignCommand;
        private ICommand _backCommand;

        /// <summary>
        /// Holds the drawn signature bytes. Null means nothing is drawn, which controls both saving
        /// and the back confirmation.
        /// </summary>
        private byte[] _signBitmapData;
        private bool _isLoadingData;
        private string _source;
        /// <summary>
        /// Set from the message and used as the storage key when saving.
        /// </summary>
        private string _lemId;
        private LemSignatureType _signatureType;
        private string _title;
        #endregion

        #region Constructor

        public SignaturePageViewModel(INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            IOperationHelper operation,
            ITranslationService translationService,
            ILemSignatureStorageService lemSignatureStorageService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager,
                   translationService, operation)
        {
            _lemSignatureStorageService = lemSignatureStorageService;

            // Subscribes at construction so this instance receives the message the manage page
            // sends right after navigating. Only SignatureManagePageViewModel senders are
            // accepted.
            MessagingHelper.Subscribe<SignatureManagePageViewModel, LemSignatureInfo>(
                this,
                MessagesTypes.LemToSign,
                (sender, signatureInfo) =>
                {
                    _loggerManager.Start(".ctor", className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");

                    Operation.Exec(() => { LoadPage(signatureInfo); });

                    _loggerManager.End("3270720", ".ctor", className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");
                });
        }

        #endregion

        #region Properties

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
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

        public ICommand SaveSignCommand => _saveSignCommand
                                           ?? (_saveSignCommand = CommandFactory.CreateCommand(
                                               () => { Operation.UserActionAsync(SaveSignAndBack); }));

        public ICommand BackCommand => _backCommand ?? (_backCommand = CommandFactory.CreateCommand(
                                                            () => { Operation.UserActionAsync(Back); }));

        #endregion

        #region Methods

        private void LoadPage(LemSignatureInfo signatureInfo)
        {
            _loggerManager.Start(nameof(LoadPage), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");

            // The id and type are kept for SaveSignAndBack, because the message is not available
            // later.
            _lemId = signatureInfo.Id;
            _signatureType = signatureInfo.LemSignatureType;
            // Example: a Foreman type gives the signature text, " - ", then the foreman text. Any
            // other type shows the customer text.
            Title = $"{TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Signature")} - " +
                    (_signatureType == LemSignatureType.Foreman
                        ? TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Foreman")
                        : TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Customer"));
            // A null file path becomes an empty Source.
            Source = signatureInfo.FilePath ?? string.Empty;
            // Unsubscribing makes loading one-shot, so a later LemToSign message cannot overwrite
            // the id and type being signed.
            MessagingHelper.Unsubscribe<SignatureManagePageViewModel, LemSignatureInfo>(
                this,
                MessagesTypes.LemToSign);

            _loggerManager.End("5677532", nameof(LoadPage), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");
        }

        #region BackButton

        public override async Task OnBackButton()
        {
            _loggerManager.Start(nameof(OnBackButton), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");

            // The hardware back button goes through the same confirmation path as BackCommand.
            await Back();

            _loggerManager.End("1199982", nameof(OnBackButton), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");
        }

        #endregion

        private async Task SaveSignAndBack()
        {
            _loggerManager.Start(nameof(SaveSignAndBack), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");

            // Stays true while saving and through the back navigation, then is reset.
            IsLoadingData = true;

            // With nothing drawn, nothing is saved, but the page still navigates back.
            if (SignBitmapData != null)
            {
                _lemSignatureStorageService.SaveSignature(_lemId, _signatureType, SignBitmapData);
            }

            await GoBack();

            IsLoadingData = false;

            _loggerManager.End("6769824", nameof(SaveSignAndBack), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");
        }

        private async Task Back()
        {
            _loggerManager.Start(nameof(Back), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");

            // Confirmation is needed only when drawn data exists. Cancelling keeps the user on the
            // page.
            if (SignBitmapData != null)
            {
                if (await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Message_Back_Confirmation"),
                    TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Message_Back_GoBackAndLooseChanges"),
                    TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Message_Back_OK"),
                    TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Message_Back_Cancel")))
                {
                    await GoBack();
                }
            }
            else
            {
                await GoBack();
            }

            _loggerManager.End("9518055", nameof(Back), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");
        }

        private async Task GoBack()
        {
            _loggerManager.Start(nameof(GoBack), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");

            await NavigationService.NavigateBackAsync(true);

            _loggerManager.End("7798980", nameof(GoBack), className: "ViewModel/LEM/SignaturePage/SignaturePageViewModel.cs");
        }

        #endregion
    }
}
