/*
 * Fixes the generic drop-down logic to the destination yard on the transfer movement page state.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.TransferMovementPage;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer;

public interface ITransferYardToControlViewLogic : IDropDownControlViewLogic<DropDownViewModel, TransferMovementPageState>
{
}
