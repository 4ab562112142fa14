/*
 * Feeds the inflow supplier dropdown from the page state and the app data container. The item
 * list, selection, visibility, enabled flag and mandatory flag are each computed separately per
 * call. In read-only mode the list shrinks to the current selection. Otherwise every supplier in
 * the container is mapped to a fresh dropdown item. Editing stops once the page is read-only or
 * the movement is ready to sync.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;
using System.Collections.Generic;
using System.Linq;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.ViewModel.Movement.InflowMovementPage.Logic
{
    public class InflowSupplierFromControlViewLogic : IInflowSupplierFromControlViewLogic
    {
        private readonly IAppDataContainer _data;

        public InflowSupplierFromControlViewLogic(IAppDataContainer data)
        {
            _data = data;
        }

        public List<DropDownViewModel> GetControlSourceData(InflowMovementPageState pageState)
        {
            // Read-only pages list just the selected supplier, or nothing if none is set, so the
            // dropdown can display the saved value without offering other choices.
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if (pageState.SelectedSupplierFrom != null)
                {
                    return new List<DropDownViewModel>() { pageState.SelectedSupplierFrom };
                }

                return new List<DropDownViewModel>();
            }

            // The list is copied from the container, and suppliers marked deleted are included
            // with their IsDeleted flag preserved.
            return CreateSupplierViewModelList(_data.SupplierModels.ToList());
        }

        public DropDownViewModel GetControlSelectedItem(InflowMovementPageState pageState)
        {
            return pageState.SelectedSupplierFrom;
        }

        public bool GetControlIsVisible(InflowMovementPageState pageState)
        {
            return true;
        }

        public bool GetControlIsEnabled(InflowMovementPageState pageState)
        {
            return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public bool GetControlIsMandatory(InflowMovementPageState pageState)
        {
            // Mandatory only while nothing is selected, so choosing any supplier clears the
            // mandatory state.
            return pageState.SelectedSupplierFrom == null;
        }

        /// <summary>
        /// Builds new DropDownViewModel instances on every call, copying only the id, label and
        /// deleted flag.
        /// </summary>
        private List<DropDownViewModel> CreateSupplierViewModelList(List<SupplierModel> supplierModels)
        {
            return new List<DropDownViewModel>(supplierModels.Select(x =>
            {
                return new DropDownViewModel()
                {
                    Id = x.Id,
                    Label = x.Label,
                    IsDeleted = x.IsDeleted
                };
            }));
        }
    }
}
