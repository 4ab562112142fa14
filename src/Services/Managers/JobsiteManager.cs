/*
 * Serves read-only lookups of jobsite reference data: each method reads one kind of record from
 * its repository on the shared repository set and returns it as is, or sorted in two cases. Every
 * method wraps its single repository call in a Start call and an End call on the logger manager,
 * and gives End a string literal that differs from method to method. Most list methods take a
 * notDeleted flag. When it is false they return every stored record, and when it is true they
 * apply a per-entity filter that always drops deleted records and, for some entities, inactive
 * ones as well. The two fields are set only in the constructor, so no state carries over between
 * calls.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.Managers;

/// <summary>
/// None of the Start/End pairs sit in a try/finally, so if a repository call throws, the exception
/// reaches the caller and End is not called after that Start.
/// </summary>
public class JobsiteManager : IJobsiteManager
{
    /// <summary>
    /// Used only for the Start/End pair around each query; nothing else is logged.
    /// </summary>
    private readonly ILoggerManager _loggerManager;
    /// <summary>
    /// Gives access to every repository read here, and each method uses exactly one of them per
    /// call.
    /// </summary>
    private readonly IRepositorySet _repositorySet;

    /// <summary>
    /// Stores both dependencies as given, with no null check, so a null argument first shows up as
    /// a NullReferenceException when a method runs.
    /// </summary>
    public JobsiteManager(IRepositorySet repositorySet, ILoggerManager loggerManager)
    {
        _loggerManager = loggerManager;
        _repositorySet = repositorySet;
    }

    public async Task<JobsiteModel> GetJobsite(string id)
    {
        _loggerManager.Start();
        // Matches by Id through a predicate, whereas GetRequisition and the cost code getters pass
        // the id to the repository's id overload.
        var result = await _repositorySet.JobsiteRepository.GetAsync(x => x.Id == id);
        _loggerManager.End("2543368");
        return result;
    }

    public async Task<JobsiteModel> GetCurrentJobsite()
    {
        _loggerManager.Start();
        // Loads every jobsite and keeps the first one in the order the repository returns them, so
        // which jobsite counts as current depends on that order; if there are no jobsites,
        // FirstOrDefault gives the default value.
        var result = (await _repositorySet.JobsiteRepository.GetAllAsync()).FirstOrDefault();
        _loggerManager.End("0112817");
        return result;
    }

    public async Task<ProjectModel> GetProject(string id)
    {
        _loggerManager.Start();
        var result = await _repositorySet.ProjectRepository.GetAsync(x => x.Id == id);
        _loggerManager.End("3177223");
        return result;
    }

    public async Task<List<ProjectModel>> GetProjectList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // With notDeleted true, only IsDeleted false is required, so inactive projects still come
        // back, unlike the cost code, yard and supplier lists, which also require IsActive true.
        var result = notDeleted
            ? await _repositorySet.ProjectRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.ProjectRepository.GetAllAsync();
        _loggerManager.End("5708053");
        return result;
    }

    public async Task<AreaModel> GetArea(string id)
    {
        _loggerManager.Start();
        var result = await _repositorySet.AreaRepository.GetAsync(x => x.Id == id);
        _loggerManager.End("6111539");
        return result;
    }

    public async Task<List<AreaModel>> GetAreaList(bool notDeleted = false)
    {
        _loggerManager.Start();
        var result = notDeleted
            ? await _repositorySet.AreaRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.AreaRepository.GetAllAsync();
        _loggerManager.End("7853238");
        return result;
    }

    public async Task<RequisitionModel> GetRequisition(string requisitionId)
    {
        _loggerManager.Start();
        // Goes through the repository's id overload rather than an Id predicate.
        var requisition = await _repositorySet.RequisitionRepository.GetAsync(requisitionId);
        _loggerManager.End("5601136");
        return requisition;
    }

    public async Task<List<RequisitionModel>> GetRequisitionList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // With notDeleted true, a requisition must have IsDeleted false and IsActive true, so one
        // that is not deleted but inactive is left out.
        var list = notDeleted
            ? await _repositorySet.RequisitionRepository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == true)
            : await _repositorySet.RequisitionRepository.GetAllAsync();
        _loggerManager.End("7852379");
        // ToList builds a new List from the repository result before it is returned.
        return list.ToList();
    }

    public async Task<List<EstimationModel>> GetEstimationList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // Estimations are filtered on deletion only.
        var list = notDeleted
            ? await _repositorySet.EstimationRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.EstimationRepository.GetAllAsync();
        _loggerManager.End("2418293");
        return list.ToList();
    }

    public async Task<List<RequisitionByJobsiteModel>> GetRequisitionByJobsiteList(bool notDeleted = false)
    {
        _loggerManager.Start();
        var list = notDeleted
            ? await _repositorySet.RequisitionByJobsiteRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.RequisitionByJobsiteRepository.GetAllAsync();
        _loggerManager.End("7836180");
        return list.ToList();
    }

    public async Task<CostCode1Model> GetCostCode1(string costCode1Id)
    {
        _loggerManager.Start();
        var costCode1 = await _repositorySet.CostCode1Repository.GetAsync(costCode1Id);
        _loggerManager.End("6888649");
        return costCode1;
    }

    public async Task<List<CostCode1Model>> GetCostCodes1(bool notDeleted = false)
    {
        _loggerManager.Start();
        // This active filter and the one in GetInactiveCostCodes1 split the non-deleted records by
        // IsActive. For example, a record with IsDeleted false and IsActive false is returned only
        // by the inactive call, and a deleted record by neither.
        var costCodes1 = notDeleted
            ? await _repositorySet.CostCode1Repository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == true)
            : await _repositorySet.CostCode1Repository.GetAllAsync();
        _loggerManager.End("1812257");
        return costCodes1;
    }

    public async Task<List<CostCode1Model>> GetInactiveCostCodes1()
    {
        _loggerManager.Start();
        // Takes no flag: deleted records are always excluded, and only the inactive ones remain.
        var costCodes1 = await _repositorySet.CostCode1Repository.GetAllAsync(x =>
            x.IsDeleted == false && x.IsActive == false);
        _loggerManager.End("6806338");
        return costCodes1;
    }

    public async Task<CostCode2Model> GetCostCode2(string costCode2Id)
    {
        _loggerManager.Start();
        var costCode2 = await _repositorySet.CostCode2Repository.GetAsync(costCode2Id);
        _loggerManager.End("9710251");
        return costCode2;
    }

    public async Task<List<CostCode2Model>> GetCostCodes2(bool notDeleted = false)
    {
        _loggerManager.Start();
        // Same active/inactive split as for the first cost code level, paired with
        // GetInactiveCostCodes2.
        var costCodes2 = notDeleted
            ? await _repositorySet.CostCode2Repository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == true)
            : await _repositorySet.CostCode2Repository.GetAllAsync();
        _loggerManager.End("1105303");
        return costCodes2;
    }

    public async Task<List<CostCode2Model>> GetInactiveCostCodes2()
    {
        _loggerManager.Start();
        // Returns the non-deleted, inactive counterpart of GetCostCodes2(true).
        var costCodes2 = await _repositorySet.CostCode2Repository.GetAllAsync(x =>
            x.IsDeleted == false && x.IsActive == false);
        _loggerManager.End("7889064");
        return costCodes2;
    }

    public async Task<CostCode3Model> GetCostCode3(string costCode3Id)
    {
        _loggerManager.Start();
        var costCode3 = await _repositorySet.CostCode3Repository.GetAsync(costCode3Id);
        _loggerManager.End("0922412");
        return costCode3;
    }

    public async Task<List<CostCode3Model>> GetCostCodes3(bool notDeleted = false)
    {
        _loggerManager.Start();
        // Same split again, paired with GetInactiveCostCodes3.
        var costCodes3 = notDeleted
            ? await _repositorySet.CostCode3Repository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == true)
            : await _repositorySet.CostCode3Repository.GetAllAsync();
        _loggerManager.End("2023084");
        return costCodes3;
    }

    public async Task<List<CostCode3Model>> GetInactiveCostCodes3()
    {
        _loggerManager.Start();
        var costCodes3 = await _repositorySet.CostCode3Repository.GetAllAsync(x =>
            x.IsDeleted == false && x.IsActive == false);
        _loggerManager.End("1928867");
        return costCodes3;
    }

    public async Task<List<YardModel>> GetYardList(bool notDeleted = false)
    {
        _loggerManager.Start();
        var list = notDeleted
            ? await _repositorySet.YardRepository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == true)
            : await _repositorySet.YardRepository.GetAllAsync();
        // OrderBy sorts ascending by Label after filtering and is stable, so yards with equal
        // labels keep the repository's relative order; labels B1, A, B2, where B1 and B2 share the
        // label B, come out as A, B1, B2.
        var orderedList = list.OrderBy(x => x.Label).ToList();
        _loggerManager.End("0513737");
        return orderedList;
    }

    public async Task<List<SupplierModel>> GetSupplierList(bool notDeleted = false)
    {
        _loggerManager.Start();
        var list = notDeleted
            ? await _repositorySet.SupplierRepository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == true)
            : await _repositorySet.SupplierRepository.GetAllAsync();
        // Suppliers get the same ascending, stable Label sort as yards; the other list methods
        // return records in repository order.
        var orderedList = list.OrderBy(x => x.Label).ToList();
        _loggerManager.End("9999944");
        return orderedList;
    }

    public async Task<YardModel> GetYard(string id)
    {
        _loggerManager.Start();
        var result = await _repositorySet.YardRepository.GetAsync(x => x.Id == id);
        _loggerManager.End("6878407");
        return result;
    }

    public async Task<SupplierModel> GetSupplier(string id)
    {
        _loggerManager.Start();
        var result = await _repositorySet.SupplierRepository.GetAsync(x => x.Id == id);
        _loggerManager.End("6684847");
        return result;
    }

    public async Task<List<DefaultMovementTypeModel>> GetDefaultMovementTypeList()
    {
        _loggerManager.Start();
        // No notDeleted flag, so every stored default movement type is returned, deleted or not.
        var list = await _repositorySet.DefaultMovementTypeRepository.GetAllAsync();
        _loggerManager.End("6337799");
        return list;
    }

    public async Task<List<ArticleModel>> ArticleList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // Articles need IsDeleted false and IsActive true when notDeleted is set.
        var list = notDeleted
            ? await _repositorySet.ArticleRepository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == true)
            : await _repositorySet.ArticleRepository.GetAllAsync();
        _loggerManager.End("3056321");
        return list;
    }

    public async Task<List<JobsiteUtilizedArticleModel>> GetJobsiteUtilizedArticleList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // The strictest filter in the class: besides IsDeleted false and IsActive true,
        // IsMasterOrJobsiteSpecificArticleActive must be true, so an active utilized article whose
        // flag is false is dropped.
        var list = notDeleted
            ? await _repositorySet.JobsiteUtilizedArticleRepository.GetAllAsync(x =>
                x.IsDeleted == false && x.IsActive == true && x.IsMasterOrJobsiteSpecificArticleActive == true)
            : await _repositorySet.JobsiteUtilizedArticleRepository.GetAllAsync();
        _loggerManager.End("3775130");
        return list;
    }

    public async Task<List<DisciplineModel>> GetDisciplineList(bool notDeleted = false)
    {
        _loggerManager.Start();
        var list = notDeleted
            ? await _repositorySet.DisciplineRepository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == true)
            : await _repositorySet.DisciplineRepository.GetAllAsync();
        _loggerManager.End("0135156");

        return list;
    }

    public async Task<List<DisciplineModel>> GetInactiveDisciplineList()
    {
        _loggerManager.Start();
        // Pairs with GetDisciplineList(true), which returns the other half of the non-deleted
        // disciplines split by IsActive.
        var list = await _repositorySet.DisciplineRepository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == false);
        _loggerManager.End("0139392");

        return list;
    }

    public async Task<List<ModBuildDismantleRatioModel>> GetBuildDismantleRatioList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // Ratios are filtered on activity as well as deletion when notDeleted is set.
        var list = notDeleted
            ? await _repositorySet.ModBuildDismantleRatioRepository.GetAllAsync(x => x.IsDeleted == false && x.IsActive == true)
            : await _repositorySet.ModBuildDismantleRatioRepository.GetAllAsync();
        _loggerManager.End("6898796");

        return list;
    }

    public async Task<List<ModTypeOfScaffoldModel>> GetTypeOfScaffoldList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // Only deletion is filtered for scaffold types, whatever their other flags.
        var list = notDeleted
            ? await _repositorySet.ModTypeOfScaffoldRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.ModTypeOfScaffoldRepository.GetAllAsync();
        _loggerManager.End("2788949");

        return list;
    }

    public async Task<List<ModTypeOfScaffoldAvailableLoadClassModel>> GetTypeOfScaffoldAvailableLoadClassList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // Load class entries are likewise filtered on deletion only.
        var list = notDeleted
            ? await _repositorySet.ModTypeOfScaffoldAvailableLoadClassRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.ModTypeOfScaffoldAvailableLoadClassRepository.GetAllAsync();
        _loggerManager.End("7228509");

        return list;
    }

    public async Task<List<EquipmentModel>> GetEquipmentList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // Equipment is filtered on deletion only.
        var list = notDeleted
            ? await _repositorySet.EquipmentRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.EquipmentRepository.GetAllAsync();
        _loggerManager.End("6665335");

        return list;
    }

    /// <summary>
    /// notDeleted has no default here, unlike most list methods, so every caller must pass it
    /// explicitly.
    /// </summary>
    public async Task<List<ScaffoldEquipmentModel>> GetScaffoldEquipmentList(bool notDeleted)
    {
        _loggerManager.Start();
        var list = notDeleted
            ? await _repositorySet.ScaffoldEquipmentRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.ScaffoldEquipmentRepository.GetAllAsync();
        _loggerManager.End("9366864");

        return list;
    }

    public async Task<List<JobsiteAdditionalConditionModel>> GetJobsiteAdditionalConditionList(bool notDeleted = false)
    {
        _loggerManager.Start();
        // Jobsite additional conditions drop only deleted records when notDeleted is true.
        var list = notDeleted
            ? await _repositorySet.JobsiteAdditionalConditionRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.JobsiteAdditionalConditionRepository.GetAllAsync();
        _loggerManager.End("4169530");

        return list;
    }

    /// <summary>
    /// Also needs an explicit notDeleted argument; when it is true, only deleted records are
    /// dropped.
    /// </summary>
    public async Task<List<ScaffoldAdditionalConditionModel>> GetScaffoldAdditionalConditionModelList(bool notDeleted)
    {
        _loggerManager.Start();
        var list = notDeleted
            ? await _repositorySet.ScaffoldAdditionalConditionRepository.GetAllAsync(x => x.IsDeleted == false)
            : await _repositorySet.ScaffoldAdditionalConditionRepository.GetAllAsync();
        _loggerManager.End("7625641");

        return list;
    }
}
