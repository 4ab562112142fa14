/*
 * Captures a signature for a request status change prepared by the request page. On save it takes
 * the SaveRequestDto and RequestSignatureDto that the request page placed in the navigation
 * bucket. It then applies the status, workflow operation and approver, saves through the data
 * service, stores the signature bitmap under the request id and operation, and navigates back.
 * Back asks for confirmation only once a signature has been drawn. Each handler brackets its work
 * with the logger's Start and End calls.
 */
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Requests.RequestPage;

public class RequestSignaturePageViewModel : PageViewModel
{
    private readonly IRequestSignatureStorageService _requestSignatureStorageService;
    private readonly IConstService _constService;
    private readonly IUserManager _userManager;
    private readonly IRequestDataService _requestDataService;
    private ICommand _saveSignCommand;
    private ICommand _backCommand;
    private byte[] _signBitmapData;
    private bool _isLoadingData;
    private string _source;

    public RequestSignaturePageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
        IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager,
        IOperationHelper operation, ITranslationService translationService,
        IRequestSignatureStorageService requestSignatureStorageService, IConstService constService,
        IUserManager userManager, IRequestDataService requestDataService) :
        base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService,
            operation)
    {
        _requestSignatureStorageService = requestSignatureStorageService;
        _constService = constService;
        _userManager = userManager;
        _requestDataService = requestDataService;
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

    /// <summary>
    /// Created on first access and cached. Both commands run through Operation.UserActionAsync.
    /// </summary>
    public ICommand SaveSignCommand => _saveSignCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(SaveSignAndBack);
    });

    public ICommand BackCommand => _backCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(Back);
    });

    public override async Task OnLoading()
    {
        _loggerManager.Start();
        // Clears Source on every load before the base loading runs.
        Source = string.Empty;
        await base.OnLoading();
        _loggerManager.End("1599875");
    }

    /// <summary>
    /// The hardware back button follows the same confirmation path as BackCommand.
    /// </summary>
    public override async Task OnBackButton()
    {
        _loggerManager.Start();
        await Back();
        _loggerManager.End("6913428");
    }

    private async Task SaveSignAndBack()
    {
        _loggerManager.Start();
        // Does nothing until signature data exists.
        if (SignBitmapData != null)
        {
            IsLoadingData = true;
            // Reads the two entries stored by RequestPageViewModel under the same item keys.
            var saveRequestDto = NavigationService.TakeFromBucket<SaveRequestDto>(BucketItem.RequestFormSaveData, this);
            var requestSignatureDto = NavigationService.TakeFromBucket<RequestSignatureDto>(BucketItem.RequestSignatureDto, this);

            saveRequestDto.RequestModel.RequestStatusId = requestSignatureDto.Status;
            saveRequestDto.RequestModel.WorkflowOperation = requestSignatureDto.WorkflowOperation;
            // Matches the request page rule: approving records the current user as approver, and
            // any other status clears it.
            saveRequestDto.RequestModel.ApprovedByUserId =
                requestSignatureDto.Status == _constService.RequestStatus.Approved
                    ? _userManager.CurrentUser.Id
                    : null;
            // The request is saved before the signature is stored, with the status from the
            // signature DTO rather than the status the form had.
            await _requestDataService.Save(saveRequestDto, true);

            _requestSignatureStorageService.SaveSignature(requestSignatureDto.RequestId,
                requestSignatureDto.WorkflowOperation,
                SignBitmapData);
            // Calls NavigateBackAsync with true and 2, unlike the plain call in Back.
            // IsLoadingData is cleared only after this navigation completes.
            await NavigationService.NavigateBackAsync(true, 2);
            IsLoadingData = false;
        }

        _loggerManager.End("7234034");
    }

    private async Task Back()
    {
        _loggerManager.Start();
        // With no signature drawn there is nothing to lose, so it goes straight back. Otherwise
        // cancelling the confirmation keeps the page.
        if (SignBitmapData != null)
        {
            if (await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Main;key:RequestSignaturePage_Message_Back_Confirmation"),
                    TranslationService.GetText("group:Mobile_Main;key:RequestSignaturePage_Message_Back_GoBackAndLooseChanges"),
                    TranslationService.GetText("group:Mobile_Main;key:RequestSignaturePage_Message_Back_OK"),
                    TranslationService.GetText("group:Mobile_Main;key:RequestSignaturePage_Message_Back_Cancel")))
            {
                await NavigationService.NavigateBackAsync();
            }
        }
        else
        {
            await NavigationService.NavigateBackAsync();
        }

        _loggerManager.End("4844560");
    }
}
