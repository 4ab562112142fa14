/*
 * Drives the request form page: it loads or creates a request model, then exposes save,
 * status-change and menu commands whose visibility and editability depend on the request status,
 * the user's roles and whether the template is deleted. The model reaches it through messages. A
 * template id from the template list creates a new request, and a list item id loads a stored one.
 * Every save first asks the form controls for a fresh SaveRequestDto through a request/reply
 * message pair. The result is then saved directly, or handed to the signature page through the
 * navigation bucket when the template requires a signature.
 */
using System.Windows.Input;
using Microsoft.Maui.Devices;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Requests.RequestListPage;
using ZalreTia.ViewModel.Requests.RequestTemplateListPage;

namespace ZalreTia.ViewModel.Requests.RequestPage;

public class RequestPageViewModel : FormPageViewModel
{
    private readonly IRequestDataService _requestDataService;
    private readonly IRequestService _requestService;
    private readonly IRequestFormControllerService _requestFormControllerService;
    private readonly IConstService _const;
    private readonly IUserManager _userManager;
    private string _templateId;
    private RequestModel _requestModel;
    private bool _fabMenuIsExpanded;
    private ICommand _doneCommand;
    private ICommand _fabCommand;
    private ICommand _sendCommand;
    private ICommand _reworkCommand;
    private ICommand _approveCommand;
    private ICommand _rejectCommand;

