/*
 * Fixes the generic drop-down logic to the source yard on the outflow movement page state.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.OutflowMovementPage;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;

public interface IOutflowYardFromControlViewLogic : IDropDownControlViewLogic<DropDownViewModel, OutflowMovementPageState>
{
}
