/*
 * Gives the delivery and return comment control's enabled state and text from page state.
 */
using ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;

public interface ICommentControlViewLogic
{
    bool GetControlIsEnabled(DeliveryAndReturnMovementPageState pageState);
    string GetControlValue(DeliveryAndReturnMovementPageState pageState);
}
