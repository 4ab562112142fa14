/*
 * Gathers one data-access object per model type into a single object that callers can take as one
 * dependency instead of dozens. The constructor receives every repository already built and stores
 * each in a matching get-only property, so the set cannot change after construction and has no
 * behaviour of its own. Most members are typed as the generic IRepository<T> over a model from
 * ZalreTia.CommonNoninjectables.Models. A few use dedicated interfaces such as IUserRepository or
 * IRequestEquipmentRepository, which give callers whatever extra members those interfaces declare.
 * Nothing is created, checked or disposed here; whoever builds the set owns the repositories.
 */
namespace ZalreTia.DataAccess
{
    using ZalreTia.CommonNoninjectables.Models;
    using ZalreTia.Interfaces.Data;

    /// <summary>
    /// Implements IRepositorySet, so code holding that interface reads repositories through these
    /// properties. Adding a repository means adding a constructor parameter, an assignment and a
    /// property here, plus the member on IRepositorySet if callers that use the interface must see
    /// it.
    /// </summary>
    public class RepositorySet : IRepositorySet
    {
        /// <summary>
        /// Arguments are stored exactly as given, with no null checks, so a null argument only
        /// shows up when a caller first uses the matching property. Parameters are listed in a
        /// different order from both the assignments and the properties, and several parameter
        /// names differ from their property names, so pair them by the assignment lines rather than
        /// by position.
        /// </summary>
        public RepositorySet(
            IUserRepository userRepository,
            IRepository<CultureModel> cultureRepository,
            IRepository<AreaModel> areaRepository,
            IRepository<CostCode1Model> costCode1Repository,
            IRepository<CostCode2Model> costCode2Repository,
            IRepository<CostCode3Model> costCode3Repository,
            IRepository<JobsiteModel> jobsiteRepository,
            ILemRepository lemRepository,
            IRepository<ProjectModel> projectRepository,
            IRepository<RequisitionModel> requisitionRepository,
            IRepository<EstimationModel> estimationRepository,
            IRepository<RequisitionByJobsiteModel> requisitionByJobsiteRepository,
            IRepository<ScaffoldModel> scaffoldRepository,
            IRepository<ScaffoldStatusLogicModel> scaffoldStatusLogicRepository,
            IRepository<ScaffoldStatusModel> scaffoldStatusRepository,
            IRepository<TeamModel> teamRepository,
            IRepository<TeamWorkerModel> teamWorkerRepository,
            IRepository<WorkerHoursModel> workerHoursRepository,
            IRepository<PersonModel> personRepository,
            IWorkPackageRepository workPackageRepository,
            IRepository<WorkTypeModel> workTypeRepository,
            IRepository<YardModel> yardRepository,
            IRepository<SupplierModel> supplierRepository,
            IRepository<MovementModel> movementsRepository,
            IRepository<DefaultMovementTypeModel> defaultMovementTypeModelRepository,
            IRepository<ArticleModel> articleRepository,
            IRepository<JobsiteUtilizedArticleModel> jobsiteUtilizedArticleRepository,
            IMovementDetailsRepository movementDetailsRepository,
            IRepository<ArticlesOfMovementModel> articlesOfMovementRepository,
            IRepository<CountsheetGroupModel> countsheetGroupRepository,
            IRepository<CountsheetGroupJobsiteUtilizedArticleModel> countsheetGroupJobsiteUtilizedArticleRepository,
            IRepository<TakeOffModel> takeOffRepository,
            IRepository<StandingMaterialModel> standingMaterialRepository,
            IRepository<InspectionTaskModel> inspectionTaskModelRepository,
            IRepository<InspectionCriteriaByJobsiteModel> inspectionCriteriaByJobsiteRepository,
            IRepository<InspectionTaskCriteriaModel> inspectionTaskCriteriaRepository,
            IRepository<DefaultsModel> defaultsRepository,
            IRepository<DisciplineModel> disciplineRepository,
            IRepository<PieceworkAccessoryModel> pieceworkAccessoryRepository,
            IRepository<PieceworkAccessoryJobsiteUtilizedArticleModel> pieceworkAccessoryJobsiteUtilizedArticleRepository,
            IRepository<PieceworkCountsheetGroupModel> pieceworkCountsheetGroupRepository,
            IRepository<PieceworkCountsheetGroupPieceworkAccessoryModel> pieceworkCountsheetGroupPieceworkAccessoryRepository,
            IRepository<PieceworkWorkPackageModel> pieceworkWorkPackageRepository,
            IRepository<PieceworkWorkPackageDetailsModel> pieceworkWorkPackageDetailsRepository,
            IRequestRepository requestRepository,
            IRepository<RequestFormTemplateModel> requestFormTemplateRepository,
            IRepository<RequestFormTemplateGroupModel> requestFormTemplateGroupRepository,
            IRepository<RequestFormFieldDictionaryModel> requestFormFieldDictionaryRepository,
            IRepository<RequestFormTemplateGroupJobsiteCriteriaModel> requestFormTemplateGroupJobsiteCriteriaRepository,
            IRepository<JobsiteSpecificRequestFormCriteriaModel> jobsiteSpecificRequestFormCriteriaRepository,
            IRepository<ModBuildDismantleRatioModel> buildDismantleRatioRepository,
            IRepository<ModTypeOfScaffoldModel> typeOfScaffoldRepository,
            IRepository<ModTypeOfScaffoldAvailableLoadClassModel> typeOfScaffoldAvailableLoadClassRepository,
            IRepository<EquipmentModel> equipmentRepository,
            IRequestEquipmentRepository requestEquipmentRepository,
            IRepository<ScaffoldEquipmentModel> scaffoldEquipmentRepository,
            IRepository<JobsiteAdditionalConditionModel> jobsiteAdditionalConditionRepository,
            IRequestJobsiteAdditionalConditionRepository requestJobsiteAdditionalConditionRepository,
            IRepository<ScaffoldAdditionalConditionModel> scaffoldAdditionalConditionRepository,
            IRepository<ScaffoldStateModel> scaffoldStateRepository,
            IRepository<ScaffoldTimelineModel> scaffoldTimelineRepository,
            IRepository<DiagnosticsModel> diagnosicRepository,
            IRepository<ScaffoldWorkLogModel> scaffoldWorkLogRepository)
        {
            // Each assignment copies one reference from a parameter to a property and does not
            // depend on the others, so their order has no effect. A get-only auto-property can
            // only be set in the constructor, so any property left out of this block stays null
            // for the life of the set.
            UserRepository = userRepository;
            CultureRepository = cultureRepository;
            AreaRepository = areaRepository;
            CostCode1Repository = costCode1Repository;
            CostCode2Repository = costCode2Repository;
            CostCode3Repository = costCode3Repository;
            JobsiteRepository = jobsiteRepository;
            // LemRepository is stored under its own ILemRepository type rather than a generic
            // IRepository<T>, so callers get that interface's extra members directly.
            LemRepository = lemRepository;
            ProjectRepository = projectRepository;
            RequisitionRepository = requisitionRepository;
            EstimationRepository = estimationRepository;
            RequisitionByJobsiteRepository = requisitionByJobsiteRepository;
            ScaffoldRepository = scaffoldRepository;
            ScaffoldStatusLogicRepository = scaffoldStatusLogicRepository;
            ScaffoldStatusRepository = scaffoldStatusRepository;
            TeamRepository = teamRepository;
            TeamWorkerRepository = teamWorkerRepository;
            WorkerHoursRepository = workerHoursRepository;
            PersonRepository = personRepository;
            // WorkPackageRepository, like LemRepository, keeps a dedicated interface type instead
            // of the generic one.
            WorkPackageRepository = workPackageRepository;
            WorkTypeRepository = workTypeRepository;
            YardRepository = yardRepository;
            SupplierRepository = supplierRepository;
            // Here the parameter defaultMovementTypeModelRepository fills
            // DefaultMovementTypeRepository, which drops "Model" from the name.
            DefaultMovementTypeRepository = defaultMovementTypeModelRepository;
            JobsiteUtilizedArticleRepository = jobsiteUtilizedArticleRepository;
            // MovementDetailsRepository is typed as IMovementDetailsRepository, while the movement
            // and articles-of-movement repositories beside it use the generic interface.
            MovementDetailsRepository = movementDetailsRepository;
            ArticlesOfMovementRepository = articlesOfMovementRepository;
            // movementsRepository comes earlier in the parameter list than the assignments here
            // suggest; it sits just before the default movement type parameter.
            MovementsRepository = movementsRepository;
            CountsheetGroupRepository = countsheetGroupRepository;
            ArticleRepository = articleRepository;
            CountsheetGroupJobsiteUtilizedArticleRepository = countsheetGroupJobsiteUtilizedArticleRepository;
            TakeOffRepository = takeOffRepository;
            StandingMaterialRepository = standingMaterialRepository;
            // The three inspection repositories are assigned here in a different order from their
            // parameters: task, criteria by jobsite, then task criteria.
            // inspectionTaskModelRepository fills InspectionTaskRepository.
            InspectionCriteriaByJobsiteRepository = inspectionCriteriaByJobsiteRepository;
            InspectionTaskCriteriaRepository = inspectionTaskCriteriaRepository;
            InspectionTaskRepository = inspectionTaskModelRepository;
            DefaultsRepository = defaultsRepository;
            DisciplineRepository = disciplineRepository;
            PieceworkAccessoryRepository = pieceworkAccessoryRepository;
            PieceworkAccessoryJobsiteUtilizedArticleRepository = pieceworkAccessoryJobsiteUtilizedArticleRepository;
            PieceworkCountsheetGroupRepository = pieceworkCountsheetGroupRepository;
            PieceworkCountsheetGroupPieceworkAccessoryRepository = pieceworkCountsheetGroupPieceworkAccessoryRepository;
            PieceworkWorkPackageRepository = pieceworkWorkPackageRepository;
            PieceworkWorkPackageDetailsRepository = pieceworkWorkPackageDetailsRepository;
            // RequestRepository is the only request-related member in this block typed by its own
            // interface, IRequestRepository. The form template, template group, field dictionary
            // and criteria repositories that follow are all generic.
            RequestRepository = requestRepository;
            RequestFormTemplateRepository = requestFormTemplateRepository;
            RequestFormTemplateGroupRepository = requestFormTemplateGroupRepository;
            RequestFormFieldDictionaryRepository = requestFormFieldDictionaryRepository;
            RequestFormTemplateGroupJobsiteCriteriaRepository = requestFormTemplateGroupJobsiteCriteriaRepository;
            JobsiteSpecificRequestFormCriteriaRepository = jobsiteSpecificRequestFormCriteriaRepository;
            // The parameters buildDismantleRatioRepository, typeOfScaffoldRepository and
            // typeOfScaffoldAvailableLoadClassRepository are stored under names carrying the Mod
            // prefix of their model types.
            ModBuildDismantleRatioRepository = buildDismantleRatioRepository;
            ModTypeOfScaffoldRepository = typeOfScaffoldRepository;
            ModTypeOfScaffoldAvailableLoadClassRepository = typeOfScaffoldAvailableLoadClassRepository;
            EquipmentRepository = equipmentRepository;
            // The RequestEquipmentRepository class in this namespace implements
            // IRequestEquipmentRepository. It also keeps a shared in-memory collection in step
            // with its writes.
            RequestEquipmentRepository = requestEquipmentRepository;
            ScaffoldEquipmentRepository = scaffoldEquipmentRepository;
            JobsiteAdditionalConditionRepository = jobsiteAdditionalConditionRepository;
            // RequestJobsiteAdditionalConditionRepository is typed by its own interface, unlike
            // the jobsite and scaffold additional-condition repositories on either side of it.
            RequestJobsiteAdditionalConditionRepository = requestJobsiteAdditionalConditionRepository;
            ScaffoldAdditionalConditionRepository = scaffoldAdditionalConditionRepository;
            ScaffoldStateRepository = scaffoldStateRepository;
            ScaffoldTimelineRepository = scaffoldTimelineRepository;
            // The parameter diagnosicRepository fills DiagnosticRepository, which is a repository
            // over DiagnosticsModel.
            DiagnosticRepository = diagnosicRepository;
            ScaffoldWorkLogRepository = scaffoldWorkLogRepository;
        }


