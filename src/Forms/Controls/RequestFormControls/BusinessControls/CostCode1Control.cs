/*
 * Shows the request's first cost code in a data picker whose label comes from the render label
 * helper. LoadData copies the cached active cost codes and adds the requisition's cost code from
 * the inactive list when it is missing. It then looks up the request's CostCode1Id in that widened
 * list and applies the field state. SetValue looks up the same id in the active list alone. Both
 * Update variants delegate to an ICostCode1ControlLogic from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class CostCode1Control : AbstractDataPicker
{
    public CostCode1Control()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // ToList builds a new list, so adding the inactive entry below leaves
        // _data.CostCode1Models unchanged.
        var costCode1ModelsList = _data.CostCode1Models.Cast<ILabeledBaseModel>().ToList();
        AddInactiveCostCode1FromRequisition(costCode1ModelsList);

        DataPickerItemDto? costCode1Dto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.CostCode1Id, costCode1ModelsList);

        if (costCode1Dto != null)
        {
            SetControlInitialData(CreateDataPickerDto(costCode1Dto));
        }

        RequestField? controlState = _requestService.GetRequestField(RequestFormDatabaseField.CostCode1Control);

        SetControlState(controlState);
    }

    public override void SetValue()
    {
        DataPickerItemDto? costCode1Dto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.CostCode1Id, _data.CostCode1Models.Cast<ILabeledBaseModel>().ToList());

        if (costCode1Dto != null)
        {
            SetValue(costCode1Dto);
        }
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<ICostCode1ControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ICostCode1ControlLogic>());
    }

    public override string GetCustomControlLabel()
    {
        return _requestFormRenderLabelHelper.GetCostCode1Label();
    }

    private void AddInactiveCostCode1FromRequisition(List<ILabeledBaseModel> costCode1ModelsList)
    {
        // RequestModel must be non-null here; with no linked requisition, nothing is added.
        if (_requestFormControllerService.RequestModel!.RequisitionId != null)
        {
            // Single expects exactly one cached requisition with the request's RequisitionId.
            var requisitionModel = _data.RequisitionModels.Single(r => r.Id == _requestFormControllerService.RequestModel!.RequisitionId);

            // Example: with active ids 1 and 2 and a requisition cost code of 5, the inactive list
            // is searched for 5. If the requisition's code were 2, nothing would be added.
            if (!costCode1ModelsList.Exists(c => c.Id == requisitionModel.CostCode1Id))
            {
                var inactiveCostCode1Model = _data.InactiveCostCode1Models.FirstOrDefault(c => c.Id == requisitionModel.CostCode1Id);

                if (inactiveCostCode1Model != null)
                {
                    costCode1ModelsList.Add(inactiveCostCode1Model);
                }
            }
        }
    }
}
