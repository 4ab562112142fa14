/*
 * Binds a single-choice request field to a searchable autocomplete box placed in a grid beside its
 * label and action buttons. Choices travel as DropDownItemDto values and are held in the control
 * as DropDownViewModel instances, and this class's conversion helpers copy between the two by id,
 * label, description and deleted flag. Subclasses run their logic through Update or
 * UpdateWithoutPropagation. Those methods receive a DropDownDto, rebuild the item list and
 * selection in RefreshView, and in Update also broadcast to Dependents through the form controller
 * service. Focusing the box clears the controller path, and closing the list after a selection
 * broadcasts to Dependents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Request.Validation;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using CommonServiceLocator;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System.Windows.Input;
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls
{
    public abstract class AbstractDropDown : Grid, IRequestDropDown
    {
        /// <summary>
        /// Protected, unlike in the date picker, so subclasses can also run their own work through
        /// the operation helper.
        /// </summary>
        protected readonly IOperationHelper _operation;
        protected IRequestStateService _requestStateService;
        protected IRequestFormControllerService _requestFormControllerService;
        protected IAppDataContainer _data;
        protected IRequestService _requestService;
        protected IRequestFormRenderActionButtonsHelper _requestFormRenderActionButtonsHelper;
        protected IRequestMandatoryValidator _requestMandatoryValidator;
        private readonly IResourceService _resourceService;
        protected readonly ICommandFactory _commandFactory;
        private readonly Grid _controlLayoutContainer = new Grid();

        /// <summary>
        /// Protected so subclasses can reach the autocomplete box directly, for example to read its
        /// items.
        /// </summary>
        protected readonly CustomRadAutoComplete _dropDown = new CustomRadAutoComplete();
        private ICommand _clearCommand;
        public RequestFormDatabaseField FieldType { get; set; }
        public List<RequestFormDatabaseField> Dependents { get; set; }
        public IRequestControlLabel Label { get; set; }
        public IRequestControlGroupHeaderLabel ParentGroupHeaderLabel { get; set; }

        protected AbstractDropDown()
        {
            _data = ServiceLocator.Current.GetInstance<IAppDataContainer>();
            _operation = ServiceLocator.Current.GetInstance<IOperationHelper>();
            _requestStateService = ServiceLocator.Current.GetInstance<IRequestStateService>();
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _requestService = ServiceLocator.Current.GetInstance<IRequestService>();
            _requestFormRenderActionButtonsHelper = ServiceLocator.Current.GetInstance<IRequestFormRenderActionButtonsHelper>();
            _commandFactory = ServiceLocator.Current.GetInstance<ICommandFactory>();
            _requestMandatoryValidator = ServiceLocator.Current.GetInstance<IRequestMandatoryValidator>();
            _resourceService = ServiceLocator.Current.GetInstance<IResourceService>();
            _dropDown.Focused += OnFocus;
            _dropDown.SelectionChangedAfterDropDownClosing += DropDownOnSelectionChangedAfterDropDownClosing;
            _dropDown.AutomationId = "AbstractDropDown";
            // The box searches from the first typed character, matches typed text anywhere inside
            // each item's Label property, and shows the result as plain text.
            _dropDown.SearchThreshold = 1;
            _dropDown.TextSearchPath = "Label";
            _dropDown.CompletionMode = AutoCompleteCompletionMode.Contains;
            _dropDown.DisplayMode = AutoCompleteDisplayMode.Plain;
            _dropDown.Keyboard = Keyboard.Text;
            _dropDown.IsClearButtonVisible = false;
        }

        public abstract void LoadData();

        public abstract void Update();

        public abstract void UpdateWithoutPropagation();

        public abstract void SetValue();

        public ICommand ClearCommand
        {
            // Built once on first access and cached. It clears the selection and notifies
            // Dependents between two path clears, so the broadcast starts from an empty path and
            // leaves none behind.
            get { return _clearCommand ?? (_clearCommand = _commandFactory.CreateCommand(() =>
            {
                _operation.UserAction(() =>
                {
                    _requestFormControllerService.ClearPath();
                    _dropDown.SelectedItem = null;
                    _requestFormControllerService.BroadcastTo(this, Dependents);
                    _requestFormControllerService.ClearPath();
                });
            })); }
        }

        public bool IsMandatory
        {
            get { return _dropDown.IsMandatory; }
            // Unlike IsEnabled, this setter does not refresh the action buttons.
            set { _dropDown.IsMandatory = value; }
        }

        public bool IsEnabled
        {
            get { return _dropDown.IsEnabled; }
            set
            {
                _dropDown.IsEnabled = value;
                // Passes null for the mandatory argument, so only the enabled state is given to
                // the button refresh.
                _requestFormRenderActionButtonsHelper.RefreshActionButtonsVisibility(_controlLayoutContainer, _dropDown, value, null);
            }
        }

        /// <summary>
        /// Hides Grid.IsVisible with a property that reads and writes the base value unchanged.
        /// </summary>
        public new bool IsVisible
        {
            get => base.IsVisible;
            set => base.IsVisible = value;
        }

        public DropDownItemDto GetValue()
        {
            // Returns null when nothing is selected, because the conversion helper maps a null
            // view model to null.
            return CreateDropDownItemDto(_dropDown.SelectedItem);
        }

        public List<DropDownItemDto> GetItemsSource()
        {
            var items = new List<DropDownItemDto>();
            // Returns an empty list when no items source is set. Each item is cast to
            // DropDownViewModel, so the source must hold only that type.
            if (_dropDown.ItemsSource != null)
                foreach (DropDownViewModel item in _dropDown.ItemsSource)
                {
                    items.Add(CreateDropDownItemDto(item));
                }
            return items;
        }

        public void RefreshView(DropDownDto dto)
        {
            var items = new List<DropDownViewModel>();

            foreach (var item in dto.ItemSource)
            {
                items.Add(CreateDropDownViewModel(item));
            }

            _dropDown.ItemsSource = items;
            // New view models are built on every refresh, so the selection is found again by id
            // rather than by reference. Example: items with ids a and b and a selected id of b
            // select the new b entry. If no id matches, the selection becomes null, and
            // SingleOrDefault throws when more than one item has the matching id.
            _dropDown.SelectedItem = items.SingleOrDefault(x => x.Id == dto.SelectedItem?.Id);
            IsMandatory = dto.IsMandatory;
            IsEnabled = dto.IsEnabled;
        }

        string IRequestControl.AutomationId { get { return AutomationId; } set { AutomationId = value; } }

        public ValidationResult Validate()
        {
            return _requestMandatoryValidator.Validate(this, _dropDown.SelectedItem == null);
        }

        public void SetLayout()
        {
            _requestFormRenderActionButtonsHelper.RenderContentWithActionButtons(this, _controlLayoutContainer, _dropDown);
            _resourceService.RenderOneRowTwoColumn(this, _controlLayoutContainer, Label);
        }

        public void Update(IAbstractDropDownLogic logic)
        {
            var previousValue = GetValue();
            var dto = logic.Update();
            RefreshView(dto);
            // The change flag compares ids only, so a changed label with the same id does not
            // count as a change.
            _requestFormControllerService.BroadcastTo(this, Dependents, dto.IsDirty, ValueChanged(previousValue, dto.SelectedItem));
        }

        public void UpdateWithoutPropagation(IAbstractDropDownLogic logic)
        {
            var previousValue = GetValue();
            var dto = logic.Update();

            // Keeps the current selection in place of the logic's choice whether or not the
            // request is new. After RefreshView it stays selected only if its id is still in the
            // new item list. Nothing is broadcast to Dependents here.
            dto.SelectedItem = previousValue;

            RefreshView(dto);
        }

        protected void SetControlInitialData(DropDownDto dropDownDto)
        {
            // Shows a one-item list built from the DTO's selected item and selects that item. The
            // list entry and the selection are built as two separate view models from the same
            // DTO.
            _dropDown.ItemsSource = new List<DropDownViewModel>() { CreateDropDownViewModel(dropDownDto.SelectedItem) };
            _dropDown.SelectedItem = CreateDropDownViewModel(dropDownDto.SelectedItem);
        }

        protected void SetValue(DropDownItemDto dropDownItemDto)
        {
            // Needs a non-null DTO and an items source that is set and castable to
            // DropDownViewModel items. If the id is not in the list, the selection becomes null.
            var viewModel = ((IEnumerable<DropDownViewModel>)_dropDown.ItemsSource).SingleOrDefault(x => x.Id == dropDownItemDto.Id);
            _dropDown.SelectedItem = viewModel;
        }

        protected void SetControlState(RequestField requestField)
        {
            IsMandatory = requestField.IsMandatory;
        }

        protected DropDownItemDto GetDropDownItemDto(string id, List<ILabeledBaseModel> dataContainer)
        {
            // Returns null when the id is null or when no model in the container has that id.
            DropDownItemDto dropDownItemDto = null;

            if (id != null)
            {
                var model = dataContainer.SingleOrDefault(x => x.Id == id);
                if (model != null)
                {
                    dropDownItemDto = CreateDropDownItemDto<ILabeledBaseModel>(model);
                }
            }

            return dropDownItemDto;
        }

        protected DropDownItemDto CreateDropDownItemDto<T>(T model) where T: ILabeledBaseModel
        {
            // The labeled base model supplies no description, so the Description of this DTO is
            // left unset.
            return new DropDownItemDto()
            {
                Id = model.Id,
                Label = model.Label,
                IsDeleted = model.IsDeleted
            };
        }

        protected DropDownItemDto CreateDropDownItemDto(DropDownViewModel dropDownViewModel)
        {
            if (dropDownViewModel == null)
            {
                return null;
            }

            return new DropDownItemDto()
            {
                Id = dropDownViewModel.Id,
                Label = dropDownViewModel.Label,
                Description = dropDownViewModel.Description,
                IsDeleted = dropDownViewModel.IsDeleted
            };
        }

        /// <summary>
        /// Wraps one item as both the whole source and the selection, so the box offers only that
        /// item.
        /// </summary>
        protected DropDownDto CreateDropDownDto(DropDownItemDto dropDownItemDto)
        {
            return new DropDownDto()
            {
                ItemSource = new List<DropDownItemDto>() { dropDownItemDto },
                SelectedItem = dropDownItemDto
            };
        }

        private void OnFocus(object sender, EventArgs e)
        {
            _requestFormControllerService.ClearPath();
        }

        private void DropDownOnSelectionChangedAfterDropDownClosing(object sender, EventArgs eventArgs)
        {
            // Broadcasts on every close after a selection, with no check on whether the chosen
            // item differs from the one before.
            _requestFormControllerService.BroadcastTo(this, Dependents);
        }

        private DropDownViewModel CreateDropDownViewModel(DropDownItemDto dropDownItemDto)
        {
            // Dereferences the DTO without a null check, so every caller must pass an item.
            return new DropDownViewModel()
            {
                Id = dropDownItemDto.Id,
                Label = dropDownItemDto.Label,
                Description = dropDownItemDto.Description,
                IsDeleted = dropDownItemDto.IsDeleted
            };
        }

        private bool ValueChanged(DropDownItemDto previousDto, DropDownItemDto actualDto)
        {
            // Compares ids through null-conditional access, so two empty selections are equal.
            // Example: previous null and actual id x gives true.
            return previousDto?.Id != actualDto?.Id;
        }
    }
}
