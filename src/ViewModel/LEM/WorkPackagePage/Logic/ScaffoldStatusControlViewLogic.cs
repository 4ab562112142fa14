/*
 * Drives the scaffold status drop-down on the work package page. The control is never enabled, so
 * its value is derived rather than picked. The selection is worked out from WorkPackagePageState
 * in a fixed order: a project or area change clears it, and several change sources keep it. A work
 * type change takes the work type's status; otherwise a chosen requisition, then a chosen
 * scaffold, supplies it. CreateScaffoldStatusViewModel maps stored models for both the options and
 * the selection.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;
using System.Collections.Generic;
using System.Linq;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic;

public class ScaffoldStatusControlViewLogic : IScaffoldStatusControlViewLogic, IDropDownControlViewLogic<ScaffoldStatusViewModel, WorkPackagePageState>
{
    private readonly IAppDataContainer _data;
    private readonly IWorkPackageViewLogicHelper _helper;

    public ScaffoldStatusControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper)
    {
        _data = data;
        _helper = helper;
    }

    /// <summary>
    /// Read-only mode offers just the current status, or an empty list when none is set.
    /// </summary>
    public List<ScaffoldStatusViewModel> GetControlSourceData(WorkPackagePageState pageState)
    {
        if (pageState.PageMode == PageMode.ReadOnly)
        {
            if (pageState.ScaffoldStatus != null)
            {
                return new List<ScaffoldStatusViewModel> { pageState.ScaffoldStatus };
            }

            return [];
        }

        return _data.ScaffoldStatusModels.Select(CreateScaffoldStatusViewModel).ToList();
    }

    /// <summary>
    /// The checks run top to bottom and the first match wins, so their order decides the result.
    /// For example, a status change with a status set does not return early; it falls through to
    /// the requisition and scaffold lookups below.
    /// </summary>
    public ScaffoldStatusViewModel? GetControlSelectedItem(WorkPackagePageState pageState)
    {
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

        if (_helper.IsStatusChangeSource(pageState) && pageState.ScaffoldStatus == null)
        {
            return null;
        }

        if (_helper.IsCostCodeChangeSource(pageState))
        {
            return pageState.ScaffoldStatus;
        }

        if (_helper.IsCompletionChangeSource(pageState))
        {
            return pageState.ScaffoldStatus;
        }

        if (_helper.IsLoadPageChangeSource(pageState))
        {
            return pageState.ScaffoldStatus;
        }

        if (_helper.IsWorkTypeChangeSource(pageState))
        {
            if (pageState.WorkType == null)
            {
                return null;
            }

            // First throws if the work type Id is absent from WorkTypeModels. FirstOrDefault
            // yields null when no status matches the work type's ScaffoldStatusId, and that null
            // becomes a null selection.
            var selectedWorkType = _data.WorkTypeModels.First(x => x.Id.Equals(pageState.WorkType.Id));
            var selectedStatus = _data.ScaffoldStatusModels.FirstOrDefault(x => x.Id.Equals(selectedWorkType.ScaffoldStatusId));

            return CreateScaffoldStatusViewModel(selectedStatus);
        }

        // A set requisition wins over a selected scaffold; First throws if the requisition or its
        // status is missing from the data.
        if (pageState.Requisition != null)
        {
            var selectedRequisition = _data.RequisitionModels.First(x => x.Id == pageState.Requisition.Id);
            var selectedStatus = _data.ScaffoldStatusModels.First(x => x.Id == selectedRequisition?.ScaffoldStatusId);
            return CreateScaffoldStatusViewModel(selectedStatus);
        }

        var scaffoldModelIfSelected = _helper.GetScaffoldModel(pageState);
        if (scaffoldModelIfSelected != null)
        {
            var selectedStatus = _data.ScaffoldStatusModels.First(x => x.Id == scaffoldModelIfSelected.ScaffoldStatusId);
            return CreateScaffoldStatusViewModel(selectedStatus);
        }

        // With neither a requisition nor a scaffold model, the status already in the page state
        // stays selected.
        return pageState.ScaffoldStatus;
    }

    public bool GetControlIsVisible(WorkPackagePageState pageState)
    {
        return _helper.IsLemOnJobsiteEnabled;
    }

    public bool GetControlIsEnabled(WorkPackagePageState pageState)
    {
        return false;
    }

    /// <summary>
    /// Required only when the status has just been cleared while a scaffold is selected.
    /// </summary>
    public bool GetControlIsMandatory(WorkPackagePageState pageState)
    {
        var scaffoldModelIfSelected = _helper.GetScaffoldModel(pageState);
        if (_helper.IsStatusChangeSource(pageState) && pageState.ScaffoldStatus == null &&
            scaffoldModelIfSelected != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps null to null, so a failed status lookup clears the selection; only Id,
    /// ShowCompletionSlider and Label are copied.
    /// </summary>
    private ScaffoldStatusViewModel? CreateScaffoldStatusViewModel(ScaffoldStatusModel? scaffoldStatusModel)
    {
        if (scaffoldStatusModel == null)
        {
            return null;
        }

        return new ScaffoldStatusViewModel
        {
            Id = scaffoldStatusModel.Id,
            ShowCompletionSlider = scaffoldStatusModel.ShowCompletionSlider,
            Label = scaffoldStatusModel.Label,
        };
    }
}
