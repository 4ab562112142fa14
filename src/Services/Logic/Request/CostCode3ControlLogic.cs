using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    /// <summary>
    /// Fills the cost code 3 picker; a change from the scaffold picker sets it to the scaffold's own
    /// cost code 3, any other change source keeps the current selection.
    /// </summary>
    public class CostCode3ControlLogic : ICostCode3ControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IRequestService _requestService;

        public CostCode3ControlLogic(IRequestStateService requestPageStateService, IRequestLogicHelper requestLogicHelper, IAppDataContainer data, IRequestFormModelToDtoHelper requestFormModelToDtoHelper, IRequestFormControllerService requestFormControllerService, IRequestService requestService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _data = data;
            _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
            _requestFormControllerService = requestFormControllerService;
            _requestService = requestService;
        }

        public DataPickerDto Update()
        {
            return _requestLogicHelper.Update(_requestStateService.CostCode3Dto, targetDto =>
            {
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;

                // Only active cost codes are offered; the list is rebuilt on every update.
                targetDto.ItemSource = _data.CostCode3Models.Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();

                if (_requestFormControllerService.Path.GetChangeSource(RequestFormDatabaseField.CostCode3Control) == RequestFormDatabaseField.ScaffoldControl)
                {
                    if (scaffoldItemDto != null)
                    {
                        // Single throws if the selected id matches no cached scaffold or more
                        // than one.
                        var scaffold = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);

                        // A scaffold without a cost code, or with an inactive one, leaves the picker
                        // without a selection.
                        targetDto.SelectedItem = targetDto.ItemSource.SingleOrDefault(i => i.Id == scaffold.CostCode3Id);
                    }
                    else
                    {
                        targetDto.SelectedItem = null;
                    }
                }

                // Applied after the list and selection are set so a business-rule lock has the
                // final say on the control state.
                _requestService.DisableDueToBusinessLogic(
                    targetDto,
                    RequestFormDatabaseField.CostCode3Control,
                    _requestFormControllerService.RequestModel);

                return targetDto;
            });
        }
    }
}
