/*
 * Declares asynchronous lookups of jobsite reference data, each single-item getter taking a string
 * id except GetCurrentJobsite. The data spans jobsites, projects, areas, requisitions,
 * estimations, three cost-code levels, yards and suppliers. It also covers movement types,
 * articles, disciplines, scaffold types and ratios, equipment and additional conditions.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Managers;

public interface IJobsiteManager
{
    Task<JobsiteModel> GetJobsite(string id);

    /// <summary>
    /// Takes no id, unlike GetJobsite, so the implementation decides which jobsite is current.
    /// </summary>
    Task<JobsiteModel> GetCurrentJobsite();

    Task<ProjectModel> GetProject(string id);

    /// <summary>
    /// Like most list methods here, notDeleted defaults to false, so a call with no arguments
    /// passes false.
    /// </summary>
    Task<List<ProjectModel>> GetProjectList(bool notDeleted = false);

    Task<AreaModel> GetArea(string id);

    Task<List<AreaModel>> GetAreaList(bool notDeleted = false);

    Task<RequisitionModel> GetRequisition(string requisitionId);

    Task<List<RequisitionModel>> GetRequisitionList(bool notDeleted = false);

    Task<List<EstimationModel>> GetEstimationList(bool notDeleted = false);

    Task<List<RequisitionByJobsiteModel>> GetRequisitionByJobsiteList(bool notDeleted = false);

    Task<CostCode1Model> GetCostCode1(string costCode1Id);

    Task<List<CostCode1Model>> GetCostCodes1(bool notDeleted = false);

    /// <summary>
    /// Inactive lists are separate methods with no parameters, not a flag on GetCostCodes1. The
    /// same pattern repeats for cost-code levels 2 and 3 and for disciplines.
    /// </summary>
    Task<List<CostCode1Model>> GetInactiveCostCodes1();

    Task<CostCode2Model> GetCostCode2(string costCode2Id);

    Task<List<CostCode2Model>> GetCostCodes2(bool notDeleted = false);

    Task<List<CostCode2Model>> GetInactiveCostCodes2();

    Task<CostCode3Model> GetCostCode3(string costCode3Id);

    Task<List<CostCode3Model>> GetCostCodes3(bool notDeleted = false);

    Task<List<CostCode3Model>> GetInactiveCostCodes3();

    Task<List<YardModel>> GetYardList(bool notDeleted = false);

    Task<List<SupplierModel>> GetSupplierList(bool notDeleted = false);

    Task<YardModel> GetYard(string id);

    Task<SupplierModel> GetSupplier(string id);

    /// <summary>
    /// This is the only list method here with no notDeleted parameter at all.
    /// </summary>
    Task<List<DefaultMovementTypeModel>> GetDefaultMovementTypeList();

    /// <summary>
    /// Unlike the other members it has no Get prefix, though it is likewise an async list query
    /// with notDeleted defaulting to false.
    /// </summary>
    Task<List<ArticleModel>> ArticleList(bool notDeleted = false);

    Task<List<JobsiteUtilizedArticleModel>> GetJobsiteUtilizedArticleList(bool notDeleted = false);

    Task<List<DisciplineModel>> GetDisciplineList(bool notDeleted = false);

    Task<List<DisciplineModel>> GetInactiveDisciplineList();

    Task<List<ModBuildDismantleRatioModel>> GetBuildDismantleRatioList(bool notDeleted = false);

    Task<List<ModTypeOfScaffoldModel>> GetTypeOfScaffoldList(bool notDeleted = false);

    Task<List<ModTypeOfScaffoldAvailableLoadClassModel>> GetTypeOfScaffoldAvailableLoadClassList(bool notDeleted = false);

    Task<List<EquipmentModel>> GetEquipmentList(bool notDeleted = false);

    /// <summary>
    /// notDeleted has no default here, so every caller must pass it; the same holds for
    /// GetScaffoldAdditionalConditionModelList below.
    /// </summary>
    Task<List<ScaffoldEquipmentModel>> GetScaffoldEquipmentList(bool notDeleted);

    Task<List<JobsiteAdditionalConditionModel>> GetJobsiteAdditionalConditionList(bool notDeleted = false);

    Task<List<ScaffoldAdditionalConditionModel>> GetScaffoldAdditionalConditionModelList(bool notDeleted);
}
