/*
 * Decides whether the transfer page's date picker is editable, which date it shows and the range
 * it accepts, using only the page state.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer;

namespace ZalreTia.ViewModel.Movement.TransferMovementPage.Logic;

public class TransferDateControlViewLogic : ITransferDateControlViewLogic
{
    #region construction and destruction
    public TransferDateControlViewLogic(IAppDataContainer data, IMovementViewLogicHelper helper)
    {
        _data = data;
        _helper = helper;
    }

    private readonly IAppDataContainer _data;
    private readonly IMovementViewLogicHelper _helper;
    #endregion construction and destruction

    #region methods

    /// <summary>
    /// The answer depends on what changed: on page load it is editable unless read-only or ready to
    /// sync; on a ready-to-sync change it is locked when invoked from a work package and otherwise
    /// editable only while not ready to sync, whatever the page mode; any other change keeps the
    /// state's current DateIsEnabled.
    /// </summary>
    public bool GetControlIsEnabled(TransferMovementPageState pageState)
    {
        if (pageState.ChangeSource == MovementChangeSource.LoadPage)
        {
            return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
        }
        else if (pageState.ChangeSource == MovementChangeSource.IsReadyToSync)
        {
            if (pageState.InvokeSource == MovementInvokeSource.Workpackage)
            {
                return false;
            }
            return !pageState.IsReadyToSync;
        }

        return pageState.DateIsEnabled;
    }
    public DateTime GetControlValue(TransferMovementPageState pageState)
    {
        return pageState.Date;
    }

    /// <summary>
    /// The picker's bounds are simply the retention bounds already held in the page state.
    /// </summary>
    public void SetDateRange(TransferMovementPageState pageState)
    {
        pageState.MinimumDate = pageState.MinRetentionDate;
        pageState.MaximumDate = pageState.MaxRetentionDate;
    }
    #endregion methods
}
