/*
 * Lists time-recording records grouped by calendar date, newest first, and offers commands to add,
 * edit or delete a record, explain locked ones, and toggle whether uploaded records are shown. On
 * creation it reads the show-uploaded setting, builds the grouped list and starts a ready-to-sync
 * validation of all records while the list is being built, then checks each local-only item for
 * harm and readiness. On each load it patches the record the lem manager holds as current into the
 * existing groups, moving it if its date changed, and then clears the current id. Validation
 * results are shared through _lemReadyToSyncValidationData, which Validate reads and the edit
 * command passes on to the next page.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.LEM.MetadataPage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZalreTia.ViewModel.LEM.LemListPage
{
    public class LemListPageViewModel : PageViewModel
    {
        private readonly IAppSettingsHelper _appSettings;
        private readonly ILemManager _lemManager;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
        private readonly IMessageCreatorHelper _messageCreatorHelper;
        private readonly ILemReadyToSyncValidationData _lemReadyToSyncValidationData;
        private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;
        private readonly IPersonManager _personManager;
        private readonly IConstService _consts;

        private bool _showUploaded;
        /// <summary>
        /// Null until ConstructGroupedList first runs; AddOrUpdateCurrentLem,
        /// FillAlreadyValidatedProperties and the delete command all read it and expect it to be
        /// built.
        /// </summary>
        private ObservableCollection<LemGroupViewModel> _groupedLems = null;

        public LemListPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            ILemManager lemManager,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            IAppSettingsHelper appSettings,
            IOperationHelper operation,
            ITranslationService translationService,
            IConstService consts,
            IWorkPackageManager workPackageManager,
            IDataInconsistencyCheckerService dataInconsistencyCheckerService,
            IMessageCreatorHelper messageCreatorHelper,
            ILemReadyToSyncValidationData lemReadyToSyncValidationData,
            ILemReadyToSyncValidator lemReadyToSyncValidator,
            IPersonManager personManager)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _lemManager = lemManager;
            _appSettings = appSettings;
            _consts = consts;
            _workPackageManager = workPackageManager;
            _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
            _messageCreatorHelper = messageCreatorHelper;
            _lemReadyToSyncValidationData = lemReadyToSyncValidationData;
            _lemReadyToSyncValidator = lemReadyToSyncValidator;
            _personManager = personManager;

            // When MetadataPageViewModel sends NewLemRejected, this page runs LoadPage through
            // Operation.ExecAsync.
            MessagingHelper.Subscribe<MetadataPageViewModel>(
                this,
                MessagesTypes.NewLemRejected,
                sender => Operation.ExecAsync(LoadPage),
                null);
        }

        public ObservableCollection<LemGroupViewModel> GroupedLems
        {
            get { return _groupedLems; }
            set { SetProperty(ref _groupedLems, value); }
        }

        public bool ShowUploaded
        {
            get { return _showUploaded; }
            set
            {
                SetProperty(ref _showUploaded, value);

                // Save ShowUploaded property to appSettings
                _appSettings.SaveAppSetting(_consts.AppSettings.SHOW_UPLOADED_LEMS, value ? "1" : "0");
            }
        }

        //Commands

        private ICommand _showUploadedCommand;
        public ICommand ShowUploadedCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings always receive
                // the same instance.
                return _showUploadedCommand ?? (_showUploadedCommand = CommandFactory.CreateCommand(
                    () => Operation.UserActionAsync(async () =>
                    {
                        IsLoadingData = true;

                        // Switch ShowUploaded property value
                        ShowUploaded = !ShowUploaded;
                        // Rebuilds without running validation again, so local-only items copy
                        // their harm and readiness state from the list being replaced. Uploaded
                        // items that appear only after the toggle are never local-only, so they do
                        // not need an earlier entry.
                        await ConstructGroupedList(false);

                        IsLoadingData = false;
                    })));
            }
        }

        private ICommand _lemAddCommand;
        public ICommand LemAddCommand
        {
            get
            {
                return _lemAddCommand ?? (_lemAddCommand = CommandFactory.CreateCommand(
                    () => Operation.UserActionAsync(async () =>
                    {
                        // The flag is set before the push, so it is already in place when the
                        // time-recording page opens.
                        _lemManager.IsNewLem = true;

                        await NavigationService.PushViewAsync(typeof(TimeRecordingTabPageViewModel), true);
                    })));
            }
        }

        private ICommand _lemEditCommand;
        public ICommand LemEditCommand
        {
            get
            {
                return _lemEditCommand ?? (_lemEditCommand = CommandFactory.CreateCommand<LemViewModel>(
                    (LemViewModel lem) => Operation.UserActionAsync(async () =>
                    {
                        if (lem != null)
                        {
                            _lemManager.Edit(lem.Id);

                            // For a harmed record, its work packages are marked as not overwritten
                            // and the harmed codes are shown. The user can only acknowledge the
                            // message, and navigation continues afterwards.
                            if (lem.IsHarmed)
                            {
                                await _workPackageManager.MarkAllWorkPackageAsNotOverwritten(lem.Id);

                                var preparedMessage = _messageCreatorHelper.PrepareHarmedMessage(lem.HarmedCodes);

                                await PopupHelper.ShowMessageAsync(
                                    TranslationService.GetText("group:Mobile_TimeRecording;key:LemListPage_Message_IsHarmed_Confirmation"),
                                    preparedMessage,
                                    TranslationService.GetText("group:Mobile_TimeRecording;key:LemListPage_Message_IsHarmed_OK"));
                            }

                            // putting result to bucket
                            var res = _lemReadyToSyncValidationData.GetResultByLemId(lem.Id);
                            // The validation result for this record is put in the bucket for the
                            // next page, but only when one exists.
                            if (res != null)
                            {
                                NavigationService.PutToBucketBeforePushTo<TimeRecordingTabPageViewModel>(res, BucketItem.LemReadyToSyncValidationResult, this);
                            }

                            await NavigationService.PushViewAsync(typeof(TimeRecordingTabPageViewModel), true);
                        }
                    })));
            }
        }

        private ICommand _lemDeleteCommand;
        public ICommand LemDeleteCommand
        {
            get
            {
                return _lemDeleteCommand ?? (_lemDeleteCommand = CommandFactory.CreateCommand<LemViewModel>(
                    (LemViewModel lem) => Operation.UserActionAsync(async () =>
                    {
                        // A null parameter is logged and nothing else happens.
                        if (lem == null)
                        {
                            _loggerManager.Error("lem parameter is null");
                            return;
                        }

                        // asking user
                        bool ok = await PopupHelper.ShowConfirmAsync(
                            TranslationService.GetText("group:Mobile_TimeRecording;key:LemListPage_Message_Delete_Confirmation"),
                            TranslationService.GetText("group:Mobile_TimeRecording;key:LemListPage_Message_Delete_AreYouSureToDeleteTimeRecording"),
                            TranslationService.GetText("group:Mobile_TimeRecording;key:LemListPage_Message_Delete_OK"),
                            TranslationService.GetText("group:Mobile_TimeRecording;key:LemListPage_Message_Delete_Cancel"));

                        if (ok)
                        {
                            IsLoadingData = true;

                            // The item is removed from the UI before the stored data is deleted.
                            // Single throws unless exactly one group contains the id. A group left
                            // empty is removed so that no empty date header stays.
                            var delGroup = GroupedLems.Single(x => x.Any(y => y.Id == lem.Id));
                            delGroup.Remove(lem);
                            if (delGroup.Count == 0)
                                GroupedLems.Remove(delGroup);

                            // delete WPs for given lem
                            await _workPackageManager.DeleteAllForLem(lem.Id, true);

                            // delete lem
                            await _lemManager.Delete(lem.Id, true);

                            // IsLoadingData is set only on the confirmed path, so a cancel leaves
                            // it untouched.
                            IsLoadingData = false;
                        }
                    })));
            }
        }

        private ICommand _lemLockedCommand;
        public ICommand LemLockedCommand
        {
            get
            {
                return _lemLockedCommand ?? (_lemLockedCommand = CommandFactory.CreateCommand(
                    () => Operation.UserActionAsync(async () =>
                    {
                        // Showing a dialog with a message
                        await PopupHelper.ShowMessageAsync(
                            TranslationService.GetText("group:Mobile_TimeRecording;key:LemListPage_Message_ReadOnly_Information"),
                            TranslationService.GetText("group:Mobile_TimeRecording;key:LemListPage_Message_ReadOnly_TimeRecordingIsReadOnlyAfterSynchronization"),
                            "OK");
                    })));
            }
        }

        public override async Task OnCreating()
        {
            _loggerManager.Start();

            IsLoadingData = true;

            // load ShowUploaded property from settings
            ShowUploaded = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SHOW_UPLOADED_LEMS, "0").IsEqualTo("1");

            // Called with the default, so a full ready-to-sync validation runs.
            await ConstructGroupedList();

            await base.OnCreating();

            IsLoadingData = false;

            _loggerManager.End("5258522");
        }

        public override async Task OnLoading()
        {
            _loggerManager.Start();

            IsLoadingData = true;

            // Relies on GroupedLems already built by OnCreating. It patches only the current
            // record instead of rebuilding the whole list.
            await AddOrUpdateCurrentLem();

            // Clearing the current id makes later loads skip the patch until another record is
            // opened.
            _lemManager.SetCurrentId(null);

            await base.OnLoading();

            IsLoadingData = false;

            _loggerManager.End("7124107");
        }

        // Methods

        private async Task ConstructGroupedList(bool withValidation = true)
        {
            _loggerManager.Start();

            string idLabelToDisplay = TranslationService.GetText("group:Mobile_Main;key:LEMListPage_LEMLabelId");

            var tempListGroupedLems = new List<LemGroupViewModel>();

            // Items are grouped by the full parsed DateTime, time included, but ordered by the
            // date part descending. Two records on the same day at different times therefore form
            // two groupings, which the check below merges into one date group.
            IOrderedEnumerable<IGrouping<DateTime, LemListItemDto>> items =
                from x in await _lemManager.GetListItemDtoList(ShowUploaded)
                group x by DateTime.Parse(x.Date) into g
                orderby g.Key.Date descending
                select g;

            // The validation task is started here and awaited only after the list is published, so
            // it runs while the view models are being built.
            Task<List<LemReadyToSyncValidationResult>> valListProm = null;

            if (withValidation)
            {
                valListProm = _lemReadyToSyncValidator.ValidateLems();
            }

            var lemViewModelsToValidate = new List<LemViewModel>();

            foreach (var groupDto in items)
            {
                LemGroupViewModel LemGroupViewModel;

                // Merges groupings that share a calendar day. Each group's Date is stored as a
                // date only, so the First lookup below compares like with like.
                if (tempListGroupedLems.Any(l => l.Date.Date.Equals(groupDto.Key.Date)))
                {
                    LemGroupViewModel = tempListGroupedLems.First(l => l.Date.Equals(groupDto.Key.Date));
                }
                else
                {
                    LemGroupViewModel = new LemGroupViewModel { Date = groupDto.Key.Date };
                    tempListGroupedLems.Add(LemGroupViewModel);
                }

                foreach (var LemDto in groupDto)
                {
                    // Uploaded records become read-only. TotalHours adds the three hour kinds, for
                    // example 8 standard + 2 overtime + 1 double time = 11.
                    var newLemViewModel = new LemViewModel
                    {
                        Id = LemDto.LemId,
                        TeamId = LemDto.TeamId,
                        TeamName = LemDto.TeamName,
                        IsReadOnly = !LemDto.IsLocalOnly,
                        Label = string.IsNullOrEmpty(LemDto.Label) ? string.Empty : idLabelToDisplay + " : " + LemDto.Label,
                        TotalHours = LemDto.StandardHours + LemDto.Overtime + LemDto.DoubleTime
                    };
                    LemGroupViewModel.Add(newLemViewModel);

                    // Only local-only records get harm and readiness state; uploaded items keep
                    // the defaults.
                    if (LemDto.IsLocalOnly)
                    {
                        if (valListProm != null)
                        {
                            newLemViewModel.IsReadyToSyncRequestPending = true;
                            lemViewModelsToValidate.Add(newLemViewModel);
                        }
                        else
                        {
                            // At this point GroupedLems is still the previous collection, since it
                            // is replaced only after the loop. That ordering is what lets the old
                            // state be copied.
                            FillAlreadyValidatedProperties(LemGroupViewModel, newLemViewModel);
                        }
                    }
                }
            }
            // The list is published before validation finishes, so items show their pending state
            // until Validate clears it.
            GroupedLems = new ObservableCollection<LemGroupViewModel>(tempListGroupedLems);

            // wait for validation if started
            if (valListProm != null)
            {
                // Results are stored before any Validate call, because Validate reads
                // _lemReadyToSyncValidationData.Result.
                _lemReadyToSyncValidationData.SetResult(await valListProm);

                var tasks = new List<Task>();
                foreach (var item in lemViewModelsToValidate)
                {
                    tasks.Add(Validate(item));
                }

                // Harm checks for all pending items run concurrently, and the method returns only
                // when every check has finished.
                await Task.WhenAll(tasks);
            }

            _loggerManager.End("4630910");
        }

        private async Task AddOrUpdateCurrentLem()
        {
            if (_lemManager.CurrentLemId != null)
            {
                var currentLem = await _lemManager.GetCurrent();

                // SingleOrDefault throws if the id appears in more than one group. Otherwise it
                // finds the group and item, or null when the record is new to the list, for
                // example because it was just added.
                var lemGroupViewModel = GroupedLems.SingleOrDefault(x => x.Any(y => y.Id == currentLem.Id));
                var lemViewModel = lemGroupViewModel?.SingleOrDefault(x => x.Id == currentLem.Id);

                DateTime lemDate = DateTime.Parse(currentLem.Date).Date;

                if (lemGroupViewModel != null && lemGroupViewModel.Date != lemDate)
                {
                    // Datum se zmenil
                    lemGroupViewModel.Remove(lemViewModel);

                    // Clearing the item makes a fresh view model get created below for the new
                    // date's group.
                    lemViewModel = null;

                    if (!lemGroupViewModel.Any())
                    {
                        GroupedLems.Remove(lemGroupViewModel);
                    }

                    lemGroupViewModel = null;
                }

                if (lemGroupViewModel == null)
                {
                    lemGroupViewModel = GroupedLems.SingleOrDefault(x => x.Date == lemDate);
                    if (lemGroupViewModel == null)
                    {
                        lemGroupViewModel = new LemGroupViewModel { Date = lemDate };
                        // The insert position is the number of groups with a later date, which
                        // keeps the descending order. For example, with groups for days 5, 3 and
                        // 1, a record on day 4 has one later group and is inserted at index 1.
                        int idx = GroupedLems.Count(x => x.Date > lemDate);
                        GroupedLems.Insert(idx, lemGroupViewModel);
                    }
                }

                if (lemViewModel == null)
                {
                    lemViewModel = new LemViewModel
                    {
                        Id = currentLem.Id
                    };
                }

                var team = await _personManager.GetTeam(currentLem.TeamId);
                var currentLemHoursByPerson = await _personManager.GetAllHoursByLem(currentLem.Id);

                var currentLemStandardHours = currentLemHoursByPerson.Sum(x => x.StandardHours);
                var currentLemOvertime = currentLemHoursByPerson.Sum(x => x.Overtime);
                var currentLemDoubleTime = currentLemHoursByPerson.Sum(x => x.DoubleTime);

                var labelText = TranslationService.GetText("group:Mobile_Main;key:LEMListPage_LEMLabelId");

                // LemViewModel
                lemViewModel.IsReadyToSync = false;
                lemViewModel.IsReadyToSyncRequestPending = true;
                lemViewModel.TeamId = currentLem.TeamId;
                lemViewModel.TeamName = team.Label;
                lemViewModel.IsReadOnly = !currentLem.IsLocalOnly;
                lemViewModel.Label = string.IsNullOrEmpty(currentLem.Label) ? string.Empty : labelText + " : " + currentLem.Label;
                lemViewModel.TotalHours = currentLemStandardHours + currentLemOvertime + currentLemDoubleTime;

                // The item is added only when it was newly created; an existing item stays in
                // place with its properties updated.
                if (!lemGroupViewModel.Contains(lemViewModel))
                {
                    lemGroupViewModel.Add(lemViewModel);
                }

                // This record's ready-to-sync validation is awaited before Validate, which reads
                // the stored results.
                await _lemReadyToSyncValidator.ValidateLem(_lemManager.CurrentLemId);
                await Validate(lemViewModel);
            }
        }

        /// <summary>
        /// Used for both the whole list and a single record. It sets the harm state and clears the
        /// pending flag, then sets readiness only for unharmed records. A harmed record keeps
        /// whatever IsReadyToSync it already had.
        /// </summary>
        private async Task Validate(LemViewModel lemViewModel)
        {
            var harmedResult = await _dataInconsistencyCheckerService.IsLemHarmed(lemViewModel.Id);

            lemViewModel.IsHarmed = harmedResult.IsHarmed;
            lemViewModel.HarmedCodes = harmedResult.HarmedCodes;
            lemViewModel.IsReadyToSyncRequestPending = false;

            if (!harmedResult.IsHarmed)
            {
                // IsReadOnly here is the page's inherited property, not the item's. Readiness
                // needs a stored result for this id; the Any check keeps Single from throwing when
                // there is none, but Single still throws if an id appears twice.
                lemViewModel.IsReadyToSync =
                    !IsReadOnly &&
                    _lemReadyToSyncValidationData.Result.Any(x => x.LemId == lemViewModel.Id) &&
                    _lemReadyToSyncValidationData.Result.Single(x => x.LemId == lemViewModel.Id).IsReadyToSync;
            }
        }

        /// <summary>
        /// Copies the harm and readiness state from the list being replaced. Single throws unless
        /// the old list holds exactly one group with this date and exactly one matching item in it.
        /// </summary>
        private void FillAlreadyValidatedProperties(LemGroupViewModel newLemGroupViewModel, LemViewModel newLemViewModel)
        {
            var oldGroup = GroupedLems.Single(x => x.Date == newLemGroupViewModel.Date);
            var oldLem = oldGroup.Single(x => x.Id == newLemViewModel.Id);

            newLemViewModel.IsHarmed = oldLem.IsHarmed;
            newLemViewModel.HarmedCodes = oldLem.HarmedCodes;
            newLemViewModel.IsReadyToSync = oldLem.IsReadyToSync;
        }
    }
}
