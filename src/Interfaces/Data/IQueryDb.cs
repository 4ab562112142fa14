/*
 * Declares the database reads beyond the generic repositories: a generic Query<T> plus named
 * queries returning models or list-item DTOs for workers, teams, LEMs, work packages, requests and
 * materials. Every method returns a Task.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data
{
	public interface IQueryDb
	{
		/// <summary>
		/// T needs a public parameterless constructor, and the params array accepts any number of
		/// arguments, including none.
		/// </summary>
		Task<List<T>> Query<T>(params object[] parameters) where T : new();

		Task<List<WorkerListItemDto>> GetWorkerOutsideTeamQuery(string teamId, string pattern);

		/// <summary>
		/// Callers that omit notDeleted pass false.
		/// </summary>
		Task<List<TeamModel>> GetTeamsQuery(string personId, bool notDeleted = false);

		Task<List<LemModel>> GetLems(string personId, bool localOnly, DateTime? retentionDate = null);

		Task<List<PersonModel>> GetAllWorkersAssignToTeam(string lemId);

		Task<List<PersonModel>> GetInspectorList(string currentPersonId);

		Task<List<WorkPackageModel>> GetWorkPackages(string personId, bool localOnly);

		Task<List<WorkPackageListItemDto>> GetWorkPackageListItemDto(string lemId);

		/// <summary>
		/// Unlike GetLems, retentionDate is required here, while lemId defaults to null.
		/// </summary>
		Task<List<WorkerHoursModel>> GetWorkerHoursList(string personId, bool localOnly, DateTime retentionDate, string lemId = null);

		Task<List<TranslationDto>> GetTranslationDtoList(string culture);

		Task<List<PieceworkFromMovementListItemDto>> GetPieceworkAccessoryListFromMovement(string workpackageId);

		Task<List<RequestFormFieldDictionaryDto>> GetRequestFormFieldDictionaryModelsByGroupId(string groupId);

		Task<List<RequestHarmInfoDto>> GetRequestHarmInfoDto();

		/// <summary>
		/// Overload of the parameterless query above that takes a requestId.
		/// </summary>
		Task<List<RequestHarmInfoDto>> GetRequestHarmInfoDto(string requestId);

		Task<List<TakeOffListItemDto>> GetTakeOffListItemDto(string movementId);

		Task<List<PieceworkWorkPackageModel>> GetPieceworkWorkPackagesList(string lemId);

		/// <summary>
		/// Returns one int, and the Max counterpart below takes the same four arguments.
		/// </summary>
		Task<int> GetMinPossibleWorkPackagesCompletion(string workPackageId, string scaffoldId, string requisitionId, DateTime date);

		Task<int> GetMaxPossibleWorkPackagesCompletion(string workPackageId, string scaffoldId, string requisitionId, DateTime date);

		Task<List<StandingMaterialListItemDto>> GetStandingMaterialListItemDtoByMovementId(string movementId);

		Task<List<StandingMaterialListItemDto>> GetStandingMaterialListItemDtoByScaffoldId(string scaffoldId);
	}
}
