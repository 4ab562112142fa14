/*
 * Shows whether the current LEM has a foreman signature and a customer signature, and lets the
 * user view, add or remove each one. OnLoading stores the parent time-recording page model and
 * reads both signatures from the signature storage service. The refresh methods turn that lookup
 * into the signed flags, the removable flags and the button texts. The sign commands open a page
 * or a popup and then send the signature info through the messaging helper. The clear commands ask
 * for confirmation, delete the signature, refresh, and may put the parent page back into New or
 * Edit mode.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.LEM.SignaturePage
{
    public class SignatureManagePageViewModel : ViewModelBase, ISignatureManagePageViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly ICommandFactory _commandFactory;
        private readonly ILemManager _lemManager;
        private readonly IPopupHelper _popupHelper;
        private readonly IMessagingHelper _messagingHelper;
        private readonly IOperationHelper _operation;
        private readonly ITranslationService _translationService;
        private readonly ILemSignatureStorageService _lemSignatureStorageService;
        private bool? _isForemanSigned;
        private bool _isPossibleToRemoveForemanSignature;
        private bool? _isCustomerSigned;
        private bool _isPossibleToRemoveCustomerSignature;
        private ICommand _foremanSignatureCommand;
        private ICommand _clearForemanSignatureCommand;
        private ICommand _customerSignatureCommand;
        private ICommand _clearCustomerSignatureCommand;

        /// <summary>
        /// Parent page model that supplies the LEM and its page mode. It stays null until OnLoading
        /// assigns it, so the refresh methods and the commands throw if they run earlier.
        /// </summary>
        private TimeRecordingTabPageViewModel _timeRecordingTabPageViewModel;

        public SignatureManagePageViewModel(INavigationService navigationService, ICommandFactory commandFactory, ILemManager lemManager, IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager, IOperationHelper operation, ITranslationService translationService, ILemSignatureStorageService lemSignatureStorageService) : base(loggerManager)
        {
            _navigationService = navigationService;
            _commandFactory = commandFactory;
            _lemManager = lemManager;
            _popupHelper = popupHelper;
            _messagingHelper = messagingHelper;
            _operation = operation;
            _translationService = translationService;
            _lemSignatureStorageService = lemSignatureStorageService;
        }

        #region Public Properties

        /// <summary>
        /// Null until the first refresh, and the button text treats null the same as false. The
        /// extra notification is needed because ForemanSignatureButtonText is computed and has no
        /// setter of its own to raise it.
        /// </summary>
        public bool? IsForemanSigned
        {
            get => _isForemanSigned;
            set
            {
                SetProperty(ref _isForemanSigned, value);
                OnPropertyChanged(nameof(ForemanSignatureButtonText));
            }
        }

        public bool IsPossibleToRemoveForemanSignature
        {
            get => _isPossibleToRemoveForemanSignature;
            set => SetProperty(ref _isPossibleToRemoveForemanSignature, value);
        }

        public string ForemanSignatureButtonText => GetSignatureButtonText(IsForemanSigned);

        /// <summary>
        /// Works like IsForemanSigned for the customer signature, including the extra notification
        /// for its computed button text.
        /// </summary>
        public bool? IsCustomerSigned
        {
            get => _isCustomerSigned;
            set
            {
                SetProperty(ref _isCustomerSigned, value);
                OnPropertyChanged(nameof(CustomerSignatureButtonText));
            }
        }

        public bool IsPossibleToRemoveCustomerSignature
        {
            get => _isPossibleToRemoveCustomerSignature;
            set => SetProperty(ref _isPossibleToRemoveCustomerSignature, value);
        }

        public string CustomerSignatureButtonText => GetSignatureButtonText(IsCustomerSigned);
        #endregion Public Properties

        #region Commands

        public ICommand ForemanSignatureCommand
        {
            // Built on first access and then cached. Its action runs inside the operation helper's
            // user-action wrapper and routes to a page for the foreman signature.
            get { return _foremanSignatureCommand ?? (_foremanSignatureCommand = _commandFactory.CreateCommand(() => _operation.UserActionAsync(async () =>
            {
                await GoToProperSignaturePage(LemSignatureType.Foreman);
            }))); }
        }

        public ICommand CustomerSignatureCommand
        {
            get { return _customerSignatureCommand ?? (_customerSignatureCommand = _commandFactory.CreateCommand(() => _operation.UserActionAsync(async () =>
            {
                await GoToProperSignaturePage(LemSignatureType.Customer);
            }))); }
        }

        public ICommand ClearForemanSignatureCommand
        {
            get { return _clearForemanSignatureCommand ?? (_clearForemanSignatureCommand = _commandFactory.CreateCommand(() => _operation.UserActionAsync(async () =>
            {
                if (await _popupHelper.ShowConfirmAsync(_translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_Confirmation"),
                    _translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_Delete_AreYouSureToDeleteSign"),
                    _translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_OK"),
                    _translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_Cancel")))
                {
                    // Deletes under the LEM manager's current id, which is the id the refresh
                    // methods read, so the refresh that follows finds the signature gone.
                    _lemSignatureStorageService.RemoveSignature(_lemManager.CurrentLemId, LemSignatureType.Foreman);

                    // The refresh updates the signed flag, the removable flag and, through the
                    // flag's setter, the button text.
                    RefreshForemanSignatureState();

                    // The parent page changes mode only when no customer signature remains: a new
                    // LEM goes back to New and an existing one to Edit. While the customer
                    // signature is still there, the mode is left as it is.
                    if (IsCustomerSigned != true)
                    {
                        _timeRecordingTabPageViewModel.SetMode(_lemManager.IsNewLem ? PageMode.New : PageMode.Edit);
                    }
                }
            }))); }
        }

        public ICommand ClearCustomerSignatureCommand
        {
            get { return _clearCustomerSignatureCommand ?? (_clearCustomerSignatureCommand = _commandFactory.CreateCommand(() => _operation.UserActionAsync(async () =>
            {
                if (await _popupHelper.ShowConfirmAsync(_translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_Confirmation"),
                    _translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_Delete_AreYouSureToDeleteSign"),
                    _translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_OK"),
                        _translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_Cancel")))
                {
                    _lemSignatureStorageService.RemoveSignature(_lemManager.CurrentLemId, LemSignatureType.Customer);

                    RefreshCustomerSignatureState();

                    // Same rule as in the foreman case, checked against the foreman flag.
                    if (IsForemanSigned != true)
                    {
                        _timeRecordingTabPageViewModel.SetMode(_lemManager.IsNewLem ? PageMode.New : PageMode.Edit);
                    }
                }
            }))); }
        }

        #endregion Commands

        #region Public Methods

        /// <summary>
        /// The parent model must be stored before the two refreshes, because both read its LEM to
        /// decide whether a signature can be removed.
        /// </summary>
        public void OnLoading(TimeRecordingTabPageViewModel timeRecordingTabPageViewModel)
        {
            _loggerManager.Start();

            _timeRecordingTabPageViewModel = timeRecordingTabPageViewModel;

            RefreshForemanSignatureState();
            RefreshCustomerSignatureState();

            _loggerManager.End();
        }

        #endregion Public Methods

        #region Private Methods

        private void RefreshForemanSignatureState()
        {
            _loggerManager.Start();

            // A signature counts as present when the storage service returns any info object for
            // this LEM and type; null means unsigned.
            var  foremanSigned = _lemSignatureStorageService.GetSignatureInfo(_lemManager.CurrentLemId, LemSignatureType.Foreman) != null;

            IsForemanSigned = foremanSigned;
            // Removal is offered only when the LEM is signed and exists only locally. For example,
            // a signed LEM that is not local-only gives false.
            IsPossibleToRemoveForemanSignature = foremanSigned && _timeRecordingTabPageViewModel.Lem.IsLocalOnly;

            _loggerManager.End();
        }

        private void RefreshCustomerSignatureState()
        {
            _loggerManager.Start();

            var customerSigned = _lemSignatureStorageService.GetSignatureInfo(_lemManager.CurrentLemId, LemSignatureType.Customer) != null;

            IsCustomerSigned = customerSigned;
            IsPossibleToRemoveCustomerSignature = customerSigned && _timeRecordingTabPageViewModel.Lem.IsLocalOnly;

            _loggerManager.End();
        }

        private string GetSignatureButtonText(bool? isSigned)
        {
            // Only an explicit true picks the signed key; false and null both give the sign key.
            return _translationService.GetText(isSigned == true ? "group:Mobile_Main;key:SignatureManagePage_Signed" : "group:Mobile_Main;key:SignatureManagePage_Sign");
        }

        /// <summary>
        /// Looks up storage under the parent LEM's id and takes one of three paths. An existing
        /// signature opens the read-only page. No signature on a local-only LEM opens the capture
        /// page. No signature on any other LEM shows an information popup. After each path the
        /// LemToSign message is sent with whatever info was found or built.
        /// </summary>
        private async Task GoToProperSignaturePage(LemSignatureType signatureType)
        {
            _loggerManager.Start();

            var existingSignatureInfo = _lemSignatureStorageService.GetSignatureInfo(_timeRecordingTabPageViewModel.Lem.Id, signatureType);

            if (existingSignatureInfo != null)
            {
                await _navigationService.PushViewAsync(typeof(SignatureReadOnlyPageViewModel));
            }
            else if(_timeRecordingTabPageViewModel.Lem.IsLocalOnly)
            {
                // Builds a fresh info object with an empty third argument, so the message below
                // carries the LEM id and the signature type to capture.
                existingSignatureInfo = new LemSignatureInfo(_timeRecordingTabPageViewModel.Lem.Id, signatureType, string.Empty);

                // iOS shows the capture page modally and Android pushes it onto the stack. On any
                // other platform no page is pushed, but the message is still sent.
                switch (Microsoft.Maui.Controls.Device.RuntimePlatform)
                {
                    case Microsoft.Maui.Controls.Device.iOS:
                        await _navigationService.PushModalAsync(typeof(SignaturePageViewModel));
                        break;
                    case Microsoft.Maui.Controls.Device.Android:
                        await _navigationService.PushViewAsync(typeof(SignaturePageViewModel));
                        break;
                }
            }
            else
            {
                await _popupHelper.ShowMessageAsync(
                    _translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_NoSignature_Information"),
                    _translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_NoSignature_Signature_does_not_exists_on_the_device"),
                    _translationService.GetText("group:Mobile_Main;key:SignatureManagePage_Message_NoSignature_OK"));
            }

            // Sent after the navigation or the popup. In the popup branch existingSignatureInfo is
            // still null when it is sent.
            _messagingHelper.SendMessage(this, MessagesTypes.LemToSign, existingSignatureInfo);

            _loggerManager.End();
        }
        #endregion Private Methods
    }
}
