/*
 * Carries one full sync payload: web config settings, the time of the sync, and one list per model
 * type, covering jobsites, scaffolds, LEMs, teams, cost codes, translations, articles, movements,
 * inspections, piecework, request forms, mods, requests and equipment. Every member is a settable
 * property with no initializer, so on a new instance the settings and every list are null and
 * SyncDateTime is DateTime.MinValue until a caller fills them.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.CommonNoninjectables.DTOs;

public class SyncDto
{
    /// <summary>
    /// This settings object and SyncDateTime are the only members that are not lists.
    /// </summary>
    public WebConfigSettingsDto WebConfigSettings { get; set; }
    public DateTime SyncDateTime { get; set; }
    /// <summary>
    /// Declared as a list despite its singular name, so it can carry more than one jobsite model.
    /// </summary>
    public List<JobsiteModel> Jobsite { get; set; }
    public List<ProjectModel> Projects { get; set; }
    public List<AreaModel> Areas { get; set; }
    public List<DisciplineModel> Disciplines { get; set; }
    public List<ScaffoldModel> Scaffolds { get; set; }
    /// <summary>
    /// Status logic travels apart from the ScaffoldStatuses list further down.
    /// </summary>
    public List<ScaffoldStatusLogicModel> ScaffoldStatusLogic { get; set; }
    /// <summary>
    /// LEMs, work packages and worker hours sit side by side, the same three collections that
    /// UploadLemDataDto sends for an upload.
    /// </summary>
    public List<LemModel> Lems { get; set; }
    public List<WorkPackageModel> WorkPackages { get; set; }
    public List<WorkerHoursModel> WorkerHours { get; set; }
    public List<TeamModel> Teams { get; set; }
    public List<PersonModel> Persons { get; set; }
    public List<TeamWorkerModel> TeamWorkers { get; set; }
    public List<ScaffoldStatusModel> ScaffoldStatuses { get; set; }
    public List<WorkTypeModel> WorkTypes { get; set; }
    /// <summary>
    /// Three separate cost-code lists, one for each numbered cost-code model type.
    /// </summary>
    public List<CostCode1Model> CostCodes1 { get; set; }
    public List<CostCode2Model> CostCodes2 { get; set; }
    public List<CostCode3Model> CostCodes3 { get; set; }
    public List<RequisitionModel> Requisitions { get; set; }
    public List<EstimationModel> Estimations { get; set; }
    public List<RequisitionByJobsiteModel> RequisitionByJobsite { get; set; }
    public List<CultureModel> Cultures { get; set; }
    /// <summary>
    /// Translation data comes as three lists: groups, keys and phrases.
    /// </summary>
    public List<TranslationGroupModel> TranslationGroups { get; set; }
    public List<TranslationKeyModel> TranslationKeys { get; set; }
    public List<TranslationPhraseModel> TranslationPhrases { get; set; }
    public List<YardModel> Yards { get; set; }
    public List<SupplierModel> Suppliers { get; set; }
    public List<DefaultMovementTypeModel> DefaultMovementTypes { get; set; }
    public List<ArticleModel> Articles { get; set; }
    public List<JobsiteUtilizedArticleModel> JobsiteUtilizedArticles { get; set; }
    public List<TakeOffModel> TakeOff { get; set; }
    public List<CountsheetGroupJobsiteUtilizedArticleModel> CountsheetGroupJobsiteUtilizedArticles { get; set; }
    public List<CountsheetGroupModel> CountsheetGroups { get; set; }
    public List<StandingMaterialModel> StandingMaterials { get; set; }
    /// <summary>
    /// Movement data is split into movements, their details and the articles of each movement, the
    /// same three parts that UploadMovementDataDto holds for one movement.
    /// </summary>
    public List<MovementModel> MovementList { get; set; }
    public List<MovementDetailsModel> MovementDetailList { get; set; }
    public List<ArticlesOfMovementModel> ArticlesOfMovementList { get; set; }
    /// <summary>
    /// Inspection tasks travel with both the jobsite criteria list and the per-task criteria list.
    /// </summary>
    public List<InspectionTaskModel> InspectionTaskList { get; set; }
    public List<InspectionCriteriaByJobsiteModel> InspectionCriteriaByJobsiteList { get; set; }
    public List<InspectionTaskCriteriaModel> InspectionTaskCriteriaList { get; set; }
    public List<DefaultsModel> DefaultsList { get; set; }
    /// <summary>
    /// Piecework uses six lists, running from accessories through to work packages and their
    /// details.
    /// </summary>
    public List<PieceworkAccessoryModel> PieceworkAccessoryList { get; set; }
    public List<PieceworkAccessoryJobsiteUtilizedArticleModel> PieceworkAccessoryJobsiteUtilizedArticleList { get; set; }
    public List<PieceworkCountsheetGroupModel> PieceworkCountsheetGroupList { get; set; }
    public List<PieceworkCountsheetGroupPieceworkAccessoryModel> PieceworkCountsheetGroupPieceworkAccessoryList { get; set; }
    public List<PieceworkWorkPackageModel> PieceworkWorkPackageList { get; set; }
    public List<PieceworkWorkPackageDetailsModel> PieceworkWorkPackageDetailsList { get; set; }
    /// <summary>
    /// Request form templates come next, followed by their groups, the jobsite criteria lists and
    /// the field dictionary.
    /// </summary>
    public List<RequestFormTemplateModel> RequestFormTemplateList { get; set; }
    public List<RequestFormTemplateGroupModel> RequestFormTemplateGroupList { get; set; }
    public List<RequestFormTemplateGroupJobsiteCriteriaModel> RequestFormTemplateGroupJobsiteCriteriaList { get; set; }
    public List<JobsiteSpecificRequestFormCriteriaModel> JobsiteSpecificRequestFormCriteriaList { get; set; }
    public List<RequestFormFieldDictionaryModel> RequestFormFieldDictionary { get; set; }
    /// <summary>
    /// Additional conditions come as a jobsite list plus separate link lists for requests and
    /// scaffolds.
    /// </summary>
    public List<JobsiteAdditionalConditionModel> JobsiteAdditionalConditionList { get; set; }
    public List<RequestJobsiteAdditionalConditionModel> RequestJobsiteAdditionalConditionList { get; set; }
    public List<ScaffoldAdditionalConditionModel> ScaffoldAdditionalConditionList { get; set; }
    /// <summary>
    /// The mod lists cover build-dismantle ratios, elevations, scaffold heights, mobilization
    /// distances, scaffold types and their load classes.
    /// </summary>
    public List<ModBuildDismantleRatioModel> ModBuildDismantleRatioList { get; set; }
    public List<ModElevationModel> ModElevationList { get; set; }
    public List<ModHeightScaffoldModel> ModHeightScaffoldList { get; set; }
    public List<ModMobilizationDistanceModel> ModMobilizationDistanceList { get; set; }
    public List<ModTypeOfScaffoldModel> ModTypeOfScaffoldList { get; set; }
    public List<ModTypeOfScaffoldAvailableLoadClassModel> ModTypeOfScaffoldAvailableLoadClassList { get; set; }
    /// <summary>
    /// Scaffold states, requests, equipment and timelines close the payload.
    /// </summary>
    public List<ScaffoldStateModel> ScaffoldStateList { get; set; }
    public List<RequestModel> RequestList { get; set; }
    public List<EquipmentModel> EquipmentList { get; set; }
    public List<ScaffoldEquipmentModel> ScaffoldEquipmentList { get; set; }
    public List<RequestEquipmentModel> RequestEquipmentList { get; set; }
    public List<ScaffoldTimelineModel> ScaffoldTimelineList { get; set; }
}
