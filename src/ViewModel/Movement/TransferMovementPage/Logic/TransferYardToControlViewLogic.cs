/*
 * Supplies the source list, selection and enabled, visible and mandatory flags for the transfer
 * page's destination yard dropdown, mirroring the origin logic with the roles swapped.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer;

namespace ZalreTia.ViewModel.Movement.TransferMovementPage.Logic;

public class TransferYardToControlViewLogic : ITransferYardToControlViewLogic
{
    #region constructor and destructor
    public TransferYardToControlViewLogic(IAppDataContainer data)
    {
        _data = data;
    }

    private readonly IAppDataContainer _data;
    #endregion constructor and destructor

    #region methods

    /// <summary>
    /// Read-only pages show just the chosen destination or an empty list. Editable pages list all
    /// cached yards except the current origin, which keeps origin and destination different.
    /// </summary>
    public List<DropDownViewModel> GetControlSourceData(TransferMovementPageState pageState)
    {
        if (pageState.PageMode == PageMode.ReadOnly)
        {
            return pageState.SelectedYardTo == null ? new List<DropDownViewModel>() : new List<DropDownViewModel> { pageState.SelectedYardTo };
        }

        var selectedYardFromId = pageState.SelectedYardFrom != null ? pageState.SelectedYardFrom.Id : string.Empty;
        return CreateYardViewModelList(_data.YardModels.Where(y => y.Id != selectedYardFromId).ToList());
    }

    public DropDownViewModel GetControlSelectedItem(TransferMovementPageState pageState)
    {
        return pageState.SelectedYardTo;
    }

    public bool GetControlIsVisible(TransferMovementPageState pageState)
    {
        return true;
    }

    /// <summary>
    /// Editable only outside read-only mode and before the movement is ready to sync.
    /// </summary>
    public bool GetControlIsEnabled(TransferMovementPageState pageState)
    {
        return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
    }

    public bool GetControlIsMandatory(TransferMovementPageState pageState)
    {
        // True until a destination is chosen.
        return pageState.SelectedYardTo == null;
    }
    #endregion methods

    #region private methods

    private List<DropDownViewModel> CreateYardViewModelList(List<YardModel> yardModels)
    {
        // Each yard becomes a new dropdown item with its Id, Label and IsDeleted flag.
        return new List<DropDownViewModel>(yardModels.Select(x => new DropDownViewModel { Id = x.Id, Label = x.Label, IsDeleted = x.IsDeleted }));
    }

    #endregion private methods
}
