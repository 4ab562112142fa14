/*
 * Defines three cost code picker logics that differ only in which numbered cost code property,
 * model list, inactive list and mandatory flag they use. Each constructor assigns the delegates
 * declared in the shared base class, so the base's selection and inactive-code rules run against
 * that level's data. A read-only page offers just the code already in page state, or an empty
 * list. An editable page offers every model of that level as view models sorted by label. The
 * mandatory flag comes straight from the jobsite setting for that level.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.Models.Base;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic;

public class CostCode1ControlViewLogic : CostCodeControlViewLogicBase<CostCode1Model>, ICostCode1ControlViewLogic
{
    public CostCode1ControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper)
        : base(data, helper)
    {
        // Stored as a delegate so that the base class reaches it through GetControlSourceData.
        GetCostCodeModels = pageState =>
        {
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if (pageState.CostCode1 != null)
                    return [pageState.CostCode1];
                return [];
            }
            // FullName appends the description in parentheses when there is one. For example,
            // label A1 with description Pipe gives "A1 (Pipe)". Without a description it is the
            // label, or an empty string if the label is null.
            var list = _data.CostCode1Models
                .Select(x => new CostCodeViewModel
                {
                    Id = x.Id,
                    Label = x.Label,
                    FullName = !string.IsNullOrEmpty(x.Description) ? $"{x.Label} ({x.Description})" : x.Label ?? "",
                    IsDeleted = x.IsDeleted,
                    IsActive = x.IsActive
                })
                .ToList();
            // Sorting happens after projection, and OrderBy keeps input order among equal labels.
            var result = list.OrderBy(x => x.Label);
            return result.ToList();
        };

        GetCostCode = pageState => pageState.CostCode1;
        GetCostCodeIdFromScaffold = scaffold => scaffold.CostCode1Id;
        // The base class calls this only after checking that Requisition is not null.
        GetCostCodeIdFromRequisition = pageState => pageState.Requisition.CostCode1Id;
        // Inactive codes are held apart from CostCode1Models and cast to the base model type that
        // the shared inactive lookup expects.
        GetInactiveCostCodeList = () => _data.InactiveCostCode1Models.Cast<CostCodeBaseModel>().ToList();
    }

    public override bool GetControlIsMandatory(WorkPackagePageState pageState)
    {
        // Only the jobsite setting decides, and page state is ignored.
        return _data.Jobsite.IsCostCode1Mandatory;
    }
}

public class CostCode2ControlViewLogic : CostCodeControlViewLogicBase<CostCode2Model>, ICostCode2ControlViewLogic
{
    public CostCode2ControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper)
        : base(data, helper)
    {
        // Uses the same projection, FullName rule and label ordering as level 1, over the level-2
        // models.
        GetCostCodeModels = pageState =>
        {
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if (pageState.CostCode2 != null)
                    return [pageState.CostCode2];
                return [];
            }
            var list = _data.CostCode2Models
                .Select(x => new CostCodeViewModel
                {
                    Id = x.Id,
                    Label = x.Label,
                    FullName = !string.IsNullOrEmpty(x.Description) ? $"{x.Label} ({x.Description})" : x.Label ?? "",
                    IsDeleted = x.IsDeleted,
                    IsActive = x.IsActive
                })
                .ToList();
            var result = list.OrderBy(x => x.Label);
            return result.ToList();
        };

        GetCostCode = pageState => pageState.CostCode2;
        GetCostCodeIdFromScaffold = scaffold => scaffold.CostCode2Id;
        // As with level 1, this is reached only once a requisition is known to be set.
        GetCostCodeIdFromRequisition = pageState => pageState.Requisition.CostCode2Id;
        // Supplies level-2 inactive codes for the base class's inactive lookup.
        GetInactiveCostCodeList = () => _data.InactiveCostCode2Models.Cast<CostCodeBaseModel>().ToList();
    }

    public override bool GetControlIsMandatory(WorkPackagePageState pageState)
    {
        return _data.Jobsite.IsCostCode2Mandatory;
    }
}

public class CostCode3ControlViewLogic : CostCodeControlViewLogicBase<CostCode3Model>, ICostCode3ControlViewLogic
{
    public CostCode3ControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper)
        : base(data, helper)
    {
        // Uses the same projection and ordering as the other levels, over the level-3 models.
        GetCostCodeModels = pageState =>
        {
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if (pageState.CostCode3 != null)
                    return [pageState.CostCode3];
                return [];
            }
            var list = _data.CostCode3Models
                .Select(x => new CostCodeViewModel
                {
                    Id = x.Id,
                    Label = x.Label,
                    FullName = !string.IsNullOrEmpty(x.Description) ? $"{x.Label} ({x.Description})" : x.Label ?? "",
                    IsDeleted = x.IsDeleted,
                    IsActive = x.IsActive
                })
                .ToList();
            var result = list.OrderBy(x => x.Label);
            return result.ToList();
        };

        GetCostCode = pageState => pageState.CostCode3;
        GetCostCodeIdFromScaffold = scaffold => scaffold.CostCode3Id;
        // Reached only after the base class has checked that Requisition is not null.
        GetCostCodeIdFromRequisition = pageState => pageState.Requisition.CostCode3Id;
        GetInactiveCostCodeList = () => _data.InactiveCostCode3Models.Cast<CostCodeBaseModel>().ToList();
    }

    public override bool GetControlIsMandatory(WorkPackagePageState pageState)
    {
        // Taken only from the level-3 jobsite setting.
        return _data.Jobsite.IsCostCode3Mandatory;
    }
}
