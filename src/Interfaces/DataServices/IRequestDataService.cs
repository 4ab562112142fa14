/*
 * Request operations. Form templates, template groups, the field dictionary and jobsite criteria
 * are read as model lists. RequestModel records are listed for requestors or approvers, saved,
 * removed, uploaded and invalidated. The equipment and additional-condition lines of a request are
 * read by request id and updated from lists passed in from the view. InsertOrUpdate is the only
 * member that works on a synchronous SQLite connection the caller supplies.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.DataServices
{
    public interface IRequestDataService
    {
        Task<RequestFormTemplateModel> GetRequestFormTemplateModel(string id);
        Task<List<RequestFormTemplateModel>> GetRequestFormTemplateModelList(bool notDeletedAndActive);
        Task<List<RequestFormTemplateModel>> GetRequestFormInactiveTemplateModelList();
        /// <summary>
        /// Two overloads: a bool notDeleted flag returns groups in general, and a templateId
        /// returns the groups of one template.
        /// </summary>
        Task<List<RequestFormTemplateGroupModel>> GetFormTemplateGroupModelList(bool notDeleted);
        Task<List<RequestFormTemplateGroupModel>> GetFormTemplateGroupModelList(string templateId);
        Task<List<RequestFormFieldDictionaryModel>> GetRequestFormFieldDictionaryModelList();
        Task<List<JobsiteSpecificRequestFormCriteriaModel>> GetJobsiteSpecificRequestFormCriteriaModelList(bool notDeleted);
        Task<List<RequestFormTemplateGroupJobsiteCriteriaModel>> GetFormTemplateGroupJobsiteCriteriaModelList(bool notDeleted);
        /// <summary>
        /// Synchronous and parameterless, unlike the other list getters, which are all Task-based.
        /// </summary>
        List<RequisitionTypeModel> GetRequisitionTypeModelList();
        Task<int> Count();
        Task<List<RequestModel>> GetAll(bool filteredByDataRetentionDate = true);
        /// <summary>
        /// withCompleted has no default. The retention filter defaults to on, as in GetAll.
        /// </summary>
        Task<List<RequestModel>> GetRequestModelListForRequestor(bool withCompleted, bool filteredByDataRetentionDate = true);
        Task<List<RequestModel>> GetRequestModelListForApprover(bool withCompleted, bool filteredByDataRetentionDate = true);
        Task<RequestModel> GetRequest(string requestId);
        /// <summary>
        /// Takes a SaveRequestDto instead of a RequestModel, plus a flag saying whether the save
        /// comes with a status change.
        /// </summary>
        Task Save(SaveRequestDto saveRequestDto, bool isSavedWithStatusChange);
        Task<bool> Remove(string requestId, bool withPicturesAndSignatures = true);
        Task<List<RequestEquipmentModel>> GetAllRequestEquipmentModelList();
        Task<List<RequestJobsiteAdditionalConditionModel>> GetRequestJobsiteAdditionalConditionModelList(bool notDeleted);
        /// <summary>
        /// Takes a SQLiteConnection, the type ISQLiteDbTransation.Run passes to its operation, so
        /// it can be called from inside such an operation.
        /// </summary>
        void InsertOrUpdate(SQLite.SQLiteConnection connection, List<RequestModel> dataRequestList);
        Task<bool> IsAnyToUpload();
        Task<List<RequestModel>> GetAllToUpload();
        Task<List<RequestEquipmentModel>> GetRequestEquipmentModelList(string id);
        Task<List<RequestJobsiteAdditionalConditionModel>> GetJobsiteAdditionalConditionModelList(string id);
        /// <summary>
        /// Returns a RequestModel, so the caller gets a model back rather than only a completed
        /// task.
        /// </summary>
        Task<RequestModel> MarkAsNotOverwritten(RequestModel requestModel);
        /// <summary>
        /// Both update methods take a request id and the list from the view, one for equipment and
        /// one for additional conditions.
        /// </summary>
        Task UpdateRequestEquipment(string requestId, List<RequestEquipmentModel> requestEquipmentModelListFromView);
        Task UpdateRequestAdditionalCondition(string requestId, List<RequestJobsiteAdditionalConditionModel> requestAdditionalConditionModelListFromView);
        Task<List<RequestFormFieldDictionaryDto>> GetRequestFormFieldDictionaryModelsByGroupId(string templateGroupId);
        Task Invalidate(string requestId);
    }
}
