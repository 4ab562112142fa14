/*
 * Serves lookups from a shared in-memory data container and refills that container from the
 * managers and data services. FillAsync awaits every source list one after another and then hands
 * them all to the container in a single call. The getters do no fetching: they filter the
 * container's current lists with LINQ and return null or an empty list when nothing matches. Each
 * method wraps its work in a logger Start and End pair, and each exit path passes its own code
 * string to End. Getters called before FillAsync see whatever the container holds at that time,
 * which IsDataFilled helps callers detect.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services;

public class AppDataContainerService : IAppDataContainerService
{
    /// <summary>
    /// Stores the injected dependencies without null checks, so a null argument only fails when a
    /// method first uses that field.
    /// </summary>
    public AppDataContainerService(IAppDataContainer data,
        ILoggerManager loggerManager,
        IJobsiteManager jobsiteManager,
        IWorkPackageManager workPackageManager,
        ILemManager lemManager,
        IPersonManager personManager,
        IPieceworkDataService pieceworkDataService,
        IRequestDataService requestDataService,
        IDefaultsDataService defaultsDataService,
        IScaffoldDataService scaffoldDataService)
    {
        _data = data;
        _loggerManager = loggerManager;
        _jobsiteManager = jobsiteManager;
        _workPackageManager = workPackageManager;
        _lemManager = lemManager;
        _personManager = personManager;
        _pieceworkDataService = pieceworkDataService;
        _requestDataService = requestDataService;
        _defaultsDataService = defaultsDataService;
        _scaffoldDataService = scaffoldDataService;
    }

    /// <summary>
    /// This container is the only state the class works on: FillAsync writes to it and every getter
    /// reads from it, so instances sharing one container see each other's fills.
    /// </summary>
    private readonly IAppDataContainer _data;
    /// <summary>
    /// Each public method calls Start on entry and End with a distinct code before each return,
    /// including early returns, so the pairs stay balanced.
    /// </summary>
    private readonly ILoggerManager _loggerManager;
    private readonly IJobsiteManager _jobsiteManager;
    private readonly IWorkPackageManager _workPackageManager;
    private readonly IPersonManager _personManager;
    private readonly ILemManager _lemManager;
    private readonly IPieceworkDataService _pieceworkDataService;
    private readonly IRequestDataService _requestDataService;
    private readonly IDefaultsDataService _defaultsDataService;
    private readonly IScaffoldDataService _scaffoldDataService;

    /// <summary>
    /// Checks only the jobsite, so it becomes true once the container holds a jobsite, whatever the
    /// other lists contain.
    /// </summary>
    public bool IsDataFilled => _data.Jobsite is not null;

    /// <summary>
    /// Returns the container's current jobsite as is. This is null until a fill has stored one.
    /// </summary>
    public JobsiteModel GetJobsite()
    {
        this._loggerManager.Start();
        var output = this._data.Jobsite;
        this._loggerManager.End("9205805");
        return output;
    }

    /// <summary>
    /// Resolves a scaffold in two steps: requisition id to requisition, then requisition's
    /// ScaffoldId to scaffold.
    /// </summary>
    public ScaffoldModel GetScaffoldByRequisitionId(string requisitionId)
    {
        this._loggerManager.Start();
        // Null or empty ids return null before any list is searched, and log their own End code.
        if (string.IsNullOrEmpty(requisitionId))
        {
            this._loggerManager.End("6479090");
            return null;
        }
        // Takes the first requisition with an equal id. When none matches, requisition is null and
        // the next step receives a null ScaffoldId.
        var requisition = _data.RequisitionModels.FirstOrDefault(x => x.Id == requisitionId);
        // string.Equals(null) is false, so a missing requisition or a null ScaffoldId yields null.
        // Example: id "R9" with no such requisition gives null; "R1" with ScaffoldId "S4" returns
        // scaffold "S4" if present.
        var output = this._data.ScaffoldModels.FirstOrDefault(x => x.Id.Equals(requisition?.ScaffoldId));
        this._loggerManager.End("1415371");
        return output;
    }

    public ScaffoldModel GetScaffold(string id)
    {
        this._loggerManager.Start();
        // The == string comparison is ordinal and case-sensitive. With duplicate ids, the first
        // scaffold in list order wins.
        var output = this._data.ScaffoldModels.FirstOrDefault(x => x.Id == id);
        this._loggerManager.End("2188543");
        return output;
    }

    public ScaffoldModel GetScaffoldByLabel(string label)
    {
        this._loggerManager.Start();
        // Label matching is exact and case-sensitive, so "A-12" does not match "a-12". When labels
        // repeat, the first one in the list is returned.
        var output = this._data.ScaffoldModels.FirstOrDefault(x => x.Label == label);
        this._loggerManager.End("4022410");
        return output;
    }

    public ProjectModel GetProject(string id)
    {
        this._loggerManager.Start();
        // The project and area lookups follow the same first-match-by-id rule and return null when
        // no id matches.
        var output = this._data.ProjectModels.FirstOrDefault(x => x.Id == id);
        this._loggerManager.End("4203562");
        return output;
    }

    public AreaModel GetArea(string id)
    {
        this._loggerManager.Start();
        var output = this._data.AreaModels.FirstOrDefault(x => x.Id == id);
        this._loggerManager.End("4525242");
        return output;
    }

    public List<RequisitionModel> GetRequisitions(string scaffoldId)
    {
        this._loggerManager.Start();
        // Returns a new list of every requisition for the scaffold, empty when none match. A null
        // scaffoldId matches nothing because Equals(null) is false.
        var output = this._data.RequisitionModels.Where(x => x.ScaffoldId.Equals(scaffoldId)).ToList();
        this._loggerManager.End("5177402");
        return output;
    }

    public List<EstimationModel> GetEstimations(string scaffoldId)
    {
        this._loggerManager.Start();
        // Both conditions must hold. An estimation for the right scaffold is left out unless its
        // IsSharedWithXrApp flag is set.
        var output = this._data.EstimationModels
            .Where(x => x.ScaffoldId.Equals(scaffoldId) && x.IsSharedWithXrApp ).ToList();
        this._loggerManager.End("2688612");
        return output;
    }

    /// <summary>
    /// The pattern is an optional substring filter on scaffold labels.
    /// </summary>
    public List<ScaffoldModel> GetScaffoldList(string pattern = null)
    {
        this._loggerManager.Start();
        // A null or empty pattern returns the container's ScaffoldModels list directly, without
        // ToList. Only the filtered branch builds a new list.
        if (string.IsNullOrEmpty(pattern))
        {
            var modelList = this._data.ScaffoldModels;
            this._loggerManager.End("8506585");
            return modelList;
        }
        // string.Contains is an ordinal, case-sensitive substring test. Example: pattern "12"
        // keeps labels "A-120" and "12B" but drops "A-1-2".
        var output = this._data.ScaffoldModels
            .Where(x => x.Label.Contains(pattern)).ToList();
        this._loggerManager.End("0633051");
        return output;
    }

    public ScaffoldStatusModel GetScaffoldStatus(string id)
    {
        this._loggerManager.Start();
        // Status, discipline and the three cost-code lookups all return the first item with an
        // equal id, or null.
        var output = this._data.ScaffoldStatusModels
            .FirstOrDefault(x => x.Id == id);
        this._loggerManager.End("5663473");
        return output;
    }
    
    public DisciplineModel GetDiscipline(string id)
    {
        this._loggerManager.Start();
        // Searches only the list stored as DisciplineModels. The separately fetched inactive
        // disciplines are passed to the container under their own parameter.
        var output = this._data.DisciplineModels
            .FirstOrDefault(x => x.Id == id);
        this._loggerManager.End("0169223");
        return output;
    }
    
    public CostCode1Model GetCostCode1(string id)
    {
        this._loggerManager.Start();
        // Searches only CostCode1Models. Whether inactive cost codes appear in this list depends
        // on what the container stores there.
        var output = this._data.CostCode1Models
            .FirstOrDefault(x => x.Id == id);
        this._loggerManager.End("8262884");
        return output;
    }
    
    public CostCode2Model GetCostCode2(string id)
    {
        this._loggerManager.Start();
        var output = this._data.CostCode2Models
            .FirstOrDefault(x => x.Id == id);
        this._loggerManager.End("1757994");
        return output;
    }
    
    public CostCode3Model GetCostCode3(string id)
    {
        this._loggerManager.Start();
        var output = this._data.CostCode3Models
            .FirstOrDefault(x => x.Id == id);
        this._loggerManager.End("3876156");
        return output;
    }

    public List<YardModel> GetYardsForDeliveryAndReturn()
    {
        this._loggerManager.Start();
        // Keeps only yards whose BookOnScaffold flag is set, returned as a new list.
        var output = this._data.YardModels
            .Where(x => x.BookOnScaffold).ToList();
        this._loggerManager.End("8285389");
        return output;
    }

    public List<YardModel> GetYardsForInflowAndOutflow()
    {
        this._loggerManager.Start();
        // Each YardTypeId is parsed as a long and compared numerically, so "0010000001" is
        // excluded just like "10000001". A null, non-numeric or out-of-range id makes long.Parse
        // throw, and the exception ends the query.
        var output = this._data.YardModels
            .Where(x => long.Parse(x.YardTypeId) != 10000001L).ToList();
        this._loggerManager.End("9145519");
        return output;
    }

    /// <summary>
    /// Fetches every list before touching the container. If any await throws, the container keeps
    /// its earlier contents because the handover at the end is never reached.
    /// </summary>
    public async Task FillAsync()
    {
        this._loggerManager.Start();
        // The jobsite is fetched first and later becomes the value IsDataFilled checks.
        JobsiteModel jobsite = await this._jobsiteManager.GetCurrentJobsite();
        // notDeleted: true leaves soft-deleted rows out of the lists; calls without it, such as the
        // status logic list, take whatever the data service supplies by default.
        List<ScaffoldModel> scaffoldModels = await this._scaffoldDataService.GetScaffoldList(notDeleted: true);
        List<ScaffoldStatusModel> scaffoldStatusModels =
            await this._scaffoldDataService.GetScaffoldStatusList(notDeleted: true);
        List<ScaffoldStatusLogicModel> scaffoldStatusLogicModels =
            await this._scaffoldDataService.GetScaffoldStatusLogicList();
        List<RequisitionModel> requisitionModels =
            await this._jobsiteManager.GetRequisitionList(notDeleted: true);
        List<EstimationModel> estimationModels = await this._jobsiteManager.GetEstimationList(notDeleted: true);
        List<RequisitionByJobsiteModel> requisitionByJobsiteModels =
            await this._jobsiteManager.GetRequisitionByJobsiteList(notDeleted: true);
        List<WorkTypeModel> workTypeModels = await this._workPackageManager.GetWorkTypeList(notDeleted: true);
        List<AreaModel> areaModels = await this._jobsiteManager.GetAreaList(notDeleted: true);
        List<ProjectModel> projectModels = await this._jobsiteManager.GetProjectList(notDeleted: true);
        List<CostCode1Model> costCode1Models = await this._jobsiteManager.GetCostCodes1(notDeleted: true);
        // Inactive cost codes and inactive disciplines are fetched separately from the notDeleted
        // lists and passed to the container as their own parameters.
        List<CostCode1Model> inactiveCostCode1Models = await this._jobsiteManager.GetInactiveCostCodes1();
        List<CostCode2Model> costCode2Models = await this._jobsiteManager.GetCostCodes2(notDeleted: true);
        List<CostCode2Model> inactiveCostCode2Models = await this._jobsiteManager.GetInactiveCostCodes2();
        List<CostCode3Model> costCode3Models = await this._jobsiteManager.GetCostCodes3(notDeleted: true);
        List<CostCode3Model> inactiveCostCode3Models = await this._jobsiteManager.GetInactiveCostCodes3();
        List<YardModel> yardModels = await this._jobsiteManager.GetYardList(notDeleted: true);
        List<SupplierModel> supplierModels = await this._jobsiteManager.GetSupplierList(notDeleted: true);
        List<DefaultMovementTypeModel> defaultMovementTypeModels =
            await this._jobsiteManager.GetDefaultMovementTypeList();
        List<TeamModel> teamModels = await this._personManager.GetTeamList(notDeleted: true);
        List<ArticleModel> articleModels = await this._jobsiteManager.ArticleList(notDeleted: true);
        List<JobsiteUtilizedArticleModel> jobsiteUtilizedArticleModels =
            await this._jobsiteManager.GetJobsiteUtilizedArticleList(notDeleted: true);
        List<PersonModel> personModels = await this._personManager.GetPersonList(notDeleted: true);

        List<DisciplineModel> disciplineModels = await this._jobsiteManager.GetDisciplineList(notDeleted: true);
        List<DisciplineModel> inactiveDisciplineModels = await this._jobsiteManager.GetInactiveDisciplineList();

        // These piecework and request calls pass bare true or false arguments. Their meaning is
        // set by each data service's signature, not by this class.
        List<PieceworkAccessoryModel> pieceworkAccessoryModels =
            await this._pieceworkDataService.GetPieceworkAccessoryList(false);
        List<PieceworkAccessoryJobsiteUtilizedArticleModel> pieceworkAccessoryJobsiteUtilizedArticleModels =
            await this._pieceworkDataService.GetPieceworkAccessoryJobsiteUtilizedArticleList();
        List<PieceworkCountsheetGroupModel> pieceworkCountsheetGroupModels =
            await this._pieceworkDataService.GetPieceworkCountsheetGroupList(true);
        List<PieceworkCountsheetGroupPieceworkAccessoryModel> pieceworkCountsheetGroupPieceworkAccessoryModel =
            await this._pieceworkDataService.GetPieceworkCountsheetGroupPieceworkAccessoryList();

        List<RequestFormFieldDictionaryModel> requestFormFieldDictionaryModels =
            await this._requestDataService.GetRequestFormFieldDictionaryModelList();
        List<RequestFormTemplateGroupJobsiteCriteriaModel> requestFormTemplateGroupJobsiteCriteriaModels =
            await this._requestDataService.GetFormTemplateGroupJobsiteCriteriaModelList(true);
        List<RequestFormTemplateGroupModel> requestFormTemplateGroupModels =
            await this._requestDataService.GetFormTemplateGroupModelList(true);
        List<RequestFormTemplateModel> requestFormTemplateModels =
            await this._requestDataService.GetRequestFormTemplateModelList(true);
        List<RequestFormTemplateModel> requestFormInactiveTemplateModels =
            await this._requestDataService.GetRequestFormInactiveTemplateModelList();
        List<JobsiteSpecificRequestFormCriteriaModel> jobsiteSpecificRequestFormCriteriaModels =
            await this._requestDataService.GetJobsiteSpecificRequestFormCriteriaModelList(true);

        //Requests
        List<RequestModel> requestModels = await this._requestDataService.GetAll(false);
        // Requests and LEM entries are loaded in full here, so the container also holds them for
        // later lookups.
        List<LemModel> lemModels = await this._lemManager.GetAll(true, false);

        //Requisition type
        List<RequisitionTypeModel> requisitionTypeModels = this._requestDataService.GetRequisitionTypeModelList();

        //Scaffold management
        List<ModBuildDismantleRatioModel> buildDismantleRatioModels =
            await this._jobsiteManager.GetBuildDismantleRatioList(notDeleted: true);
        List<ModTypeOfScaffoldModel> typeOfScaffoldModels =
            await this._jobsiteManager.GetTypeOfScaffoldList(notDeleted: true);
        List<ModTypeOfScaffoldAvailableLoadClassModel> typeOfScaffoldAvailableLoadClassModels =
            await this._jobsiteManager.GetTypeOfScaffoldAvailableLoadClassList(notDeleted: true);
        // Defaults come back as a single model rather than a list and are passed through
        // unchanged.
        DefaultsModel defaultsModel = await this._defaultsDataService.GetDefaultsModel();

        // Equipment is loaded as three lists: jobsite equipment, equipment linked to scaffolds,
        // and equipment linked to requests.
        List<EquipmentModel> equipmentModelList = await this._jobsiteManager.GetEquipmentList(notDeleted: true);
        List<ScaffoldEquipmentModel> scaffoldEquipmentModelList =
            await this._jobsiteManager.GetScaffoldEquipmentList(notDeleted: true);
        List<RequestEquipmentModel> requestEquipmentModelList =
            await this._requestDataService.GetAllRequestEquipmentModelList();

        //Additional conditions
        List<JobsiteAdditionalConditionModel> jobsiteAdditionalConditionModelList =
            await this._jobsiteManager.GetJobsiteAdditionalConditionList(notDeleted: true);
        // Additional conditions follow the same three-way split: for the jobsite, for scaffolds,
        // and for requests.
        List<ScaffoldAdditionalConditionModel> scaffoldAdditionalConditionModelList =
            await this._jobsiteManager.GetScaffoldAdditionalConditionModelList(notDeleted: true);
        List<RequestJobsiteAdditionalConditionModel> requestJobsiteAdditionalConditionModelList =
            await this._requestDataService.GetRequestJobsiteAdditionalConditionModelList(notDeleted: true);

        //Scaffold state
        List<ScaffoldStateModel> scaffoldStateModelList =
            await this._scaffoldDataService.GetScaffoldStateModelList(notDeleted: true);

        //Scaffold Timeline
        List<ScaffoldTimelineModel> scaffoldTimelineModels =
            await this._scaffoldDataService.GetScaffoldTimelineModelList(notDeleted: true);
        
        // The single handover point: every list fetched above is passed together by name, so the
        // argument order does not have to match the container's signature. A new list added to the
        // container must be fetched above and passed here.
        this._data.FillAsync(jobsite: jobsite,
            scaffoldModels: scaffoldModels,
            scaffoldStatusModels: scaffoldStatusModels,
            scaffoldStatusLogicModels: scaffoldStatusLogicModels,
            requisitionModels: requisitionModels,
            estimationModels: estimationModels,
            requisitionByJobsiteModels: requisitionByJobsiteModels,
            workTypeModels: workTypeModels,
            areaModels: areaModels,
            projectModels: projectModels,
            costCode1Models: costCode1Models,
            inactiveCostCode1Models: inactiveCostCode1Models,
            costCode2Models: costCode2Models,
            inactiveCostCode2Models: inactiveCostCode2Models,
            costCode3Models: costCode3Models,
            inactiveCostCode3Models: inactiveCostCode3Models,
            yardModels: yardModels,
            supplierModels: supplierModels,
            defaultMovementTypeModels: defaultMovementTypeModels,
            teamModels: teamModels,
            articleModels: articleModels,
            jobsiteUtilizedArticleModels: jobsiteUtilizedArticleModels,
            lemModels: lemModels,
            personModels: personModels,
            disciplineModels: disciplineModels,
            inactiveDisciplineModels: inactiveDisciplineModels,
            pieceworkAccessoryModels: pieceworkAccessoryModels,
            pieceworkAccessoryJobsiteUtilizedArticleModels: pieceworkAccessoryJobsiteUtilizedArticleModels,
            pieceworkCountsheetGroupModels: pieceworkCountsheetGroupModels,
            pieceworkCountsheetGroupPieceworkAccessoryModel: pieceworkCountsheetGroupPieceworkAccessoryModel,
            requestModels: requestModels,
            requisitionTypeModels: requisitionTypeModels,
            requestFormFieldDictionaryModels: requestFormFieldDictionaryModels,
            requestFormTemplateGroupJobsiteCriteriaModels: requestFormTemplateGroupJobsiteCriteriaModels,
            requestFormTemplateGroupModels: requestFormTemplateGroupModels,
            requestFormTemplateModels: requestFormTemplateModels,
            requestFormInactiveTemplateModels: requestFormInactiveTemplateModels,
            jobsiteSpecificRequestFormCriteriaModels: jobsiteSpecificRequestFormCriteriaModels,
            buildDismantleRatioModels: buildDismantleRatioModels,
            typeOfScaffoldModels: typeOfScaffoldModels, 
            typeOfScaffoldAvailableLoadClassModels: typeOfScaffoldAvailableLoadClassModels,
            defaultsModel: defaultsModel,
            equipmentModels: equipmentModelList, 
            scaffoldEquipmentModels: scaffoldEquipmentModelList,
            requestEquipmentModels: requestEquipmentModelList,
            jobsiteAdditionalConditionModels: jobsiteAdditionalConditionModelList,
            requestJobsiteAdditionalConditionModels: requestJobsiteAdditionalConditionModelList,
            scaffoldAdditionalConditionModels: scaffoldAdditionalConditionModelList,
            scaffoldStateModels: scaffoldStateModelList,
            scaffoldTimelineModels: scaffoldTimelineModels);
            
        // End is logged only after the handover, so a fill that failed part-way leaves no End
        // entry for this code.
        this._loggerManager.End("1896147");
    }
}
