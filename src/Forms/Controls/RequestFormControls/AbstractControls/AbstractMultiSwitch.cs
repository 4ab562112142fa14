/*
 * Builds and reads back a request-form control that shows a list of labelled switches, one per
 * item, stacked in an inner grid. The switches hold the state: GetValue and GetItemsSource read it
 * back from the grid's children instead of a stored list. Subclasses pass an
 * IAbstractMultiSwitchLogic to Update or UpdateWithoutPropagation, and RefreshView turns the
 * returned MultiSwitchDto into fresh rows. Only Update reports to the controller service, after
 * comparing the selection before and after the refresh.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using System.Collections.Generic;
using System.Linq;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.Forms.Interfaces;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls
{
    public abstract class AbstractMultiSwitch : Grid, IRequestMultiSwitch
    {
        #region [01 Dependecy Injection Services]

        protected readonly IRequestFormControllerService _requestFormControllerService;
        protected readonly IRequestService _requestService;
        protected readonly IAppDataContainer _data;
        private readonly IResourceService _resourceService;

        #endregion [01 Dependecy Injection Services]

        #region [02 Abstract Methods]

        public abstract void LoadData();
        public abstract void Update();
        public abstract void UpdateWithoutPropagation();

        #endregion [02 Abstract Methods]

        /// <summary>
        /// Holds one LabeledSwitch per row, and every child is cast to LabeledSwitch when read, so
        /// any other child type would make GetValue and GetItemsSource throw an
        /// InvalidCastException.
        /// </summary>
        private readonly Grid _controlLayoutContainer = new Grid();

        protected AbstractMultiSwitch()
        {
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _requestService = ServiceLocator.Current.GetInstance<IRequestService>();
            _data = ServiceLocator.Current.GetInstance<IAppDataContainer>();
            _resourceService = ServiceLocator.Current.GetInstance<IResourceService>();
        }

        #region [03 IRequestControl Properties]
        
        public RequestFormDatabaseField FieldType { get; set; }        
        public List<RequestFormDatabaseField> Dependents { get; set; }
        public IRequestControlLabel Label { get; set; }
        public IRequestControlGroupHeaderLabel ParentGroupHeaderLabel { get; set; }
        public bool IsMandatory { get; set; }
        
        public new bool IsVisible
        {
            get => base.IsVisible;
            set => base.IsVisible = value;
        }

        #endregion [03 IRequestControl Properties]

        #region [04 IRequestControl Methods]

        /// <summary>
        /// Walks the switches in row order and returns only those switched on, copying Id, Label
        /// and IsDeleted; with no rows, or none on, the list is empty.
        /// </summary>
        public List<MultiSwitchItemDto> GetValue()
        {
            var values = new List<MultiSwitchItemDto>();

            foreach (LabeledSwitch labeledSwitch in _controlLayoutContainer.Children)
            {
                if (labeledSwitch.Model.Value)
                {
                    values.Add(new MultiSwitchItemDto()
                    {
                        Id = labeledSwitch.Model.Id,
                        Label = labeledSwitch.Model.Label,
                        IsDeleted = labeledSwitch.Model.IsDeleted                        
                    });
                }
            }

            return values;
        }
        
        /// <summary>
        /// Returns every displayed item, on or off, in row order, as new DTOs rebuilt from the
        /// switch models.
        /// </summary>
        public List<MultiSwitchItemDto> GetItemsSource()
        {
            return _controlLayoutContainer.Children.Select(view =>
            {
                var originalMultiSwitch = (LabeledSwitch)view;
                
                return new MultiSwitchItemDto()
                {
                    Id = originalMultiSwitch.Model.Id,
                    Label = originalMultiSwitch.Model.Label,
                    IsDeleted = originalMultiSwitch.Model.IsDeleted
                };
                
            }).ToList();
        }

        /// <summary>
        /// Rebuilds the whole view, clearing old rows first so none from a previous list remain.
        /// Each item gets an auto-height row and a switch that starts on when any selected item
        /// shares its Id: items 1, 2, 3 with selection [2] give three rows with only the middle one
        /// on. A selected item whose Id is not in ItemsSource gets no switch and drops out of later
        /// GetValue results.
        /// </summary>
        public void RefreshView(MultiSwitchDto dto)
        {
            _controlLayoutContainer.Children.Clear();
            _controlLayoutContainer.RowDefinitions.Clear();

            int rowIndex = 0;
            foreach (MultiSwitchItemDto item in dto.ItemsSource)
            {
                _controlLayoutContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                LabeledSwitch labeledSwitch = new()
                {
                    Model = new LabeledSwichViewModel()
                    {
                        Id = item.Id,
                        Label = item.Label,
                        IsDeleted = item.IsDeleted,
                        Value = dto.SelectedItems.Any(x => x.Id == item.Id),
                        IsEnabled = dto.IsEnabled,
                    },
                };
                
                // Post-increment puts the first switch in row 0, matching the row definitions
                // added in the same order.
                Grid.SetRow(labeledSwitch, rowIndex++);
                _controlLayoutContainer.Children.Add(labeledSwitch);
            }            
        }
        
        /// <summary>
        /// Reads the selection before RefreshView replaces the switches, because the old state
        /// cannot be read afterwards; BroadcastTo then gets the dirty flag and whether the Ids
        /// changed.
        /// </summary>
        public void Update(IAbstractMultiSwitchLogic logic)
        {
            List<MultiSwitchItemDto> previousValue = GetValue();
            MultiSwitchDto dto = logic.Update();
            RefreshView(dto);
            _requestFormControllerService.BroadcastTo(this, Dependents, dto.IsDirty, ValueChanged(previousValue, dto.SelectedItems));
        }
        
        /// <summary>
        /// Takes items and enabled state from the logic but overwrites its selection with the
        /// current one, so the switches keep their on/off state; nothing is broadcast.
        /// </summary>
        public void UpdateWithoutPropagation(IAbstractMultiSwitchLogic logic)
        {
            List<MultiSwitchItemDto> previousValue = GetValue();
            MultiSwitchDto dto = logic.Update();
            dto.SelectedItems = previousValue;
            RefreshView(dto);
        }

        public ValidationResult Validate()
        {
            return ValidationResult.ValidResult;
        }

        /// <summary>
        /// The WhiteSmoke background and 10 units of vertical padding apply only to the inner grid,
        /// which RenderTwoRowsOneColumn then places with Label on this control.
        /// </summary>
        public void SetLayout()
        {
            _controlLayoutContainer.BackgroundColor = MauiConsts.Colors.WhiteSmoke.Color;
            _controlLayoutContainer.Padding = new Thickness(0, 10, 0, 10);
            _controlLayoutContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
            _resourceService.RenderTwoRowsOneColumn(this, _controlLayoutContainer, Label);
        }
        #endregion [04 IRequestControl Methods]
        
        #region [05 Helpers]        

        protected MultiSwitchItemDto CreateMultiSwitchItemDto<T>(T model) where T : ILabeledBaseModel
        {
            return new MultiSwitchItemDto()
            {
                Id = model.Id,
                Label = model.Label,
                IsDeleted = model.IsDeleted
            };
        }

        /// <summary>
        /// Compares Ids in order, so the same Ids in another order count as a change: previous [1,
        /// 3] against actual [3, 1] returns true.
        /// </summary>
        private bool ValueChanged(List<MultiSwitchItemDto> previousValue, List<MultiSwitchItemDto> actualValue)
        {
            var previousIds = previousValue.Select(s => s.Id).ToList();
            var actualIds = actualValue.Select(s => s.Id).ToList();
            
            return !actualIds.SequenceEqual(previousIds);
        }
        
        #endregion [05 Helpers]
    }
}
