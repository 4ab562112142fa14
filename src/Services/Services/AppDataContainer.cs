/*
 * Holds one in-memory snapshot of jobsite reference and working data. FillAsync replaces every
 * property in one call, and consumers read the data through the properties. Until FillAsync runs,
 * every property is null and IsMobilePictureManagementOn is false. The lists are stored by
 * reference, not copied, so later changes a caller makes to a passed list are visible through this
 * container, and the reverse also holds. FillAsync is synchronous despite its name: it returns
 * void and awaits nothing.
 */
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.Services;

public class AppDataContainer : IAppDataContainer
{
    /// <summary>
    /// Used only to bracket FillAsync with Start and End calls.
    /// </summary>
    private readonly ILoggerManager _loggerManager;

    public AppDataContainer(ILoggerManager loggerManager)
    {
        _loggerManager = loggerManager;
    }

    /// <summary>
    /// Many parameters share a type, such as the active and inactive CostCode1, CostCode2,
    /// CostCode3, Discipline and RequestFormTemplate lists. Swapping two of them at a positional
    /// call site would still compile but silently mix active and inactive data, so named arguments
    /// are the safer way to call this. A null argument is stored as null without any check, and the
    /// parameter order differs from the assignment order below.
    /// </summary>
    public void FillAsync(JobsiteModel jobsite, List<ScaffoldModel> scaffoldModels, List<ScaffoldStatusModel> scaffoldStatusModels, List<ScaffoldStatusLogicModel> scaffoldStatusLogicModels, List<RequisitionModel> requisitionModels, List<EstimationModel> estimationModels, List<RequisitionByJobsiteModel> requisitionByJobsiteModels, List<WorkTypeModel> workTypeModels, List<AreaModel> areaModels, List<ProjectModel> projectModels, List<CostCode1Model> costCode1Models, List<CostCode1Model> inactiveCostCode1Models, List<CostCode2Model> costCode2Models, List<CostCode2Model> inactiveCostCode2Models, List<CostCode3Model> costCode3Models, List<CostCode3Model> inactiveCostCode3Models, List<YardModel> yardModels, List<SupplierModel> supplierModels, List<DefaultMovementTypeModel> defaultMovementTypeModels, List<TeamModel> teamModels, List<ArticleModel> articleModels, List<JobsiteUtilizedArticleModel> jobsiteUtilizedArticleModels, List<LemModel> lemModels, List<PersonModel> personModels, List<DisciplineModel> disciplineModels, List<DisciplineModel> inactiveDisciplineModels, List<PieceworkAccessoryModel> pieceworkAccessoryModels, List<PieceworkAccessoryJobsiteUtilizedArticleModel> pieceworkAccessoryJobsiteUtilizedArticleModels, List<PieceworkCountsheetGroupModel> pieceworkCountsheetGroupModels, List<PieceworkCountsheetGroupPieceworkAccessoryModel> pieceworkCountsheetGroupPieceworkAccessoryModel, List<RequestModel> requestModels, List<RequisitionTypeModel> requisitionTypeModels, List<RequestFormFieldDictionaryModel> requestFormFieldDictionaryModels, List<RequestFormTemplateGroupJobsiteCriteriaModel> requestFormTemplateGroupJobsiteCriteriaModels, List<RequestFormTemplateGroupModel> requestFormTemplateGroupModels, List<RequestFormTemplateModel> requestFormTemplateModels, List<RequestFormTemplateModel> requestFormInactiveTemplateModels, List<JobsiteSpecificRequestFormCriteriaModel> jobsiteSpecificRequestFormCriteriaModels, List<ModBuildDismantleRatioModel> buildDismantleRatioModels, List<ModTypeOfScaffoldModel> typeOfScaffoldModels, List<ModTypeOfScaffoldAvailableLoadClassModel> typeOfScaffoldAvailableLoadClassModels, DefaultsModel defaultsModel, List<EquipmentModel> equipmentModels, List<ScaffoldEquipmentModel> scaffoldEquipmentModels, List<RequestEquipmentModel> requestEquipmentModels, List<JobsiteAdditionalConditionModel> jobsiteAdditionalConditionModels, List<RequestJobsiteAdditionalConditionModel> requestJobsiteAdditionalConditionModels, List<ScaffoldAdditionalConditionModel> scaffoldAdditionalConditionModels, List<ScaffoldStateModel> scaffoldStateModels, List<ScaffoldTimelineModel> scaffoldTimelineModels)
    {
        _loggerManager.Start();

        // Every property is overwritten on each call, so calling FillAsync again with a different
        // jobsite fully replaces the previous snapshot. No field keeps data from the earlier call.
        Jobsite = jobsite;
        ScaffoldModels = scaffoldModels;
        ScaffoldStatusModels = scaffoldStatusModels;
        ScaffoldStatusLogicModels = scaffoldStatusLogicModels;
        RequisitionModels = requisitionModels;
        EstimationModels = estimationModels;
        RequisitionByJobsiteModels = requisitionByJobsiteModels;
        WorkTypeModels = workTypeModels;
        AreaModels = areaModels;
        ProjectModels = projectModels;
        CostCode1Models = costCode1Models;
        InactiveCostCode1Models = inactiveCostCode1Models;
        CostCode2Models = costCode2Models;
        InactiveCostCode2Models = inactiveCostCode2Models;
        CostCode3Models = costCode3Models;
        InactiveCostCode3Models = inactiveCostCode3Models;
        YardModels = yardModels;
        SupplierModels = supplierModels;
        DefaultMovementTypeModels = defaultMovementTypeModels;
        TeamModels = teamModels;
        ArticleModels = articleModels;
        JobsiteUtilizedArticleModels = jobsiteUtilizedArticleModels;
        DisciplineModels = disciplineModels;
        InactiveDisciplineModels = inactiveDisciplineModels;
        PieceworkAccessoryModels = pieceworkAccessoryModels;
        PieceworkAccessoryJobsiteUtilizedArticleModels = pieceworkAccessoryJobsiteUtilizedArticleModels;
        PieceworkCountsheetGroupModels = pieceworkCountsheetGroupModels;
        // The property name is singular but it holds the whole list passed as
        // pieceworkCountsheetGroupPieceworkAccessoryModel.
        PieceworkCountsheetGroupPieceworkAccessoryModel = pieceworkCountsheetGroupPieceworkAccessoryModel;
        LemModels = lemModels;
        PersonModels = personModels;
        RequestModels = requestModels;
        RequisitionTypeModels = requisitionTypeModels;
        RequestFormFieldDictionaryModels = requestFormFieldDictionaryModels;
        RequestFormTemplateGroupJobsiteCriteriaModels = requestFormTemplateGroupJobsiteCriteriaModels;
        RequestFormTemplateGroupModels = requestFormTemplateGroupModels;
        RequestFormTemplateModels = requestFormTemplateModels;
        RequestFormInactiveTemplateModels = requestFormInactiveTemplateModels;
        JobsiteSpecificRequestFormCriteriaModels = jobsiteSpecificRequestFormCriteriaModels;
        BuildDismantleRatioModels = buildDismantleRatioModels;
        TypeOfScaffoldModels = typeOfScaffoldModels;
        TypeOfScaffoldAvailableLoadClassModels = typeOfScaffoldAvailableLoadClassModels;
        // DefaultsModel is the only single object besides Jobsite; everything else is a list.
        DefaultsModel = defaultsModel;
        EquipmentModels = equipmentModels;
        ScaffoldEquipmentModels = scaffoldEquipmentModels;
        RequestEquipmentModels = requestEquipmentModels;
        JobsiteAdditionalConditionModels = jobsiteAdditionalConditionModels;
        RequestJobsiteAdditionalConditionModels = requestJobsiteAdditionalConditionModels;
        ScaffoldAdditionalConditionModels = scaffoldAdditionalConditionModels;
        ScaffoldStateModels = scaffoldStateModels;
        ScaffoldTimelineModels = scaffoldTimelineModels;

        _loggerManager.End("4121801");
    }

