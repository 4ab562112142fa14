/*
 * Fixes the generic drop-down logic to the supplier an outflow goes to, on the outflow page state.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.OutflowMovementPage;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;

public interface IOutflowSupplierToControlViewLogic : IDropDownControlViewLogic<DropDownViewModel, OutflowMovementPageState>
{
}
