/*
 * Stores and reads service requests for scaffolding work, together with their equipment lines,
 * jobsite additional conditions and form template lookups, through a set of repositories. Reads
 * often filter on IsDeleted and, for requests, on a Timestamp window taken from the data retention
 * helper. Save stamps the request, inserts or updates it, and then brings its child rows in line
 * with the lists from the view. Those child rows are marked IsDeleted rather than physically
 * removed unless they are local-only. Requests flagged IsEdited and IsValid form the upload set.
 * InsertOrUpdate applies rows from the server on a caller-supplied SQLite connection and reports
 * any local edits it overwrites.
 */
namespace ZalreTia.Services.DataServices;

#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using CommonNoninjectables.Classes;
using CommonNoninjectables.DTOs;
using CommonNoninjectables.Enums;
using CommonNoninjectables.Extensions;
using CommonNoninjectables.Models;
using Interfaces.Consts;
using Interfaces.Data;
using Interfaces.DataServices;
using Interfaces.Helpers;
using Interfaces.Managers;
using Interfaces.Services;
using Interfaces.Services.Request;
using SQLite;

#endregion

/// <summary>
/// Each public method brackets its work with a logger Start and End pair; early returns also call
/// End, so the pair stays balanced.
/// </summary>
public class RequestDataService : IRequestDataService
{
	#region member variables

	private readonly IRepositorySet _repositorySet;
	private readonly ILoggerManager _loggerManager;
	private readonly IUserManager _userManager;
	private readonly IAppSettingsHelper _appSettingsHelper;
	private readonly IQueryDb _queryDb;
	private readonly IConstService _constService;

	/// <summary>
	/// Collects per-row results of a synchronization; InsertOrUpdate adds a failed step here
	/// whenever a server row replaces a locally edited request.
	/// </summary>
	private readonly ISyncOperationInfoService _syncOperationInfoService;
	private readonly ITranslationService _translationService;

	private readonly IRequestSignatureStorageService _requestSignatureStorageService;
	private readonly IImageStorageService _imageStorageService;
	/// <summary>
	/// Supplies the start date that GetAll, the requestor and approver lists and the upload queries
	/// use to limit requests by their Timestamp column.
	/// </summary>
	private readonly IDataRetentionHelper _dataRetention;

	#endregion

	#region constructor

	public RequestDataService(IRepositorySet repositorySet, ILoggerManager loggerManager, IUserManager userManager,
		IAppSettingsHelper appSettingsHelper, IQueryDb queryDb,
		IRequestSignatureStorageService requestSignatureStorageService, IConstService constService,
		ISyncOperationInfoService syncOperationInfoService,
		ITranslationService translationService, IImageStorageService imageStorageService,
		IDataRetentionHelper dataRetention)
	{
		_repositorySet = repositorySet;
		_loggerManager = loggerManager;
		_userManager = userManager;
		_appSettingsHelper = appSettingsHelper;
		_queryDb = queryDb;
		_requestSignatureStorageService = requestSignatureStorageService;

		_constService = constService;
		_syncOperationInfoService = syncOperationInfoService;
		_translationService = translationService;
		_imageStorageService = imageStorageService;
		_dataRetention = dataRetention;
	}

	#endregion

	public async Task<RequestFormTemplateModel> GetRequestFormTemplateModel(string id)
	{
		_loggerManager.Start(nameof(GetRequestFormTemplateModel));
		
		var requestFormTemplateModel =
			await _repositorySet.RequestFormTemplateRepository.GetAsync(x => x.Id == id);
		
		_loggerManager.End("3498615");
		return requestFormTemplateModel;
	}