    /// <summary>
    /// Also read by IsMobilePictureManagementOn, so replacing it changes that flag too.
    /// </summary>
    public JobsiteModel Jobsite { get; private set; }

    /// <summary>
    /// This is computed on every read rather than stored. A null Jobsite, for example before
    /// FillAsync or after a fill with null, gives false; otherwise it gives the jobsite's own flag.
    /// </summary>
    public bool IsMobilePictureManagementOn => Jobsite?.IsMobilePictureManagementOn ?? false;

    public List<ScaffoldModel> ScaffoldModels { get; private set; }

    public List<ScaffoldStatusModel> ScaffoldStatusModels { get; private set; }

    public List<ScaffoldStatusLogicModel> ScaffoldStatusLogicModels { get; private set; }

    public List<RequisitionModel> RequisitionModels { get; private set; }

    public List<EstimationModel> EstimationModels { get; private set; }

    public List<RequisitionByJobsiteModel> RequisitionByJobsiteModels { get; private set; }

    public List<WorkTypeModel> WorkTypeModels { get; private set; }

    public List<AreaModel> AreaModels { get; private set; }

    public List<ProjectModel> ProjectModels { get; private set; }

    public List<CostCode1Model> CostCode1Models { get; private set; }

    /// <summary>
    /// Inactive cost codes are kept apart from the active ones above, so a lookup needing both has
    /// to search both lists.
    /// </summary>
    public List<CostCode1Model> InactiveCostCode1Models { get; private set; }