    public RequestPageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
        IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager,
        ITranslationService translationService, IOperationHelper operation,
        IRequestDataService requestDataService, IRequestFormControllerService requestFormControllerService,
        IRequestService requestService, IConstService constService, IUserManager userManager) : base(navigationService,
        commandFactory,
        popupHelper, messagingHelper, loggerManager, translationService, operation)
    {
        _requestDataService = requestDataService;
        _requestFormControllerService = requestFormControllerService;
        _requestService = requestService;
        _const = constService;
        _userManager = userManager;

        // The page stays in loading state until the form controls announce they have loaded.
        IsLoadingData = true;
        MessagingHelper.Subscribe<NotifyBase>(this, MessagesTypes.RequestPageControlsLoaded, _ => { IsLoadingData = false; });

        // A template id from the template list page starts a new, unsaved request built from that
        // template.
        MessagingHelper.Subscribe<RequestTemplateListPageViewModel, string>(
            this,
            MessagesTypes.RequestTemplateIdSet,
            (_, templateId) =>
            {
                RequestModel = _requestService.Create(templateId);
                TemplateId = templateId;
                RefreshFABContent();
            });
        // A request id from the list page loads the stored request, marks it as not overwritten
        // and takes its template id from the loaded model.
        MessagingHelper.Subscribe<RequestListPageViewModel, string>(
            this,
            MessagesTypes.ListItemSelected,
            (_, requestId) =>
            {
                Operation.ExecAsync(async () =>
                {
                    var requestModel = await _requestDataService.GetRequest(requestId);
                    RequestModel = await _requestService.MarkAsNotOverwritten(requestModel);
                    TemplateId = RequestModel.RequestFormTemplateId;
                    // Visibility and editability flags are re-raised only after RequestModel and
                    // TemplateId are both set, because they read both.
                    RefreshFABContent();

                    // Validation runs on the model as loaded. Only the requested-date error is
                    // handled; any other error throws and stops the loop.
                    var errors = _requestService.Validate(requestModel);
                    if (errors.Count > 0)
                    {
                        foreach (var error in errors)
                        {
                            switch (error)
                            {
                                case RequestError.RequestedDateIsBeforeMinimumDate:
                                    await ShowRequestedDateMessage();
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }

                        // After the messages are shown, the stored request is invalidated by id.
                        // This only happens when at least one error was found.
                        await _requestDataService.Invalidate(requestModel.Id);
                    }
                });
            });
    }

    public string TemplateId
    {
        get => _templateId;
        set => SetProperty(ref _templateId, value);
    }

    public RequestModel RequestModel
    {
        get => _requestModel;
        set => SetProperty(ref _requestModel, value);
    }

    /// <summary>
    /// Both flags share one rule, so they always hold the same value.
    /// </summary>
    public bool RequestIsChangable => RequestPageIsChangable();

    public bool RequestStatusIsChangable => RequestPageIsChangable();

    public bool FABMenuIsExpanded
    {
        get => _fabMenuIsExpanded;
        set
        {
            // Opening or closing the menu raises change notifications for both editability flags
            // so bindings read them again.
            SetProperty(ref _fabMenuIsExpanded, value);
            OnPropertyChanged(nameof(RequestIsChangable));
            OnPropertyChanged(nameof(RequestStatusIsChangable));
        }
    }

    /// <summary>
    /// A null model gives false, because null == false is false. Example: template not deleted and
    /// status ForRework gives true.
    /// </summary>
    public bool ActionSendIsVisible => RequestModel?.IsTemplateDeleted == false && (
        RequestModel?.RequestStatusId == _const.RequestStatus.New ||
        RequestModel?.RequestStatusId == _const.RequestStatus.ForRework);

    /// <summary>
    /// Rework and Reject are hidden once a requisition id exists, while Approve stays visible for
    /// any request awaiting approval.
    /// </summary>
    public bool ActionReworkIsVisible => IsForApproval && RequestModel?.RequisitionId == null;

    public bool ActionApproveIsVisible => IsForApproval;

    public bool ActionRejectIsVisible => IsForApproval && RequestModel?.RequisitionId == null;

    private bool IsForApproval => RequestModel?.IsTemplateDeleted == false &&
                                  RequestModel?.RequestStatusId == _const.RequestStatus.ForApproval;

    /// <summary>
    /// Commands are created on first access and cached in their backing fields.
    /// </summary>
    public ICommand DoneCommand => _doneCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserAction(() =>
        {
            // Waits for the controls' reply with the current form data. Navigation back happens
            // only when validation passes and Save returns null. A non-null result, even an empty
            // list, keeps the user on the page.
            GetDtoForSaveFunc(async saveRequestDto =>
            {
                if (await Validate())
                {
                    // Passes false here, while the status-changing paths pass true.
                    var requestErrors = await _requestService.Save(saveRequestDto, false);
                    if (requestErrors != null)
                    {
                        await HandleRequestError(requestErrors);
                        return;
                    }

                    await NavigationService.NavigateBackAsync();
                }
            });
        });
    });

    public ICommand FABCommand => _fabCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(async () =>
        {
            // Opening the menu requires valid form controls. Closing it never validates.
            if (!FABMenuIsExpanded)
            {
                if (await Validate())
                {
                    FABMenuIsExpanded = !FABMenuIsExpanded;
                }
            }
            else
            {
                FABMenuIsExpanded = !FABMenuIsExpanded;
            }
        });
    });

    public ICommand SendCommand => _sendCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(async () =>
        {
            // The template decides whether a signature is needed. If no template is found for
            // TemplateId, nothing happens.
            var requestFormTemplateModel = await _requestDataService.GetRequestFormTemplateModel(TemplateId);
            if (requestFormTemplateModel != null)
            {
                if (requestFormTemplateModel.MobileRequestorSignatureRequired)
                {
                    ApplyStatusChangingWithSigning(_const.RequestStatus.ForApproval,
                        _const.RequestWorkflowOperation.Send);
                }
                else
                {
                    ApplyStatusChanging(_const.RequestStatus.ForApproval, _const.RequestWorkflowOperation.Send);
                }
            }
        });
    });

    /// <summary>
    /// Rework and Reject never go through signing, whatever the template requires.
    /// </summary>
    public ICommand ReworkCommand => _reworkCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserAction(() =>
        {
            ApplyStatusChanging(_const.RequestStatus.ForRework, _const.RequestWorkflowOperation.Rework);
        });
    });

    public ICommand ApproveCommand => _approveCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(async () =>
        {
            var requestFormTemplateModel = await _requestDataService.GetRequestFormTemplateModel(TemplateId);
            if (requestFormTemplateModel != null)
            {
                if (requestFormTemplateModel.MobileApproverSignatureRequired)
                {
                    ApplyStatusChangingWithSigning(_const.RequestStatus.Approved,
                        _const.RequestWorkflowOperation.Approve);
                }
                else
                {
                    ApplyStatusChanging(_const.RequestStatus.Approved, _const.RequestWorkflowOperation.Approve);
                }
            }
        });
    });

    public ICommand RejectCommand => _rejectCommand ??=
        CommandFactory.CreateCommand(() => { Operation.UserActionAsync(async () =>
        {
            ApplyStatusChanging(_const.RequestStatus.Rejected, _const.RequestWorkflowOperation.Reject);
        }); });

    public override async Task OnLoading()
    {
        // The page content loads before the base loading logic. IsDirty is set only after both
        // finish.
        await LoadPage();
        await base.OnLoading();
        IsDirty = true;
    }

    /// <summary>
    /// Removes the three subscriptions made in the constructor and collapses the menu, so the next
    /// visit starts closed.
    /// </summary>
    public override Task OnUnLoading()
    {
        MessagingHelper.Unsubscribe<NotifyBase>(this, MessagesTypes.RequestPageControlsLoaded);
        MessagingHelper.Unsubscribe<RequestTemplateListPageViewModel, string>(this, MessagesTypes.RequestTemplateIdSet);
        MessagingHelper.Unsubscribe<RequestListPageViewModel, string>(this, MessagesTypes.ListItemSelected);
        FABMenuIsExpanded = false;
        return base.OnUnLoading();
    }

    /// <summary>
    /// Validates the form controls. On failure it shows the controls' message followed by the
    /// translated mandatory-field text and returns false.
    /// </summary>
    public async Task<bool> Validate()
    {
        var result = _requestFormControllerService.ValidateControlList();
        if (!result.IsValid)
        {
            await PopupHelper.ShowMessageAsync(
                TranslationService.GetText("group:Mobile_Main;key:RequestPage_Message_Validation_Information"),
                result.Message + " " + TranslationService.GetText("group:Mobile_Main;key:RequestPage_Message_Validation_IsMandatory"),
                TranslationService.GetText("group:Mobile_Main;key:RequestPage_Message_Validation_OK"));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Raises notifications for every flag derived from RequestModel. Call it whenever the model is
    /// replaced.
    /// </summary>
    private void RefreshFABContent()
    {
        OnPropertyChanged(nameof(ActionSendIsVisible));
        OnPropertyChanged(nameof(ActionReworkIsVisible));
        OnPropertyChanged(nameof(ActionApproveIsVisible));
        OnPropertyChanged(nameof(ActionRejectIsVisible));
        OnPropertyChanged(nameof(RequestIsChangable));
        OnPropertyChanged(nameof(RequestStatusIsChangable));
    }

    /// <summary>
    /// A throwaway NotifyBase acts as subscriber so this reply listener can be removed on its own
    /// without touching the page's other subscriptions. The handler unsubscribes before running, so
    /// only the first reply runs func. The request message carries a DTO wrapping the current
    /// RequestModel for the controls to fill.
    /// </summary>
    private void GetDtoForSaveFunc(Func<SaveRequestDto, Task> func)
    {
        var subscriber = new NotifyBase();
        MessagingHelper.Subscribe<NotifyBase, SaveRequestDto>(subscriber, MessagesTypes.SaveRequestDtoUpdated,
            (_, saveRequestDto) =>
            {
                MessagingHelper.Unsubscribe<NotifyBase, SaveRequestDto>(subscriber, MessagesTypes.SaveRequestDtoUpdated);
                Operation.ExecAsync(() => func(saveRequestDto));
            });
        MessagingHelper.SendMessage(this, MessagesTypes.UpdateSaveRequestDto, new SaveRequestDto(RequestModel));
    }

    /// <summary>
    /// Applies the target status and workflow operation to the replied DTO and saves it with true.
    /// It navigates back only if Save returns null.
    /// </summary>
    private void ApplyStatusChanging(string status, int workflowOperation)
    {
        GetDtoForSaveFunc(async saveRequestDto =>
        {
            saveRequestDto.RequestModel.RequestStatusId = status;
            saveRequestDto.RequestModel.WorkflowOperation = workflowOperation;
            // Approving records the current user as approver. Every other status clears the
            // approver id.
            saveRequestDto.RequestModel.ApprovedByUserId =
                status == _const.RequestStatus.Approved ? _userManager.CurrentUser.Id : null;
            var requestErrors = await _requestService.Save(saveRequestDto, true);
            if (requestErrors != null)
            {
                await HandleRequestError(requestErrors);
                return;
            }

            await NavigationService.NavigateBackAsync();
        });
    }

    /// <summary>
    /// Unlike ApplyStatusChanging, this saves the form without changing its status. The status,
    /// operation and request id travel in a RequestSignatureDto, and the signature page applies
    /// them after signing.
    /// </summary>
    private void ApplyStatusChangingWithSigning(string status, int workflowOperation)
    {
        GetDtoForSaveFunc(async saveRequestDto =>
        {
            if (await Validate())
            {
                var requestErrors = await _requestService.Save(saveRequestDto, true);
                if (requestErrors != null)
                {
                    await HandleRequestError(requestErrors);
                    return;
                }

                // Both bucket entries are keyed by item name and this page. The signature page
                // reads them with TakeFromBucket.
                NavigationService.PutToBucketBeforePushTo<RequestSignaturePageViewModel>(saveRequestDto,
                    BucketItem.RequestFormSaveData, this);
                NavigationService.PutToBucketBeforePushTo<RequestSignaturePageViewModel>(
                    new RequestSignatureDto(RequestModel.Id, workflowOperation, status),
                    BucketItem.RequestSignatureDto, this);

                // iOS opens the signature page modally and Android pushes it. On any other
                // platform no page is opened.
                switch (DeviceInfo.Platform.ToString())
                {
                    case "iOS":
                        await NavigationService.PushModalAsync(typeof(RequestSignaturePageViewModel));
                        break;
                    case "Android":
                        await NavigationService.PushViewAsync(typeof(RequestSignaturePageViewModel));
                        break;
                }
            }
        });
    }

    /// <summary>
    /// Returns false for a broken request, and for a null model or deleted template.
    /// </summary>
    private bool RequestPageIsChangable()
    {
        if (RequestModel is { IsBroken: true })
        {
            return false;
        }
        var isRequestor = _userManager.HasRequestAccessAsRequestor;
        var isApprover = _userManager.HasRequestAccessAsApprover;
        // Requestors without approver rights may edit only New or ForRework requests.
        if (isRequestor && !isApprover)
        {
            return RequestModel?.IsTemplateDeleted == false && (
                RequestModel?.RequestStatusId == _const.RequestStatus.New ||
                RequestModel?.RequestStatusId == _const.RequestStatus.ForRework);
        }

        // Approvers without requestor rights may edit only requests in ForApproval.
        if (isApprover && !isRequestor)
        {
            return RequestModel?.IsTemplateDeleted == false &&
                   RequestModel?.RequestStatusId == _const.RequestStatus.ForApproval;
        }

        // Users with both roles, or neither, may edit in any of the three states. Example: both
        // roles with a ForApproval request gives true.
        return RequestModel?.IsTemplateDeleted == false && (
            RequestModel?.RequestStatusId == _const.RequestStatus.New ||
            RequestModel?.RequestStatusId == _const.RequestStatus.ForRework ||
            RequestModel?.RequestStatusId == _const.RequestStatus.ForApproval);
    }

    /// <summary>
    /// Shows one message per known error in list order. An unknown error throws and skips the rest.
    /// </summary>
    private async Task HandleRequestError(List<RequestError> errors)
    {
        foreach (var error in errors)
        {
            switch (error)
            {
                case RequestError.RequestedDateIsBeforeMinimumDate:
                    await ShowRequestedDateMessage();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Tells the user the requested date must be today or later.
    /// </summary>
    private async Task ShowRequestedDateMessage()
    {
        await PopupHelper.ShowMessageAsync(
            TranslationService.GetText("group:Mobile_Main;key:RequestPage_Message_Validation_Information"),
            TranslationService.GetText("group:Mobile_Main;key:RequestPage_Message_Validation_OnlyTodayDateOrDateInTheFutureIsAllowed"),
            TranslationService.GetText("group:Mobile_Main;key:RequestPage_Message_Validation_OK"));
    }
}