	/// <summary>
	/// When notDeletedAndActive is true, only templates that are both active and not deleted are
	/// returned; otherwise every stored template is returned, deleted or inactive included.
	/// </summary>
	public async Task<List<RequestFormTemplateModel>> GetRequestFormTemplateModelList(bool notDeletedAndActive)
	{
		_loggerManager.Start(nameof(GetRequestFormTemplateModelList));
		
		List<RequestFormTemplateModel> requestFormTemplateList;
		if (notDeletedAndActive)
		{
			requestFormTemplateList =
				await _repositorySet.RequestFormTemplateRepository.GetAllAsync(x => x.IsActive && !x.IsDeleted);
		}
		else
		{
			requestFormTemplateList = await _repositorySet.RequestFormTemplateRepository.GetAllAsync();
		}

		_loggerManager.End("8238255");
		return requestFormTemplateList;
	}

	/// <summary>
	/// Inactive templates are returned whatever their IsDeleted flag is.
	/// </summary>
	public async Task<List<RequestFormTemplateModel>> GetRequestFormInactiveTemplateModelList()
	{
		_loggerManager.Start(nameof(GetRequestFormInactiveTemplateModelList));
		
		var requestFormInactiveTemplateList =
			await _repositorySet.RequestFormTemplateRepository.GetAllAsync(x => !x.IsActive);
		
		_loggerManager.End("2337490");
		return requestFormInactiveTemplateList;
	}

	public async Task<List<RequestFormTemplateGroupModel>> GetFormTemplateGroupModelList(bool notDeleted)
	{
		_loggerManager.Start(nameof(GetFormTemplateGroupModelList));
		
		List<RequestFormTemplateGroupModel> requestFormTemplateGroupList;
		if (notDeleted)
		{
			requestFormTemplateGroupList =
				await _repositorySet.RequestFormTemplateGroupRepository.GetAllAsync(x => !x.IsDeleted);
		}
		else
		{
			requestFormTemplateGroupList = await _repositorySet.RequestFormTemplateGroupRepository.GetAllAsync();
		}
		
		_loggerManager.End("5506863");
		return requestFormTemplateGroupList;
	}

	/// <summary>
	/// Overload of the boolean version: returns only the non-deleted groups belonging to one
	/// template.
	/// </summary>
	public async Task<List<RequestFormTemplateGroupModel>> GetFormTemplateGroupModelList(string templateId)
	{
		_loggerManager.Start(nameof(GetFormTemplateGroupModelList));
		
		var requestFormTemplateGroupList =
			await _repositorySet.RequestFormTemplateGroupRepository.GetAllAsync(x =>
				x.RequestFormTemplateId == templateId && !x.IsDeleted);
		
		_loggerManager.End("4181426");
		return requestFormTemplateGroupList;
	}

	public async Task<List<RequestFormFieldDictionaryModel>> GetRequestFormFieldDictionaryModelList()
	{
		_loggerManager.Start(nameof(GetRequestFormFieldDictionaryModelList));
		
		var requestFormFieldDictionaryModelList =
			await _repositorySet.RequestFormFieldDictionaryRepository.GetAllAsync();
		
		_loggerManager.End("5056615");
		return requestFormFieldDictionaryModelList;
	}

	public async Task<List<JobsiteSpecificRequestFormCriteriaModel>> GetJobsiteSpecificRequestFormCriteriaModelList(
		bool notDeleted)
	{
		_loggerManager.Start(nameof(GetJobsiteSpecificRequestFormCriteriaModelList));
		
		List<JobsiteSpecificRequestFormCriteriaModel> jobsiteSpecificRequestFormCriteriaList;
		if (notDeleted)
		{
			jobsiteSpecificRequestFormCriteriaList =
				await _repositorySet.JobsiteSpecificRequestFormCriteriaRepository.GetAllAsync(x => !x.IsDeleted);
		}
		else
		{
			jobsiteSpecificRequestFormCriteriaList =
				await _repositorySet.JobsiteSpecificRequestFormCriteriaRepository.GetAllAsync();
		}
		
		_loggerManager.End("3712614");
		return jobsiteSpecificRequestFormCriteriaList;
	}

