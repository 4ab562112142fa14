/*
 * Shows one scaffold's details as a list of translated label/value rows and lets the user refresh
 * the local data. OnLoading stores the tab page view model, reads whether the XR action is shown,
 * and builds the rows from cached data found by the tab's scaffold label. DownloadDataCommand runs
 * Download, which authenticates, downloads, saves the sync date and reapplies the user's culture.
 * Download moves three flags through SetDownloadState and rebuilds the rows on every path that
 * sets a final state. DownloadSummary and IsDownloadButtonVisible are computed from those flags,
 * and OnLoading must run before either command, because both read the stored tab view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Scaffold.EstimationListPage;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage
{
    public class ScaffoldDetailPageViewModel : ViewModelBase, IScaffoldDetailPageViewModel
    {
        private readonly IAppSettingsHelper _appSettings;
        private readonly IAppDataContainerService _dataContainerService;
        private readonly INavigationService _navigationService;
        private readonly ICommandFactory _commandFactory;
        private readonly IMessagingHelper _messagingHelper;
        private readonly IDataDownloadService _dataDownloadService;
        private readonly ZalreTia.Interfaces.IOperationHelper _operation;
        private readonly ITranslationService _translationService;
        private readonly IContinuationHelper _continuationHelper;
        private readonly IAuthenticationService _authenticationService;
        private readonly IDisplayFormatHelper _displayFormatHelper;
        private readonly IUserManager _userManager;
        private readonly IConstService _consts;
        private readonly IJobsiteManager _jobsiteManager;
        private readonly IDataRetentionHelper _dataRetention;

        /// <summary>
        /// Set by OnLoading and null until then. It supplies the scaffold label and model and is
        /// reused for the not-found message, the language change and the XR command.
        /// </summary>
        private ScaffoldDetailTabPageViewModel _scaffoldDetailTabPageViewModel;

        private string _title;
        private List<ScaffoldDetailViewModel> _scaffoldDetailList;
        /// <summary>
        /// These three download flags are changed together only through SetDownloadState.
        /// DownloadSummary and IsDownloadButtonVisible have no backing fields and are derived from
        /// them.
        /// </summary>
        private bool _syncPerformed;
        private bool _downloading;
        private bool _downloadSucceeded;
        private bool _xrAppFunctionalityVisible;

        /// <summary>
        /// Both commands are created on first access and cached, so every binding gets the same
        /// instance.
        /// </summary>
        private ICommand _invokeXRAppCommand;
        private ICommand _downloadDataCommand;

        public ScaffoldDetailPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            IDataDownloadService dataDownloadService,
            ZalreTia.Interfaces.IOperationHelper operation,
            ITranslationService translationService,
            IContinuationHelper continuationHelper,
            IAuthenticationService authenticationService,
            IUserManager userManager,
            IAppSettingsHelper appSettings,
            IAppDataContainerService dataContainerService,
            IDisplayFormatHelper displayFormatHelper,
            IConstService consts,
            IJobsiteManager jobsiteManager,
            IDataRetentionHelper dataRetention) : base(loggerManager)
        {
            _navigationService = navigationService;
            _commandFactory = commandFactory;
            _messagingHelper = messagingHelper;
            _dataDownloadService = dataDownloadService;
            _operation = operation;
            _translationService = translationService;
            _continuationHelper = continuationHelper;
            _authenticationService = authenticationService;
            _userManager = userManager;
            _appSettings = appSettings;
            _dataContainerService = dataContainerService;
            _displayFormatHelper = displayFormatHelper;
            _consts = consts;
            _jobsiteManager = jobsiteManager;
            _dataRetention = dataRetention;
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Each of the three flag setters also raises a change for DownloadSummary, since that text
        /// is computed from all three flags.
        /// </summary>
        public bool SyncPerformed
        {
            get => _syncPerformed;
            set
            {
                SetProperty(ref _syncPerformed, value);
                OnPropertyChanged(nameof(DownloadSummary));
            }
        }

        public bool Downloading
        {
            get => _downloading;
            set
            {
                SetProperty(ref _downloading, value);
                OnPropertyChanged(nameof(DownloadSummary));
            }
        }

        public bool XrAppFunctionalityVisible
        {
            get => _xrAppFunctionalityVisible;
            set => SetProperty(ref _xrAppFunctionalityVisible, value);
        }

        public bool DownloadSucceeded
        {
            get => _downloadSucceeded;
            set
            {
                SetProperty(ref _downloadSucceeded, value);
                OnPropertyChanged(nameof(DownloadSummary));
            }
        }

        public string DownloadSummary
        {
            get
            {
                // Reading the summary raises the change for IsDownloadButtonVisible, so the
                // button's visibility is re-evaluated whenever the bound summary is re-read after
                // a flag change.
                OnPropertyChanged(nameof(IsDownloadButtonVisible));

                // The checks run in priority order: downloading first, then no sync yet, then a
                // failed sync. After a failed download the flags are Downloading false,
                // SyncPerformed true and DownloadSucceeded false, so the offline text is returned.
                // After a success every check passes and the summary is empty.
                if (Downloading)
                {
                    return _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_DataDownloading");
                }

                if (!SyncPerformed)
                {
                    return _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_DisplayedDataMayNotBeUpToDateTapToUpdate");
                }

                if (!DownloadSucceeded)
                {
                    return _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_DisplayedDataAreOffLine");
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// True only while no download runs and no attempt has finished. At start all flags are
        /// false, so the button shows. After either a success or a failure SyncPerformed is true,
        /// so the button stays hidden.
        /// </summary>
        public bool IsDownloadButtonVisible => !SyncPerformed && !Downloading;

        public List<ScaffoldDetailViewModel> ScaffoldDetailList
        {
            get => _scaffoldDetailList;
            set => SetProperty(ref _scaffoldDetailList, value);
        }

        public ICommand InvokeXRAppCommand
        {
            get
            {
                return _invokeXRAppCommand ?? (_invokeXRAppCommand = _commandFactory.CreateCommand(() =>
                {
                    _operation.UserActionAsync(async () =>
                    {
                        // Nothing happens while a download runs or when the tab has no scaffold
                        // model. The ScaffoldSelected message carrying the scaffold id is sent
                        // only after the push to the estimation list page has completed.
                        if (!Downloading && _scaffoldDetailTabPageViewModel.ScaffoldModel != null)
                        {
                            await _navigationService.PushViewAsync(typeof(EstimationListPageViewModel), true);
                            _messagingHelper.SendMessage(this, MessagesTypes.ScaffoldSelected, _scaffoldDetailTabPageViewModel.ScaffoldModel.Id);
                        }
                    });
                }));
            }
        }

        public ICommand DownloadDataCommand
        {
            get
            {
                return _downloadDataCommand ?? (_downloadDataCommand = _commandFactory.CreateCommand(() =>
                {
                    // ExecAsync is not awaited here, so the command returns at once while Download
                    // runs. Download's own Downloading check drops a second tap made during a
                    // download.
                    _operation.ExecAsync(Download);
                }));
            }
        }

        public async Task OnLoading(ScaffoldDetailTabPageViewModel scaffoldDetailTabPageViewModel)
        {
            _loggerManager.Start(nameof(OnLoading));
            _scaffoldDetailTabPageViewModel = scaffoldDetailTabPageViewModel;
            // When the setting is absent the default is null, so XrAppFunctionalityVisible falls
            // back to false.
            var webConfigSettings = _appSettings.GetAppSettingOrDefault<WebConfigSettingsDto>(_consts.AppSettings.WEB_CONFIG_SETTINGS, null);
            XrAppFunctionalityVisible = webConfigSettings?.XrAppFunctionalityVisible ?? false;

            await FillScaffoldDetailList();
            _loggerManager.End("9137243", nameof(OnLoading));
        }

        private async Task FillScaffoldDetailList()
        {
            _loggerManager.Start(nameof(FillScaffoldDetailList));
            // An empty label leaves Title and the rows as they were. When no cached scaffold
            // matches the label, the message and the navigation back happen only once a sync has
            // been performed. Before that the miss is silent.
            if (!string.IsNullOrEmpty(_scaffoldDetailTabPageViewModel.ScaffoldLabel))
            {
                var scaffoldModel = _dataContainerService.GetScaffoldByLabel(_scaffoldDetailTabPageViewModel.ScaffoldLabel);
                if (scaffoldModel == null)
                {
                    if (SyncPerformed)
                    {
                        await _scaffoldDetailTabPageViewModel.ShowMessageNotFoundAndBack(_scaffoldDetailTabPageViewModel.ScaffoldLabel);
                    }
                }
                else
                {
                    // For a scaffold labelled A1 the title is the translated heading, a spaced
                    // hyphen, then A1.
                    Title = $"{_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_ScaffoldDetail")} - {scaffoldModel.Label}";
                    ScaffoldDetailList = await CreateScaffoldDetailList(scaffoldModel);
                }
            }

            _loggerManager.End("6601752", nameof(FillScaffoldDetailList));
        }

        /// <summary>
        /// Each cost-code helper fetches its full list and picks the entry with the matching id. No
        /// match gives a null label, and two entries with the same id make SingleOrDefault throw.
        /// </summary>
        private async Task<string> GetCostCode1Label(string id)
        {
            var costCodes = await _jobsiteManager.GetCostCodes1(false);
            return costCodes.SingleOrDefault(x => x.Id == id)?.Label;
        }

        private async Task<string> GetCostCode2Label(string id)
        {
            var costCodes = await _jobsiteManager.GetCostCodes2(false);
            return costCodes.SingleOrDefault(x => x.Id == id)?.Label;
        }

        private async Task<string> GetCostCode3Label(string id)
        {
            var costCodes = await _jobsiteManager.GetCostCodes3(false);
            return costCodes.SingleOrDefault(x => x.Id == id)?.Label;
        }

        private async Task<List<ScaffoldDetailViewModel>> CreateScaffoldDetailList(ScaffoldModel scaffoldModel)
        {
            // Related records are looked up by id in the local data, and a missing one gives a
            // null value in its row. The project is reached through the area's ProjectId, so a
            // missing area blanks the project row too. jobsiteModel is dereferenced for the
            // cost-code titles and must not be null.
            var jobsiteModel = _dataContainerService.GetJobsite();

            var areaModel = _dataContainerService.GetArea(scaffoldModel.AreaId);
            var projectModel = _dataContainerService.GetProject(areaModel?.ProjectId);
            var scaffoldStatusModel = _dataContainerService.GetScaffoldStatus(scaffoldModel.ScaffoldStatusId);
            var disciplineModel = _dataContainerService.GetDiscipline(scaffoldModel.DisciplineId);
            var costCode1Label = await GetCostCode1Label(scaffoldModel.CostCode1Id);
            var costCode2Label = await GetCostCode2Label(scaffoldModel.CostCode2Id);
            var costCode3Label = await GetCostCode3Label(scaffoldModel.CostCode3Id);

            // Rows are shown in this order. Dates pass through the culture short format, flags
            // through BoolToText and the tag through TagToText. Completion gets a suffix, so 40
            // becomes "40 %". Each cost-code row title uses the jobsite's own label when it is set
            // and falls back to the translated default otherwise.
            var lst = new List<ScaffoldDetailViewModel>
            {
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_PlannedErectDate"),
                    _displayFormatHelper.DateToCultureDisplayShortFormat(scaffoldModel.ScaffoldPlannedErectDate)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_PlannedAddOnDate"),
                    _displayFormatHelper.DateToCultureDisplayShortFormat(scaffoldModel.ScaffoldPlannedAddOnDate)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_PlannedDismantleDate"),
                    _displayFormatHelper.DateToCultureDisplayShortFormat(scaffoldModel.ScaffoldPlannedDismantleDate)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_ErectDate"),
                    _displayFormatHelper.DateToCultureDisplayShortFormat(scaffoldModel.ScaffoldErectDate)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_AddOnDate"),
                    _displayFormatHelper.DateToCultureDisplayShortFormat(scaffoldModel.ScaffoldAddOnDate)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_DeviatingStartOfRent"),
                    _displayFormatHelper.DateToCultureDisplayShortFormat(scaffoldModel.DeviatingStartOfRent)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_DeviatingStopOfRent"),
                    _displayFormatHelper.DateToCultureDisplayShortFormat(scaffoldModel.DeviatingStopOfRent)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Project"), projectModel?.Label),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Area"), areaModel?.Label),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Status"), scaffoldStatusModel?.Label),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Percentage"), scaffoldModel.Completion + " %"),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_OnHold"), BoolToText(scaffoldModel.IsOnHold)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Discipline"), disciplineModel?.Label),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_NavisWorksTagNumber"), scaffoldModel.NavisWorksTagNumber),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_DesignNeeded"), BoolToText(scaffoldModel.DesignNeeded)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_FixedErectionDate"),
                    BoolToText(scaffoldModel.FixedErectionDate)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_StructuralCalculation"), BoolToText(scaffoldModel.StructuralCalculation)),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Description"), scaffoldModel.Description),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_LocationOnJobsite"), scaffoldModel.LocationOnSite),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_SpecialBuildingInstructions"), scaffoldModel.SpecialBuildingInstructions),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_DropOffLocation"), scaffoldModel.DropOffLocation),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_ScaffoldTag"), TagToText(scaffoldModel.ScaffoldTag)),
                new(jobsiteModel.CostCode1Label ?? _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_CostCode1"), costCode1Label),
                new(jobsiteModel.CostCode2Label ?? _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_CostCode2"), costCode2Label),
                new(jobsiteModel.CostCode3Label ?? _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_CostCode3"), costCode3Label),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_EWP"), scaffoldModel.Ewp),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_FIWP"), scaffoldModel.Fiwp),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_EquipmentNumber"), scaffoldModel.EquipmentNumber),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_ContactName"), scaffoldModel.ScaffoldContactName),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_ContactPhoneNumber"), scaffoldModel.ScaffoldContactPhoneNumber),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_ContactComment"), scaffoldModel.ScaffoldContactComment),
                new(_translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Comment"), scaffoldModel.CommentScaffold)
            };

            return lst;
        }

        /// <summary>
        /// Null maps to the translated not-available text, so an unset flag reads differently from
        /// false.
        /// </summary>
        private string BoolToText(bool? value)
        {
            if (value.HasValue)
            {
                return value.Value ? _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Yes") : _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_No");
            }

            return _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_NA");
        }

        /// <summary>
        /// A tag of 0, 1 or 2 maps to the red, yellow or green text. Null or any other number gives
        /// an empty string.
        /// </summary>
        private string TagToText(int? tag)
        {
            if (tag.HasValue)
            {
                switch (tag)
                {
                    case 0:
                        return _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_TagRed");
                    case 1:
                        return _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_TagYellow");
                    case 2:
                        return _translationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_TagGreen");
                }
            }

            return string.Empty;
        }

        async Task Download()
        {
            _loggerManager.Start(nameof(Download));
            // SetDownloadState sets Downloading before the first await, so a call that arrives
            // during a running download returns here.
            if (Downloading)
            {
                return;
            }

            SetDownloadState(DownloadStateEnum.Downloading);

            // Success is checked before Value is used. A failed call and an authentication that
            // returns false both end the same way: DownloadFailed, then the rows are rebuilt from
            // local data.
            var authResult = await _continuationHelper.ContinueOnErrorStructAsync(_authenticationService.AuthenticateUser);
            if (!authResult.Success)
            {
                // Each early exit sets a final state before returning, which clears Downloading
                // and sets SyncPerformed. That switches the summary to the offline text and keeps
                // the download button hidden.
                SetDownloadState(DownloadStateEnum.DownloadFailed);
                await FillScaffoldDetailList();
                _loggerManager.End("0053737", nameof(Download));
                return;
            }

            if (!authResult.Value)
            {
                SetDownloadState(DownloadStateEnum.DownloadFailed);
                await FillScaffoldDetailList();
                _loggerManager.End("7737810", nameof(Download));
                return;
            }

            var syncResult = await _continuationHelper.ContinueOnErrorStructAsync(_dataDownloadService.DownloadAsync);
            if (!syncResult.Success)
            {
                SetDownloadState(DownloadStateEnum.DownloadFailed);
                await FillScaffoldDetailList();
                _loggerManager.End("0852802", nameof(Download));
                return;
            }

            // The Value of a successful download is the DateTime passed to the data-retention
            // helper as the sync date.
            await SaveSyncDates(syncResult.Value);

            // The tab page switches to the current user's culture before the final state is set,
            // so the rows are rebuilt after the language change.
            await _scaffoldDetailTabPageViewModel.ChangeCurrentLanguage(_userManager.CurrentUser.Culture);

            SetDownloadState(DownloadStateEnum.DownloadSucceeded);
            await FillScaffoldDetailList();
            _loggerManager.End("5935383", nameof(Download));
        }

        private async Task SaveSyncDates(DateTime syncDateTime)
        {
            _loggerManager.Start(nameof(SaveSyncDates));
            await _dataRetention.SaveSyncDates(syncDateTime);
            _loggerManager.End("4447605", nameof(SaveSyncDates));
        }

        /// <summary>
        /// Every case assigns all three flags, and any other enum value leaves them unchanged. Each
        /// setter raises DownloadSummary, so one call raises several summary updates, and the last
        /// of these sees the final values.
        /// </summary>
        private void SetDownloadState(DownloadStateEnum state)
        {
            switch (state)
            {
                case DownloadStateEnum.Downloading:
                    Downloading = true;
                    DownloadSucceeded = false;
                    SyncPerformed = false;
                    break;
                case DownloadStateEnum.DownloadSucceeded:
                    Downloading = false;
                    DownloadSucceeded = true;
                    SyncPerformed = true;
                    break;
                case DownloadStateEnum.DownloadFailed:
                    Downloading = false;
                    DownloadSucceeded = false;
                    SyncPerformed = true;
                    break;
            }
        }
    }
}
