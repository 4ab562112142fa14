/*
 * Provides shared logic for a cost code picker, driven by delegates that a derived class assigns
 * in its constructor before any method runs, because the methods here call them. It forwards the
 * source list, resolves the selected code from the change source, and disables the picker while a
 * requisition is chosen or the page is read-only. It also finds an inactive code that a
 * requisition still refers to but the offered list lacks.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.Models.Base;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic;

public class CostCodeControlViewLogicBase<T> : ICostCodeControlViewLogic
    where T : CostCodeBaseModel
{
    protected IAppDataContainer _data;
    protected IWorkPackageViewLogicHelper _helper;
    /// <summary>
    /// Builds the list offered by the picker.
    /// </summary>
    protected Func<WorkPackagePageState, List<CostCodeViewModel>> GetCostCodeModels;
    protected Func<WorkPackagePageState, CostCodeViewModel?> GetCostCode;
    /// <summary>
    /// Reads this level's cost code id from a scaffold model.
    /// </summary>
    protected Func<ScaffoldModel, string?> GetCostCodeIdFromScaffold;
    protected Func<WorkPackagePageState, string?> GetCostCodeIdFromRequisition;
    protected Func<List<CostCodeBaseModel>> GetInactiveCostCodeList;

    public CostCodeControlViewLogicBase(IAppDataContainer data, IWorkPackageViewLogicHelper helper)
    {
        _data = data;
        _helper = helper;
    }

    public virtual List<CostCodeViewModel> GetControlSourceData(WorkPackagePageState pageState)
    {
        return GetCostCodeModels(pageState);
    }

    /// <summary>
    /// Checks run in order, so the first matching change source decides. For example, a work type
    /// change with a work type chosen returns the page's code even if a requisition is set.
    /// </summary>
    public virtual CostCodeViewModel? GetControlSelectedItem(WorkPackagePageState pageState)
    {
        // Project and area changes clear the selection, as does a scaffold change that cleared the
        // scaffold.
        if (_helper.IsProjectChangeSource(pageState))
        {
            return null;
        }
        if (_helper.IsAreaChangeSource(pageState))
        {
            return null;
        }
        if (_helper.IsScaffoldChangeSource(pageState) && pageState.SelectedScaffold == null)
        {
            return null;
        }
        if (_helper.IsCostCodeChangeSource(pageState))
        {
            return GetCostCode(pageState);
        }
        if (_helper.IsLoadPageChangeSource(pageState))
        {
            return GetCostCode(pageState);
        }
        // Looked up once and reused by the work type branch and the scaffold fallback below.
        var scaffold = _helper.GetScaffoldModel(pageState);
        if (_helper.IsWorkTypeChangeSource(pageState))
        {
            // A cleared work type falls back to the scaffold's own code, and the returned view
            // model carries only an Id.
            if (pageState.WorkType == null && scaffold != null)
            {
                return new CostCodeViewModel { Id = GetCostCodeIdFromScaffold(scaffold) };
            }
            return GetCostCode(pageState);
        }
        if (_helper.IsCompletionChangeSource(pageState))
        {
            return GetCostCode(pageState);
        }
        // Past the change-source checks, a requisition takes precedence over the scaffold, and the
        // page's own code is the last resort.
        if (pageState.Requisition != null)
        {
            return new CostCodeViewModel { Id = GetCostCodeIdFromRequisition(pageState) };
        }
        if (scaffold != null)
        {
            return new CostCodeViewModel { Id = GetCostCodeIdFromScaffold(scaffold) };
        }
        return GetCostCode(pageState);
    }

    public virtual bool GetControlIsEnabled(WorkPackagePageState pageState)
    {
        // Disabled whenever a requisition is chosen, as well as on read-only pages.
        return pageState.Requisition == null && pageState.PageMode != PageMode.ReadOnly;
    }

    public virtual bool GetControlIsMandatory(WorkPackagePageState pageState)
    {
        return false;
    }

    /// <summary>
    /// Returns null unless a requisition and a scaffold are both set, the selected id is the
    /// requisition's code, and that code is missing from the offered list. A work type change that
    /// cleared the work type also yields null.
    /// </summary>
    public CostCodeViewModel? GetInactiveCostCodeFromRequisition(WorkPackagePageState pageState, string selectedCostCodeId, List<CostCodeViewModel> costCodeList)
    {
        if (pageState.Requisition != null
            && pageState.SelectedScaffold != null
            && (!_helper.IsWorkTypeChangeSource(pageState) || pageState.WorkType != null)
            && selectedCostCodeId == GetCostCodeIdFromRequisition(pageState)
            && !costCodeList.Exists(c => c.Id == GetCostCodeIdFromRequisition(pageState))
            )
        {
            // Projected like the active list, and null if the inactive list also lacks the id.
            return GetInactiveCostCodeList().Where(c => c.Id == GetCostCodeIdFromRequisition(pageState))
                .Select(x => new CostCodeViewModel
                {
                    Id = x.Id,
                    Label = x.Label,
                    FullName = !string.IsNullOrEmpty(x.Description) ? $"{x.Label} ({x.Description})" : x.Label ?? ""
                    , IsDeleted = x.IsDeleted
                    , IsActive = x.IsActive
                })
                .FirstOrDefault();
        }
        return null;
    }
}
