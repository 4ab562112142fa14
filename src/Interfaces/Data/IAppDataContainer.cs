/*
 * Holds one jobsite's data in memory: a JobsiteModel, a DefaultsModel, one flag and many lists of
 * models, which consumers read through get-only properties. FillAsync is the only loading method
 * the interface offers. It takes every collection in one call, one argument for each property
 * except IsMobilePictureManagementOn. Several model types appear twice, as an active and an
 * inactive list, which matters when passing arguments by position.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data
{
	public interface IAppDataContainer
	{
		JobsiteModel Jobsite { get; }
		/// <summary>
		/// The only property with no matching FillAsync parameter, so its value does not come from
		/// a fill argument.
		/// </summary>
		bool IsMobilePictureManagementOn { get; }
		List<ScaffoldModel> ScaffoldModels { get; }
		List<ScaffoldStatusModel> ScaffoldStatusModels { get; }
		List<ScaffoldStatusLogicModel> ScaffoldStatusLogicModels { get; }
		List<RequisitionModel> RequisitionModels { get; }
		List<EstimationModel> EstimationModels { get; }
		List<RequisitionByJobsiteModel> RequisitionByJobsiteModels { get; }
		List<WorkTypeModel> WorkTypeModels { get; }
		List<AreaModel> AreaModels { get; }
		List<ProjectModel> ProjectModels { get; }
		List<CostCode1Model> CostCode1Models { get; }
		/// <summary>
		/// Inactive cost codes are kept apart from the active list, but both are
		/// List&lt;CostCode1Model&gt;, so swapping their FillAsync arguments still compiles; the
		/// same holds for levels 2 and 3.
		/// </summary>
		List<CostCode1Model> InactiveCostCode1Models { get; }
		List<CostCode2Model> CostCode2Models { get; }
		List<CostCode2Model> InactiveCostCode2Models { get; }
		List<CostCode3Model> CostCode3Models { get; }
		List<CostCode3Model> InactiveCostCode3Models { get; }
		List<TeamModel> TeamModels { get; }
		List<DefaultMovementTypeModel> DefaultMovementTypeModels { get; }
		List<YardModel> YardModels { get; }
		List<SupplierModel> SupplierModels { get; }
		List<ArticleModel> ArticleModels { get; }
		List<JobsiteUtilizedArticleModel> JobsiteUtilizedArticleModels { get; }
		List<LemModel> LemModels { get; }
		List<PersonModel> PersonModels { get; }
		List<DisciplineModel> DisciplineModels { get; }
		/// <summary>
		/// Same active and inactive split as the cost codes, so swapped arguments compile without
		/// any error.
		/// </summary>
		List<DisciplineModel> InactiveDisciplineModels { get; }
		List<PieceworkAccessoryModel> PieceworkAccessoryModels { get; }
		List<PieceworkAccessoryJobsiteUtilizedArticleModel> PieceworkAccessoryJobsiteUtilizedArticleModels { get; }
		List<PieceworkCountsheetGroupModel> PieceworkCountsheetGroupModels { get; }
		List<PieceworkCountsheetGroupPieceworkAccessoryModel> PieceworkCountsheetGroupPieceworkAccessoryModel { get; }
		List<RequestModel> RequestModels { get; }
		/// <summary>
		/// The only list with a setter, so callers can replace it without a full FillAsync call.
		/// </summary>
		List<RequisitionTypeModel> RequisitionTypeModels { get; set; }
		List<RequestFormFieldDictionaryModel> RequestFormFieldDictionaryModels { get; }
		List<RequestFormTemplateGroupJobsiteCriteriaModel> RequestFormTemplateGroupJobsiteCriteriaModels { get; }
		List<RequestFormTemplateGroupModel> RequestFormTemplateGroupModels { get; }
		List<RequestFormTemplateModel> RequestFormTemplateModels { get; }
		/// <summary>
		/// Shares the RequestFormTemplateModel type with the active template list, so their
		/// FillAsync arguments can also be swapped without a compile error.
		/// </summary>
		List<RequestFormTemplateModel> RequestFormInactiveTemplateModels { get; }
		List<JobsiteSpecificRequestFormCriteriaModel> JobsiteSpecificRequestFormCriteriaModels { get; }
		List<ModBuildDismantleRatioModel> BuildDismantleRatioModels { get; }
		List<ModTypeOfScaffoldModel> TypeOfScaffoldModels { get; }
		List<ModTypeOfScaffoldAvailableLoadClassModel> TypeOfScaffoldAvailableLoadClassModels { get; }
		/// <summary>
		/// A single DefaultsModel rather than a list, passed to FillAsync like the jobsite.
		/// </summary>
		DefaultsModel DefaultsModel { get; }
		List<EquipmentModel> EquipmentModels { get; }
		List<ScaffoldEquipmentModel> ScaffoldEquipmentModels { get; }
		List<RequestEquipmentModel> RequestEquipmentModels { get; }
		List<JobsiteAdditionalConditionModel> JobsiteAdditionalConditionModels { get; }
		List<RequestJobsiteAdditionalConditionModel> RequestJobsiteAdditionalConditionModels { get; }
		List<ScaffoldAdditionalConditionModel> ScaffoldAdditionalConditionModels { get; }
		List<ScaffoldStateModel> ScaffoldStateModels { get; }
		List<ScaffoldTimelineModel> ScaffoldTimelineModels { get; }

		/// <summary>
		/// Takes the whole data set in one call. Its parameters match the properties by name and
		/// type, but not by order: yards, suppliers, default movement types and teams come in a
		/// different sequence than the properties. Positional callers must follow this signature,
		/// and named arguments avoid silent swaps between same-typed lists.
		/// </summary>
		void FillAsync(
			JobsiteModel jobsite,
			List<ScaffoldModel> scaffoldModels,
			List<ScaffoldStatusModel> scaffoldStatusModels,
			List<ScaffoldStatusLogicModel> scaffoldStatusLogicModels,
			List<RequisitionModel> requisitionModels,
			List<EstimationModel> estimationModels,
			List<RequisitionByJobsiteModel> requisitionByJobsiteModels,
			List<WorkTypeModel> workTypeModels,
			List<AreaModel> areaModels,
			List<ProjectModel> projectModels,
			List<CostCode1Model> costCode1Models,
			List<CostCode1Model> inactiveCostCode1Models,
			List<CostCode2Model> costCode2Models,
			List<CostCode2Model> inactiveCostCode2Models,
			List<CostCode3Model> costCode3Models,
			List<CostCode3Model> inactiveCostCode3Models,
			List<YardModel> yardModels,
			List<SupplierModel> supplierModels,
			List<DefaultMovementTypeModel> defaultMovementTypeModels,
			List<TeamModel> teamModels,
			List<ArticleModel> articleModels,
			List<JobsiteUtilizedArticleModel> jobsiteUtilizedArticleModels,
			List<LemModel> lemModels,
			List<PersonModel> personModels,
			List<DisciplineModel> disciplineModels,
			List<DisciplineModel> inactiveDisciplineModels,
			List<PieceworkAccessoryModel> pieceworkAccessoryModels,
			List<PieceworkAccessoryJobsiteUtilizedArticleModel> pieceworkAccessoryJobsiteUtilizedArticleModels,
			List<PieceworkCountsheetGroupModel> pieceworkCountsheetGroupModels,
			List<PieceworkCountsheetGroupPieceworkAccessoryModel> pieceworkCountsheetGroupPieceworkAccessoryModel,
			List<RequestModel> requestModels,
			List<RequisitionTypeModel> requisitionTypeModels,
			List<RequestFormFieldDictionaryModel> requestFormFieldDictionaryModels,
			List<RequestFormTemplateGroupJobsiteCriteriaModel> requestFormTemplateGroupJobsiteCriteriaModels,
			List<RequestFormTemplateGroupModel> requestFormTemplateGroupModels,
			List<RequestFormTemplateModel> requestFormTemplateModels,
			List<RequestFormTemplateModel> requestFormInactiveTemplateModels,
			List<JobsiteSpecificRequestFormCriteriaModel> jobsiteSpecificRequestFormCriteriaModels,
			List<ModBuildDismantleRatioModel> buildDismantleRatioModels,
			List<ModTypeOfScaffoldModel> typeOfScaffoldModels,
			List<ModTypeOfScaffoldAvailableLoadClassModel> typeOfScaffoldAvailableLoadClassModels,
			DefaultsModel defaultsModel,
			List<EquipmentModel> equipmentModels,
			List<ScaffoldEquipmentModel> scaffoldEquipmentModels,
			List<RequestEquipmentModel> requestEquipmentModels,
			List<JobsiteAdditionalConditionModel> jobsiteAdditionalConditionModels,
			List<RequestJobsiteAdditionalConditionModel> requestJobsiteAdditionalConditionModels,
			List<ScaffoldAdditionalConditionModel> scaffoldAdditionalConditionModels,
			List<ScaffoldStateModel> scaffoldStateModels,
			List<ScaffoldTimelineModel> scaffoldTimelineModels
			);
	}
}