        /// <summary>
        /// Properties are declared in their own order, separate from both the parameters and the
        /// assignments. CultureRepository comes first here, but UserRepository is the first
        /// constructor parameter.
        /// </summary>
        public IRepository<CultureModel> CultureRepository { get; }

        /// <summary>
        /// Typed as IUserRepository rather than IRepository&lt;T&gt;, so callers can use whatever
        /// user-specific members that interface adds.
        /// </summary>
        public IUserRepository UserRepository { get; }

        public IRepository<AreaModel> AreaRepository { get; }

        /// <summary>
        /// CostCode1Repository, CostCode2Repository and CostCode3Repository are three separate
        /// repositories over three distinct model types, not one repository with a level argument.
        /// </summary>
        public IRepository<CostCode1Model> CostCode1Repository { get; }

        public IRepository<CostCode2Model> CostCode2Repository { get; }

        public IRepository<CostCode3Model> CostCode3Repository { get; }

        public IRepository<JobsiteModel> JobsiteRepository { get; }

        public ILemRepository LemRepository { get; }

        public IRepository<ProjectModel> ProjectRepository { get; }

        public IRepository<RequisitionModel> RequisitionRepository { get; }

        public IRepository<EstimationModel> EstimationRepository { get; }

        public IRepository<RequisitionByJobsiteModel> RequisitionByJobsiteRepository { get; }

