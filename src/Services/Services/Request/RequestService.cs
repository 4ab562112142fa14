/*
 * Decides what a request form allows and keeps its data consistent: whether a request is
 * read-only, whether pictures may be uploaded, which fields are enabled or mandatory, and whether
 * picker selections still match reference data. Reference data is read from in-memory collections
 * on the injected IAppDataContainer, and requests are loaded and persisted through
 * IRequestDataService. DisableDueToBusinessLogic is the entry point for field state; it applies
 * the requisition rule and then the workflow rule, and the workflow rule relies on
 * IsWorkflowEnabled, which combines the current user's roles with jobsite form criteria. Save
 * stamps the first-send date, validates through Validate and CalculateMinimumRequestedDate, and
 * only then persists. Most public methods bracket their work with logger Start and End calls, and
 * each End call carries its own code.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Services.Request
{
    public class RequestService : IRequestService
    {
        private readonly IRequestDataService _requestDataService;
        /// <summary>
        /// Holds the cached reference collections (templates, requisitions, pickers, criteria) that
        /// the lookups below query with LINQ; Single calls on it throw when an entry is missing or
        /// duplicated.
        /// </summary>
        private readonly IAppDataContainer _data;
        private readonly ILoggerManager _loggerManager;
        private readonly IConstService _const;
        private readonly IUserManager _userManager;
		protected readonly IOperationHelper _operation;
		private readonly ITranslationService _translationService;

		public RequestService(IRequestDataService requestDataService,
            IAppDataContainer appDataContainer,
            ILoggerManager loggerManager,
            IConstService constService,
            IUserManager userManager,
			IOperationHelper operation,
			ITranslationService translationService)
        {
            _requestDataService = requestDataService;
            _data = appDataContainer;
            _loggerManager = loggerManager;
            _const = constService;
            _userManager = userManager;
			_operation = operation;
			_translationService = translationService;
		}

		/// <summary>
		/// Persists only when the request is overwritten and still editable; otherwise the same
		/// instance is returned untouched, so callers can always use the return value.
		/// </summary>
		public async Task<RequestModel> MarkAsNotOverwritten(RequestModel requestModel)
        {
            _loggerManager.Start(nameof(MarkAsNotOverwritten));

            // A read-only request keeps its overwritten flag even when it is overwritten, because
            // CanRequestBeMarkAsNotOverwritten rejects it.
            if (CanRequestBeMarkAsNotOverwritten(requestModel))
			{
				requestModel = await _requestDataService.MarkAsNotOverwritten(requestModel);
			}

            _loggerManager.End("2483025", nameof(MarkAsNotOverwritten));
			return requestModel;
		}

        /// <summary>
        /// Approved, Rejected and RequisitionCreated lock the request; any other status, including
        /// New, ForRework and ForApproval, stays editable.
        /// </summary>
        public bool RequestIsReadOnly(RequestModel requestModel)
        {
            _loggerManager.Start(nameof(RequestIsReadOnly));

			var result = requestModel.RequestStatusId == _const.RequestStatus.Approved ||
			             requestModel.RequestStatusId == _const.RequestStatus.Rejected ||
			             requestModel.RequestStatusId == _const.RequestStatus.RequisitionCreated;

			_loggerManager.End("0420239", nameof(RequestIsReadOnly));
			return result;
		}

        /// <summary>
        /// Local-only requests never allow uploads. Otherwise uploads are blocked only when the
        /// request is both overwritten and read-only: an overwritten Approved request gives false,
        /// while a non-overwritten Approved request or an overwritten ForRework request gives true.
        /// </summary>
        public bool CanRequestPictureBeUploaded(RequestModel requestModel)
        {
            _loggerManager.Start(nameof(CanRequestPictureBeUploaded));

			var result = !requestModel.IsLocalOnly &&
			             (!requestModel.IsOverwritten || !RequestIsReadOnly(requestModel));

			_loggerManager.End("4338061", nameof(CanRequestPictureBeUploaded));
			return result;
		}

        /// <summary>
        /// Loads the request by id first, so an unknown id yields false instead of throwing in the
        /// model-based overload.
        /// </summary>
        public async Task<bool> CanRequestPictureBeUploaded(string requestId)
        {
            _loggerManager.Start(nameof(CanRequestPictureBeUploaded));

			var requestModel = await _requestDataService.GetRequest(requestId);

			if (requestModel == null)
			{
				_loggerManager.End("4839108", nameof(CanRequestPictureBeUploaded));
				return false;
			}

			var result = CanRequestPictureBeUploaded(requestModel);

			_loggerManager.End("8280240", nameof(CanRequestPictureBeUploaded));
			return result;
		}

        /// <summary>
        /// Criteria are matched on the enum's numeric value written as text, so a field whose enum
        /// value is 7 matches RequestFormFieldDictionaryId "7"; the first match wins if there are
        /// several.
        /// </summary>
        public RequestField GetRequestField(RequestFormDatabaseField requestFormDatabaseField)
        {
            _loggerManager.Start(nameof(GetRequestField));

            var requestField = _data
                .JobsiteSpecificRequestFormCriteriaModels
                .FirstOrDefault(x => x.RequestFormFieldDictionaryId == Convert.ToInt32(requestFormDatabaseField).ToString());

            // The property pattern is false for a null entry, so a field without jobsite criteria
            // is treated as optional, and its name comes from the enum member name.
            var result = new RequestField(requestFormDatabaseField.ToString(), requestField is { Mandatory: true});

            _loggerManager.End("3403428", nameof(GetRequestField));
            return result;
        }

        /// <summary>
        /// Returns an empty string unless the status is RequisitionCreated and the linked
        /// requisition is present in the container.
        /// </summary>
        public string GetRequisitionStatus(RequestModel requestModel)
        {
            _loggerManager.Start(nameof(GetRequisitionStatus));

            if (requestModel.RequestStatusId != _const.RequestStatus.RequisitionCreated)
            {
                _loggerManager.End("2354299", nameof(GetRequisitionStatus));
                return string.Empty;
            }

            var requisition = _data
                .RequisitionModels
                .SingleOrDefault(x => x.Id == requestModel.RequisitionId);

            if (requisition == null)
            {
                _loggerManager.End("0073936", nameof(GetRequisitionStatus));
                return string.Empty;
            } 
            
            // Single throws if the requisition's scaffold status is absent or listed twice, so the
            // status table must be complete for every cached requisition.
            var scaffoldStatusModel = _data
                .ScaffoldStatusModels
                .Single(x => x.Id == requisition.ScaffoldStatusId);

            // Completion and the status label are joined with no separator, so callers get one
            // combined string.
            var result = $"{requisition.Completion}{scaffoldStatusModel.Label}";

            _loggerManager.End("0622892", nameof(GetRequisitionStatus));
            return result;
        }

        /// <summary>
        /// Builds the requisition types a template is assigned to. An id found in neither the
        /// active nor the inactive templates gives an empty list, not an exception.
        /// </summary>
        public List<RequisitionTypeModel> GetRequisitionTypeListForTemplate(string templateId)
        {
            _loggerManager.Start(nameof(GetRequisitionTypeListForTemplate));

            var requisitionTypeModels = new List<RequisitionTypeModel>();
            var modRequisitionTypeModels = _data.RequisitionTypeModels;
            var requestFormTemplateModel = _data
                .RequestFormTemplateModels
                .SingleOrDefault(x => x.Id == templateId);

            // Do a second pass over the inactive templates if the previous is unsuccessful.
            if (requestFormTemplateModel == null)
            {
                requestFormTemplateModel = _data
                    .RequestFormInactiveTemplateModels
                    .SingleOrDefault(x => x.Id == templateId);

                if (requestFormTemplateModel == null)
                {
                    _loggerManager.End("3776876", nameof(GetRequisitionTypeListForTemplate));
                    return requisitionTypeModels;
                }
            }

            // Types are appended in a fixed order (AddOn, Dismantle, Erect, Modification,
            // PartialDismantle), whatever the order of RequisitionTypeModels; each Single throws
            // if that type is not cached exactly once.
            if (requestFormTemplateModel.AssignedToRequisitionTypeAddOn)
            {
                requisitionTypeModels.Add(modRequisitionTypeModels
                    .Single(r => r.Id == _const.RequisitionType.AddOn));
            }

            if (requestFormTemplateModel.AssignedToRequisitionTypeDismantle)
            {
                requisitionTypeModels.Add(modRequisitionTypeModels
                    .Single(r => r.Id == _const.RequisitionType.Dismantle));
            }

            if (requestFormTemplateModel.AssignedToRequisitionTypeErect)
            {
                requisitionTypeModels.Add(modRequisitionTypeModels
                    .Single(r => r.Id == _const.RequisitionType.Erect));
            }

            if (requestFormTemplateModel.AssignedToRequisitionTypeModification)
            {
                requisitionTypeModels.Add(modRequisitionTypeModels
                    .Single(r => r.Id == _const.RequisitionType.Modification));
            }

            if (requestFormTemplateModel.AssignedToRequisitionTypePartialDismantle)
            {
                requisitionTypeModels.Add(modRequisitionTypeModels
                    .Single(r => r.Id == _const.RequisitionType.PartialDismantle));
            }

            _loggerManager.End("9580375", nameof(GetRequisitionTypeListForTemplate));
            return requisitionTypeModels;
        }

        /// <summary>
        /// Merges the requests visible to each of the user's roles; a user with neither role gets
        /// an empty list. The same completed flag and a true second argument go to both
        /// data-service calls.
        /// </summary>
        public async Task<List<RequestModel>> GetRestrictedRequestList(bool withCompleted)
        {
            _loggerManager.Start(nameof(GetRestrictedRequestList));

			var requestModels = new List<RequestModel>();

            if (_userManager.HasRequestAccessAsApprover)
            {
				var approverModels = await _requestDataService.GetRequestModelListForApprover(withCompleted, true);
                requestModels.AddRange(approverModels);
			}

            if (_userManager.HasRequestAccessAsRequestor)
            {
				var requestorModels = await _requestDataService.GetRequestModelListForRequestor(withCompleted, true);
                foreach (var model in requestorModels)
                {
                    // Approver results are added first, and a requestor result is skipped when an
                    // entry with the same Id is already present, so a request visible to both
                    // roles appears once.
                    if (requestModels.All(x => x.Id != model.Id))
                    {
                        requestModels.Add(model);
                    }
                }
			}

			// Sort requests by numeric id in descending order.
			requestModels.Sort((x1, x2) =>
			{
				// Underscores are removed before parsing, so "12_345" compares as 12345; an id
				// with any other non-digit character makes Convert.ToInt64 throw and aborts the
				// whole list.
				var temp1 = Convert.ToInt64(x1.Id.Replace("_", string.Empty));
				var temp2 = Convert.ToInt64(x2.Id.Replace("_", string.Empty));
				// Comparing the second value to the first gives descending order, so 12345 sorts
				// before 9876.
				return temp2.CompareTo(temp1);
			});

			_loggerManager.End("0647285", nameof(GetRestrictedRequestList));
			return requestModels;
		}

        /// <summary>
        /// Only builds an in-memory model with status New and no pending workflow operation;
        /// nothing is saved until Save is called.
        /// </summary>
        public RequestModel Create(string templateId)
        {
            _loggerManager.Start(nameof(Create));

			var requestModel = new RequestModel
			{
				RequestFormTemplateId = templateId,
				RequestStatusId = _const.RequestStatus.New,
				WorkflowOperation = null
			};

			_loggerManager.End("0096391", nameof(Create));
			return requestModel;
		}

        public RequestEquipmentModel CreateEquipment(string equipmentId)
        {
            _loggerManager.Start(nameof(CreateEquipment));

			var requestEquipmentModel = new RequestEquipmentModel { EquipmentId = equipmentId };

			_loggerManager.End("2721546", nameof(CreateEquipment));
			return requestEquipmentModel;
		}

        public RequestJobsiteAdditionalConditionModel CreateAdditionalCondition(string jobsiteAdditionalConditionId)
        {
			_loggerManager.Start(nameof(CreateAdditionalCondition));

			var requestJobsiteAdditionalConditionModel = new RequestJobsiteAdditionalConditionModel { JobsiteAdditionalConditionId = jobsiteAdditionalConditionId };

			_loggerManager.End("6961011", nameof(CreateAdditionalCondition));
			return requestJobsiteAdditionalConditionModel;
		}

        /// <summary>
        /// Both rules only ever switch flags off, so a field disabled by one is never re-enabled by
        /// the other. requestModel must be non-null here, because the requisition rule reads it
        /// directly.
        /// </summary>
        public void DisableDueToBusinessLogic(AbstractBaseDto dto, RequestFormDatabaseField field, RequestModel requestModel)
        {
			_loggerManager.Start(nameof(DisableDueToBusinessLogic));

            DisableDueToRequisitionLogic(dto, field, requestModel);
            DisableDueToWorkflowLogic(dto, field, requestModel);

			_loggerManager.End("8674949", nameof(DisableDueToBusinessLogic));
		}

        /// <summary>
        /// A drop-down with no selection is returned as is. Only ScaffoldControl is checked: a
        /// selected scaffold missing from ScaffoldModels is replaced by an empty DTO, which drops
        /// both the selection and any other state the DTO carried.
        /// </summary>
        public DropDownDto GetDropDownDto(DropDownDto dropDownDto, RequestFormDatabaseField formDatabaseField)
        {
            _loggerManager.Start(nameof(GetDropDownDto));

            if (dropDownDto.SelectedItem == null)
            {
                _loggerManager.End("0615539", nameof(GetDropDownDto));
                return dropDownDto;
            }

            DropDownDto result;

            switch (formDatabaseField)
            {
                case RequestFormDatabaseField.ScaffoldControl:
                    // The ScaffoldControl has been added to jobsite specific form criteria.
                    // We need to check whether the scaffold is active or not to enable/disable
                    // This picker.
                    var isScaffoldActive = _data
                        .ScaffoldModels
                        .SingleOrDefault(x => x.Id == dropDownDto.SelectedItem.Id) != null;

                    // Returning a fresh DropDownDto instead of clearing SelectedItem means the
                    // caller must use the returned instance.
                    result = isScaffoldActive ? dropDownDto : new DropDownDto();
                    break;

                default:
                    result = dropDownDto;
                    break;
            }

            _loggerManager.End("9763307", nameof(GetDropDownDto));
            return result;
        }

        /// <summary>
        /// For each listed field, the selection is kept only if its id exists in the matching
        /// active collection; otherwise a new empty DTO is returned. Fields not listed pass through
        /// unchanged, and SingleOrDefault throws if an id appears twice in a collection.
        /// </summary>
        public DataPickerDto GetDataPickerDto(DataPickerDto dataPickerDto, RequestFormDatabaseField formDatabaseField)
        {
            _loggerManager.Start(nameof(GetDataPickerDto));

            if (dataPickerDto.SelectedItem == null)
            {
                _loggerManager.End("1074116", nameof(GetDataPickerDto));
                return dataPickerDto;
            }

            DataPickerDto result;

            switch (formDatabaseField)
            {
                case RequestFormDatabaseField.RequestorControl:
                    result = _data.PersonModels.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

                case RequestFormDatabaseField.ProjectControl:
                    result = _data.ProjectModels.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

                case RequestFormDatabaseField.AreaControl:
                    result = _data.AreaModels.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

                case RequestFormDatabaseField.CostCode1Control:
                    result = _data.CostCode1Models.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

                case RequestFormDatabaseField.CostCode2Control:
                    result = _data.CostCode2Models.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

                case RequestFormDatabaseField.CostCode3Control:
                    result = _data.CostCode3Models.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

                case RequestFormDatabaseField.RequisitionTypeControl:
                    result = _data.RequisitionTypeModels.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

                case RequestFormDatabaseField.DisciplineControl:
                    result = _data.DisciplineModels.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

                case RequestFormDatabaseField.TypeOfScaffoldControl:
                    result = _data.TypeOfScaffoldModels.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

                case RequestFormDatabaseField.BuildDismantleRatioControl:
                    result = _data.BuildDismantleRatioModels.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                        ? dataPickerDto
                        : new DataPickerDto();
                    break;

				default:
                    result = dataPickerDto;
                    break;
            }

            _loggerManager.End("9686857", nameof(GetDataPickerDto));
            return result;
        }

        /// <summary>
        /// Like GetDataPickerDto, but it keeps a retired value when it is the value already stored
        /// on the request. For example, a CostCode1 selection "A" missing from the active list
        /// survives only if the request has a RequisitionId, its CostCode1Id is "A", and "A" is in
        /// InactiveCostCode1Models.
        /// </summary>
        public DataPickerDto GetInactiveDataPickerDto(DataPickerDto dataPickerDto, RequestFormDatabaseField formDatabaseField, RequestModel requestModel)
        {
            _loggerManager.Start(nameof(GetInactiveDataPickerDto));

            if (dataPickerDto.SelectedItem == null)
            {
                _loggerManager.End("5939610", nameof(GetInactiveDataPickerDto));
                return dataPickerDto;
            }

            DataPickerDto result;

            switch (formDatabaseField)
            {
                case RequestFormDatabaseField.CostCode1Control:
                    if (_data.CostCode1Models.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null)
                    {
                        result = dataPickerDto;
                    }
                    else if (requestModel.RequisitionId != null &&
                                dataPickerDto.SelectedItem.Id == requestModel.CostCode1Id)
                    {
                        result = _data.InactiveCostCode1Models.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                            ? dataPickerDto
                            : new DataPickerDto();
                    }
                    else
                    {
                        result = new DataPickerDto();
                    }

                    break;

                case RequestFormDatabaseField.CostCode2Control:
                    if (_data.CostCode2Models.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null)
                    {
                        result = dataPickerDto;
                    }
                    else if (requestModel.RequisitionId != null &&
                                dataPickerDto.SelectedItem.Id == requestModel.CostCode2Id)
                    {
                        result = _data.InactiveCostCode2Models.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                            ? dataPickerDto
                            : new DataPickerDto();
                    }
                    else
                    {
                        result = new DataPickerDto();
                    }

                    break;

                case RequestFormDatabaseField.CostCode3Control:
                    if (_data.CostCode3Models.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null)
                    {
                        result = dataPickerDto;
                    }
                    else if (requestModel.RequisitionId != null &&
                                dataPickerDto.SelectedItem.Id == requestModel.CostCode3Id)
                    {
                        result = _data.InactiveCostCode3Models.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                            ? dataPickerDto
                            : new DataPickerDto();
                    }
                    else
                    {
                        result = new DataPickerDto();
                    }

                    break;

                case RequestFormDatabaseField.DisciplineControl:
                    if (_data.DisciplineModels.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null)
                    {
                        result = dataPickerDto;
                    }
                    else if (requestModel.DisciplineId != null &&
                                dataPickerDto.SelectedItem.Id == requestModel.DisciplineId)
                    {
                        result = _data.InactiveDisciplineModels.SingleOrDefault(x => x.Id == dataPickerDto.SelectedItem.Id) != null
                            ? dataPickerDto
                            : new DataPickerDto();
                    }
                    else
                    {
                        result = new DataPickerDto();
                    }

                    break;

                // Other fields are not checked against inactive data here and pass through
                // unchanged.
                default:
                    result = dataPickerDto;
                    break;
            }

            _loggerManager.End("4607976", nameof(GetInactiveDataPickerDto));
            return result;
        }

        /// <summary>
        /// Returns the translated label for the given request status.
        /// </summary>
        public string GetStatusTranslation(string requestStatus)
        {
            if (requestStatus == _const.RequestStatus.New)
            {
                return _translationService.GetText("group:Mobile_Main;key:RequestListPage_New");
            }

            if (requestStatus == _const.RequestStatus.ForRework)
            {
                return _translationService.GetText("group:Mobile_Main;key:RequestListPage_ForRework");
            }

            if (requestStatus == _const.RequestStatus.ForApproval)
            {
                return _translationService.GetText("group:Mobile_Main;key:RequestListPage_ForApproval");
            }

            if (requestStatus == _const.RequestStatus.Rejected)
            {
                return _translationService.GetText("group:Mobile_Main;key:RequestListPage_Rejected");
            }

            if (requestStatus == _const.RequestStatus.Approved)
            {
                return _translationService.GetText("group:Mobile_Main;key:RequestListPage_Approved");
            }

            if (requestStatus == _const.RequestStatus.RequisitionCreated)
            {
                return _translationService.GetText("group:Mobile_Main;key:RequestListPage_RequisitionCreated");
            }

            // Any status other than the six handled above, null included, throws instead of
            // returning a fallback label.
            throw new ArgumentOutOfRangeException(nameof(requestStatus), requestStatus, null);
        }

        /// <summary>
        /// Decides field editability by priority. A deleted template disables everything. A
        /// requestor-only user can edit only in New or ForRework, and an approver-only user only in
        /// ForApproval. Users with both roles or neither fall through to the jobsite criteria.
        /// There, a field with no criteria entry stays enabled, New and ForRework use Workflow1,
        /// ForApproval uses WorkFlow2, and any other status is disabled.
        /// </summary>
        public bool IsWorkflowEnabled(RequestFormDatabaseField field, RequestModel requestModel)
        {
            var result = true;

            var isRequestor = _userManager.HasRequestAccessAsRequestor;
            var isApprover = _userManager.HasRequestAccessAsApprover;

            // The null-conditional lets a null model through. A requestor-only user then gets
            // false, because a null status matches neither New nor ForRework.
            var requestStatusId = requestModel?.RequestStatusId;

            if (requestModel?.IsTemplateDeleted == true)
            {
                // A request model that has a deleted template, should be read only.
                result = false;
            }
            else if (isRequestor && !isApprover && requestStatusId != _const.RequestStatus.New && requestStatusId != _const.RequestStatus.ForRework)
            {
                result = false;
            }
            else if (isApprover && !isRequestor && requestStatusId != _const.RequestStatus.ForApproval)
            {
                result = false;
            }
            else
            {
                var workflowField = _data
                    .JobsiteSpecificRequestFormCriteriaModels
                    .FirstOrDefault(x => x.RequestFormFieldDictionaryId == Convert.ToInt32(field).ToString());

                // Without a criteria entry, result keeps its initial true, so fields with no
                // jobsite configuration are editable whatever the status.
                if (workflowField != null)
                {
                    if (requestStatusId == _const.RequestStatus.New || requestStatusId == _const.RequestStatus.ForRework)
                    {
                        result = workflowField.Workflow1;
                    }
                    else if (requestStatusId == _const.RequestStatus.ForApproval)
                    {
                        result = workflowField.WorkFlow2;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Throws when the DTO or its model is null. It returns null on success and a non-empty
        /// error list on validation failure, so a null result means the request was saved.
        /// </summary>
        public async Task<List<RequestError>> Save(SaveRequestDto saveRequestDto, bool isSavedWithStatusChange)
        {
            _loggerManager.Start(nameof(Save));

            if (saveRequestDto?.RequestModel == null)
            {
                throw new ArgumentException("requestModel is null");
            }

            // The stamp happens at most once: only when no first-send date exists yet, the status
            // is ForApproval, and the pending operation is Send.
            if (string.IsNullOrEmpty(saveRequestDto.RequestModel.FirstStatusChangeFromNewToForApprovalDate)
                && saveRequestDto.RequestModel.RequestStatusId == _const.RequestStatus.ForApproval
                && saveRequestDto.RequestModel.WorkflowOperation == _const.RequestWorkflowOperation.Send)
            {
                // Do not resolve the requested date here.
                // Only modify the [FirstStatusChangeFromNewToForApprovalDate].
                saveRequestDto.RequestModel.FirstStatusChangeFromNewToForApprovalDate = DateTime.Today.ToSqLiteDateFormat();
            }

            // Validation runs after the stamp, so for a first send the minimum requested date
            // becomes the stamped day, which is today.
            var errors = Validate(saveRequestDto.RequestModel);
            if (errors.Count > 0)
            {
                // On failure the stored request is invalidated through the data service and
                // nothing is saved; this path returns without the closing logger call.
                await _requestDataService.Invalidate(saveRequestDto.RequestModel.Id);
                return errors;
            }

            await _requestDataService.Save(saveRequestDto, isSavedWithStatusChange);

            _loggerManager.End("3586699", nameof(Save));
            return null;
        }

        /// <summary>
        /// Checks one rule: a non-empty requested date must not fall before the computed minimum.
        /// An empty date passes, the result is never null, and DateTime.Parse throws on text it
        /// cannot read.
        /// </summary>
        public List<RequestError> Validate(RequestModel requestModel)
        {
            var requestErrors = new List<RequestError>();

            if (!string.IsNullOrEmpty(requestModel.RequestedDate))
            {
                var requestedDate = DateTime.Parse(requestModel.RequestedDate);

                var minimumRequestedDate = CalculateMinimumRequestedDate(requestModel);

                if (requestedDate < minimumRequestedDate)
				{
                    requestErrors.Add(RequestError.RequestedDateIsBeforeMinimumDate);
				}
            }

            return requestErrors;
		}

        /// <summary>
        /// New requests use today as the minimum. Other statuses use the first-send date when it
        /// parses, so a request first sent three days ago accepts any requested date from that day
        /// on. A missing or unparsable first-send date falls back to today.
        /// </summary>
        public DateTime CalculateMinimumRequestedDate(RequestModel requestModel)
        {
			_loggerManager.Start(nameof(CalculateMinimumRequestedDate));

            var minimumRequestedDate = DateTime.Today;

			if (requestModel.RequestStatusId != _const.RequestStatus.New && DateTime.TryParse(requestModel.FirstStatusChangeFromNewToForApprovalDate, out var tempDate))
			{
				minimumRequestedDate = tempDate;
			}

			_loggerManager.End("2688989", nameof(CalculateMinimumRequestedDate));
            return minimumRequestedDate;
		}

		/// <summary>
		/// Disabling also clears IsMandatory, so a locked field never blocks saving as required. A
		/// broken request locks every field, whatever the workflow result.
		/// </summary>
		private void DisableDueToWorkflowLogic(AbstractBaseDto dto, RequestFormDatabaseField field, RequestModel requestModel)
        {
            if (IsWorkflowEnabled(field, requestModel) == false)
            {
                dto.IsEnabled = false;
                dto.IsMandatory = false;
            }

            if (requestModel != null && requestModel.IsBroken)
            {
                dto.IsEnabled = false;
                dto.IsMandatory = false;
            }
        }

        /// <summary>
        /// Once a request is linked to a requisition and awaiting approval, every field except the
        /// approver comment is disabled; IsMandatory is left as it was.
        /// </summary>
        private void DisableDueToRequisitionLogic(AbstractBaseDto dto, RequestFormDatabaseField field, RequestModel requestModel)
        {
            if (requestModel.RequisitionId != null &&
                requestModel.RequestStatusId == _const.RequestStatus.ForApproval &&
                field != RequestFormDatabaseField.CommentApproverControl)
            {
                dto.IsEnabled = false;
            }
        }

		/// <summary>
		/// Pairs with MarkAsNotOverwritten: only an overwritten request that is not yet read-only
		/// may have its overwritten flag cleared.
		/// </summary>
		private bool CanRequestBeMarkAsNotOverwritten(RequestModel requestModel)
		{
			return requestModel.IsOverwritten && !RequestIsReadOnly(requestModel);
		}
	}
}