    public List<CostCode2Model> CostCode2Models { get; private set; }

    public List<CostCode2Model> InactiveCostCode2Models { get; private set; }

    public List<CostCode3Model> CostCode3Models { get; private set; }

    public List<CostCode3Model> InactiveCostCode3Models { get; private set; }

    public List<YardModel> YardModels { get; private set; }

    public List<SupplierModel> SupplierModels { get; private set; }

    public List<DefaultMovementTypeModel> DefaultMovementTypeModels { get; private set; }

    public List<TeamModel> TeamModels { get; private set; }

    public List<PersonModel> PersonModels { get; private set; }

    public List<ArticleModel> ArticleModels { get; private set; }

    public List<JobsiteUtilizedArticleModel> JobsiteUtilizedArticleModels { get; private set; }

    public List<DisciplineModel> DisciplineModels { get; private set; }

    /// <summary>
    /// Inactive disciplines are likewise kept separate from DisciplineModels.
    /// </summary>
    public List<DisciplineModel> InactiveDisciplineModels { get; private set; }

    public List<PieceworkAccessoryModel> PieceworkAccessoryModels { get; private set; }

    public List<PieceworkAccessoryJobsiteUtilizedArticleModel> PieceworkAccessoryJobsiteUtilizedArticleModels { get; private set; }

    public List<PieceworkCountsheetGroupModel> PieceworkCountsheetGroupModels { get; private set; }

    public List<PieceworkCountsheetGroupPieceworkAccessoryModel> PieceworkCountsheetGroupPieceworkAccessoryModel { get; private set; }

    public List<RequestFormFieldDictionaryModel> RequestFormFieldDictionaryModels { get; private set; }

    public List<RequestFormTemplateGroupJobsiteCriteriaModel> RequestFormTemplateGroupJobsiteCriteriaModels { get; private set; }

    public List<RequestFormTemplateGroupModel> RequestFormTemplateGroupModels { get; private set; }

    public List<RequestFormTemplateModel> RequestFormTemplateModels { get; private set; }

    /// <summary>
    /// Inactive templates sit apart from RequestFormTemplateModels, so a lookup needing both has to
    /// search both lists.
    /// </summary>
    public List<RequestFormTemplateModel> RequestFormInactiveTemplateModels { get; private set; }

    public List<JobsiteSpecificRequestFormCriteriaModel> JobsiteSpecificRequestFormCriteriaModels { get; private set; }

    public List<ModBuildDismantleRatioModel> BuildDismantleRatioModels { get; private set; }

    public List<ModTypeOfScaffoldModel> TypeOfScaffoldModels { get; private set; }

    public List<ModTypeOfScaffoldAvailableLoadClassModel> TypeOfScaffoldAvailableLoadClassModels { get; private set; }

    public List<RequestModel> RequestModels { get; private set; }

    /// <summary>
    /// This is the only property with a public setter, so code outside FillAsync can replace it
    /// independently of the rest of the snapshot.
    /// </summary>
    public List<RequisitionTypeModel> RequisitionTypeModels { get; set; }

    public List<LemModel> LemModels { get; private set; }

    public DefaultsModel DefaultsModel { get; private set; }

    public List<EquipmentModel> EquipmentModels { get; private set; }

    public List<ScaffoldEquipmentModel> ScaffoldEquipmentModels { get; private set; }

    public List<RequestEquipmentModel> RequestEquipmentModels { get; private set; }

    public List<JobsiteAdditionalConditionModel> JobsiteAdditionalConditionModels { get; private set; }

    public List<RequestJobsiteAdditionalConditionModel> RequestJobsiteAdditionalConditionModels { get; private set; }

    public List<ScaffoldAdditionalConditionModel> ScaffoldAdditionalConditionModels { get; private set; }

    public List<ScaffoldStateModel> ScaffoldStateModels { get; private set; }

    /// <summary>
    /// Like the other lists, this is shared with the caller that passed it to FillAsync, not
    /// copied.
    /// </summary>
    public List<ScaffoldTimelineModel> ScaffoldTimelineModels { get; private set; }

}
