/*
 * Declares the contract for the request form service. It builds form fields and dropdown or data
 * picker DTOs from a RequestFormDatabaseField value, and creates request, equipment and
 * additional-condition models from their ids. It checks read-only, workflow and picture-upload
 * rules and translates status names. Save and Validate report problems as a list of RequestError
 * values.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Services.Request;

public interface IRequestService
{
    RequestField GetRequestField(RequestFormDatabaseField requestFormDatabaseField);
    List<RequisitionTypeModel> GetRequisitionTypeListForTemplate(string templateId);
    Task<List<RequestModel>> GetRestrictedRequestList(bool withCompleted);
    RequestModel Create(string templateId);
    RequestEquipmentModel CreateEquipment(string equipmentId);
    RequestJobsiteAdditionalConditionModel CreateAdditionalCondition(string jobsiteAdditionalConditionId);
    void DisableDueToBusinessLogic(AbstractBaseDto dto, RequestFormDatabaseField fieldType, RequestModel requestModel);
    DropDownDto GetDropDownDto(DropDownDto baseDto, RequestFormDatabaseField formDatabaseField);
    DataPickerDto GetDataPickerDto(DataPickerDto dataPickerDto, RequestFormDatabaseField formDatabaseField);
    /// <summary>
    /// Unlike GetDataPickerDto, this also receives the RequestModel, so the returned DTO can depend
    /// on the request's current values.
    /// </summary>
    DataPickerDto GetInactiveDataPickerDto(DataPickerDto dataPickerDto, RequestFormDatabaseField formDatabaseField, RequestModel requestModel);
    
    /// <summary>
    ///     Retrieves status name from key value json files based on selected application culture 
    /// </summary>
    string GetStatusTranslation(string requestStatus);
    
    /// <summary>
    /// Gets status name for requisition requirement
    /// </summary>
    string GetRequisitionStatus(RequestModel requestModel);
    Task<RequestModel> MarkAsNotOverwritten(RequestModel requestModel);
    bool RequestIsReadOnly(RequestModel requestModel);
    Task<bool> CanRequestPictureBeUploaded(string requestId);
    /// <summary>
    /// Synchronous overload for a model that is already loaded, next to the async overload above
    /// that takes only a request id.
    /// </summary>
    bool CanRequestPictureBeUploaded(RequestModel requestModel);
    bool IsWorkflowEnabled(RequestFormDatabaseField field, RequestModel requestModel);
    /// <summary>
    /// The flag tells the implementer whether this save comes with a status change; failures are
    /// returned as RequestError entries in the task's list.
    /// </summary>
    Task<List<RequestError>> Save(SaveRequestDto saveRequestDto, bool isSavedWithStatusChange);
    DateTime CalculateMinimumRequestedDate(RequestModel requestModel);
    List<RequestError> Validate(RequestModel requestModel);
}