	public async Task<List<RequestFormTemplateGroupJobsiteCriteriaModel>> GetFormTemplateGroupJobsiteCriteriaModelList(
		bool notDeleted)
	{
		_loggerManager.Start(nameof(GetFormTemplateGroupJobsiteCriteriaModelList));
		
		List<RequestFormTemplateGroupJobsiteCriteriaModel> requestFormTemplateGroupJobsiteCriteriaList;
		if (notDeleted)
		{
			requestFormTemplateGroupJobsiteCriteriaList = await _repositorySet
				.RequestFormTemplateGroupJobsiteCriteriaRepository.GetAllAsync(x => !x.IsDeleted);
		}
		else
		{
			requestFormTemplateGroupJobsiteCriteriaList =
				await _repositorySet.RequestFormTemplateGroupJobsiteCriteriaRepository.GetAllAsync();
		}
		
		_loggerManager.End("1944179");
		return requestFormTemplateGroupJobsiteCriteriaList;
	}

	/// <summary>
	/// Builds a fixed list of five requisition types in memory on each call, with no database
	/// access; labels are literal text, while the ids come from the constant service.
	/// </summary>
	public List<RequisitionTypeModel> GetRequisitionTypeModelList()
	{
		_loggerManager.Start(nameof(GetRequisitionTypeModelList));
		
		var requisitionTypeModelList = new List<RequisitionTypeModel>()
		{
			new () {Label = "Erect", Id = _constService.RequisitionType.Erect},
			new () {Label = "Modification", Id = _constService.RequisitionType.Modification},
			new () {Label = "Dismantle", Id = _constService.RequisitionType.Dismantle},
			new () {Label = "AddOn", Id = _constService.RequisitionType.AddOn},
			new () {Label = "PartialDismantle", Id = _constService.RequisitionType.PartialDismantle}
		};
		
		_loggerManager.End("9804894");
		return requisitionTypeModelList;
	}

	/// <summary>
	/// Counts the same set as GetAllToUpload: requests edited and valid within the retention
	/// window, with deleted rows not excluded.
	/// </summary>
	public async Task<int> Count()
	{
		_loggerManager.Start(nameof(Count));
		
		var requestList = await GetAllToUpload();
		
		_loggerManager.End("2120860");
		return requestList.Count;
	}

	/// <summary>
	/// The retention date is fetched even when filteredByDataRetentionDate is false, in which case
	/// it goes unused.
	/// </summary>
	public async Task<List<RequestModel>> GetAll(bool filteredByDataRetentionDate = true)
	{
		_loggerManager.Start(nameof(GetAll));
		
		var startDate = await _dataRetention.GetDataRetentionDate();

		List<RequestModel> requestList;
		if (filteredByDataRetentionDate)
		{
			requestList =
				await _repositorySet.RequestRepository.GetAllAsyncFilteredByDataRetentionDate(startDate, "Timestamp", x => !x.IsDeleted);
		}
		else
		{
			requestList = await _repositorySet.RequestRepository.GetAllAsync(x => !x.IsDeleted);
		}
		
		_loggerManager.End("3460413");
		return requestList;
	}

