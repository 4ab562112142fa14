/*
 * Shows the request's third cost code in a data picker, with its label supplied by the render
 * label helper. On load, the requisition's cost code is taken from the inactive list and added to
 * a copy of the active codes when it is not already there; CostCode3Id is then looked up in that
 * list, and the field state follows. SetValue uses the active codes only. Both update methods
 * delegate to an ICostCode3ControlLogic resolved from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class CostCode3Control : AbstractDataPicker
{
    public CostCode3Control()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // A fresh list, so the inactive code added next never reaches _data.CostCode3Models.
        var costCode3ModelsList = _data.CostCode3Models.Cast<ILabeledBaseModel>().ToList();
        AddInactiveCostCode3FromRequisition(costCode3ModelsList);

        DataPickerItemDto? costCode3Dto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.CostCode3Id, costCode3ModelsList);

        if (costCode3Dto != null)
        {
            SetControlInitialData(CreateDataPickerDto(costCode3Dto));
        }

        RequestField? controlState = _requestService.GetRequestField(RequestFormDatabaseField.CostCode3Control);

        SetControlState(controlState);
    }

    public override void SetValue()
    {
        DataPickerItemDto? costCode3Dto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.CostCode3Id, _data.CostCode3Models.Cast<ILabeledBaseModel>().ToList());

        if (costCode3Dto != null)
        {
            SetValue(costCode3Dto);
        }
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<ICostCode3ControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ICostCode3ControlLogic>());
    }

    public override string GetCustomControlLabel()
    {
        return _requestFormRenderLabelHelper.GetCostCode3Label();
    }

    private void AddInactiveCostCode3FromRequisition(List<ILabeledBaseModel> costCode3ModelsList)
    {
        // Expects RequestModel to be set; with a null RequisitionId, nothing is added.
        if (_requestFormControllerService.RequestModel!.RequisitionId != null)
        {
            var requisitionModel = _data.RequisitionModels.Single(r => r.Id == _requestFormControllerService.RequestModel!.RequisitionId);

            // Example: if the requisition's CostCode3Id is 7 and the active list holds 3 and 4,
            // the inactive list is searched for 7 and a match is appended.
            if (!costCode3ModelsList.Exists(c => c.Id == requisitionModel.CostCode3Id))
            {
                // FirstOrDefault yields null when the id is not in the inactive list either; that
                // case is skipped below.
                var inactiveCostCode3Model = _data.InactiveCostCode3Models.FirstOrDefault(c => c.Id == requisitionModel.CostCode3Id);

                if (inactiveCostCode3Model != null)
                {
                    costCode3ModelsList.Add(inactiveCostCode3Model);
                }
            }
        }
    }
}
