/*
 * Drives a tabbed editor for one LEM record. OnCreating loads the current LEM or, when none
 * exists, creates one for the first team found for the current user, and OnLoading then refreshes
 * the metadata page plus whichever child pages have already been opened. Child pages other than
 * People load lazily the first time their tab is selected, and flags remember which ones were
 * loaded so later OnLoading calls can refresh them. LemManager.IsLemReadOnly is kept as the
 * negation of whatever SetPageMode returns. The title is rebuilt after each tab change and each
 * load, and backing out of an untouched new LEM can delete it.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.LEM.MetadataPage;
using ZalreTia.ViewModel.LEM.PeoplePage;
using ZalreTia.ViewModel.LEM.SignaturePage;
using ZalreTia.ViewModel.LEM.WeatherPage;
using ZalreTia.ViewModel.LEM.WorkPackagesPage;
using System.ComponentModel;
using System.Windows.Input;
using System.Threading.Tasks;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.LEM
{
    public class TimeRecordingTabPageViewModel : PageViewModel
    {
        private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;
        private readonly ILemSignatureStorageService _lemSignatureStorageService;
        private readonly IUserManager _userManager;

        private ICommand _tabChangedCommand;

        /// <summary>
        /// Tab index bound to the view. It is cast to TimeRecordingTab wherever it is read, so it
        /// must hold one of that enum's values for the tab switches to match a case.
        /// </summary>
        private int _selectedTab;
        private bool _isSignatureTabEnabled;
        /// <summary>
        /// Each of these flags is set once its child page has had its first OnLoading. OnTabChange
        /// uses them to load each page only once, and OnLoading uses them to refresh only pages
        /// already shown.
        /// </summary>
        private bool _isWeatherPagedLoaded;
        private bool _isWorkPackagesPageLoaded;
        private bool _isSignaturePageLoaded;
        private bool _isLoading;
        /// <summary>
        /// Set by OnCreating when no team exists and the page navigates back, so the following
        /// OnLoading returns at once instead of throwing on the null Lem.
        /// </summary>
        private bool _skipOnLoading;
        private string _title = " ";

        public TimeRecordingTabPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            IMetadataPageViewModel metadataPageViewModel,
            IWeatherPageViewModel weatherPageViewModel,
            IWorkPackagesPageViewModel workPackagesPageViewModel,
            IPeoplePageViewModel peoplePageViewModel,
            ISignatureManagePageViewModel signatureManagePageViewModel,
            ILemManager lemManager,
            ILemReadyToSyncValidator lemReadyToSyncValidator,
            ILemSignatureStorageService lemSignatureStorageService,
            IWorkPackageManager workPackageManager,
            IPersonManager personManager,
            IUserManager userManager)
            : base(
                navigationService,
                commandFactory,
                popupHelper,
                messagingHelper,
                loggerManager,
                translationService,
                operation)
        {
            LemManager = lemManager;
            WorkPackageManager = workPackageManager;
            PersonManager = personManager;
            _lemReadyToSyncValidator = lemReadyToSyncValidator;
            _lemSignatureStorageService = lemSignatureStorageService;
            _userManager = userManager;
            MetadataPageViewModel = metadataPageViewModel;
            WeatherPageViewModel = weatherPageViewModel;
            WorkPackagesPageViewModel = workPackagesPageViewModel;
            PeoplePageViewModel = peoplePageViewModel;
            SignatureManagePageViewModel = signatureManagePageViewModel;
            // Subscribed for the page's lifetime so PageMode changes reach the work packages page;
            // see OnPropertyChanged.
            PropertyChanged += OnPropertyChanged;
        }

        public LemModel Lem { get; set; }

        public ILemManager LemManager { get; }

        public IWorkPackageManager WorkPackageManager { get; }

        public IPersonManager PersonManager { get; }

        public IMetadataPageViewModel MetadataPageViewModel { get; }

        public IWeatherPageViewModel WeatherPageViewModel { get; }

        public IWorkPackagesPageViewModel WorkPackagesPageViewModel { get; }

        public IPeoplePageViewModel PeoplePageViewModel { get; }

        public ISignatureManagePageViewModel SignatureManagePageViewModel { get; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public int SelectedTab
        {
            get => _selectedTab;
            set => SetProperty(ref _selectedTab, value);
        }

        public bool IsSignatureTabEnabled
        {
            get => _isSignatureTabEnabled;
            set => SetProperty(ref _isSignatureTabEnabled, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// Created on first read and then cached. The command starts the tab load and title update
        /// through Operation.UserActionAsync without awaiting it, so the title is set only after
        /// the selected page has finished loading.
        /// </summary>
        public ICommand TabChangedCommand => _tabChangedCommand ?? ( _tabChangedCommand = CommandFactory.CreateCommand( () =>
        {
            Operation.UserActionAsync( async () =>
            {
                await OnTabChange();
                SetTitle();
            } );
        } ) );

        public override void OnAppearing()
        {
            _loggerManager.Start();
            base.OnAppearing();
            _loggerManager.End( "9235095" );
        }

        /// <summary>
        /// Must run before OnLoading, which needs Lem. An existing LEM opens on the WorkPackages
        /// tab with that page loaded eagerly; otherwise a new LEM is created for the current user's
        /// first team.
        /// </summary>
        public override async Task OnCreating()
        {
            _loggerManager.Start();
            IsLoading = true;
            Lem = await LemManager.GetCurrent();
            if (Lem != null)
            {
                // The mode comes from whether the LEM is local-only and whether the manager marks
                // it as new.
                LemManager.IsLemReadOnly = !SetPageMode(Lem.IsLocalOnly, LemManager.IsNewLem);
                SelectedTab = (int)TimeRecordingTab.WorkPackages;
                await WorkPackagesPageViewModel.OnLoading( this );
                _isWorkPackagesPageLoaded = true;
            }
            else
            {
                IsLoading = false;
                LemManager.IsLemReadOnly = !SetPageMode( PageMode.New );
                // Only the first team returned is used. With no team a LEM cannot be created, so
                // the user is warned and sent back.
                var team = (await PersonManager.GetTeamList( _userManager.CurrentUser.PersonId, true )).FirstOrDefault();
                if (team == null)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_TimeRecording;key:MetadataPage_Message_TeamNeeded_Warning"), TranslationService.GetText("group:Mobile_TimeRecording;key:MetadataPage_Message_TeamNeeded_TeamIsMandatory"));
                    await NavigationService.NavigateBackAsync();
                    _loggerManager.End( "1684648" );
                    // Keeps OnLoading from running its body and throwing, because Lem stays null
                    // on this path.
                    _skipOnLoading = true;
                    return;
                }

                await LemManager.Create(team.Id);
                // Re-read so that Lem holds the record the manager now treats as current.
                Lem = await LemManager.GetCurrent();
            }
            _loggerManager.End( "6262165" );
        }

        /// <summary>
        /// Runs after OnCreating. The read-only mode is settled first, then the signature tab state
        /// and child pages are refreshed, and the title is set last from the final mode and tab.
        /// </summary>
        public override async Task OnLoading()
        {
            _loggerManager.Start();
            if (_skipOnLoading)
            {
                _loggerManager.End( "5976559" );
                return;
            }

            if (Lem == null)
            {
                throw new ArgumentNullException("Lem cannot be null");
            }

            // Once any signature is stored for this LEM, it is forced into read-only mode,
            // overriding the mode set in OnCreating.
            if (_lemSignatureStorageService.IsAnySignatureExists(Lem.Id))
            {
                LemManager.IsLemReadOnly = !SetPageMode(PageMode.ReadOnly);
            }

            SetIsSignatureTabEnabled();

            // Only pages already opened are refreshed here; unopened ones load later through
            // OnTabChange. Metadata loads on every call.
            if (_isWorkPackagesPageLoaded)
            {
                await WorkPackagesPageViewModel.OnUpdate();
            }

            if (_isWeatherPagedLoaded)
            {
                await WeatherPageViewModel.OnLoading( this );
            }

            if (_isSignaturePageLoaded)
            {
                SignatureManagePageViewModel.OnLoading( this );
            }

            await MetadataPageViewModel.OnLoading( this );
            SetTitle();
            _loggerManager.End( "1658079" );
        }

        public override async Task OnUnLoading()
        {
            _loggerManager.Start();
            await base.OnUnLoading();
            _loggerManager.End( "7845885" );
        }

        /// <summary>
        /// The user action runs first, and IsLemDirty is cleared afterwards whatever the user
        /// chose.
        /// </summary>
        public override async Task OnBackButton()
        {
            _loggerManager.Start();
            await Operation.UserActionAsync( OnBackButtonAsync );
            LemManager.IsLemDirty = false;
            _loggerManager.End( "7059258" );
        }

        /// <summary>
        /// Fails with the same team-required warning used in OnCreating when the LEM has no team.
        /// It reads Lem.TeamId directly, so Lem must already be set.
        /// </summary>
        public override async Task<bool> Validate()
        {
            _loggerManager.Start();
            if ( Lem.TeamId == null )
            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText( "group:Mobile_TimeRecording;key:MetadataPage_Message_TeamNeeded_Warning" ),
                    TranslationService.GetText( "group:Mobile_TimeRecording;key:MetadataPage_Message_TeamNeeded_TeamIsMandatory" ) );
                _loggerManager.End( "2371140" );
                return false;
            }
            _loggerManager.End( "4638615" );
            return true;
        }

        /// <summary>
        /// With no current LEM id the tab stays disabled. A LEM that is not local-only enables it.
        /// A local-only LEM enables it only when the validator reports its worker hours as filled
        /// correctly.
        /// </summary>
        public void SetIsSignatureTabEnabled()
        {
            var isSignatureTabEnabled = false;

            if ( !string.IsNullOrEmpty( LemManager.CurrentLemId ) )
            {
                isSignatureTabEnabled = !LemManager.IsLocalOnly || _lemReadyToSyncValidator.WorkerHoursAreFilledCorrectly( LemManager.CurrentLemId );
            }

            IsSignatureTabEnabled = isSignatureTabEnabled;
        }

        /// <summary>
        /// Lets callers change the mode while keeping IsLemReadOnly equal to the negation of
        /// SetPageMode's result.
        /// </summary>
        public void SetMode(PageMode pageMode)
        {
            LemManager.IsLemReadOnly = !SetPageMode(pageMode);
        }

        private void OnPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // The match is by name, so this fires whenever a property called PageMode raises
            // PropertyChanged on this view model.
            if ( e.PropertyName == nameof( PageMode ) )
            {
                WorkPackagesPageViewModel.PageModeChanged();
            }
        }

        /// <summary>
        /// People reloads on every selection. Weather, WorkPackages and Signatures load once and
        /// then rely on OnLoading for refreshes. A tab with no case, such as Metadata, does nothing
        /// here.
        /// </summary>
        private async Task OnTabChange()
        {
            switch ((TimeRecordingTab)SelectedTab)
            {
                case TimeRecordingTab.People:
                    await PeoplePageViewModel.OnLoading();
                    break;
                case TimeRecordingTab.Weather:
                    if ( !_isWeatherPagedLoaded )
                    {
                        await WeatherPageViewModel.OnLoading( this );
                        _isWeatherPagedLoaded = true;
                    }

                    break;
                case TimeRecordingTab.WorkPackages:
                    if ( !_isWorkPackagesPageLoaded )
                    {
                        await WorkPackagesPageViewModel.OnLoading( this );
                        _isWorkPackagesPageLoaded = true;
                    }

                    break;
                case TimeRecordingTab.Signatures:
                    if ( !_isSignaturePageLoaded )
                    {
                        SignatureManagePageViewModel.OnLoading( this );
                        _isSignaturePageLoaded = true;
                    }

                    break;
            }
        }

        private void SetTitle()
        {
            var selectedTab = (TimeRecordingTab)SelectedTab;
            // The prefix depends on IsNew, and the tab text is appended with no separator. An
            // unmatched tab leaves only the prefix. The Signatures text comes from the Mobile_Main
            // group rather than Mobile_TimeRecording.
            var title = TranslationService.GetText( IsNew ? "group:Mobile_TimeRecording;key:LemTab_New" : "group:Mobile_TimeRecording;key:LemTab_TimeRecording" );
            switch ( selectedTab )
            {
                case TimeRecordingTab.Metadata:
                    title += TranslationService.GetText( "group:Mobile_TimeRecording;key:LemTab_Metadata" );
                    break;
                case TimeRecordingTab.Weather:
                    title += TranslationService.GetText( "group:Mobile_TimeRecording;key:LemTab_Weather" );
                    break;
                case TimeRecordingTab.WorkPackages:
                    title += TranslationService.GetText( "group:Mobile_TimeRecording;key:LemTab_WorkPackages" );
                    break;
                case TimeRecordingTab.People:
                    title += TranslationService.GetText( "group:Mobile_TimeRecording;key:LemTab_People" );
                    break;
                case TimeRecordingTab.Signatures:
                    title += TranslationService.GetText( "group:Mobile_Main;key:LemTab_Signatures" );
                    break;
            }
            Title = title;
        }

        private async Task OnBackButtonAsync()
        {
            _loggerManager.Start();
            // Only a new LEM that the user has not changed triggers the prompt. A dirty or
            // existing LEM goes straight back.
            if ( IsNew && !LemManager.IsLemDirty )
            {
                var isUserConfirmed = await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText( "group:Mobile_TimeRecording;key:MetadataPage_Message_KeepNewTimeRecording_Confirmation" ),
                    TranslationService.GetText( "group:Mobile_TimeRecording;key:MetadataPage_Message_KeepNewTimeRecording_KeepNewTimeRecording" ),
                    TranslationService.GetText( "group:Mobile_TimeRecording;key:MetadataPage_Message_KeepNewTimeRecording_NoRejectIt" ),
                    TranslationService.GetText( "group:Mobile_TimeRecording;key:MetadataPage_Message_KeepNewTimeRecording_Yes" ) );
                // A true result discards the new LEM before navigating back.
                if ( isUserConfirmed )
                {
                    await DeleteLemAndSendMessage();
                }
            }

            // Back navigation happens in every case, after any deletion has finished.
            await base.OnBackButton();
            _loggerManager.End( "0411911" );
        }

        private async Task DeleteLemAndSendMessage()
        {
            _loggerManager.Start();
            // CurrentLemId is read before DeleteCurrent runs, so the work packages removed are
            // those of the LEM being deleted.
            await WorkPackageManager.DeleteAllForLem( LemManager.CurrentLemId );
            await LemManager.DeleteCurrent();
            Lem = null;

            // Tells subscribers that the new LEM was rejected; Lem is already null by this point.
            MessagingHelper.SendMessage<TimeRecordingTabPageViewModel>( this, MessagesTypes.NewLemRejected );
            _loggerManager.End( "4529753" );
        }
    }
}
