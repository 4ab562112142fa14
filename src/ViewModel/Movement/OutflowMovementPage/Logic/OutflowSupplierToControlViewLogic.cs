/*
 * Feeds the outflow supplier drop-down with its choices, selected item, and visibility, enabled
 * and mandatory flags, all derived from the outflow page state and the loaded supplier models.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;

namespace ZalreTia.ViewModel.Movement.OutflowMovementPage.Logic
{
    public class OutflowSupplierToControlViewLogic : IOutflowSupplierToControlViewLogic
    {
        private readonly IAppDataContainer _data;

        public OutflowSupplierToControlViewLogic(IAppDataContainer data)
        {
            _data = data;
        }

        public List<DropDownViewModel> GetControlSourceData(OutflowMovementPageState pageState)
        {
            // In read-only mode the list holds only the current selection, or nothing, so the
            // drop-down can show the saved supplier without offering others.
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if (pageState.SelectedSupplierTo != null)
                {
                    return new List<DropDownViewModel>
                    {
                        (DropDownViewModel)pageState.SelectedSupplierTo,
                    };
                }

                return new List<DropDownViewModel>();
            }

            // Otherwise every loaded supplier is offered, deleted ones included, with IsDeleted
            // carried into each item.
            var supplierModels = _data.SupplierModels.ToList();
            return CreateSupplierViewModelList(supplierModels);
        }

        public DropDownViewModel? GetControlSelectedItem(OutflowMovementPageState pageState)
        {
            return pageState.SelectedSupplierTo;
        }

        public bool GetControlIsVisible(OutflowMovementPageState pageState)
        {
            return true;
        }

        public bool GetControlIsEnabled(OutflowMovementPageState pageState)
        {
            return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public bool GetControlIsMandatory(OutflowMovementPageState pageState)
        {
            // Mandatory only while no supplier is selected; choosing one clears the flag.
            return pageState.SelectedSupplierTo == null;
        }

        private List<DropDownViewModel> CreateSupplierViewModelList(List<SupplierModel> supplierModels)
        {
            return new List<DropDownViewModel>(supplierModels.Select(x => new DropDownViewModel { Id = x.Id, Label = x.Label, IsDeleted = x.IsDeleted }));
        }
    }
}