        /// <summary>
        /// The scaffold-related repositories (status logic, status, equipment, additional
        /// condition, state, timeline, work log) are independent objects over their own model
        /// types. Nothing in this class links them, so keeping related records consistent across
        /// them is left to callers.
        /// </summary>
        public IRepository<ScaffoldModel> ScaffoldRepository { get; }

        public IRepository<ScaffoldStatusLogicModel> ScaffoldStatusLogicRepository { get; }

        public IRepository<ScaffoldStatusModel> ScaffoldStatusRepository { get; }

        public IRepository<TeamModel> TeamRepository { get; }

        public IRepository<TeamWorkerModel> TeamWorkerRepository { get; }

        public IRepository<WorkerHoursModel> WorkerHoursRepository { get; }

        public IRepository<PersonModel> PersonRepository { get; }

        public IWorkPackageRepository WorkPackageRepository { get; }

        public IRepository<WorkTypeModel> WorkTypeRepository { get; }

        public IRepository<YardModel> YardRepository { get; }

        public IRepository<SupplierModel> SupplierRepository { get; }

        /// <summary>
        /// This name is plural, unlike most other members here. It wraps MovementModel through the
        /// generic interface.
        /// </summary>
        public IRepository<MovementModel> MovementsRepository { get; }

        public IRepository<DefaultMovementTypeModel> DefaultMovementTypeRepository { get; }

