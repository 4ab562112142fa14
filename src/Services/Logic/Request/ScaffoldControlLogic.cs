/*
 * Builds the scaffold drop-down through the logic helper's Update, using the project, area,
 * requisition type and requisition selections held in the request state service. Scaffolds are
 * limited to the selected area, or else to every area of the selected project. When a unique
 * requisition type is chosen without a requisition, scaffolds that already have a requisition of
 * that type are removed. The path's change source decides whether the current selection is
 * cleared. The requisition type decides whether a scaffold is mandatory, and then the request
 * service's business-logic disable check runs.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class ScaffoldControlLogic : IScaffoldControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IConstService _constService;
        private readonly IRequestService _requestService;

        public ScaffoldControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IAppDataContainer appDataContainer,
            IRequestFormModelToDtoHelper requestFormModelToDtoHelper,
            IRequestFormControllerService requestFormControllerService,
            IConstService constService,
            IRequestService requestService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _data = appDataContainer;
            _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
            _requestFormControllerService = requestFormControllerService;
            _constService = constService;
            _requestService = requestService;
        }

        public DropDownDto Update()
        {
            return _requestLogicHelper.Update<DropDownDto>(_requestStateService.ScaffoldDto, (DropDownDto targetDto) =>
            {
                var projectItemDto = _requestStateService.ProjectDto?.SelectedItem;
                var areaItemDto = _requestStateService.AreaDto?.SelectedItem;
                var requisitionTypeDto = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var requisitionDto = _requestStateService.RequisitionDto?.SelectedItem;

                List<ScaffoldModel> availableScaffoldModels;
                // Starts empty, so no area and no project, or a selection that matches no area
                // rows, leads to the unfiltered scaffold list below.
                List<string> areaIdList = new List<string>();

                if (areaItemDto != null)
                {
                    // The area id is kept only if it still exists in AreaModels, so this yields
                    // one id per matching row.
                    areaIdList = _data.AreaModels.Where(a => a.Id == areaItemDto.Id).Select(a => a.Id).ToList();
                }
                else if (projectItemDto != null)
                {
                    areaIdList = _data.AreaModels.Where(a => a.ProjectId == projectItemDto.Id).Select(a => a.Id).ToList();
                }

                if (areaIdList.Count > 0)
                {
                    availableScaffoldModels = _data.ScaffoldModels.Where(scaffold => areaIdList.Contains(scaffold.AreaId))
                        .Select(scaffold => new ScaffoldModel
                        {
                            Id = scaffold.Id,
                            Description = scaffold.Description,
                            Label = scaffold.Label,
                            IsDeleted = scaffold.IsDeleted
                            //DO NOT INCLUDE RELATION MODELS
                        }).ToList();
                }
                else
                {
                    // Here the stored models are used as they are, without the trimmed copies made
                    // in the filtered branch.
                    availableScaffoldModels = _data.ScaffoldModels;
                }

                // Check if the RequisitionType is unique -> Exclude scaffolds already used with it
                if (requisitionTypeDto != null && requisitionDto == null && RequisitionTypeIsUnique(requisitionTypeDto))
                {
                    // Example: with type T marked unique and requisitions of T on scaffolds S1 and
                    // S2, both S1 and S2 are removed; a set backs the per-scaffold lookups.
                    var excludedIds = _data.RequisitionModels.Where(r => r.RequisitionTypeId == requisitionTypeDto.Id)
                        .Select(r => r.ScaffoldId).Distinct();
                    HashSet<string> excludedIdsSet = new HashSet<string>(excludedIds);

                    availableScaffoldModels = availableScaffoldModels.Where(s => !excludedIdsSet.Contains(s.Id)).ToList();
                }

                targetDto.ItemSource = availableScaffoldModels.Select(x => _requestFormModelToDtoHelper.CreateDropDownItemDto(x)).ToList();

                // Only changes coming from the project or area controls touch the selection. A
                // project change clears it only when the project was cleared, an area change
                // always clears it, and any other source keeps it.
                switch (_requestFormControllerService.Path.GetChangeSource(RequestFormDatabaseField.ScaffoldControl))
                {
                    case RequestFormDatabaseField.ProjectControl:
                        if (projectItemDto == null)
                        {
                            targetDto.SelectedItem = null;
                        }
                        break;
                    case RequestFormDatabaseField.AreaControl:
                        targetDto.SelectedItem = null;
                        break;
                }

                // Scaffold Control state is dependent on Requisition Type Control
                if (requisitionTypeDto != null && requisitionTypeDto.Id != _constService.RequisitionType.Erect)
                {
                    targetDto.IsMandatory = true;
                }
                else
                {
                    targetDto.IsMandatory = false;
                }

                // Runs last, so it sees the final item list, selection and mandatory flag.
                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ScaffoldControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });
        }

        /// <summary>
        /// True when any jobsite row for the type marks it as unique; false when there are no rows.
        /// </summary>
        private bool RequisitionTypeIsUnique(DataPickerItemDto requisitionTypeDto)
        {
            return _data.RequisitionByJobsiteModels.Any(r => r.RequisitionTypeId == requisitionTypeDto.Id && r.IsUnique);
        }
    }
}
