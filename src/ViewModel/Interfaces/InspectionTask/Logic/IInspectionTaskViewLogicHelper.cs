/*
 * Shared helpers for inspection task control logic. It maps model lists to view models through a
 * creator delegate, and tests whether the page state's change source is the project, the area or
 * the scaffold. It also looks up scaffolds by project, by project and area, or the one selected in
 * the page state.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Inspections.InspectionTaskPage;
using System.Collections.Generic;

namespace ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

public interface IInspectionTaskViewLogicHelper
{
    List<T> HandleReadOnlyMode<T>(InspectionTaskPageState pageState, T property);

    List<TViewModel> CreateViewModelList<TViewModel, TModel>(List<TModel>  modelList, System.Func<TModel, TViewModel> viewModelCreator);
    bool IsInspectionEnabled { get; }
    bool IsProjectChangeSource(InspectionTaskPageState pageState);
    bool IsAreaChangeSource(InspectionTaskPageState pageState);
    bool IsScaffoldChangeSource(InspectionTaskPageState pageState);
    /// <summary>
    /// scaffoldStatus defaults to null! so callers can omit it without a nullable warning.
    /// </summary>
    DropDownViewModel CreateScaffoldViewModel(ScaffoldModel scaffoldModel, ScaffoldStatusViewModel scaffoldStatus = null!);
    List<ScaffoldModel> GetScaffoldsByProjectAndArea(InspectionTaskPageState pageState);
    ScaffoldModel GetScaffoldModel(InspectionTaskPageState pageState);
    List<ScaffoldModel> GetScaffoldsByProject(string projectId);
}
