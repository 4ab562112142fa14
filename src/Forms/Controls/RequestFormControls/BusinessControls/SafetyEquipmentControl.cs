/*
 * Shows the request's safety equipment as a multi-switch, with one switch for every equipment
 * model not marked deleted. Which switches start on depends on whether the request model has an
 * Id. A request with an Id takes its selection from the request-to-equipment links in the cached
 * data, and one without takes the equipment flagged IsSetByDefault. LoadData builds that dto and
 * passes it to RefreshView, and the update methods delegate to an ISafetyEquipmentControlLogic
 * from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;

using ZalreTia.ViewModel.Interfaces;

using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class SafetyEquipmentControl : AbstractMultiSwitch
    {
        public SafetyEquipmentControl()
        {
            // An empty list, so this control names no fields to notify, although
            // RequisitionTypeControl and ScaffoldControl both list SafetyEquipmentControl among
            // theirs.
            Dependents = new List<RequestFormDatabaseField>();
        }

        public override void LoadData()
        {
            MultiSwitchDto multiSwitchDto = GetDtoFromCache();
            // GetDtoFromCache as written assigns new non-null lists in both of its branches, so
            // RefreshView runs whenever a dto comes back.
            if (multiSwitchDto?.ItemsSource != null && multiSwitchDto.SelectedItems != null)
            {
                RefreshView(multiSwitchDto);
            }
        }

        public override void Update()
        {
            Update(ServiceLocator.Current.GetInstance<ISafetyEquipmentControlLogic>());
        }

        public override void UpdateWithoutPropagation()
        {
            UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ISafetyEquipmentControlLogic>());
        }

        protected MultiSwitchDto GetDtoFromCache()
        {
            string requestId = _requestFormControllerService.RequestModel?.Id;
            MultiSwitchDto multiSwitchDto = new MultiSwitchDto();
            var itemsSource = new List<MultiSwitchItemDto>();
            foreach (EquipmentModel equipmentModel in _data.EquipmentModels.Where(x => !x.IsDeleted))
            {
                itemsSource.Add(CreateMultiSwitchItemDto(equipmentModel));
            }

            // With a null Id the default selection is used instead of the stored links.
            if (requestId != null)
            {
                List<MultiSwitchItemDto> selectedItems = GetSelectedItemDtoListFromCache();
                multiSwitchDto.ItemsSource = itemsSource;
                multiSwitchDto.SelectedItems = selectedItems;
            }
            else
            {
                List<MultiSwitchItemDto> selectedItems = GetDefaultSelectedItemDtoList();
                multiSwitchDto.ItemsSource = itemsSource;
                multiSwitchDto.SelectedItems = selectedItems;
            }
            return multiSwitchDto;
        }

        protected List<MultiSwitchItemDto> GetSelectedItemDtoListFromCache()
        {
            string requestId = _requestFormControllerService.RequestModel?.Id;
            List<MultiSwitchItemDto> selectedItems = new List<MultiSwitchItemDto>();
            if (requestId != null)
            {
                // An inner join from each link to its equipment on EquipmentId == Id, keeping only
                // this request's links that are not deleted. A link with no matching equipment is
                // dropped, and duplicate links give duplicate items. The equipment's own IsDeleted
                // is copied but not filtered, so linked deleted equipment still yields a selected
                // item that ItemsSource lacks. Each row becomes a new EquipmentModel holding only
                // Id, Label and IsDeleted.
                foreach (EquipmentModel equipmentModel in _data.RequestEquipmentModels
                                   .Join(_data.EquipmentModels, requestEquipment => requestEquipment.EquipmentId, equipment => equipment.Id, (requestEquipment, equipment) => new { requestEquipment, equipment })
                                   .Where(a => a.requestEquipment.RequestId == requestId && !a.requestEquipment.IsDeleted)
                                   .Select(a => new EquipmentModel
                                   {
                                       Id = a.equipment.Id,
                                       Label = a.equipment.Label,
                                       IsDeleted = a.equipment.IsDeleted

                                   }))
                {
                    selectedItems.Add(CreateMultiSwitchItemDto(equipmentModel));
                }
            }
            return selectedItems;
        }

        protected List<MultiSwitchItemDto> GetDefaultSelectedItemDtoList()
        {
            var selectedItems = new List<MultiSwitchItemDto>();
            // Defaults skip deleted equipment, so every default item also appears in ItemsSource.
            foreach (EquipmentModel equipmentModel in _data.EquipmentModels.Where(x => !x.IsDeleted && x.IsSetByDefault))
            {
                selectedItems.Add(CreateMultiSwitchItemDto(equipmentModel));
            }
            return selectedItems;
        }
    }
}
