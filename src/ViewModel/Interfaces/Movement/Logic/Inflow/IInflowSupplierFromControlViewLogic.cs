/*
 * Fixes the generic drop-down logic to the supplier a stock inflow comes from, on the inflow page
 * state.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.InflowMovementPage;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;

public interface IInflowSupplierFromControlViewLogic : IDropDownControlViewLogic<DropDownViewModel, InflowMovementPageState>
{
}
