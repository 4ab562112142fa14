/*
 * Supplies the source list, selection and enabled, visible and mandatory flags for the transfer
 * page's origin yard dropdown, all derived from the page state and the cached yard models.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer;

namespace ZalreTia.ViewModel.Movement.TransferMovementPage.Logic;

public class TransferYardFromControlViewLogic : ITransferYardFromControlViewLogic
{
    #region constructor and destructor
    public TransferYardFromControlViewLogic(IAppDataContainer data)
    {
        _data = data;
    }

    private readonly IAppDataContainer _data;
    #endregion constructor and destructor

    #region methods

    /// <summary>
    /// A read-only page offers only the current origin, or nothing if none is set. Otherwise every
    /// cached yard is offered except the one already chosen as destination, so one yard cannot be
    /// both origin and destination.
    /// </summary>
    public List<DropDownViewModel> GetControlSourceData(TransferMovementPageState pageState)
    {
        if (pageState.PageMode == PageMode.ReadOnly)
        {
            return pageState.SelectedYardFrom == null ? new List<DropDownViewModel>() : new List<DropDownViewModel> { pageState.SelectedYardFrom };
        }

        var selectedYardToId = pageState.SelectedYardTo != null ? pageState.SelectedYardTo.Id : string.Empty;
        return CreateYardViewModelList(_data.YardModels.Where(y => y.Id != selectedYardToId).ToList());
    }

    public DropDownViewModel GetControlSelectedItem(TransferMovementPageState pageState)
    {
        return pageState.SelectedYardFrom;
    }

    public bool GetControlIsVisible(TransferMovementPageState pageState)
    {
        return true;
    }

    public bool GetControlIsEnabled(TransferMovementPageState pageState)
    {
        return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
    }

    /// <summary>
    /// Mandatory only while no origin is selected; picking a yard clears the flag.
    /// </summary>
    public bool GetControlIsMandatory(TransferMovementPageState pageState)
    {
        return pageState.SelectedYardFrom == null;
    }
    #endregion methods

    #region private methods

    private List<DropDownViewModel> CreateYardViewModelList(List<YardModel> yardModels)
    {
        // Copies Id, Label and IsDeleted into new dropdown items, so deleted yards stay listed
        // with their flag set.
        return new List<DropDownViewModel>(yardModels.Select(x => new DropDownViewModel { Id = x.Id, Label = x.Label, IsDeleted = x.IsDeleted }));
    }
    #endregion private methods
}
