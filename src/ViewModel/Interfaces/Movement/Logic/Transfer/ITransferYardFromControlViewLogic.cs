/*
 * Fixes the generic drop-down logic to the source yard on the transfer movement page state.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.TransferMovementPage;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer;

public interface ITransferYardFromControlViewLogic : IDropDownControlViewLogic<DropDownViewModel, TransferMovementPageState>
{
}
