/*
 * Supplies the work package cost code picker's source list, selected item, and enabled and
 * mandatory states from page state.
 */
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using System.Collections.Generic;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface ICostCodeControlViewLogic
{
    List<CostCodeViewModel> GetControlSourceData(WorkPackagePageState pageState);
    CostCodeViewModel GetControlSelectedItem(WorkPackagePageState pageState);
    bool GetControlIsEnabled(WorkPackagePageState pageState);
    bool GetControlIsMandatory(WorkPackagePageState pageState);
    /// <summary>
    /// Receives the selected cost code id and the current list as well as the page state.
    /// </summary>
    CostCodeViewModel GetInactiveCostCodeFromRequisition(WorkPackagePageState pageState, string selectedCostCodeId, List<CostCodeViewModel> costCodeList);
}
