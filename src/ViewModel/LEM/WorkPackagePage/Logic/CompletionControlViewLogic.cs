/*
 * Computes the completion slider's value, visibility, mandatory flag and enabled state from page
 * state. Visibility depends on the scaffold status logic: the slider shows only when the jobsite
 * has LEM enabled and the status selected there sets ShowCompletionSlider. The value comes from
 * page state for completion, page-load and cost-code changes, and resets to 0 on project changes.
 * Otherwise it is read from the requisition, then from the selected scaffold.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic;

public class CompletionControlViewLogic : ICompletionControlViewLogic
{
    private readonly IAppDataContainer _data;
    private readonly IWorkPackageViewLogicHelper _helper;
    private readonly IScaffoldStatusControlViewLogic _scaffoldStatusControlViewLogic;

    public CompletionControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper, IScaffoldStatusControlViewLogic scaffoldStatusControlViewLogic)
    {
        _data = data;
        _helper = helper;
        _scaffoldStatusControlViewLogic = scaffoldStatusControlViewLogic;
    }

    public int GetControlValue(WorkPackagePageState pageState)
    {
        // For these change sources the value already in page state is used, and null becomes 0.
        if (_helper.IsCompletionChangeSource(pageState)) return pageState.Completion ?? 0;
        if (_helper.IsLoadPageChangeSource(pageState)) return pageState.Completion ?? 0;
        if (_helper.IsCostCodeChangeSource(pageState)) return pageState.Completion ?? 0;
        if (_helper.IsProjectChangeSource(pageState)) return 0;

        if (pageState.Requisition != null)
        {
            // The stored requisition's completion is preferred. The copy in page state is used
            // when no stored requisition matches or its completion is null.
            var requisition = _data.RequisitionModels.FirstOrDefault(x => x.Id == pageState.Requisition.Id);
            if (requisition != null)
            {
                if (requisition.Completion != null)
                {
                    return requisition.Completion.Value;
                }
            }
            return pageState.Requisition.Completion ?? 0;
        }

        // A hidden slider reports 0 rather than the scaffold's completion.
        if (!GetControlIsVisible(pageState)) return 0;
        var scaffold = _helper.GetScaffoldModel(pageState);
        if (scaffold != null)
        {
            if (scaffold.Completion.HasValue) return scaffold.Completion.Value;
            return 0;
        }

        return 0;
    }

    public bool GetControlIsVisible(WorkPackagePageState pageState)
    {
        var selectedStatus = _scaffoldStatusControlViewLogic.GetControlSelectedItem(pageState);
        return _data.Jobsite.IsLemEnabled && (selectedStatus?.ShowCompletionSlider ?? false);
    }

    public bool GetControlIsMandatory(WorkPackagePageState pageState)
    {
        // Mandatory only while a scaffold is resolved and completion is exactly 0. A null
        // completion does not equal 0, so it does not make the slider mandatory.
        return _helper.GetScaffoldModel(pageState) != null && pageState.Completion == 0;
    }

    public bool GetControlIsEnabled(WorkPackagePageState pageState)
    {
        return pageState.PageMode != PageMode.ReadOnly;
    }
}