	/// <summary>
	/// Requests of the current user only, matched on the user's PersonId.
	/// </summary>
	public async Task<List<RequestModel>> GetRequestModelListForRequestor(bool withCompleted, bool filteredByDataRetentionDate = true)
	{
		_loggerManager.Start(nameof(GetRequestModelListForRequestor));
		
		var startDate = await _dataRetention.GetDataRetentionDate();
		
		List<RequestModel> requestModelList;

		Expression<Func<RequestModel, bool>> filterFunc;

		// With completed requests, every non-deleted request of the user is included; without
		// them, only New, ForRework and ForApproval statuses remain.
		if (withCompleted)
		{
			filterFunc = x => x.RequestorId == _userManager.CurrentUser.PersonId && !x.IsDeleted;
		}
		else
		{
			filterFunc = x => x.RequestorId == _userManager.CurrentUser.PersonId &&
			                  (x.RequestStatusId == _constService.RequestStatus.New ||
			                   x.RequestStatusId == _constService.RequestStatus.ForRework ||
			                   x.RequestStatusId == _constService.RequestStatus.ForApproval) && !x.IsDeleted;
		}

		if (filteredByDataRetentionDate)
		{

			requestModelList =
				await _repositorySet.RequestRepository.GetAllAsyncFilteredByDataRetentionDate(startDate, "Timestamp", filterFunc);

		}
		else
		{
			requestModelList = await _repositorySet.RequestRepository.GetAllAsync(filterFunc);
		}
		
		_loggerManager.End("4477387");
		return requestModelList;
	}

	/// <summary>
	/// Unlike the requestor list, this one is not restricted to the current user.
	/// </summary>
	public async Task<List<RequestModel>> GetRequestModelListForApprover(bool withCompleted, bool filteredByDataRetentionDate = true)
	{
		_loggerManager.Start(nameof(GetRequestModelListForApprover));
		
		var startDate = await _dataRetention.GetDataRetentionDate();
		
		List<RequestModel> requestModelList;

		Expression<Func<RequestModel, bool>> filterFunc;

		// With completed requests, every non-deleted status except New is shown; without them, the
		// list keeps ForRework and ForApproval, plus Approved or Rejected requests only while
		// IsEdited is set, which Save sets.
		if (withCompleted)
		{
			filterFunc = x => x.RequestStatusId != _constService.RequestStatus.New && !x.IsDeleted;
		}
		else
		{
			filterFunc = x => (x.RequestStatusId == _constService.RequestStatus.ForRework ||
			                   x.RequestStatusId == _constService.RequestStatus.ForApproval ||
			                   (x.RequestStatusId == _constService.RequestStatus.Approved && x.IsEdited) ||
			                   (x.RequestStatusId == _constService.RequestStatus.Rejected && x.IsEdited)) && !x.IsDeleted;
		}
		
		if (filteredByDataRetentionDate)
		{

			requestModelList =
				await _repositorySet.RequestRepository.GetAllAsyncFilteredByDataRetentionDate(startDate, "Timestamp", filterFunc);

		}
		else
		{
			requestModelList = await _repositorySet.RequestRepository.GetAllAsync(filterFunc);
		}
		
		_loggerManager.End("1442060");
		return requestModelList;
	}

	public async Task<RequestModel> GetRequest(string id)
	{
		_loggerManager.Start(nameof(GetRequest));
		
		var row = await _repositorySet.RequestRepository.GetAsync(id);
		
		_loggerManager.End("3064983");
		return row;
	}

