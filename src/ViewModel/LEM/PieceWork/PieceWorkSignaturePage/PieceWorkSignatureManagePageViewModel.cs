/*
 * Runs the piece-work signature management screen. It loads the current work package through the
 * data service, passes its local-only flag to SetPageMode, shows the current user's name and works
 * out the signed state from the local signature store. The sign command opens one of three things:
 * the read-only viewer when a signature is stored, the capture page for a local-only package, or
 * an information popup. In every case it then broadcasts the signature info so the opened page can
 * read it. The clear command removes the stored signature after confirmation and recomputes the
 * state. Leaving the page while it is not read-only runs the sync validator's signature check.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.PieceWork;
using Serilog;
using Microsoft.Maui.Controls;

namespace ZalreTia.ViewModel.LEM.PieceWork.PieceWorkSignaturePage
{
    public class PieceWorkSignatureManagePageViewModel : PageViewModel
    {
        #region Members

        /// <summary>
        /// Stores and looks up signatures by the work package model's Id.
        /// </summary>
        private readonly IPieceworkSignatureStorageService _pieceworkSignatureStorageService;
        private readonly IPieceworkDataService _pieceworkDataService;
        /// <summary>
        /// Supplies CurrentId, from which every work package lookup here starts.
        /// </summary>
        private readonly IWorkPackageManager _workPackageManager;
        private readonly IPersonManager _personManager;
        private readonly IUserManager _userManager;
        /// <summary>
        /// Used only on back navigation, and only outside read-only mode.
        /// </summary>
        private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;

        /// <summary>
        /// Holds the signer's display name, built as last name, a space, then first name.
        /// </summary>
        private string _name;
        /// <summary>
        /// Drives SignatureButtonText. It is true when a signature is stored locally or when the
        /// package is not local-only.
        /// </summary>
        private bool _isSigned;
        /// <summary>
        /// True only when a signature is stored locally and the page is editable.
        /// </summary>
        private bool _isPossibleToRemoveSignature;

        /// <summary>
        /// Created on first access of the matching property and then reused.
        /// </summary>
        private ICommand _signatureCommand;
        private ICommand _clearSignatureCommand;

        #endregion

        #region Constructor

        public PieceWorkSignatureManagePageViewModel(INavigationService navigationService,
            ICommandFactory commandFactory, 
            IPopupHelper popupHelper, 
            IMessagingHelper messagingHelper, 
            ILoggerManager loggerManager, 
            ITranslationService translationService, 
            IOperationHelper operation,
            IPieceworkSignatureStorageService pieceworkSignatureStorageService,
            IPieceworkDataService pieceworkDataService,
            IWorkPackageManager workPackageManager,
            IPersonManager personManager,
            IUserManager userManager,
            IPieceWorkTabComponent tabComponent,
            ILemReadyToSyncValidator lemReadyToSyncValidator)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService,
                   operation)
        {
            _pieceworkSignatureStorageService = pieceworkSignatureStorageService;
            _pieceworkDataService = pieceworkDataService;
            _workPackageManager = workPackageManager;
            _personManager = personManager;
            _userManager = userManager;
            _lemReadyToSyncValidator = lemReadyToSyncValidator;
            // Exposed so the page can bind to the shared piece-work tab bar.
            TabComponent = tabComponent;
        }

        #endregion

        #region Properties

        public IPieceWorkTabComponent TabComponent { get; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsSigned
        {
            get => _isSigned;
            set
            {
                // SignatureButtonText is computed rather than stored, so its change must be raised
                // here by hand. Without that, the button label would keep its old text.
                SetProperty(ref _isSigned, value);
                OnPropertyChanged(nameof(SignatureButtonText));
            }
        }

        public bool IsPossibleToRemoveSignature
        {
            get => _isPossibleToRemoveSignature;
            set => SetProperty(ref _isPossibleToRemoveSignature, value);
        }

        /// <summary>
        /// Shows the "Signed" text when IsSigned is true and the "Sign" text otherwise.
        /// </summary>
        public string SignatureButtonText => GetSignatureButtonText(_isSigned);

        public ICommand SignatureCommand => _signatureCommand ?? (_signatureCommand = CommandFactory.CreateCommand(
            () =>
            {
                Operation.UserActionAsync(async () =>
                {
                    // The package is re-read on each tap, so the lookup uses the current package
                    // Id.
                    PieceworkWorkPackageModel lemModel = await _pieceworkDataService.GetPieceworkWorkPackage(_workPackageManager.CurrentId);
                    SignatureInfo existingSignatureInfo = _pieceworkSignatureStorageService.GetSignatureInfo(lemModel.Id);

                    // A stored signature can only be viewed, not re-captured.
                    if (existingSignatureInfo != null)
                    {
                        await NavigationService.PushViewAsync(typeof(PieceWorkSignatureReadOnlyPageViewModel), true);
                    }
                    else
                    {
                        // A new signature can be captured only for a local-only package. For a
                        // package that is not local-only, the user is told no signature exists on
                        // the device.
                        if (lemModel.IsLocalOnly)
                        {
                            // Carries the package Id and an empty file path, so the capture page
                            // knows which package it is signing.
                            existingSignatureInfo = new SignatureInfo(lemModel.Id, string.Empty);
                            // iOS opens the capture page modally and Android pushes it. On any
                            // other platform nothing opens, but the message below is still sent.
                            switch (Microsoft.Maui.Controls.Device.RuntimePlatform)
                            {
                                case Microsoft.Maui.Controls.Device.iOS:
                                    await NavigationService.PushModalAsync(typeof(PieceWorkSignaturePageViewModel), true);
                                    break;
                                case Microsoft.Maui.Controls.Device.Android:
                                    await NavigationService.PushViewAsync(typeof(PieceWorkSignaturePageViewModel), true);
                                    break;
                            }
                        }
                        else
                        {
                            await PopupHelper.ShowMessageAsync(
                                TranslationService.GetText(
                                    "group:Mobile_Main;key:PieceWorkSignatureManagePage_Message_NoSignature_Information"),
                                TranslationService.GetText(
                                    "group:Mobile_Main;key:PieceWorkSignatureManagePage_Message_NoSignature_Signature_does_not_exists_on_the_device"),
                                TranslationService.GetText(
                                    "group:Mobile_Main;key:PieceWorkSignatureManagePage_Message_NoSignature_OK"));
                        }
                    }

                    // Runs after every branch. It carries the stored info, the new empty-path
                    // info, or null in the information-popup branch.
                    MessagingHelper.SendMessage(this, MessagesTypes.PieceworkToSign, existingSignatureInfo);
                });
            }));

        public ICommand ClearSignatureCommand => _clearSignatureCommand
                                                 ?? (_clearSignatureCommand = CommandFactory.CreateCommand(() =>
                                                     {
                                                         Operation.UserActionAsync(async () =>
                                                         {
                                                             // Nothing is removed if the user cancels the
                                                             // confirmation.
                                                             bool confirmation = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Main;key:PieceWorkSignatureManagePage_Message_Confirmation"),
                                                                 TranslationService.GetText(
                                                                     "group:Mobile_Main;key:PieceWorkSignatureManagePage_Message_Delete_AreYouSureToDeleteSign"),
                                                                 TranslationService.GetText(
                                                                     "group:Mobile_Main;key:PieceWorkSignatureManagePage_Message_OK"),
                                                                 TranslationService.GetText(
                                                                     "group:Mobile_Main;key:PieceWorkSignatureManagePage_Message_Cancel"));

                                                             if (confirmation)
                                                             {
                                                                 PieceworkWorkPackageModel lemModel = await _pieceworkDataService.GetPieceworkWorkPackage(
                                                                     _workPackageManager.CurrentId);
                                                                 // Removal is keyed by the package model's Id, the
                                                                 // same key the lookups use.
                                                                 _pieceworkSignatureStorageService.RemoveSignature(lemModel.Id);
                                                                 // Recomputes both flags. For a local-only package,
                                                                 // removing its signature turns IsSigned and
                                                                 // IsPossibleToRemoveSignature both false.
                                                                 await RefreshSignatureState();
                                                             }
                                                         });
                                                     }));

        #endregion

        #region Methods

        public override async Task OnCreating()
        {
            _loggerManager.Start(nameof(OnCreating), className: "ViewModel/LEM/PieceWork/PieceWorkSignaturePage/PieceWorkSignatureManagePageViewModel.cs");

            // The page mode and name are set once here. OnLoading handles the signature state.
            await LoadPage();

            _loggerManager.End("4968376", nameof(OnCreating), className: "ViewModel/LEM/PieceWork/PieceWorkSignaturePage/PieceWorkSignatureManagePageViewModel.cs");
        }

        public override async Task OnLoading()
        {
            _loggerManager.Start(nameof(OnLoading), className: "ViewModel/LEM/PieceWork/PieceWorkSignaturePage/PieceWorkSignatureManagePageViewModel.cs");

            await base.OnLoading();
            // Runs after LoadPage has set the page mode, because RefreshSignatureState reads
            // IsReadOnly.
            await RefreshSignatureState();

            _loggerManager.End("1210424", nameof(OnLoading), className: "ViewModel/LEM/PieceWork/PieceWorkSignaturePage/PieceWorkSignatureManagePageViewModel.cs");
        }

        #region BackButton

        public override async Task OnBackButton()
        {
            // A read-only page has no editable signature, so the validator check is skipped.
            if (PageMode != PageMode.ReadOnly)
            {
                await _lemReadyToSyncValidator.CheckPieceworkSignature(_workPackageManager.CurrentId);
            }

            await base.OnBackButton();
        }

        #endregion

        protected override async Task LoadPage()
        {
            _loggerManager.Start(nameof(LoadPage), className: "ViewModel/LEM/PieceWork/PieceWorkSignaturePage/PieceWorkSignatureManagePageViewModel.cs");

            PieceworkWorkPackageModel lemModel = await _pieceworkDataService.GetPieceworkWorkPackage(_workPackageManager.CurrentId);
            // Sets the mode before base.LoadPage and before IsReadOnly is read when the signature
            // state is refreshed.
            SetPageMode(lemModel.IsLocalOnly, false);

            await base.LoadPage();

            UserModel user = _userManager.CurrentUser;
            // Looks up the current user's person record to build the display name.
            PersonModel person = await _personManager.Get(user.PersonId);
            Name = person.LastName + " " + person.FirstName;

            _loggerManager.End("9257948", nameof(LoadPage), className: "ViewModel/LEM/PieceWork/PieceWorkSignaturePage/PieceWorkSignatureManagePageViewModel.cs");
        }

        private async Task RefreshSignatureState()
        {
            _loggerManager.Start(nameof(RefreshSignatureState), className: "ViewModel/LEM/PieceWork/PieceWorkSignaturePage/PieceWorkSignatureManagePageViewModel.cs");

            PieceworkWorkPackageModel lemModel = await _pieceworkDataService.GetPieceworkWorkPackage(_workPackageManager.CurrentId);

            // isLocal means a signature entry exists in the local store for this package.
            bool isLocal = _pieceworkSignatureStorageService.GetSignatureInfo(lemModel.Id) != null;
            // A package that is not local-only counts as signed even with no local signature.
            // Example: not local-only and nothing stored gives IsSigned true and
            // IsPossibleToRemoveSignature false.
            IsSigned = isLocal || !lemModel.IsLocalOnly;
            // Example: local-only, signature stored, editable page gives both flags true. The same
            // package in read-only mode gives true and false.
            IsPossibleToRemoveSignature = isLocal && !IsReadOnly;

            _loggerManager.End("8462218", nameof(RefreshSignatureState), className: "ViewModel/LEM/PieceWork/PieceWorkSignaturePage/PieceWorkSignatureManagePageViewModel.cs");
        }

        private string GetSignatureButtonText(bool? isSigned)
        {
            // A null flag yields an empty label.
            if (isSigned == null) return string.Empty;

            return isSigned == true
                ? TranslationService.GetText("group:Mobile_Main;key:PieceWorkSignatureManagePage_Signed")
                : TranslationService.GetText("group:Mobile_Main;key:PieceWorkSignatureManagePage_Sign");
        }

        #endregion
    }
}
