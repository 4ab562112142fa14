/*
 * Feeds the inflow destination-yard dropdown from the page state and the app data container
 * service. The item list, selection, visibility, enabled flag and mandatory flag are each worked
 * out per call. In read-only mode the list holds at most the current selection. In other modes the
 * list contains only the yards the service returns for inflow and outflow, mapped to new dropdown
 * items. The control can be edited only outside read-only mode and before the movement is marked
 * ready to sync.
 */
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;
using System.Collections.Generic;
using System.Linq;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.ViewModel.Movement.InflowMovementPage.Logic
{
    public class InflowYardToControlViewLogic : IInflowYardToControlViewLogic
    {
        private readonly IAppDataContainerService _appDataContainerService;

        public InflowYardToControlViewLogic(IAppDataContainerService appDataContainerService)
        {
            _appDataContainerService = appDataContainerService;
        }

        public List<DropDownViewModel> GetControlSourceData(InflowMovementPageState pageState)
        {
            // Read-only pages list just the selected yard, or an empty list when none is set, so
            // the saved value shows without offering alternatives.
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if (pageState.SelectedYardTo != null)
                {
                    return new List<DropDownViewModel>() { pageState.SelectedYardTo };
                }

                return new List<DropDownViewModel>();
            }

            // Unlike the supplier list, which maps the container's whole collection, the yard
            // choices are pre-filtered by the service to yards usable for inflow and outflow.
            List<YardModel> yardsForInflowAndOutflow = _appDataContainerService.GetYardsForInflowAndOutflow();

            return CreateYardViewModelList(yardsForInflowAndOutflow);
        }

        public DropDownViewModel GetControlSelectedItem(InflowMovementPageState pageState)
        {
            return pageState.SelectedYardTo;
        }

        public bool GetControlIsVisible(InflowMovementPageState pageState)
        {
            return true;
        }

        public bool GetControlIsEnabled(InflowMovementPageState pageState)
        {
            return pageState.PageMode != Enums.PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public bool GetControlIsMandatory(InflowMovementPageState pageState)
        {
            // Mandatory only while no yard is selected; any selection clears the flag.
            return pageState.SelectedYardTo == null;
        }

        /// <summary>
        /// Creates fresh DropDownViewModel objects on each call, carrying the id, label and deleted
        /// flag of every yard passed in.
        /// </summary>
        private List<DropDownViewModel> CreateYardViewModelList(List<YardModel> yardModels)
        {

            return new List<DropDownViewModel>(yardModels.Select(x =>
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
