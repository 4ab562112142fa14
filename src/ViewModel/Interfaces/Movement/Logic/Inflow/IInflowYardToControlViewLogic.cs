/*
 * Fixes the generic drop-down logic to the receiving yard on the inflow movement page state.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.InflowMovementPage;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;

public interface IInflowYardToControlViewLogic : IDropDownControlViewLogic<DropDownViewModel, InflowMovementPageState>
{
}
