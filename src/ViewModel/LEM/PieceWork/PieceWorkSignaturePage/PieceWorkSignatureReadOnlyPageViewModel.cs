/*
 * Shows a stored signature image without editing. On the first PieceworkToSign message from the
 * manage page view model, it resolves the file path, reads the file's bytes and exposes them as an
 * ImageSource. If the resolved path is empty or the file does not exist, ImageSource is left
 * unchanged. The handler unsubscribes itself after that one message, whether or not an image was
 * loaded.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using Microsoft.Maui.Controls;
using ZalreTia.Interfaces.Services;
using System.IO;

namespace ZalreTia.ViewModel.LEM.PieceWork.PieceWorkSignaturePage
{
    public class PieceWorkSignatureReadOnlyPageViewModel : PageViewModel
    {
        private ImageSource _imageSource;

        public PieceWorkSignatureReadOnlyPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            IFileHelper fileHelper)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            MessagingHelper.Subscribe<PieceWorkSignatureManagePageViewModel, SignatureInfo>(this, MessagesTypes.PieceworkToSign, (sender, signatureInfo) =>
            {
                _loggerManager.Start();
                Operation.Exec(() =>
                {
                    string fullSignPath = fileHelper.ResolvePath(signatureInfo.FilePath);
                    if (!string.IsNullOrEmpty(fullSignPath) && fileHelper.FileExists(fullSignPath))
                    {
                        byte[] data = fileHelper.ReadAllBytes(fileHelper.ResolvePath(signatureInfo.FilePath));
                        // The factory wraps the bytes that were already read, so each request for
                        // a stream gets a fresh MemoryStream over the same array.
                        ImageSource = ImageSource.FromStream(() => new MemoryStream(data));
                    }

                    // Runs whether or not the file was found, so a missing file is not retried on
                    // a later message.
                    MessagingHelper.Unsubscribe<PieceWorkSignatureManagePageViewModel, SignatureInfo>(this, MessagesTypes.PieceworkToSign);
                });
                _loggerManager.End("8100669");
            });
        }

        public ImageSource ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }
    }
}
