/*
 * Feeds the outflow yard-from drop-down with its choices, selected item, and visibility, enabled
 * and mandatory flags, derived from the outflow page state and yard data from the app data
 * container service.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;

namespace ZalreTia.ViewModel.Movement.OutflowMovementPage.Logic
{
    public class OutflowYardFromControlViewLogic : IOutflowYardFromControlViewLogic
    {
        private readonly IAppDataContainerService _appDataContainerService;

        public OutflowYardFromControlViewLogic(IAppDataContainerService appDataContainerService)
        {
            _appDataContainerService = appDataContainerService;
        }

        public List<DropDownViewModel> GetControlSourceData(OutflowMovementPageState pageState)
        {
            // Read-only pages list just the selected yard, or an empty list when none is set,
            // instead of every yard.
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if (pageState.SelectedYardFrom != null)
                {
                    return new List<DropDownViewModel>
                    {
                        (DropDownViewModel)pageState.SelectedYardFrom,
                    };
                }

                return new List<DropDownViewModel>();
            }

            // Editable pages offer the yard set the service returns for inflow and outflow
            // movements, mapped to drop-down items.
            var yardModels = _appDataContainerService.GetYardsForInflowAndOutflow();
            return CreateYardViewModelList(yardModels);
        }

        public DropDownViewModel? GetControlSelectedItem(OutflowMovementPageState pageState)
        {
            return pageState.SelectedYardFrom;
        }

        public bool GetControlIsVisible(OutflowMovementPageState pageState)
        {
            return true;
        }

        public bool GetControlIsEnabled(OutflowMovementPageState pageState)
        {
            // Locked when read-only or once marked ready to sync.
            return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public bool GetControlIsMandatory(OutflowMovementPageState pageState)
        {
            // Mandatory only until a yard is chosen.
            return pageState.SelectedYardFrom == null;
        }

        private List<DropDownViewModel> CreateYardViewModelList(List<YardModel> yardModels)
        {
            // Copies Id, Label and IsDeleted from each yard model; deleted yards are not filtered
            // out here.
            return new List<DropDownViewModel>(yardModels.Select(x => new DropDownViewModel { Id = x.Id, Label = x.Label, IsDeleted = x.IsDeleted }));
        }
    }
}
