/*
 * Codes that name a referenced item that does not exist, from LEMs and scaffolds to suppliers,
 * plus requests and work packages that are overwritten, changed or broken. Values run from zero in
 * declaration order, so inserting a member renumbers every member after it.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum HarmedCode
{
    LemNotExist,
    MovementNotExist,
    InspectionNotExist,
    InspectorNotExist,
    TeamNotExist,
    ProjectNotExist,
    AreaNotExist,
    ScaffoldNotExist,
    WorkTypeNotExist,
    WorkerNotExist,
    CostCode1NotExist,
    CostCode2NotExist,
    CostCode3NotExist,
    ScaffoldStatusNotExist,
    WorkPackageNotExist,
    RequisitionNotExist,
    YardNotExist,
    ArticleNotExist,
    PieceworkAccessoryNotExist,
    DisciplineNotExist,
    ModTypeOfScaffoldNotExist,
    ModBuildDismantleRatioNotExist,
    RequisitionTypeAndScaffoldToRecheck,
    RequestFormTemplateNotExist,
    RequestIsOverwritten,
    TemplateOrCriteriaChanged,
    RequestFormIsBroken,
    InspectionIsBroken,
    WorkPackageIsOverwritten,
    SupplierNotExist
}
