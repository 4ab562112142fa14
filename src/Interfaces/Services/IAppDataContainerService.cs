/*
 * Declares lookups of jobsite, scaffold, project, area, status, discipline and cost-code models,
 * plus requisition and estimation lists per scaffold id. FillAsync is the only asynchronous
 * member. Every other member returns its result directly, and IsDataFilled exposes a readiness
 * flag.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Services;

public interface IAppDataContainerService
{
    bool IsDataFilled { get; }
    JobsiteModel GetJobsite();
    ScaffoldModel GetScaffoldByRequisitionId(string requisitionId);
    ScaffoldModel GetScaffold(string id);
    ScaffoldModel GetScaffoldByLabel(string label);
    ProjectModel GetProject(string id);
    AreaModel GetArea(string id);
    List<RequisitionModel> GetRequisitions(string scaffoldId);
    List<EstimationModel> GetEstimations(string scaffoldId);
    /// <summary>
    /// pattern defaults to null, so callers may omit it.
    /// </summary>
    List<ScaffoldModel> GetScaffoldList(string pattern = null);
    ScaffoldStatusModel GetScaffoldStatus(string id);
    DisciplineModel GetDiscipline(string id);
    CostCode1Model GetCostCode1(string id);
    CostCode2Model GetCostCode2(string id);
    CostCode3Model GetCostCode3(string id);
    Task FillAsync();
    List<YardModel> GetYardsForDeliveryAndReturn();
    List<YardModel> GetYardsForInflowAndOutflow();
}