	/// <summary>
	/// Throws ArgumentException when either the DTO or its RequestModel is null; the two child
	/// lists are passed on as they are and must not be null, since the update methods call Except
	/// on them.
	/// </summary>
	public async Task Save(SaveRequestDto saveRequestDto, bool isSavedWithStatusChange)
	{
		_loggerManager.Start(nameof(Save));
		
		if (saveRequestDto?.RequestModel == null)
		{
			throw new ArgumentException("requestModel is null");
		}

		// These flags put the request into the upload set (IsEdited and IsValid), and the fresh
		// UTC Timestamp keeps it inside the retention window used by the upload queries.
		saveRequestDto.RequestModel.IsSavedWithStatusChange = isSavedWithStatusChange;
		saveRequestDto.RequestModel.IsEdited = true;
		saveRequestDto.RequestModel.IsValid = true;
		saveRequestDto.RequestModel.IsTemplateOrCriteriaChanged = false;
		saveRequestDto.RequestModel.Timestamp = DateTime.UtcNow.ToSqLiteDateFormat();

		// A request whose Id is not found in the repository is treated as new and gets a fresh Id
		// from CreateNewId, so any Id supplied by the caller for it is replaced.
		var exist = await _repositorySet.RequestRepository.ExistsAsync(saveRequestDto.RequestModel.Id);
		if (exist)
		{
			await _repositorySet.RequestRepository.UpdateAsync(saveRequestDto.RequestModel);

			// Children are synchronized only after the parent row is written, so on insert they
			// receive the newly created request Id.
			await UpdateRequestEquipment(saveRequestDto.RequestModel.Id, saveRequestDto.RequestEquipmentModelList);
			await UpdateRequestAdditionalCondition(saveRequestDto.RequestModel.Id, saveRequestDto.RequestJobsiteAdditionalConditionModelList);
		}
		else
		{
			saveRequestDto.RequestModel.Id = saveRequestDto.RequestModel.CreateNewId();

			await _repositorySet.RequestRepository.InsertAsync(saveRequestDto.RequestModel);
			await UpdateRequestEquipment(saveRequestDto.RequestModel.Id, saveRequestDto.RequestEquipmentModelList);
			await UpdateRequestAdditionalCondition(saveRequestDto.RequestModel.Id, saveRequestDto.RequestJobsiteAdditionalConditionModelList);
		}
		
		_loggerManager.End("8924008");
	}
	
	/// <summary>
	/// Hard-deletes the request and all its equipment and condition rows, soft-deleted ones
	/// included, since the child queries used here do not filter on IsDeleted.
	/// </summary>
	public async Task<bool> Remove(string requestId, bool withPicturesAndSignatures = true)
	{
		_loggerManager.Start(nameof(Remove));
		
		if(string.IsNullOrEmpty(requestId))
			throw new ArgumentException("request id is null or empty");
		
		// Every step runs even after one fails; the results are ANDed, so equipment true,
		// conditions false and request true gives false overall.
		var transactionSucces = true;
		
		var requestEquipmentSucces = await RemoveRequestEquipmentFor(requestId);
		transactionSucces &= requestEquipmentSucces;
		
		var requestAdditionalConditionsSuccess = await RemoveRequestAdditionalConditionsFor(requestId);
		transactionSucces &= requestAdditionalConditionsSuccess;

		var requestSuccess = await _repositorySet.RequestRepository.DeleteAsync(requestId);
		transactionSucces &= requestSuccess;

		//deleting pictures and signatures
		if (withPicturesAndSignatures)
		{
			_requestSignatureStorageService.RemoveAllSignatures(requestId);
			_imageStorageService.DeleteImages(ImageType.RequestFormImage, requestId);
		}
		
		_loggerManager.End("3526612");
		return transactionSucces;
	}

	public async Task<List<RequestEquipmentModel>> GetAllRequestEquipmentModelList()
	{
		_loggerManager.Start(nameof(GetAllRequestEquipmentModelList));

		var requestEquipmentModelList =
			await _repositorySet.RequestEquipmentRepository.GetAllAsync(x => !x.IsDeleted);
		
		_loggerManager.End("7753206");
		return requestEquipmentModelList;
	}
	
	public async Task<List<RequestJobsiteAdditionalConditionModel>> GetRequestJobsiteAdditionalConditionModelList(
		bool notDeleted)
	{
		_loggerManager.Start(nameof(GetRequestJobsiteAdditionalConditionModelList));
		
		List<RequestJobsiteAdditionalConditionModel> requestJobsiteAdditionalConditionList;
		if (notDeleted)
		{
			requestJobsiteAdditionalConditionList =
				await _repositorySet.RequestJobsiteAdditionalConditionRepository.GetAllAsync(x => !x.IsDeleted);
		}
		else
		{
			requestJobsiteAdditionalConditionList =
				await _repositorySet.RequestJobsiteAdditionalConditionRepository.GetAllAsync();
		}
		
		_loggerManager.End("2036299");
		return requestJobsiteAdditionalConditionList;
	}

