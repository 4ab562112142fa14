/*
 * Shows the request's second cost code in a data picker labelled through the render label helper.
 * LoadData widens a copy of the active cost codes with the requisition's inactive code, if one
 * applies, before looking up CostCode2Id and applying the field state. SetValue searches only the
 * active codes. Update and UpdateWithoutPropagation hand off to an ICostCode2ControlLogic from the
 * service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class CostCode2Control : AbstractDataPicker
{
    public CostCode2Control()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // The copy made by ToList is what gets extended, so the cached active list stays as it
        // was.
        var costCode2ModelsList = _data.CostCode2Models.Cast<ILabeledBaseModel>().ToList();
        AddInactiveCostCode2FromRequisition(costCode2ModelsList);

        DataPickerItemDto? costCode2Dto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.CostCode2Id, costCode2ModelsList);

        if (costCode2Dto != null)
        {
            SetControlInitialData(CreateDataPickerDto(costCode2Dto));
        }

        RequestField? controlState = _requestService.GetRequestField(RequestFormDatabaseField.CostCode2Control);

        SetControlState(controlState);
    }

    public override void SetValue()
    {
        DataPickerItemDto? costCode2Dto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.CostCode2Id, _data.CostCode2Models.Cast<ILabeledBaseModel>().ToList());

        if (costCode2Dto != null)
        {
            SetValue(costCode2Dto);
        }
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<ICostCode2ControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ICostCode2ControlLogic>());
    }

    public override string GetCustomControlLabel()
    {
        return _requestFormRenderLabelHelper.GetCostCode2Label();
    }

    private void AddInactiveCostCode2FromRequisition(List<ILabeledBaseModel> costCode2ModelsList)
    {
        // The ! assumes a loaded request; a request without a requisition keeps the list
        // unchanged.
        if (_requestFormControllerService.RequestModel!.RequisitionId != null)
        {
            // Single needs exactly one cached requisition with this id and throws otherwise.
            var requisitionModel = _data.RequisitionModels.Single(r => r.Id == _requestFormControllerService.RequestModel!.RequisitionId);

            // The inactive lookup runs only when the requisition's CostCode2Id is absent from the
            // active list, so no code appears twice.
            if (!costCode2ModelsList.Exists(c => c.Id == requisitionModel.CostCode2Id))
            {
                var inactiveCostCode2Model = _data.InactiveCostCode2Models.FirstOrDefault(c => c.Id == requisitionModel.CostCode2Id);

                // If the inactive list has no entry either, the list stays as it is and the
                // request's id may find no match.
                if (inactiveCostCode2Model != null)
                {
                    costCode2ModelsList.Add(inactiveCostCode2Model);
                }
            }
        }
    }
}
