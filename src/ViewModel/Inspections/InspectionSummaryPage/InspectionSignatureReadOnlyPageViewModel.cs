/*
 * Shows an already stored signature image without editing. The first InspectionToSign message from
 * the summary page supplies a file path. When the resolved path exists, the file's bytes are
 * exposed as an ImageSource. A missing or unresolvable file leaves Source null. The subscription
 * is removed either way, so later messages are ignored. fileHelper is used only inside the handler
 * and is not kept as a field.
 */
using System.IO;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Inspections.InspectionSummaryPage;

public class InspectionSignatureReadOnlyPageViewModel : PageViewModel
{
    private ImageSource _source;

    public InspectionSignatureReadOnlyPageViewModel(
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
        MessagingHelper.Subscribe<InspectionSummaryPageViewModel, InspectionSignatureInfo>(this, MessagesTypes.InspectionToSign, (sender, signatureInfo) =>
        {
            _loggerManager.Start();
            Operation.Exec(() =>
            {
                var path = fileHelper.ResolvePath(signatureInfo.FilePath);
                if (path != null && fileHelper.FileExists(path))
                {
                    var bytes = fileHelper.ReadAllBytes(fileHelper.ResolvePath(signatureInfo.FilePath));
                    // The bytes are read once, and the factory wraps the same array in a new
                    // MemoryStream on each call, so the image can be loaded more than once.
                    Source = ImageSource.FromStream(() => new MemoryStream(bytes));
                }

                // This runs whether or not the file existed, so the page handles at most one
                // message.
                MessagingHelper.Unsubscribe<InspectionSummaryPageViewModel, InspectionSignatureInfo>(this, MessagesTypes.InspectionToSign);
            });
            _loggerManager.End("2229133");
        });
    }

    public ImageSource Source
    {
        get => _source;
        set => this.SetProperty(ref _source, value);
    }
}