	/// <summary>
	/// Same filter as GetAllToUpload, but it asks only whether any matching row exists instead of
	/// loading them.
	/// </summary>
	public async Task<bool> IsAnyToUpload()
	{
		_loggerManager.Start(nameof(IsAnyToUpload));
		
		var startDate = await _dataRetention.GetDataRetentionDate();


		var rowsToUploadCount =
			await _repositorySet.RequestRepository.AnyAsyncFilteredByDataRetentionDate(startDate, "Timestamp", x => x.IsEdited && x.IsValid);
		
		_loggerManager.End("4839385");
		return rowsToUploadCount;
	}

	public async Task<List<RequestModel>> GetAllToUpload()
	{
		_loggerManager.Start(nameof(GetAllToUpload));
		
		var startDate = await _dataRetention.GetDataRetentionDate();

		var rowsToUpload = await _repositorySet.RequestRepository.GetAllAsyncFilteredByDataRetentionDate(startDate, "Timestamp",x => x.IsEdited && x.IsValid);
		
		_loggerManager.End("0636788");
		return rowsToUpload;
	}

	/// <summary>
	/// Returns every equipment row of the request, including those marked IsDeleted.
	/// </summary>
	public async Task<List<RequestEquipmentModel>> GetRequestEquipmentModelList(string requestId)
	{
		_loggerManager.Start(nameof(GetRequestEquipmentModelList));
		
		var requestEquipmentList =
			await _repositorySet.RequestEquipmentRepository.GetAllAsync(x => x.RequestId == requestId);
		
		_loggerManager.End("4366848");
		return requestEquipmentList;
	}

	public async Task<List<RequestJobsiteAdditionalConditionModel>> GetJobsiteAdditionalConditionModelList(string requestId)
	{
		_loggerManager.Start(nameof(GetJobsiteAdditionalConditionModelList));
		
		var requestAdditionalConditionList =
			await _repositorySet.RequestJobsiteAdditionalConditionRepository.GetAllAsync(x => x.RequestId == requestId);
		
		_loggerManager.End("6692952");
		return requestAdditionalConditionList;
	}

	/// <summary>
	/// Runs synchronously on the connection given by the caller, so all reads and writes here go
	/// through that connection rather than through the repositories.
	/// </summary>
	public void InsertOrUpdate(SQLiteConnection connection, List<RequestModel> dataRequestList)
	{
		_loggerManager.Start(nameof(InsertOrUpdate));

		// A null list is a no-op; an empty list simply skips the loop.
		if (dataRequestList == null)
		{
			_loggerManager.End("0489780");
			return;
		}

		foreach (var rowToInsert in dataRequestList)
		{
			try
			{
				// An existing row is looked up by Id to decide between insert and update; the
				// incoming row then replaces it entirely.
				var existingRow = connection.Find<RequestModel>(c => c.Id == rowToInsert.Id);
				if (existingRow == null)
				{
					connection.Insert(rowToInsert);
				}
				else
				{
					// If the local copy had unsent edits, those edits are lost; a failed step is
					// recorded with the request label and a translated message, and the incoming
					// row is flagged IsOverwritten so the flag is stored with it.
					if (existingRow.IsEdited)
					{
						_syncOperationInfoService.AddItem(new OperationStepInfo()
						{
							Label = existingRow.Label,
							ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RequestFormHasBeenOverwritten"),
							Success = false
						});

						rowToInsert.IsOverwritten = true;
					}
					
					connection.Update(rowToInsert);
				}
			}
			catch (Exception e)
			{
				var rowModelJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(rowToInsert);
				_loggerManager.Warning("RequestDataService.InsertOrUpdate:" + rowModelJsonString, e.ToString());
				
				throw;
			}
		}
		
		_loggerManager.End("1527788");
	}

