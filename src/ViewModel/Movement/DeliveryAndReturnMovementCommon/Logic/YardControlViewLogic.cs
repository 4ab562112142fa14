/*
 * Supplies the yard drop-down on delivery and return movement pages from the page state. Choices
 * are the service's delivery-and-return yards, or just the current selection when the page is
 * read-only. The selected item is passed through unchanged, and the field is locked when the page
 * is read-only or ready to sync.
 */
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic
{
    public class YardControlViewLogic : IYardControlViewLogic
    {
        private readonly IAppDataContainerService _appDataContainerService;
        public YardControlViewLogic(IAppDataContainerService appDataContainerService)
        {
            _appDataContainerService = appDataContainerService;
        }

        public List<DropDownViewModel> GetControlSourceData(DeliveryAndReturnMovementPageState pageState)
        {
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                // Read-only pages list only the saved yard, or an empty list when none is set.
                return pageState.SelectedYard != null ? new List<DropDownViewModel> { pageState.SelectedYard } : new List<DropDownViewModel>();
            }

            var dataYardModels = _appDataContainerService.GetYardsForDeliveryAndReturn();
            return CreateYardViewModelList(dataYardModels);
        }

        public DropDownViewModel GetControlSelectedItem(DeliveryAndReturnMovementPageState pageState)
        {
            // Unlike the scaffold selection, the yard selection does not follow changes to other
            // fields.
            return pageState.SelectedYard;
        }

        public bool GetControlIsVisible(DeliveryAndReturnMovementPageState pageState)
        {
            return true;
        }

        public bool GetControlIsEnabled(DeliveryAndReturnMovementPageState pageState)
        {
            return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public bool GetControlIsMandatory(DeliveryAndReturnMovementPageState pageState)
        {
            // The mandatory flag stays true until a yard is chosen.
            return pageState.SelectedYard == null;
        }

        /// <summary>
        /// Yard items carry the id, the label and the deleted flag, but no description.
        /// </summary>
        private List<DropDownViewModel> CreateYardViewModelList(List<CommonNoninjectables.Models.YardModel> yardModels)
        {
            return new List<DropDownViewModel>(yardModels.Select(x => new DropDownViewModel()
            {
                Id = x.Id,
                Label = x.Label,
                IsDeleted = x.IsDeleted
            }));
        }
    }
}
