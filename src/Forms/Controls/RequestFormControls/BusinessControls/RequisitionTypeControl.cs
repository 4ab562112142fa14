/*
 * Binds the request's requisition type to a data picker. The selected item is found by matching
 * the request model's RequisitionTypeId against the cached requisition type models. That item
 * seeds the picker in LoadData or replaces its value in SetValue. LoadData also applies the field
 * state that the request service holds for RequisitionTypeControl. Update and
 * UpdateWithoutPropagation hand the work to an IRequisitionTypeControlLogic taken from the service
 * locator. The constructor fills Dependents with related fields, including ScaffoldControl, whose
 * own Dependents list names RequisitionTypeControl in turn.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Services;
using ZalreTia.ViewModel;
using ZalreTia.ViewModel.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    /// <summary>
    /// Uses members of AbstractDataPicker such as _data, _requestFormControllerService and
    /// _requestService, which it does not declare.
    /// </summary>
    public class RequisitionTypeControl : AbstractDataPicker
    {
        /// <summary>
        /// The constructor only fills Dependents. ScaffoldControl in this document passes its own
        /// such list to BroadcastTo after changing its value, which shows that the list names the
        /// fields to notify. This list leaves out AreaControl, which ScaffoldControl's list
        /// includes.
        /// </summary>
        public RequisitionTypeControl()
        {
            Dependents = new List<RequestFormDatabaseField> { RequestFormDatabaseField.ScaffoldControl,
                                                              RequestFormDatabaseField.DisciplineControl,
                                                              RequestFormDatabaseField.NightShiftControl,
                                                              RequestFormDatabaseField.CostCode1Control,
                                                              RequestFormDatabaseField.CostCode2Control,
                                                              RequestFormDatabaseField.CostCode3Control,
                                                              RequestFormDatabaseField.DisciplineControl,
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
                                                              RequestFormDatabaseField.PlannedDateControl,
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
        /// Builds the initial picker state and then applies field state. When RequestModel is null,
        /// the ?. gives a null id. If no picker item is found, the control gets no initial data,
        /// but SetControlState still runs, so the request service's state for this field is applied
        /// in either case.
        /// </summary>
        public override void LoadData()
        {
            // The requisition type models are cast to ILabeledBaseModel and copied into a new list
            // so they fit the shared lookup in the base class. ToList enumerates every model on
            // each call.
            var dataPickerItemDto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.RequisitionTypeId, _data.RequisitionTypeModels.Cast<ILabeledBaseModel>().ToList());
            if (dataPickerItemDto != null)
            {
                SetControlInitialData(CreateDataPickerDto(dataPickerItemDto));
            }

            RequestField requestField = _requestService.GetRequestField(RequestFormDatabaseField.RequisitionTypeControl);
            SetControlState(requestField);
        }

        /// <summary>
        /// Unlike LoadData, this writes the matched item straight into the control through the base
        /// SetValue overload and touches neither initial data nor field state. With no match, the
        /// current value is left as it was.
        /// </summary>
        public override void SetValue()
        {
            var dataPickerItemDto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.RequisitionTypeId, _data.RequisitionTypeModels.Cast<ILabeledBaseModel>().ToList());
            if (dataPickerItemDto != null)
            {
                SetValue(dataPickerItemDto);
            }
        }

        /// <summary>
        /// Both update paths resolve the logic from the service locator on every call instead of
        /// keeping it in a field, then pass it to the base overload that does the update.
        /// </summary>
        public override void Update()
        {
            Update(ServiceLocator.Current.GetInstance<IRequisitionTypeControlLogic>());
        }

        /// <summary>
        /// Uses the same logic type as Update; only the base overload called differs.
        /// </summary>
        public override void UpdateWithoutPropagation()
        {
            UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IRequisitionTypeControlLogic>());
        }

    }
}
