/*
 * Shows a saved LEM signature read-only. On the first LemToSign message from the manage page, it
 * resolves the file path, loads the image bytes when that file exists, sets the title from the
 * signature type, and then unsubscribes. If the resolved path is empty or the file is missing,
 * ImageSource stays unset, but the title is still filled.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using Microsoft.Maui.Controls;

namespace ZalreTia.ViewModel.LEM.SignaturePage
{
    public class SignatureReadOnlyPageViewModel : PageViewModel
    {
        private string _title;

        #region Constructor

        public SignatureReadOnlyPageViewModel(INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            IFileHelper fileHelper)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager,
                   translationService, operation)
        {
            // fileHelper is used only inside this handler, which captures it instead of storing it
            // in a field.
            MessagingHelper.Subscribe<SignatureManagePageViewModel, LemSignatureInfo>(
                this,
                MessagesTypes.LemToSign,
                (sender, signatureInfo) =>
                {
                    _loggerManager.Start(".ctor", className: "ViewModel/LEM/SignaturePage/SignatureReadOnlyPageViewModel.cs");

                    Operation.Exec(() =>
                    {
                        string fullPath = fileHelper.ResolvePath(signatureInfo.FilePath);
                        // Reads only when the resolved path is non-empty and the file exists.
                        // Otherwise ImageSource keeps its previous value.
                        if (!string.IsNullOrEmpty(fullPath) && fileHelper.FileExists(fullPath))
                        {
                            byte[] fileBytes = fileHelper.ReadAllBytes(fileHelper.ResolvePath(signatureInfo.FilePath));
                            // The bytes are read once. The factory wraps a new MemoryStream around
                            // the same array each time the image source asks for a stream.
                            ImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(fileBytes));
                        }

                        // The title is built the same way as on the capture page: the foreman text
                        // for Foreman and the customer text for any other type.
                        Title = $"{TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Signature")} - " +
                                (signatureInfo.LemSignatureType == LemSignatureType.Foreman
                                    ? TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Foreman")
                                    : TranslationService.GetText("group:Mobile_Main;key:SignaturePage_Customer"));

                        // Handling is one-shot, so later LemToSign messages do not change the
                        // shown image or title.
                        MessagingHelper.Unsubscribe<SignatureManagePageViewModel, LemSignatureInfo>(
                            this,
                            MessagesTypes.LemToSign);
                    });

                    _loggerManager.End("4211069", ".ctor", className: "ViewModel/LEM/SignaturePage/SignatureReadOnlyPageViewModel.cs");
                });
        }

        #endregion

        #region Properties

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        #endregion
    }
}
