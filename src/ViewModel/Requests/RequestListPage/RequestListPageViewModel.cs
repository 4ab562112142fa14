/*
 * Backs a page that lists requests and lets the user create, open, delete and add pictures to
 * them, and choose whether completed requests are shown. Loading reads the saved show-completed
 * flag. ConstructList then fetches request models from the request service and harm data from the
 * query layer, and turns each model into a RequestListItemViewModel. Area, project and scaffold
 * labels are looked up from the app data container. IsLoadingData is shared by the load path and
 * the ShowCompleted setter, so a toggle made while a load is running is dropped. Each navigating
 * command pushes a view and then sends a message carrying the request id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Requests.RequestPage;
using ZalreTia.ViewModel.Requests.RequestTemplateListPage;


namespace ZalreTia.ViewModel.Requests.RequestListPage
{
    public class RequestListPageViewModel : PageViewModel
    {
        private readonly IAppSettingsHelper _appSettings;
        private readonly IRequestService _requestService;
 
        private readonly IConstService _consts;
        private readonly IRequestDataInconsistencyCheckerService _requestDataInconsistencyCheckerService;
        private readonly IMessageCreatorHelper _messageCreatorHelper;
        private readonly IRequestDataService _requestDataService;
        private readonly IAppDataContainerService _data;
        private readonly IUserManager _userManager;
        private readonly IQueryDb _queryDb;
        private readonly IAppDataContainer _appDataContainer;


        private ObservableCollection<RequestListItemViewModel> _requestList;

        /// <summary>
        /// The getter lazily creates an empty collection, so bindings never read null before the
        /// first load. ConstructList replaces the whole collection through SetProperty, which
        /// notifies the view.
        /// </summary>
        public ObservableCollection<RequestListItemViewModel> RequestList
        {
            get => _requestList ?? (_requestList = new ObservableCollection<RequestListItemViewModel>());
            set => SetProperty(ref _requestList, value);
        }

        private bool _isRequestor;
        public bool IsRequestor
        {
            get => _isRequestor;
            set => SetProperty(ref _isRequestor, value);
        }
        
        private ICommand _newRequestCommand;
        private ICommand _editRequestCommand;
        private ICommand _deleteRequestCommand;
        private ICommand _showCompletedCommand;
        private ICommand _addPicturesCommand;
        private bool _showCompleted;

        public bool ShowCompleted
        {
            get => _showCompleted;
            set
            {
                // The setter runs through Operation.ExecAsync, so the caller can return before the
                // list is rebuilt. If a load is in progress, the new value is discarded and the
                // field is left unchanged. Otherwise the flag is set, saved as "1" or "0", and the
                // list is rebuilt with the new filter.
                Operation.ExecAsync(async () =>
                {
                    if (IsLoadingData)
                    {
                        return;
                    }

                    IsLoadingData = true;

                    SetProperty(ref _showCompleted, value);

                    _appSettings.SaveAppSetting(_consts.AppSettings.SHOW_COMPLETED_REQUESTS, value ? "1" : "0");

                    await ConstructList();

                    IsLoadingData = false;
                });
            }
        }
        
        /// <summary>
        /// Read straight from the app data container with no change notification of its own;
        /// LoadPage raises the change after building the list.
        /// </summary>
        public bool IsMobilePictureManagementOn => _appDataContainer.IsMobilePictureManagementOn;

        /// <summary>
        /// Toggles through the property rather than the field, so the setter's loading guard, save
        /// and rebuild all run.
        /// </summary>
        public ICommand ShowCompletedCommand => _showCompletedCommand ?? (_showCompletedCommand = CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                ShowCompleted = !ShowCompleted;
            });
        }));

        public ICommand NewRequestCommand => _newRequestCommand ?? (_newRequestCommand = CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(async () =>
            {
                await NavigationService.PushViewAsync(typeof(RequestTemplateListPageViewModel));
            });
        }));

        public ICommand EditRequestCommand => _editRequestCommand ?? (_editRequestCommand = CommandFactory.CreateCommand<RequestListItemViewModel>(request =>
        {
            Operation.UserActionAsync(async () =>
            {
                // A harmed request still opens: the information popup is awaited first, and
                // navigation follows once it returns.
                if (request.IsHarmed)
                {
                    var message = _messageCreatorHelper.PrepareHarmedMessage(request.HarmedCodes);
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:RequestListPage_Message_IsHarmed_Information"), message,
                        TranslationService.GetText("group:Mobile_Main;key:RequestListPage_Message_IsHarmed_OK"));
                }

                await NavigationService.PushViewAsync(typeof(RequestPageViewModel));
                // The id is sent only after the push has completed.
                MessagingHelper.SendMessage(this, MessagesTypes.ListItemSelected, request.Id);
            });
        }));

        public ICommand DeleteRequestCommand => _deleteRequestCommand ?? (_deleteRequestCommand = CommandFactory.CreateCommand<RequestListItemViewModel>(request =>
        {
            Operation.UserActionAsync(async () =>
            {
                // Nothing happens when the user cancels. On confirmation the stored request is
                // removed first; if that await throws, the entry stays in the visible list.
                if (await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Main;key:RequestListPage_Message_Delete_Confirmation")
                    ,TranslationService.GetText("group:Mobile_Main;key:RequestListPage_Message_Delete_AreYouSureToDeleteRequest"),
                    TranslationService.GetText("group:Mobile_Main;key:RequestListPage_Message_Delete_OK"),
                    TranslationService.GetText("group:Mobile_Main;key:RequestListPage_Message_Delete_Cancel")))
                {
                    await _requestDataService.Remove(request.Id);
                    RequestList.Remove(request);
                }
            });
        }));

        public ICommand AddPicturesCommand => _addPicturesCommand ?? (_addPicturesCommand = CommandFactory.CreateCommand<RequestListItemViewModel>(request =>
        {
            Operation.UserActionAsync(async () =>
            {
                // A null item ends the logger scope and returns without navigating.
                if(request == null)
                {
                    _loggerManager.End("9643456");
                    return;
                }

                // Same order as editing: push the pictures page, then send the tapped request's
                // id.
                await NavigationService.PushViewAsync(typeof(RequestPicturesPageViewModel).ToString());
                MessagingHelper.SendMessage(this, MessagesTypes.RequestAddPictureTapped, request.Id);
            });
        }));

        /// <summary>
        /// Keeps the page-specific services in fields. The navigation, command, popup, messaging,
        /// logging, translation and operation helpers go to PageViewModel.
        /// </summary>
        public RequestListPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            IAppSettingsHelper appSettings,
            ITranslationService translationService,
            IOperationHelper operation,
            IRequestService requestService,
            IRequestDataService requestDataService,
            IAppDataContainerService data,
            IUserManager userManager,
            IConstService consts,
            IRequestDataInconsistencyCheckerService requestDataInconsistencyCheckerService, 
            IMessageCreatorHelper messageCreatorHelper, 
            IQueryDb queryDb, IAppDataContainer appDataContainer) : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _appSettings = appSettings;
            _requestService = requestService;
            _requestDataService = requestDataService;
            _data = data;
            _userManager = userManager;
            _consts = consts;
            _requestDataInconsistencyCheckerService = requestDataInconsistencyCheckerService;
            _messageCreatorHelper = messageCreatorHelper;
            _queryDb = queryDb;
            _appDataContainer = appDataContainer;
        }

        public override async Task OnLoading()
        {
            _loggerManager.Start();

            // IsLoadingData stays true across LoadPage and the base loading, so ShowCompleted
            // toggles made during that time are ignored. It is reset only after both have
            // finished.
            IsLoadingData = true;

            await LoadPage();
            await base.OnLoading();

            IsLoadingData = false;

            _loggerManager.End("4272305");
        }

        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            // Writes the backing field directly so the setter's async save and rebuild do not run.
            // A missing setting defaults to "0", which hides completed requests. OnPropertyChanged
            // then updates the bound toggle.
            _showCompleted = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SHOW_COMPLETED_REQUESTS, "0").IsEqualTo("1");
            OnPropertyChanged(nameof(ShowCompleted));

            await base.LoadPage();

            // The list is built only after the base page loading has completed.
            await ConstructList();
            
            OnPropertyChanged(nameof(IsMobilePictureManagementOn));


            _loggerManager.End("4063337");
        }

        private async Task ConstructList()
        {
            _loggerManager.Start();

            // Read again on every rebuild, so each toggle also refreshes the user's requestor
            // access.
            IsRequestor = _userManager.HasRequestAccessAsRequestor;

            // A new collection replaces the old one, so entries built under the previous filter
            // are dropped before the new fetch.
            RequestList = new ObservableCollection<RequestListItemViewModel>();
            // ShowCompleted decides whether completed requests are included. The harm data below
            // is fetched once and reused for every item.
            List<RequestModel> requestModelList = await _requestService.GetRestrictedRequestList(ShowCompleted);
            List<RequestHarmInfoDto> harmCodes = await _queryDb.GetRequestHarmInfoDto();

            foreach (var rm in requestModelList)
            {
                // These lookups may return null. The labels below use ?. so a missing area,
                // project or scaffold gives a null label instead of an exception.
                var areaModel = _data.GetArea(rm.AreaId);
                var projectModel = _data.GetProject(rm.ProjectId);
                var scaffoldModel = _data.GetScaffold(rm.ScaffoldId);

                HarmedResult harmed = _requestDataInconsistencyCheckerService.IsHarmed(rm, harmCodes);

                // Each item copies the model's id, status and label and derives several flags.
                // ScaffoldLabelIsVisible is false when there is no scaffold or its label is empty.
                // IsReadyToSync needs IsEdited and IsValid with IsBroken false. IsFirstRemoteItem
                // reruns FirstOrDefault for every item, so for [local A, local B, remote C, remote
                // D] only C is flagged. IsHarmed and HarmedCodes come from the checker's result
                // for that model.
                RequestList.Add(new RequestListItemViewModel
                {
                    Id = rm.Id,
                    AreaLabel = areaModel?.Label,
                    ProjectLabel = projectModel?.Label,
                    Status = rm.RequestStatusId,
                    StatusLabel = _requestService.GetStatusTranslation(rm.RequestStatusId),
                    Label = rm.Label,
                    ScaffoldLabel = scaffoldModel?.Label,
                    ScaffoldLabelIsVisible = scaffoldModel != null && !string.IsNullOrEmpty(scaffoldModel.Label),
                    IsLocalOnly = rm.IsLocalOnly,
                    IsReadyToSync = rm.IsEdited && !rm.IsBroken && rm.IsValid,
                    IsFirstRemoteItem = requestModelList.FirstOrDefault(x => !x.IsLocalOnly)?.Id == rm.Id,
                    IsHarmed = harmed.IsHarmed,
                    HarmedCodes = harmed.HarmedCodes,
                    RequisitionStatusLabel = _requestService.GetRequisitionStatus(rm)
                });
            }

            // Closes the logger scope opened at the start of the rebuild, after every model has
            // been added to the new collection.
            _loggerManager.End("3775310");
        }
    }
}
