/*
 * Builds the requisition type picker by passing the stored picker DTO and a rebuild callback to
 * the logic helper's Update. The callback reads the selected scaffold and requisition from the
 * shared request state service and chooses a list of types. It then selects the only choice if
 * there is just one, and ends with the request service's business-logic disable check. Types come
 * from the current template. When a scaffold is picked but no requisition is, jobsite rules narrow
 * the list further, so unique types already used on that scaffold drop out.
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
    public class RequisitionTypeControlLogic : IRequisitionTypeControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IAppDataContainer _data;
        private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IConstService _const;

        public RequisitionTypeControlLogic(
            IRequestLogicHelper requestLogicHelper,
            IRequestStateService requestPageStateService, 
            IAppDataContainer data,
            IRequestFormModelToDtoHelper requestFormModelToDtoHelper,
            IRequestService requestService,
            IRequestFormControllerService requestFormControllerService,
            IConstService constService)
        {
            _requestLogicHelper = requestLogicHelper;
            _requestStateService = requestPageStateService;
            _data = data;
            _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
            _const = constService;
        }

        public DataPickerDto Update()
        {
            return _requestLogicHelper.Update<DataPickerDto>(_requestStateService.RequisitionTypeDto, (DataPickerDto targetDto) =>
            {
                // Both lookups are null-conditional, so a missing picker DTO counts the same as no
                // selection.
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
                var requisitionItemDto = _requestStateService.RequisitionDto?.SelectedItem;

                // The narrowed list applies only when a scaffold is chosen and no requisition is
                // selected yet; every other combination, including no scaffold, falls back to the
                // whole template list.
                if (scaffoldItemDto != null && requisitionItemDto == null)
                {
                    List<string> availableRequisitionTypeIds = GetAvailableRequisitionTypeIds(scaffoldItemDto.Id);

                    // Items follow the order of RequisitionTypeModels, and each one is passed on
                    // as a new model carrying only Id, Label and IsDeleted.
                    targetDto.ItemSource = _data.RequisitionTypeModels.Where(requisitionType => availableRequisitionTypeIds.Contains(requisitionType.Id)).Select(x =>
                        _requestFormModelToDtoHelper.CreateDataPickerItemDto(new RequisitionTypeModel()
                        {
                            Id = x.Id,
                            Label = x.Label,
                            IsDeleted = x.IsDeleted
                        })).ToList();
                }
                else
                {
                    targetDto.ItemSource = GetRequisitionTypesAvailableForTemplate().Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();
                }

                // With exactly one choice it is selected for the user; with zero or several
                // choices, any earlier SelectedItem is left as it was.
                if (targetDto.ItemSource.Count == 1)
                {
                    targetDto.SelectedItem = targetDto.ItemSource[0];
                }

                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.RequisitionTypeControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });
        }

        /// <summary>
        /// Returns type ids from jobsite rows that are in the template and are either not unique or
        /// not yet used by a requisition on this scaffold. Example: template types A and B, a
        /// scaffold that already has a requisition of type A, and rows A (unique) and B (not
        /// unique) give [B]. Ids can repeat when several rows share a type, but the caller only
        /// tests membership.
        /// </summary>
        private List<string> GetAvailableRequisitionTypeIds(string scaffoldId)
        {
            List<string> requisitionTypesAvailableForTemplateList = GetRequisitionTypesAvailableForTemplate().Select(x => x.Id).ToList();
            List<string> requisitionTypeUsedOnScaffoldList = _data.RequisitionModels.Where(r => r.ScaffoldId == scaffoldId)
                .Select(r => r.RequisitionTypeId)
                .Distinct().ToList();

            return _data.RequisitionByJobsiteModels.Where(r => 
                // Ensure RequisitionByJobsiteModels match the available template
                requisitionTypesAvailableForTemplateList.Contains(r.RequisitionTypeId) &&
                (!r.IsUnique || (r.IsUnique && !requisitionTypeUsedOnScaffoldList.Contains(r.RequisitionTypeId))))
                .Select(r => r.RequisitionTypeId).ToList();
        }

        private List<RequisitionTypeModel> GetRequisitionTypesAvailableForTemplate()
        {
            // A null or empty template id yields an empty list, which leaves the picker with no
            // items in either branch of Update.
            string templateId = _requestStateService.GetTemplateId();

            if (!string.IsNullOrEmpty(templateId))
            {
                return _requestService.GetRequisitionTypeListForTemplate(templateId).ToList();
            }

            return new List<RequisitionTypeModel>();
        }
    }
}
