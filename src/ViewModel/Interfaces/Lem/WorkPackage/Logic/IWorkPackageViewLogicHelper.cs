/*
 * Shared helpers for work package control logic. It exposes three feature flags and maps model
 * lists to view models through a creator delegate. There is one change-source test named after
 * each WorkPackageChangeSource member other than NotSet. Lookups resolve scaffolds, requisitions
 * and work types from page state, project, requisition or scaffold status ids.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using System;
using System.Collections.Generic;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface IWorkPackageViewLogicHelper
{
    bool IsLemOnJobsiteEnabled { get; }
    bool IsRequisitionOnJobsiteEnabled { get; }
    bool IsRequisitionForUserEnabled { get; }
    List<T> HandleReadOnlyMode<T>(WorkPackagePageState pageState, T property);

    List<TViewModel> CreateViewModelList<TViewModel, TModel>(List<TModel>  modelList, Func<TModel, TViewModel> viewModelCreator);
    bool IsProjectChangeSource(WorkPackagePageState pageState);
    bool IsAreaChangeSource(WorkPackagePageState pageState);
    bool IsRequisitionChangeSource(WorkPackagePageState pageState);
    bool IsWorkTypeChangeSource(WorkPackagePageState pageState);
    bool IsScaffoldChangeSource(WorkPackagePageState pageState);
    bool IsCostCodeChangeSource(WorkPackagePageState pageState);
    bool IsStatusChangeSource(WorkPackagePageState pageState);
    bool IsLoadPageChangeSource(WorkPackagePageState pageState);
    bool IsCompletionChangeSource(WorkPackagePageState pageState);
    List<ScaffoldModel> GetScaffoldsByProject(string projectId);
    List<RequisitionModel> GetRequisitionsByProjectAndArea(WorkPackagePageState pageState);
    RequisitionModel GetRequisitionModel(WorkPackagePageState pageState);
    /// <summary>
    /// GetScaffoldModel is overloaded: this one takes the page state, and the next overload takes a
    /// requisition id.
    /// </summary>
    ScaffoldModel GetScaffoldModel(WorkPackagePageState pageState);
    WorkTypeModel GetWorkTypeModelByScaffoldStatusId(string scaffoldStatusId);
    ScaffoldModel GetScaffoldModel(string requisitionId);
    /// <summary>
    /// Unlike the inspection helper's CreateScaffoldViewModel, this overload takes no scaffold
    /// status argument.
    /// </summary>
    DropDownViewModel CreateScaffoldViewModel(ScaffoldModel scaffoldModel);
}
