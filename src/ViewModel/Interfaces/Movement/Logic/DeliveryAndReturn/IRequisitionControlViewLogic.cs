/*
 * Fixes the generic drop-down logic to requisition items on the shared delivery and return
 * movement page state.
 */
using ZalreTia.ViewModel.Movement;
using ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;

public interface IRequisitionControlViewLogic : IDropDownControlViewLogic<RequisitionViewModel, DeliveryAndReturnMovementPageState>
{
}