        public IRepository<ArticleModel> ArticleRepository { get; }

        public IRepository<JobsiteUtilizedArticleModel> JobsiteUtilizedArticleRepository { get; }

        public IMovementDetailsRepository MovementDetailsRepository { get; }

        public IRepository<ArticlesOfMovementModel> ArticlesOfMovementRepository { get; }

        /// <summary>
        /// The countsheet group and its link table to jobsite utilized articles are two separate
        /// repositories. Writing to one does nothing to the other unless the caller does both.
        /// </summary>
        public IRepository<CountsheetGroupModel> CountsheetGroupRepository { get; }

        public IRepository<CountsheetGroupJobsiteUtilizedArticleModel> CountsheetGroupJobsiteUtilizedArticleRepository { get; }

        public IRepository<TakeOffModel> TakeOffRepository { get; }

        public IRepository<StandingMaterialModel> StandingMaterialRepository { get; }

        /// <summary>
        /// The inspection properties are declared as task criteria, criteria by jobsite, then task,
        /// which is a third ordering for the same three members.
        /// </summary>
        public IRepository<InspectionTaskCriteriaModel> InspectionTaskCriteriaRepository { get; }

        public IRepository<InspectionCriteriaByJobsiteModel> InspectionCriteriaByJobsiteRepository { get; }

