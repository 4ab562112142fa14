/*
 * Lets the user draw a signature for an inspection task, store it and return to the previous page.
 * The task id, signature type and file path arrive in an InspectionToSign message from the summary
 * page. LoadPage removes the subscription, so only the first message after construction fills the
 * page. SaveSignCommand stores the drawn bytes, if there are any, and then navigates back.
 * BackCommand and the system back button ask for confirmation only when something has been drawn.
 * Saving before the message arrives passes a null task id to the storage service.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Inspections.InspectionSummaryPage;

public class InspectionSignaturePageViewModel : PageViewModel
{
    /// <summary>
    /// Receives the signature bytes, keyed by the task id and signature type that came with the
    /// message.
    /// </summary>
    private readonly IInspectionSignatureStorageService _inspectionSignatureStorageService;

    private ICommand _saveSignCommand;
    private ICommand _backCommand;
    /// <summary>
    /// Bound signature bytes, where null means nothing has been drawn. Both the save path (skip
    /// storing) and the back path (skip the confirmation) rely on this.
    /// </summary>
    private byte[] _signBitmapData;
    private bool _isLoadingData;
    private string _source;
    /// <summary>
    /// These stay at their defaults until LoadPage runs, because they come only from the
    /// InspectionToSign message.
    /// </summary>
    private string _inspectionTaskId;
    private InspectionSignatureType _signatureType;

    public InspectionSignaturePageViewModel(
        INavigationService navigationService,
        ICommandFactory commandFactory,
        IPopupHelper popupHelper,
        IMessagingHelper messagingHelper,
        ILoggerManager loggerManager,
        IOperationHelper operation,
        ITranslationService translationService,
        IInspectionSignatureStorageService inspectionSignatureStorageService)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
    {
        _inspectionSignatureStorageService = inspectionSignatureStorageService;

        // The handler runs LoadPage through Operation.Exec and is registered for
        // InspectionSummaryPageViewModel senders only.
        MessagingHelper.Subscribe<InspectionSummaryPageViewModel, InspectionSignatureInfo>(this, MessagesTypes.InspectionToSign, (sender, signatureInfo) =>
        {
            _loggerManager.Start();
            Operation.Exec(() => LoadPage(signatureInfo));
            _loggerManager.End("3270720");
        });
    }

    public string Source
    {
        get => _source;
        set => this.SetProperty(ref _source, value);
    }

    public byte[] SignBitmapData
    {
        get => _signBitmapData;
        set => this.SetProperty(ref _signBitmapData, value);
    }

    public bool IsLoadingData
    {
        get => _isLoadingData;
        set => this.SetProperty(ref _isLoadingData, value);
    }

    /// <summary>
    /// Each command is created on first access and then cached, so the view always binds the same
    /// instance.
    /// </summary>
    public ICommand SaveSignCommand => _saveSignCommand ??= CommandFactory.CreateCommand(
        () => Operation.UserActionAsync(SaveSignAndBack));
    public ICommand BackCommand => _backCommand ??= CommandFactory.CreateCommand(
        () => Operation.UserActionAsync(Back));

    private void LoadPage(InspectionSignatureInfo signatureInfo)
    {
        _loggerManager.Start();

        _inspectionTaskId = signatureInfo.Id;
        _signatureType = signatureInfo.InspectionSignatureType;
        // A null path becomes an empty string, so the bound Source never receives null.
        Source = signatureInfo.FilePath ?? string.Empty;

        // Unsubscribing here means a later InspectionToSign message cannot replace the task this
        // page is signing.
        MessagingHelper.Unsubscribe<InspectionSummaryPageViewModel, InspectionSignatureInfo>(this, MessagesTypes.InspectionToSign);

        _loggerManager.End("5677532");
    }

    /// <summary>
    /// The system back button takes the same route as BackCommand, including the confirmation for
    /// unsaved strokes.
    /// </summary>
    public override async Task OnBackButton()
    {
        _loggerManager.Start();
        await Back();
        _loggerManager.End("1199982");
    }

    private async Task SaveSignAndBack()
    {
        _loggerManager.Start();

        // The flag stays true while storing and navigating, and it is cleared only after the
        // navigation has been awaited.
        IsLoadingData = true;
        if (SignBitmapData != null)
        {
            // The storage call is not awaited. When nothing was drawn, the page closes without
            // storing anything.
            _inspectionSignatureStorageService.SaveSignature(_inspectionTaskId, _signatureType, SignBitmapData);
        }
        
        await GoBack();

        IsLoadingData = false;

        _loggerManager.End("6769824");
    }

    private async Task Back()
    {
        _loggerManager.Start();

        if (SignBitmapData != null)
        {
            // The confirmation uses translated title, message and button texts. A false result
            // keeps the user on the page with the drawing intact.
            var confirmed = await PopupHelper.ShowConfirmAsync(
                TranslationService.GetText("group:Mobile_Main;key:InspectionSignaturePage_Message_Back_Confirmation"),
                TranslationService.GetText("group:Mobile_Main;key:InspectionSignaturePage_Message_Back_GoBackAndLooseChanges"),
                TranslationService.GetText("group:Mobile_Main;key:InspectionSignaturePage_Message_Back_OK"),
                TranslationService.GetText("group:Mobile_Main;key:InspectionSignaturePage_Message_Back_Cancel"));

            if (confirmed)
            {
                await GoBack();
            }
        }
        else
        {
            await GoBack();
        }

        _loggerManager.End("9518055");
    }

    private async Task GoBack()
    {
        _loggerManager.Start();

        await NavigationService.NavigateBackAsync(true);

        _loggerManager.End("7798980");
    }
}
