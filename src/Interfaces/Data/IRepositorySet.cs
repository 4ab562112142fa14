/*
 * Gathers one repository per model type behind a single interface, so a caller reaches any table
 * through one object instead of injecting dozens. Most entries use the generic IRepository<T>.
 * Seven use dedicated interfaces: user, LEM, work package, movement details, request, request
 * equipment and request jobsite additional condition. Of these, the user, work package and request
 * interfaces shown in this document extend IRepository<T> with extra queries. Every property is
 * getter-only, so callers can read the repositories but cannot replace them through this
 * interface.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data
{
    public interface IRepositorySet
    {
        /// <summary>
        /// Typed as IUserRepository rather than IRepository&lt;UserModel&gt;, which adds the
        /// parameterless GetAsync and Get lookups to the generic members.
        /// </summary>
        IUserRepository UserRepository { get; }
        IRepository<AreaModel> AreaRepository { get; }
        /// <summary>
        /// The three cost code levels each have their own model type and repository.
        /// </summary>
        IRepository<CostCode1Model> CostCode1Repository { get; }
        IRepository<CostCode2Model> CostCode2Repository { get; }
        IRepository<CostCode3Model> CostCode3Repository { get; }
        IRepository<JobsiteModel> JobsiteRepository { get; }
        ILemRepository LemRepository { get; }
        IRepository<ProjectModel> ProjectRepository { get; }
        IRepository<RequisitionModel> RequisitionRepository { get; }
        IRepository<EstimationModel> EstimationRepository { get; }
        IRepository<RequisitionByJobsiteModel> RequisitionByJobsiteRepository { get; }
        IRepository<ScaffoldModel> ScaffoldRepository { get; }
        IRepository<ScaffoldStatusLogicModel> ScaffoldStatusLogicRepository { get; }
        IRepository<ScaffoldStatusModel> ScaffoldStatusRepository { get; }
        IRepository<TeamModel> TeamRepository { get; }
        IRepository<TeamWorkerModel> TeamWorkerRepository { get; }
        IRepository<WorkerHoursModel> WorkerHoursRepository { get; }
        IRepository<PersonModel> PersonRepository { get; }
        /// <summary>
        /// Typed as IWorkPackageRepository, which adds GetWorkPackages keyed by a LEM id.
        /// </summary>
        IWorkPackageRepository WorkPackageRepository { get; }
        IRepository<WorkTypeModel> WorkTypeRepository { get; }
        IRepository<CultureModel> CultureRepository { get; }
        IRepository<YardModel> YardRepository { get; }
        IRepository<SupplierModel> SupplierRepository { get; }
        /// <summary>
        /// Movement storage is spread over this repository, MovementDetailsRepository and
        /// ArticlesOfMovementRepository. IMovementDataService returns both MovementModel and
        /// MovementDetailsModel.
        /// </summary>
        IRepository<MovementModel> MovementsRepository { get; }
        IRepository<DefaultMovementTypeModel> DefaultMovementTypeRepository { get; }
        IRepository<ArticleModel> ArticleRepository { get; }
        IRepository<JobsiteUtilizedArticleModel> JobsiteUtilizedArticleRepository { get; }
        IMovementDetailsRepository MovementDetailsRepository { get; }
        IRepository<ArticlesOfMovementModel> ArticlesOfMovementRepository { get; }
        /// <summary>
        /// Countsheet groups sit next to a second model type whose name pairs them with jobsite
        /// utilized articles.
        /// </summary>
        IRepository<CountsheetGroupModel> CountsheetGroupRepository { get; }
        IRepository<CountsheetGroupJobsiteUtilizedArticleModel> CountsheetGroupJobsiteUtilizedArticleRepository { get; }
        IRepository<TakeOffModel> TakeOffRepository { get; }
        IRepository<StandingMaterialModel> StandingMaterialRepository { get; }
        IRepository<InspectionTaskCriteriaModel> InspectionTaskCriteriaRepository { get; }
        IRepository<InspectionCriteriaByJobsiteModel> InspectionCriteriaByJobsiteRepository { get; }
        IRepository<InspectionTaskModel> InspectionTaskRepository { get; }
        IRepository<DefaultsModel> DefaultsRepository { get; }
        IRepository<DisciplineModel> DisciplineRepository { get; }
        /// <summary>
        /// These six piecework repositories hold the model types that IPieceworkDataService
        /// returns: accessories, their article links, countsheet groups, group-accessory links,
        /// work package headers and detail lines.
        /// </summary>
        IRepository<PieceworkAccessoryModel> PieceworkAccessoryRepository { get; }
        IRepository<PieceworkAccessoryJobsiteUtilizedArticleModel> PieceworkAccessoryJobsiteUtilizedArticleRepository { get; }
        IRepository<PieceworkCountsheetGroupModel> PieceworkCountsheetGroupRepository { get; }
        IRepository<PieceworkCountsheetGroupPieceworkAccessoryModel> PieceworkCountsheetGroupPieceworkAccessoryRepository { get; }
        IRepository<PieceworkWorkPackageModel> PieceworkWorkPackageRepository { get; }
        IRepository<PieceworkWorkPackageDetailsModel> PieceworkWorkPackageDetailsRepository { get; }
        /// <summary>
        /// These request form repositories hold templates, template groups, the field dictionary
        /// and two kinds of jobsite criteria, matching the lists IRequestDataService reads.
        /// </summary>
        IRepository<RequestFormTemplateModel> RequestFormTemplateRepository { get; }
        IRepository<RequestFormTemplateGroupModel> RequestFormTemplateGroupRepository { get; }
        IRepository<RequestFormFieldDictionaryModel> RequestFormFieldDictionaryRepository { get; }
        IRepository<RequestFormTemplateGroupJobsiteCriteriaModel> RequestFormTemplateGroupJobsiteCriteriaRepository { get; }
        IRepository<JobsiteSpecificRequestFormCriteriaModel> JobsiteSpecificRequestFormCriteriaRepository { get; }
        IRepository<ModBuildDismantleRatioModel> ModBuildDismantleRatioRepository { get; }
        IRepository<ModTypeOfScaffoldModel> ModTypeOfScaffoldRepository { get; }
        IRepository<ModTypeOfScaffoldAvailableLoadClassModel> ModTypeOfScaffoldAvailableLoadClassRepository { get; }
        /// <summary>
        /// Typed as IRequestRepository, which adds an UpdateAsync overload that takes an extra
        /// flag.
        /// </summary>
        IRequestRepository RequestRepository { get; }
        IRepository<EquipmentModel> EquipmentRepository { get; }
        /// <summary>
        /// Request equipment and request jobsite additional conditions each use their own
        /// interface. The plain equipment and jobsite additional condition catalogues beside them
        /// use the generic one.
        /// </summary>
        IRequestEquipmentRepository RequestEquipmentRepository { get; }
        IRepository<ScaffoldEquipmentModel> ScaffoldEquipmentRepository { get; }
        IRepository<JobsiteAdditionalConditionModel> JobsiteAdditionalConditionRepository { get; }
        IRequestJobsiteAdditionalConditionRepository RequestJobsiteAdditionalConditionRepository { get; }
        IRepository<ScaffoldAdditionalConditionModel> ScaffoldAdditionalConditionRepository { get; }
        IRepository<ScaffoldStateModel> ScaffoldStateRepository { get; }
        IRepository<ScaffoldTimelineModel> ScaffoldTimelineRepository { get; }
        IRepository<DiagnosticsModel> DiagnosticRepository { get; }
        IRepository<ScaffoldWorkLogModel> ScaffoldWorkLogRepository { get; }
    }
}