	/// <summary>
	/// Clears the overwrite flag set during synchronization and saves the request; the same
	/// instance is returned.
	/// </summary>
	public async Task<RequestModel> MarkAsNotOverwritten(RequestModel requestModel)
	{
		_loggerManager.Start(nameof(MarkAsNotOverwritten));
		
		requestModel.IsOverwritten = false;
		await _repositorySet.RequestRepository.UpdateAsync(requestModel);
		
		_loggerManager.End("1626502");
		return requestModel;
	}

	/// <summary>
	/// Compares the non-deleted rows already stored for the request with the list from the view,
	/// removing rows no longer chosen and inserting new ones; rows present in both are left
	/// untouched.
	/// </summary>
	public async Task UpdateRequestEquipment(string requestId, List<RequestEquipmentModel> requestEquipmentModelListFromView)
	{
		_loggerManager.Start(nameof(UpdateRequestEquipment));
		
		#region retrieve the existing equipment list from db

		var requestEquipmentModelListFromDb =
			await _repositorySet.RequestEquipmentRepository.GetAllAsync(x => x.RequestId == requestId && !x.IsDeleted);

		#endregion

		#region calculate in db only and in selected only items
		
		// Except uses the default equality comparer of RequestEquipmentModel, so how a stored row
		// is matched to a view item depends on that model's Equals; ToList fixes both differences
		// before any row is changed.
		var inDbItemsButNotInSelected = requestEquipmentModelListFromDb.Except(requestEquipmentModelListFromView).ToList();
		var inSelectedItemsButNotInDb = requestEquipmentModelListFromView.Except(requestEquipmentModelListFromDb).ToList();

		#endregion

		#region delete items that are in inDbItemsButNotInSelected

		foreach (var inDbItemButNotInSelected in inDbItemsButNotInSelected)
		{
			// Rows never uploaded (IsLocalOnly) are deleted outright; the others stay with
			// IsDeleted set.
			if (inDbItemButNotInSelected.IsLocalOnly)
			{
				await _repositorySet.RequestEquipmentRepository.DeleteAsync(inDbItemButNotInSelected.Id);
			}
			else
			{
				inDbItemButNotInSelected.IsDeleted = true;
				await _repositorySet.RequestEquipmentRepository.UpdateAsync(inDbItemButNotInSelected);	
			}
		}

		#endregion

		#region insert new items that are in inSelectedItemsButNotInDb

		foreach (var inSelectedItemButNotInDb in inSelectedItemsButNotInDb)
		{
			// Every added item gets a new Id and is tied to this request, whatever Id or RequestId
			// it carried from the view.
			inSelectedItemButNotInDb.Id = inSelectedItemButNotInDb.CreateNewId();
			inSelectedItemButNotInDb.RequestId = requestId;
			await _repositorySet.RequestEquipmentRepository.InsertAsync(inSelectedItemButNotInDb);
		}

		#endregion
		
		_loggerManager.End("4477629");
	}

