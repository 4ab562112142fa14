/*
 * Builds the build/dismantle-ratio picker, which is shown only for Erect requisitions. For an
 * Erect request with a scaffold selected, it reads the ratio stored in the scaffold's current
 * state. It either locks the picker on that ratio or falls back to the default ratio from
 * DefaultsModel and leaves it editable. With no requisition type, or a non-Erect type, the picker
 * is cleared, hidden and returned early. That early return skips the business-logic disable step
 * that the other paths end with.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class BuildDismantleRatioControlLogic : IBuildDismantleRatioControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _consts;
        private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IScaffoldService _scaffoldService;

        public BuildDismantleRatioControlLogic(IRequestStateService requestPageStateService, IRequestLogicHelper requestLogicHelper, IRequestService requestService, IRequestFormControllerService requestFormControllerService, IAppDataContainer data, IConstService consts, IRequestFormModelToDtoHelper requestFormModelToDtoHelper, IScaffoldService scaffoldService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
            _data = data;
            _consts = consts;
            _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
            _scaffoldService = scaffoldService;
        }

        public DataPickerDto Update()
        {
            return _requestLogicHelper.Update(_requestStateService.BuildDismantleRatioDto, targetDto =>
            {
                var requisitionTypeSelected = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldSelected = _requestStateService.ScaffoldDto?.SelectedItem;
                var defaultsModel = _data.DefaultsModel;
                var databaseField = RequestFormDatabaseField.BuildDismantleRatioControl;
                
                // Every ratio model is offered. The Single lookups below need the stored and
                // default ratio ids to each appear exactly once in this list, and they throw
                // otherwise.
                targetDto.ItemSource = _data.BuildDismantleRatioModels.Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();

                if (requisitionTypeSelected != null)
                {
                    if (requisitionTypeSelected.Id == _consts.RequisitionType.Erect)
                    {
                        if (scaffoldSelected != null)
                        {
                            var scaffoldData = _scaffoldService.GetFullScaffoldData(scaffoldSelected.Id);
                            
                            string? buildDismantleRatio = scaffoldData.ScaffoldStateModel.BuildDismantleRatioId;
                            // A stored ratio that is non-empty and differs from
                            // ModBuildDismantleRatioId is treated as fixed. For example, stored id
                            // R with default D selects R and disables the picker. A null, empty or
                            // D value selects D and keeps the picker editable.
                            if (!string.IsNullOrEmpty(buildDismantleRatio) &&
                                string.CompareOrdinal(defaultsModel.ModBuildDismantleRatioId, buildDismantleRatio) != 0)
                            {
                                targetDto.SelectedItem = targetDto.ItemSource.Single(i => i.Id == buildDismantleRatio);
                                targetDto.IsEnabled = false;
                            }
                            else
                            {
                                var unechterBelag =
                                    targetDto.ItemSource.Single(i => i.Id == defaultsModel.ModBuildDismantleRatioId);
                                targetDto.SelectedItem = unechterBelag;
                                targetDto.IsEnabled = true;
                            }
                            
                            // Visibility is set after both sub-branches, so the picker shows for
                            // any Erect request that has a scaffold.
                            targetDto.IsVisible = true;
                        }
                        else if (_requestService.IsWorkflowEnabled(databaseField, _requestFormControllerService.RequestModel))
                        {
                            // This path runs for Erect without a scaffold only when
                            // IsWorkflowEnabled approves this field, and it then preselects the
                            // default ratio as editable. If that check fails, SelectedItem,
                            // IsEnabled and IsVisible keep whatever values the DTO already had.
                            var unechterBelag =
                                targetDto.ItemSource.Single(i => i.Id == defaultsModel.ModBuildDismantleRatioId);
                            targetDto.SelectedItem = unechterBelag;
                            targetDto.IsEnabled = true;
                            targetDto.IsVisible = true;
                        }
                    }
                    else
                    {
                        // Any non-Erect type wipes the selection and hides the picker, so no ratio
                        // is carried over from an earlier Erect choice.
                        targetDto.SelectedItem = null;
                        targetDto.IsEnabled = false;
                        targetDto.IsVisible = false;

                        return targetDto;
                    }
                }
                else
                {
                    // With no requisition type yet, the picker takes the same cleared, hidden
                    // state as for a non-Erect type.
                    targetDto.SelectedItem = null;
                    targetDto.IsEnabled = false;
                    targetDto.IsVisible = false;
                    
                    return targetDto;
                }

                // Only the Erect paths reach this call. It runs after IsEnabled was set above, so
                // nothing later in this method overwrites what it changes.
                _requestService.DisableDueToBusinessLogic(
                    targetDto,
                    databaseField,
                    _requestFormControllerService.RequestModel);
                
                return targetDto;
            });
        }
    }
}
