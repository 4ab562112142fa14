/*
 * Binds the request's scaffold to a drop-down with a numeric keyboard and lets the user pick a
 * scaffold by scanning a barcode. LoadData and SetValue match the request model's ScaffoldId
 * against the cached scaffold models. BarcodeCommand checks camera permission, subscribes to
 * ListItemSelected messages from BarcodeScanPageViewModel and opens the scan page. The scanned
 * text reaches SelectScaffold on the main thread, which looks it up by label. It then either sets
 * the value and broadcasts to Dependents or shows a not-found popup, and after that drops the
 * subscription.
 */
using CommonServiceLocator;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.BarcodeScan;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZXing.Net.Maui;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    /// <summary>
    /// Besides deriving from AbstractDropDown, it implements IRequestBarCodeControl and
    /// IRequestControl. _dropDown, _data and the controller and request services come from the base
    /// class.
    /// </summary>
    public class ScaffoldControl : AbstractDropDown, IRequestBarCodeControl, IRequestControl
    {
        /// <summary>
        /// Created on the first read of BarcodeCommand and reused afterwards.
        /// </summary>
        private ICommand _barCodeCommand;
        private IMessagingHelper _messagingHelper;
        private INavigationService _navigationService;
        protected readonly IOperationHelper _operation;
        protected readonly IPopupHelper _popupHelper;
        protected readonly ITranslationService _translationService;
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// Resolved in a field initializer, so it is available before the constructor body runs.
        /// </summary>
        private readonly ICommandFactory _commandFactory = ServiceLocator.Current.GetInstance<ICommandFactory>();
        /// <summary>
        /// An explicit implementation that forwards IRequestControl.AutomationId to the inherited
        /// AutomationId, so both names read and write the same value.
        /// </summary>
        string IRequestControl.AutomationId { get => base.AutomationId; set => base.AutomationId = value; }

        public ScaffoldControl() : base()
        {
            // Sets the keyboard on the base class's _dropDown, which exists at this point because
            // base() has already completed.
            _dropDown.Keyboard = Keyboard.Numeric;
            _messagingHelper = ServiceLocator.Current.GetInstance<IMessagingHelper>();
            _navigationService = ServiceLocator.Current.GetInstance<INavigationService>();
            _operation = ServiceLocator.Current.GetInstance<IOperationHelper>();
            _popupHelper = ServiceLocator.Current.GetInstance<IPopupHelper>();
            _translationService = ServiceLocator.Current.GetInstance<ITranslationService>();
            _permissionService = ServiceLocator.Current.GetInstance<IPermissionService>();
            // The fields SelectScaffold broadcasts to after a scan. The list includes
            // RequisitionTypeControl and AreaControl but not PlannedDateControl, which
            // RequisitionTypeControl's list has.
            Dependents = new List<RequestFormDatabaseField> { RequestFormDatabaseField.RequisitionTypeControl,
                                                              RequestFormDatabaseField.DisciplineControl,
                                                              RequestFormDatabaseField.CostCode1Control,
                                                              RequestFormDatabaseField.CostCode2Control,
                                                              RequestFormDatabaseField.CostCode3Control,
                                                              RequestFormDatabaseField.AreaControl,
                                                              RequestFormDatabaseField.EWPControl,
                                                              RequestFormDatabaseField.FIWPControl,
                                                              RequestFormDatabaseField.NavisWorksTagNumberControl,
                                                              RequestFormDatabaseField.DesignNeededControl,
                                                              RequestFormDatabaseField.FixedErectionControl,
                                                              RequestFormDatabaseField.EquipmentNumberControl,
                                                              RequestFormDatabaseField.ContactNameControl,
                                                              RequestFormDatabaseField.ContactPhoneNumberControl,
                                                              RequestFormDatabaseField.ContactCommentControl,
                                                              RequestFormDatabaseField.LocationOnJobsiteControl,
                                                              RequestFormDatabaseField.SpecialBuildingInstructionsControl,
                                                              RequestFormDatabaseField.DropOffLocationControl,
                                                              RequestFormDatabaseField.SafetyEquipmentControl,
                                                              RequestFormDatabaseField.AdditionalConditionsControl,
                                                              RequestFormDatabaseField.ScaffoldReferenceNumberControl,
                                                              RequestFormDatabaseField.TypeOfScaffoldControl,
                                                              RequestFormDatabaseField.NotesControl,
                                                              RequestFormDatabaseField.DescriptionControl,
                                                              RequestFormDatabaseField.EngineeringControl,
                                                              RequestFormDatabaseField.HoardingControl,
                                                              RequestFormDatabaseField.BuildDismantleRatioControl,
                                                              RequestFormDatabaseField.InternalControl,
                                                              RequestFormDatabaseField.ManwatchNeededControl,
                                                              RequestFormDatabaseField.ElevationControl,
                                                              RequestFormDatabaseField.MobilizationDistanceControl,
                                                              RequestFormDatabaseField.ScaffoldLenghtControl,
                                                              RequestFormDatabaseField.ScaffoldWidthControl,
                                                              RequestFormDatabaseField.ScaffoldHeightControl,
                                                              RequestFormDatabaseField.ManualCalculationsVolumeControl,
                                                              RequestFormDatabaseField.VolumeControl,
                                                              RequestFormDatabaseField.NumberOfLegsControl,
                                                              RequestFormDatabaseField.ManualCalculationsLmControl,
                                                              RequestFormDatabaseField.LinearMetersControl
                                                            };
        }

        /// <summary>
        /// Follows the same pattern as the requisition type picker: initial data is set only when
        /// the id matches an item, and SetControlState for ScaffoldControl runs regardless.
        /// </summary>
        public override void LoadData()
        {
            var dropDownItemDto = GetDropDownItemDto(_requestFormControllerService.RequestModel?.ScaffoldId, _data.ScaffoldModels.Cast<ILabeledBaseModel>().ToList());
            if (dropDownItemDto != null)
            {
                SetControlInitialData(CreateDropDownDto(dropDownItemDto));
            }

            RequestField requestField = _requestService.GetRequestField(RequestFormDatabaseField.ScaffoldControl);
            SetControlState(requestField);
        }

        public override void SetValue()
        {
            var dropDownItemDto = GetDropDownItemDto(_requestFormControllerService.RequestModel?.ScaffoldId, _data.ScaffoldModels.Cast<ILabeledBaseModel>().ToList());
            if (dropDownItemDto != null)
            {
                SetValue(dropDownItemDto);
            }
        }

        public override void Update()
        {
            Update(ServiceLocator.Current.GetInstance<IScaffoldControlLogic>());
        }

        public override void UpdateWithoutPropagation()
        {
            UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IScaffoldControlLogic>());
        }

        public ICommand BarcodeCommand
        {
            // ??= builds the command once per control, and each execution runs inside
            // UserActionAsync.
            get { return _barCodeCommand ??= _commandFactory.CreateCommand(() =>
            {
                _operation.UserActionAsync(async () =>
                {
                    // Without camera permission the command returns before it subscribes or
                    // navigates, so no handler is registered.
                    if (!await _permissionService.CheckCameraPermissionGrantedAsync())
                    {
                        return;
                    }
                    
                    // The subscription is registered before PushViewAsync opens the scan page. It
                    // is keyed on this control and ListItemSelected, and SelectScaffold removes
                    // it. Each run of the command subscribes again.
                    _messagingHelper.Subscribe<BarcodeScanPageViewModel, string>(this, MessagesTypes.ListItemSelected, (model, s) =>
                    {
                        // BeginInvokeOnMainThread queues SelectScaffold on the UI thread because
                        // it changes the drop-down. It passes the sending view model and the
                        // scanned label.
                        Device.BeginInvokeOnMainThread(() => SelectScaffold(model, s));
                    });
                    
                    await _navigationService.PushViewAsync(typeof(BarcodeScanPageViewModel), true);
                });
            }); }
        }

        /// <summary>
        /// Runs inside ExecAsync. A null or empty label skips the lookup but still reaches the
        /// Unsubscribe at the end, so an empty scan also ends the subscription.
        /// </summary>
        protected void SelectScaffold(object sender, string scaffoldLabel) =>
            _operation.ExecAsync(async () =>
            {
                if (!string.IsNullOrEmpty(scaffoldLabel))
                {
                    // Looks the label up among the drop-down's current items, which this cast
                    // treats as DropDownViewModel instances. SingleOrDefault gives null when no
                    // label matches and throws when more than one does. For example, scanning
                    // "1204" selects only the item whose Label is exactly "1204".
                    var newScaffold = ((IEnumerable<DropDownViewModel>)_dropDown.ItemsSource).SingleOrDefault(x => x.Label == scaffoldLabel);

                    var dto = CreateDropDownItemDto(newScaffold);
                    if (dto is not null)
                    {
                        // The order is: clear the controller's path, set the new value, then call
                        // BroadcastTo with this control and Dependents, so dependents are notified
                        // after the value is in place.
                        _requestFormControllerService.ClearPath();

                        SetValue(dto);
                        _requestFormControllerService.BroadcastTo(this, Dependents);
                    }
                    else
                    {
		                // Shown when no dto is built for the label. string.Format fills {0} in the
		                // translated text with the scanned label.
		                await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Main;key:RequestScaffoldControl_Message_ScaffoldNotFound_InformationTitle"), string.Format(_translationService.GetText("group:Mobile_Main;key:RequestScaffoldControl_Message_ScaffoldNotFound_Scaffold{0}NotFound"), scaffoldLabel), _translationService.GetText("group:Mobile_Main;key:RequestScaffoldControl_Message_ScaffoldNotFound_OK"));
                    }
                }
                
                // Sits outside the label check, so it runs after both the found and the not-found
                // branches.
                _messagingHelper.Unsubscribe<BarcodeScanPageViewModel, string>(this, MessagesTypes.ListItemSelected);
            });
    }
}