	/// <summary>
	/// Same reconciliation as UpdateRequestEquipment, applied to jobsite additional conditions.
	/// </summary>
	public async Task UpdateRequestAdditionalCondition(string requestId, List<RequestJobsiteAdditionalConditionModel> requestAdditionalConditionModelListFromView)
	{
		_loggerManager.Start(nameof(UpdateRequestAdditionalCondition));
		
		#region retrieve the existing additional condition list from db

		var requestAdditionalConditionModelListFromDb =
			await _repositorySet.RequestJobsiteAdditionalConditionRepository.GetAllAsync(x =>
				x.RequestId == requestId && !x.IsDeleted);

		#endregion

		#region calculate in db only and in selected only items
		
		// Without ToList, each difference here is evaluated lazily when its foreach enumerates it.
		var inDbItemsButNotInSelected = requestAdditionalConditionModelListFromDb.Except(requestAdditionalConditionModelListFromView);
		var inSelectedItemsButNotInDb = requestAdditionalConditionModelListFromView.Except(requestAdditionalConditionModelListFromDb);

		#endregion

		#region delete items that are in inDbItemsButNotInSelected

		foreach (var inDbItemButNotInSelected in inDbItemsButNotInSelected)
		{
			if (inDbItemButNotInSelected.IsLocalOnly)
			{
				await _repositorySet.RequestJobsiteAdditionalConditionRepository.DeleteAsync(inDbItemButNotInSelected.Id);
			}
			else
			{
				inDbItemButNotInSelected.IsDeleted = true;
				await _repositorySet.RequestJobsiteAdditionalConditionRepository.UpdateAsync(inDbItemButNotInSelected);
			}
		}

		#endregion

		#region insert new items that are in inSelectedItemsButNotInDb

		foreach (var inSelectedItemButNotInDb in inSelectedItemsButNotInDb)
		{
			inSelectedItemButNotInDb.Id = inSelectedItemButNotInDb.CreateNewId();
			inSelectedItemButNotInDb.RequestId = requestId;
			await _repositorySet.RequestJobsiteAdditionalConditionRepository.InsertAsync(inSelectedItemButNotInDb);
		}

		#endregion
		
		_loggerManager.End("8306225");
	}

	public async Task<List<RequestFormFieldDictionaryDto>> GetRequestFormFieldDictionaryModelsByGroupId(
		string templateGroupId)
	{
		_loggerManager.Start(nameof(GetRequestFormFieldDictionaryModelsByGroupId));
		
		var requestFormFieldDictionaryModelList = await _queryDb.GetRequestFormFieldDictionaryModelsByGroupId(templateGroupId);
		
		_loggerManager.End("3107172");
		return requestFormFieldDictionaryModelList;
	}
	
	/// <summary>
	/// Setting IsValid to false takes the request out of IsAnyToUpload, GetAllToUpload and Count; a
	/// later Save sets it back to true.
	/// </summary>
	public async Task Invalidate(string requestId)
	{
		_loggerManager.Start(nameof(Invalidate));
		
		var request = await GetRequest(requestId);
		request.IsValid = false;
		
		await _repositorySet.RequestRepository.UpdateAsync(request);
		
		_loggerManager.End("9013357");
	}

	#region private methods

	/// <summary>
	/// Deletes each equipment row of the request one by one and returns true only if every delete
	/// reported success; no rows gives true.
	/// </summary>
	private async Task<bool> RemoveRequestEquipmentFor(string requestId)
	{
		_loggerManager.Start(nameof(RemoveRequestEquipmentFor));
		
		var transactionSuccess = true;

		var requestEquipmentModelList = await GetRequestEquipmentModelList(requestId);
		foreach (var requestEquipmentModel in requestEquipmentModelList)
		{
			var requestEquipmentSuccess =
				await _repositorySet.RequestEquipmentRepository.DeleteAsync(requestEquipmentModel);
			transactionSuccess &= requestEquipmentSuccess;
		}
		
		_loggerManager.End("6662088");
		return transactionSuccess;
	}

	/// <summary>
	/// Works like RemoveRequestEquipmentFor, for additional condition rows.
	/// </summary>
	private async Task<bool> RemoveRequestAdditionalConditionsFor(string requestId)
	{
		_loggerManager.Start(nameof(RemoveRequestAdditionalConditionsFor));
		
		var transactionSuccess = true;

		var requestAdditionalConditionModelList =
			await GetJobsiteAdditionalConditionModelList(requestId);
		foreach (var requestAdditionalConditionModel in requestAdditionalConditionModelList)
		{
			var requestEquipmentSuccess =
				await _repositorySet.RequestJobsiteAdditionalConditionRepository.DeleteAsync(requestAdditionalConditionModel);
			transactionSuccess &= requestEquipmentSuccess;
		}
		
		_loggerManager.End("0063347");
		return transactionSuccess;
	}
	#endregion


}
