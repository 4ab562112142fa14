/*
 * Drives the summary step of an inspection, where the scaffold tag colour and the inspector
 * comment are set and the main and additional inspector signatures are managed. LoadPage reads the
 * current inspection, the defaults and the person lists, and fills the tag, the comment, the first
 * inspector name and the second inspector choices. OnLoading then builds the title and works out
 * both signature states through the two refresh methods. The tag-change and signature-clearing
 * commands re-run those refresh methods, which recompute button enablement and whether the comment
 * can be edited. SaveSummary writes the tag, comment, inspectors and sync readiness back to the
 * inspection on back navigation, on tab change and after each tag change.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask;
using System.Linq;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;

namespace ZalreTia.ViewModel.Inspections.InspectionSummaryPage
{
    public class InspectionSummaryPageViewModel : FormPageViewModel
    {
        private readonly IUserManager _userManager;
        private readonly IPersonManager _personManager;
        /// <summary>
        /// Stored scaffold tag, as read in LoadPage and written in SaveSummary: 0 red, 1 yellow, 2
        /// green, or null when none is chosen. While it is null, both signature buttons stay
        /// disabled and IsReadyToSync returns false.
        /// </summary>
        private int? _tag;
        /// <summary>
        /// Display flags that mirror _tag. Their setters change only these flags, never _tag.
        /// </summary>
        private bool _scaffoldTagRed;
        private bool _scaffoldTagYellow;
        private bool _scaffoldTagGreen;
        private readonly IInspectionSignatureStorageService _inspectionSignatureStorageService;
        private readonly IInspectionDataService _inspectionDataService;
        private readonly IDefaultsDataService _defaultsDataService;
        private readonly IScaffoldDataService _scaffoldDataService;
        private ICommand _firstSignCommand;
        private ICommand _secondSignCommand;
        private ICommand _clearSecondInspectorCommand;
        private ICommand _changeScaffoldTagCommand;
        private ICommand _clearFirstSignCommand;
        private ICommand _clearSecondSignCommand;
        private string _title;
        private string _commentInspector;
        private string _firstInspectorName;
        private SignatureState _firstInspectorSignatureState;
        private SignatureState _secondInspectorSignatureState;
        private bool _isPossibleToRemoveFirstSignature;
        private bool _isPossibleToRemoveSecondSignature;
        private bool _firstInspectorSignatureButtonIsEnabled;
        private bool _secondInspectorSignatureButtonIsEnabled;
        private bool _isAdditionalInspectorSignatureMandatory;
        private bool _isSecondInspectorChoosePossible;
        /// <summary>
        /// Built once in LoadPage from every person except the first inspector, sorted by label.
        /// </summary>
        private System.Collections.Generic.List<PairViewModel> _secondInspectorList;
        private PairViewModel _selectedSecondInspector;
        private bool _isSecondInspectorClearIsVisible;
        public InspectionSummaryPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            IInspectionTabComponent inspectionTabComponent,
            IInspectionDataService inspectionDataService,
            IUserManager userManager,
            IPersonManager personManager,
            IInspectionSignatureStorageService inspectionSignatureStorageService,
            IDefaultsDataService defaultsDataService,
            IScaffoldDataService scaffoldDataService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _inspectionDataService = inspectionDataService;
            _userManager = userManager;
            _personManager = personManager;
            _inspectionSignatureStorageService = inspectionSignatureStorageService;
            _defaultsDataService = defaultsDataService;
            _scaffoldDataService = scaffoldDataService;
            InspectionTabComponent = inspectionTabComponent;
        }

        public IInspectionTabComponent InspectionTabComponent { get; }

        public bool ScaffoldTagRed
        {
            get => _scaffoldTagRed;
            // Setting this to true turns the other two colours off through their setters. Those
            // nested false assignments stop there, because each setter only acts when its own new
            // value is true. Setting it to false clears just this flag.
            set
            {
                SetProperty(ref _scaffoldTagRed, value);
                if (_scaffoldTagRed)
                {
                    ScaffoldTagYellow = ScaffoldTagGreen = false;
                }
            }
        }

        public bool ScaffoldTagYellow
        {
            get => _scaffoldTagYellow;
            set
            {
                SetProperty(ref _scaffoldTagYellow, value);
                if (_scaffoldTagYellow)
                {
                    ScaffoldTagRed = ScaffoldTagGreen = false;
                }
            }
        }

        public bool ScaffoldTagGreen
        {
            get => _scaffoldTagGreen;
            set
            {
                SetProperty(ref _scaffoldTagGreen, value);
                if (_scaffoldTagGreen)
                {
                    ScaffoldTagRed = ScaffoldTagYellow = false;
                }
            }
        }

        public string Title
        {
            get => _title;
            set { SetProperty(ref _title, value); }
        }

        public string CommentInspector
        {
            get => _commentInspector;
            set { SetProperty(ref _commentInspector, value); }
        }

        /// <summary>
        /// Computed rather than stored, so the refresh methods raise its change notification
        /// themselves. Once either signature state is Exist, the comment is locked, for example
        /// right after the first inspector signs.
        /// </summary>
        public bool CommentIsEnabled => !IsReadOnly && !AnySignatureExist();

        public string FirstInspectorName
        {
            get => _firstInspectorName;
            set { SetProperty(ref _firstInspectorName, value); }
        }

        public SignatureState FirstInspectorSignatureState
        {
            get => _firstInspectorSignatureState;
            // The button text is derived from this state, so it is notified here as well.
            set
            {
                SetProperty(ref _firstInspectorSignatureState, value);
                OnPropertyChanged(nameof(FirstSignatureButtonText));
            }
        }

        public SignatureState SecondInspectorSignatureState
        {
            get => _secondInspectorSignatureState;
            set
            {
                SetProperty(ref _secondInspectorSignatureState, value);
                OnPropertyChanged(nameof(SecondSignatureButtonText));
            }
        }

        public bool IsSecondInspectorChoosePossible
        {
            get => _isSecondInspectorChoosePossible;
            set
            {
                SetProperty(ref _isSecondInspectorChoosePossible, value);
            }
        }

        public bool IsSecondInspectorClearIsVisible
        {
            get => _isSecondInspectorClearIsVisible;
            set
            {
                SetProperty(ref _isSecondInspectorClearIsVisible, value);
            }
        }

        public bool IsPossibleToRemoveFirstSignature
        {
            get => _isPossibleToRemoveFirstSignature;
            set { SetProperty(ref _isPossibleToRemoveFirstSignature, value); }
        }

        public bool IsPossibleToRemoveSecondSignature
        {
            get => _isPossibleToRemoveSecondSignature;
            set { SetProperty(ref _isPossibleToRemoveSecondSignature, value); }
        }
        public System.Collections.Generic.List<PairViewModel> SecondInspectorList
        {
            get => _secondInspectorList;
            set
            {
                SetProperty(ref _secondInspectorList, value);
            }
        }

        public PairViewModel SelectedSecondInspector
        {
            get => _selectedSecondInspector;
            // Assigning a value, including null, starts RefreshSecondSignatureState without
            // awaiting it, so the second signature button enablement follows the selection.
            // LoadPage also assigns it when restoring a saved additional inspector.
            set
            {
                SetProperty(ref _selectedSecondInspector, value);
                Operation.ExecAsync(RefreshSecondSignatureState);
            }
        }

        public bool FirstInspectorSignatureButtonIsEnabled
        {
            get => _firstInspectorSignatureButtonIsEnabled;
            set { SetProperty(ref _firstInspectorSignatureButtonIsEnabled, value); }
        }

        public bool SecondInspectorSignatureButtonIsEnabled
        {
            get => _secondInspectorSignatureButtonIsEnabled;
            set { SetProperty(ref _secondInspectorSignatureButtonIsEnabled, value); }
        }

        public bool IsAdditionalInspectorSignatureMandatory
        {
            get => _isAdditionalInspectorSignatureMandatory;
            set { SetProperty(ref _isAdditionalInspectorSignatureMandatory, value); }
        }

        public string FirstSignatureButtonText => GetSignatureButtonText(FirstInspectorSignatureState);

        public string SecondSignatureButtonText => GetSignatureButtonText(SecondInspectorSignatureState);

        /// <summary>
        /// The command is created on first access and cached in the field by ??=. The other
        /// commands follow the same pattern.
        /// </summary>
        public ICommand FirstSignatureCommand => _firstSignCommand ??= CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(async () =>
            {
                await GoToProperSignaturePage(InspectionSignatureType.Main);
            });
        });

        public ICommand SecondSignatureCommand => _secondSignCommand ??= CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(async () =>
            {
                await GoToProperSignaturePage(InspectionSignatureType.Additional);
            });
        });

        public ICommand ClearSecondInspectorCommand => _clearSecondInspectorCommand ??= CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                // When nothing is selected, it returns early so no needless refresh is started.
                if (_selectedSecondInspector == null)
                {
                    _loggerManager.End("7479287");
                    return;
                }

                // This goes through the property setter, so clearing starts a signature-state
                // refresh and the button is disabled again.
                SelectedSecondInspector = null;
            });
        });

        public ICommand ClearFirstSignatureCommand => _clearFirstSignCommand ??= CommandFactory.CreateCommand(() =>
        {
            // Removal happens only when the user confirms. The Main signature stored for the
            // current inspection id is deleted, then the state is recomputed. On a tagged
            // inspection that state still comes out as Exist, but there
            // IsPossibleToRemoveFirstSignature is false.
            Operation.UserActionAsync(async () =>
            {
                if (await PopupHelper.ShowConfirmAsync(
                        TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_Confirmation"),
                        TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_Delete_AreYouSureToDeleteSign"),
                        TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_OK"),
                        TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_Cancel")))
                {
                    var inspectionId = _inspectionDataService.CurrentId;
                    _inspectionSignatureStorageService.RemoveSignature(inspectionId, InspectionSignatureType.Main);
                    await RefreshFirstSignatureState();
                }
            });
        });

        public ICommand ClearSecondSignatureCommand => _clearSecondSignCommand ??= CommandFactory.CreateCommand(() =>
        {
            // Same flow as ClearFirstSignatureCommand, for the Additional signature. The refresh
            // also re-enables choosing a second inspector when a tag is set.
            Operation.UserActionAsync(async () =>
            {
                if (await PopupHelper.ShowConfirmAsync(
                        TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_Confirmation"),
                        TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_Delete_AreYouSureToDeleteSign"),
                        TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_OK"),
                        TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_Cancel")))
                {
                    var inspectionId = _inspectionDataService.CurrentId;
                    _inspectionSignatureStorageService.RemoveSignature(inspectionId, InspectionSignatureType.Additional);
                    await RefreshSecondSignatureState();
                }
            });
        });

        public ICommand ChangeScaffoldTagCommand => _changeScaffoldTagCommand ??= CommandFactory.CreateCommand<InspectionTaskCriteriaTags>((tag) =>
        {
            Operation.UserActionAsync(async () =>
            {
                // Ignored in read-only mode and once any signature exists, so the tag cannot
                // change after signing.
                if (PageMode == PageMode.ReadOnly || AnySignatureExist())
                {
                    _loggerManager.End("0465587");
                    return;
                }

                // Maps the enum to the stored numbers, for example Yellow gives _tag 1 and sets
                // the yellow flag, which clears red and green. Any other value leaves _tag
                // unchanged, but the refresh and save still run.
                switch (tag)
                {
                    case InspectionTaskCriteriaTags.Red:
                        _tag = 0;
                        ScaffoldTagRed = true;
                        break;
                    case InspectionTaskCriteriaTags.Yellow:
                        _tag = 1;
                        ScaffoldTagYellow = true;
                        break;
                    case InspectionTaskCriteriaTags.Green:
                        _tag = 2;
                        ScaffoldTagGreen = true;
                        break;
                }

                // Setting _tag can enable the signature buttons, so both states are refreshed
                // before SaveSummary reads them.
                await RefreshFirstSignatureState();
                await RefreshSecondSignatureState();

                await SaveSummary();
            });
        });

        /// <summary>
        /// LoadPage sets _tag and IsAdditionalInspectorSignatureMandatory, which the refresh
        /// methods called from OnLoading read.
        /// </summary>
        public override async Task OnCreating()
        {
            _loggerManager.Start();
            await LoadPage();
            _loggerManager.End("4134606");
        }

        public override async Task OnLoading()
        {
            _loggerManager.Start();
            await base.OnLoading();

            Title = await PrepareTitle();

            await RefreshFirstSignatureState();
            await RefreshSecondSignatureState();
            _loggerManager.End("7494832");
        }

        /// <summary>
        /// Example: with a stored Main signature and a state other than tagged, the result is Exist
        /// and removable. With a tagged inspection and nothing stored, it is still Exist but not
        /// removable.
        /// </summary>
        private async Task RefreshFirstSignatureState()
        {
            _loggerManager.Start();
            var inspection = await _inspectionDataService.GetCurrent();
            var signatureExist = _inspectionSignatureStorageService.GetSignatureInfo(inspection.Id, InspectionSignatureType.Main) != null;
            var inspectionState = await _inspectionDataService.GetInspectionState(IsNew, inspection);
            FirstInspectorSignatureState = GetFirstSignatureState(signatureExist, inspectionState);
            IsPossibleToRemoveFirstSignature = signatureExist && inspectionState != InspectionTaskState.TaggedInspectionTask;
            // Signing needs a chosen tag, whatever the signature state.
            FirstInspectorSignatureButtonIsEnabled = _tag != null;
            OnPropertyChanged(nameof(CommentIsEnabled));
            _loggerManager.End("8957362");
        }

        /// <summary>
        /// Same shape as RefreshFirstSignatureState for the Additional signature. It also decides
        /// whether a second inspector can be picked or cleared.
        /// </summary>
        private async Task RefreshSecondSignatureState()
        {
            _loggerManager.Start();
            var inspection = await _inspectionDataService.GetCurrent();
            var signatureExist = _inspectionSignatureStorageService.GetSignatureInfo(inspection.Id, InspectionSignatureType.Additional) != null;
            var inspectionState = await _inspectionDataService.GetInspectionState(IsNew, inspection);
            SecondInspectorSignatureState = await GetSecondSignatureState(signatureExist, inspectionState);
            IsPossibleToRemoveSecondSignature = signatureExist && inspectionState != InspectionTaskState.TaggedInspectionTask;
            // The button also needs a selected second inspector, so clearing the selection
            // disables it again.
            SecondInspectorSignatureButtonIsEnabled = SelectedSecondInspector != null && _tag != null;
            // Choosing is allowed only while no second signature exists and a tag is set. The
            // Unknown state of a tagged inspection also blocks it.
            IsSecondInspectorChoosePossible = SecondInspectorSignatureState == SignatureState.NotExist && _tag != null;
            // The clear button is hidden whenever the additional signature is mandatory.
            IsSecondInspectorClearIsVisible = IsSecondInspectorChoosePossible && !IsAdditionalInspectorSignatureMandatory;
            OnPropertyChanged(nameof(CommentIsEnabled));
            _loggerManager.End("3716600");
        }

        public override async Task OnBackButton()
        {
            _loggerManager.Start();
            // SaveSummary reads the current inspection, so it runs before the current id is reset
            // to null below.
            await SaveSummary();
            await base.OnBackButton();
            _inspectionDataService.SetCurrentId(null);
            _loggerManager.End("4243544");
        }

        protected override async Task LoadPage()
        {
            _loggerManager.Start();
            // Registers SaveSummary as the tab-changing hook, so switching tabs saves the summary.
            InspectionTabComponent.SelectedTabChanging = SaveSummary;

            var inspection = await _inspectionDataService.GetCurrent();
            var ins = inspection;

            var isCriteriaListLocalOnly = await _inspectionDataService.IsCriteriaListLocalOnly(ins);
            IsAdditionalInspectorSignatureMandatory =
                await _defaultsDataService.IsAdditionalInspectorSignatureMandatory();
            // The mandatory flag is loaded before the refresh methods can run, because
            // IsSecondInspectorClearIsVisible and IsInspectionSigned depend on it.
            SetPageMode(isCriteriaListLocalOnly, false);
            await base.LoadPage();

            CommentInspector = ins.CommentInspector;
            _tag = ins.ScaffoldTag;
            // A null or any other stored value leaves all three colour flags false.
            switch (ins.ScaffoldTag)
            {
                case 0:
                    ScaffoldTagRed = true;
                    break;
                case 1:
                    ScaffoldTagYellow = true;
                    break;
                case 2:
                    ScaffoldTagGreen = true;
                    break;
            }

            var inspectionState = await _inspectionDataService.GetInspectionState(IsNew, ins);
            var personList = await _personManager.GetPersonList(true);
            PersonModel person;
            // A tagged inspection shows the person recorded as its inspector; otherwise the
            // current user is the first inspector. First throws if no person in the list has the
            // matching id.
            if (inspectionState == InspectionTaskState.TaggedInspectionTask)
            {
                person = personList.First(x => x.Id == ins.InspectedBy);
            }
            else
            {
                person = personList.First(x => x.Id == _userManager.CurrentUser.PersonId);
            }

            FirstInspectorName = $"{person.LastName} {person.FirstName}";

            var teamLeaderList = await _personManager.GetTeamLeaderList();

            // Candidates are every other person who is an inspector or appears in the team leader
            // list. Deleted persons stay in, carrying their IsDeleted flag.
            var secondInspectorSourceList = personList
                .Where(p => p.Id != person.Id && (p.IsInspector || teamLeaderList.Any(t => t.Id == p.Id)))
                .Select(x => new PairViewModel { Id = x.Id, Label = $"{x.LastName} {x.FirstName}", IsDeleted = x.IsDeleted })
                .ToList();

            // A sorted copy is shown to the view. The saved additional inspector is looked up by
            // id below, and the selection stays null if that id is not among the candidates.
            SecondInspectorList = new System.Collections.Generic.List<PairViewModel>(secondInspectorSourceList).OrderBy(x => x.Label).ToList();
            if (ins.AdditionalInspectedBy != null)
            {
                SelectedSecondInspector = secondInspectorSourceList.FirstOrDefault(x => x.Id == ins.AdditionalInspectedBy);
            }

            _loggerManager.End("4938338");
        }

        private async Task<string> PrepareTitle()
        {
            _loggerManager.Start();
            var inspection = await _inspectionDataService.GetCurrent();
            // With no current inspection, an empty id is looked up instead.
            var scaffoldId = inspection != null ? inspection.ScaffoldId : string.Empty;
            var scaffoldRecord = await _scaffoldDataService.Get(scaffoldId);

            // A missing scaffold record passes null to string.Format, which leaves that
            // placeholder empty.
            var title = string.Format(TranslationService.GetText("group:Mobile_Main;key:InspectionTabPage_Summary_Title"),
                scaffoldRecord?.Label);
            _loggerManager.End("1201381");
            return title;
        }

        private string GetSignatureButtonText(SignatureState signatureState)
        {
            // NotSet and Unknown share the same text; any value outside the four handled cases
            // throws.
            switch (signatureState)
            {
                case SignatureState.NotSet:
                case SignatureState.Unknown:
                    return TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Unknown");
                case SignatureState.NotExist:
                    return TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Sign");
                case SignatureState.Exist:
                    return TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Signed");
                default:
                    throw new ArgumentOutOfRangeException(nameof(signatureState), signatureState, null);
            }
        }

        private async Task SaveSummary()
        {
            _loggerManager.Start();
            // Read-only pages never write back to the inspection. They also skip the tab
            // accessibility refresh.
            if (PageMode == PageMode.ReadOnly)
            {
                _loggerManager.End("6181085");
                return;
            }

            var inspection = await _inspectionDataService.GetCurrent();

            if (inspection != null)
            {
                inspection.CommentInspector = CommentInspector;
                inspection.ScaffoldTag = _tag;
                // The actual inspection date is set to now on every save, not only on the first.
                inspection.ActualInspectionDate = DateTime.Now.ToSqLiteDateFormat();
                // Readiness is taken from the signature states as they stand, which is why callers
                // refresh the states before saving.
                inspection.IsReadyToSync = IsReadyToSync();
                // InspectedBy becomes the current user whenever the first state is Exist,
                // including the tagged case where no signature is stored. Otherwise it is cleared.
                inspection.InspectedBy = FirstInspectorSignatureState == SignatureState.Exist
                    ? _userManager.CurrentUser.PersonId
                    : null;
                // The additional inspector is kept only while the second signature exists. A
                // selection without a signature saves as null.
                inspection.AdditionalInspectedBy = SecondInspectorSignatureState == SignatureState.Exist ? SelectedSecondInspector?.Id : null;

                await _inspectionDataService.UpdateInspectionTask(inspection);
            }

            // Runs even when no current inspection was found.
            await InspectionTabComponent.RefreshTabsAccessibility();
            _loggerManager.End("6035201");
        }

        /// <summary>
        /// Three outcomes: a tagged inspection with no stored signature only shows a message; a
        /// stored signature opens the read-only page with that info; otherwise the signing page
        /// opens with a new info that has no data yet.
        /// </summary>
        private async Task GoToProperSignaturePage(InspectionSignatureType signatureType)
        {
            _loggerManager.Start();
            var inspectionTaskModel = await _inspectionDataService.GetCurrent();
            var inspectionState = await _inspectionDataService.GetInspectionState(IsNew, inspectionTaskModel);

            var existingSignatureInfo =
                _inspectionSignatureStorageService.GetSignatureInfo(inspectionTaskModel.Id, signatureType);

            if (existingSignatureInfo == null
                && inspectionState == InspectionTaskState.TaggedInspectionTask)
            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_NoSignature_Information"),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_NoSignature_Signature_does_not_exists_on_the_device"),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionSummaryPage_Message_NoSignature_OK"));
            }
            else if (existingSignatureInfo != null)
            {
                await NavigationService.PushViewAsync(typeof(InspectionSignatureReadOnlyPageViewModel).ToString(), true);
                // The signature info is sent only after the page push has completed.
                MessagingHelper.SendMessage(this, MessagesTypes.InspectionToSign, existingSignatureInfo);
            }
            else
            {
                // On platforms other than iOS and Android nothing is pushed, but the message is
                // still sent.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        await NavigationService.PushModalAsync(typeof(InspectionSignaturePageViewModel), true);
                        break;
                    case Device.Android:
                        await NavigationService.PushViewAsync(typeof(InspectionSignaturePageViewModel), true);
                        break;
                }
                MessagingHelper.SendMessage(this, MessagesTypes.InspectionToSign, new InspectionSignatureInfo(inspectionTaskModel.Id, signatureType, null));
            }
            _loggerManager.End("6306921");
        }

        /// <summary>
        /// Example: tag 2, first signature Exist, additional signature not mandatory gives true;
        /// the same with no tag gives false.
        /// </summary>
        private bool IsReadyToSync()
        {
            return _tag != null && IsInspectionSigned();
        }

        private bool IsInspectionSigned()
        {
            if (FirstInspectorSignatureState == SignatureState.Exist)
            {
                // The same as "not mandatory, or second signature Exist". When the first signature
                // does not exist, the result is false.
                if (!IsAdditionalInspectorSignatureMandatory ||
                    IsAdditionalInspectorSignatureMandatory && SecondInspectorSignatureState == SignatureState.Exist)
                {
                    return true;
                }
            }

            return false;
        }

        private bool AnySignatureExist()
        {
            // True when either signature state is Exist; it gates the tag command and the comment
            // field.
            if (FirstInspectorSignatureState == SignatureState.Exist ||
                SecondInspectorSignatureState == SignatureState.Exist)
            {
                return true;
            }

            return false;
        }

        private SignatureState GetFirstSignatureState(bool signatureExist, InspectionTaskState inspectionState)
        {
            // A tagged inspection counts as signed by the first inspector even when no signature
            // is stored on the device.
            if (signatureExist || inspectionState == InspectionTaskState.TaggedInspectionTask)
                return SignatureState.Exist;

            return SignatureState.NotExist;
        }

        private async Task<SignatureState> GetSecondSignatureState(bool signatureExist, InspectionTaskState inspectionState)
        {
            // For a tagged inspection with no stored Additional signature, the mandatory default
            // decides the state. Mandatory gives Exist; otherwise it gives Unknown, shown with the
            // Unknown button text. The default is read again here instead of from
            // IsAdditionalInspectorSignatureMandatory.
            if (!signatureExist && inspectionState == InspectionTaskState.TaggedInspectionTask)
            {
                if (await _defaultsDataService.IsAdditionalInspectorSignatureMandatory())
                    return SignatureState.Exist;
                else
                    return SignatureState.Unknown;
            }

            // Outside that case, only the stored signature counts.
            return signatureExist ? SignatureState.Exist : SignatureState.NotExist;
        }
    }
}