        public IRepository<InspectionTaskModel> InspectionTaskRepository { get; }

        public IRepository<DefaultsModel> DefaultsRepository { get; }

        public IRepository<DisciplineModel> DisciplineRepository { get; }

        /// <summary>
        /// The piecework group has one repository per model type, including the link models that
        /// pair accessories with articles and countsheet groups with accessories. They follow the
        /// same pattern as the non-piecework countsheet members above.
        /// </summary>
        public IRepository<PieceworkAccessoryModel> PieceworkAccessoryRepository { get; }

        public IRepository<PieceworkAccessoryJobsiteUtilizedArticleModel> PieceworkAccessoryJobsiteUtilizedArticleRepository { get; }

        public IRepository<PieceworkCountsheetGroupModel> PieceworkCountsheetGroupRepository { get; }

        public IRepository<PieceworkCountsheetGroupPieceworkAccessoryModel> PieceworkCountsheetGroupPieceworkAccessoryRepository { get; }

        public IRepository<PieceworkWorkPackageModel> PieceworkWorkPackageRepository { get; }

        public IRepository<PieceworkWorkPackageDetailsModel> PieceworkWorkPackageDetailsRepository { get; }

        public IRequestRepository RequestRepository { get; }

        /// <summary>
        /// The request form properties are declared in reverse of their parameter order: field
        /// dictionary, template group, template. The two criteria repositories then follow.
        /// </summary>
        public IRepository<RequestFormFieldDictionaryModel> RequestFormFieldDictionaryRepository { get; }

        public IRepository<RequestFormTemplateGroupModel> RequestFormTemplateGroupRepository { get; }

        public IRepository<RequestFormTemplateModel> RequestFormTemplateRepository { get; }

        public IRepository<RequestFormTemplateGroupJobsiteCriteriaModel> RequestFormTemplateGroupJobsiteCriteriaRepository { get; }

        public IRepository<JobsiteSpecificRequestFormCriteriaModel> JobsiteSpecificRequestFormCriteriaRepository { get; }

        /// <summary>
        /// The Mod-prefixed properties keep the same order as their parameters and assignments.
        /// </summary>
        public IRepository<ModBuildDismantleRatioModel> ModBuildDismantleRatioRepository { get; }

        public IRepository<ModTypeOfScaffoldModel> ModTypeOfScaffoldRepository { get; }

        public IRepository<ModTypeOfScaffoldAvailableLoadClassModel> ModTypeOfScaffoldAvailableLoadClassRepository { get; }

        public IRepository<EquipmentModel> EquipmentRepository { get; }

        /// <summary>
        /// This member is exposed through IRequestEquipmentRepository, so callers writing through
        /// it go through that implementation's cache handling as well as the base storage.
        /// </summary>
        public IRequestEquipmentRepository RequestEquipmentRepository { get; }

        public IRepository<ScaffoldEquipmentModel> ScaffoldEquipmentRepository { get; }

        public IRepository<JobsiteAdditionalConditionModel> JobsiteAdditionalConditionRepository { get; }

        /// <summary>
        /// This is the last of the dedicated-interface members in the set. Every property after it
        /// uses the generic IRepository&lt;T&gt;.
        /// </summary>
        public IRequestJobsiteAdditionalConditionRepository RequestJobsiteAdditionalConditionRepository { get; }

        public IRepository<ScaffoldAdditionalConditionModel> ScaffoldAdditionalConditionRepository { get; }

        public IRepository<ScaffoldStateModel> ScaffoldStateRepository { get; }

        public IRepository<ScaffoldTimelineModel> ScaffoldTimelineRepository { get; }

        /// <summary>
        /// Declared singular, though it wraps DiagnosticsModel.
        /// </summary>
        public IRepository<DiagnosticsModel> DiagnosticRepository { get; }

        /// <summary>
        /// ScaffoldWorkLogRepository is the last constructor parameter, the last assignment and the
        /// last property, the only position where all three orderings agree.
        /// </summary>
        public IRepository<ScaffoldWorkLogModel> ScaffoldWorkLogRepository { get; }
    }
}
