/*
 * Derives the comment control's enabled state and its text from the page state.
 */
namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic
{
    using GalaSoft.MvvmLight;
    using ZalreTia.CommonNoninjectables.Models;
    using ZalreTia.Interfaces.Data;
    using ZalreTia.Interfaces.DataServices;
    using ZalreTia.Interfaces.Managers;
    using ZalreTia.ViewModel.Enums;
    using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
    using ZalreTia.ViewModel.Common;

    public class CommentControlViewLogic : ICommentControlViewLogic
    {
        public bool GetControlIsEnabled(DeliveryAndReturnMovementPageState pageState)
        {
            // The comment stays editable in every mode except ReadOnly, but is locked once the
            // movement is marked ready to sync. CommentIsEnabled is not read here, so it has no
            // effect on this result.
            return
                pageState.PageMode != PageMode.ReadOnly &&
                !pageState.IsReadyToSync;
        }

        public string GetControlValue(DeliveryAndReturnMovementPageState pageState)
        {
            return pageState.Comment;
        }
    }
}
