/*
 * Fixes the generic drop-down logic to yard items on the shared delivery and return movement page
 * state.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;

public interface IYardControlViewLogic : IDropDownControlViewLogic<DropDownViewModel, DeliveryAndReturnMovementPageState>
{
}
