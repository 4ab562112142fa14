/*
 * Base class for a request form field that shows a combo box of PairViewModel items inside a Grid,
 * converting between DataPickerItemDto and view models in both directions. Subclasses implement
 * LoadData, Update, UpdateWithoutPropagation and SetValue. They usually seed a one-item list with
 * SetControlInitialData, and later the whole list is replaced by RefreshView from a logic object's
 * DataPickerDto. When the selected id changes, through the dropdown, the clear command or a logic
 * update, the control calls the controller service's BroadcastTo with its Dependents so that
 * dependent fields recompute. Label must be assigned before SetLayout runs, and
 * ParentGroupHeaderLabel before any visibility change.
 */
using System.Windows.Input;
using CommonServiceLocator;
using Microsoft.Maui.Controls.Shapes;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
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
using PairViewModel = ZalreTia.ViewModel.Common.PairViewModel;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;

public abstract class AbstractDataPicker : Grid, IRequestDataPicker
{
    protected readonly IOperationHelper _operation;
    protected IRequestStateService _requestStateService;
    protected IRequestFormControllerService _requestFormControllerService;
    protected IAppDataContainer _data;
    protected IRequestService _requestService;
    protected IRequestFormRenderActionButtonsHelper _requestFormRenderActionButtonsHelper;
    protected IRequestFormRenderLabelHelper _requestFormRenderLabelHelper;
    protected IRequestMandatoryValidator _requestMandatoryValidator;
    /// <summary>
    /// Id that was selected when the picker got focus. The dropdown-close handler compares against
    /// it to decide whether to broadcast, then resets it to an empty string.
    /// </summary>
    private string _previousId;
    private ICommand _clearCommand;
    private readonly IResourceService _resourceService;
    private readonly ICommandFactory _commandFactory;

    /// <summary>
    /// Inner grid that holds the picker and its action buttons. SetLayout places this grid into the
    /// control beside Label.
    /// </summary>
    private readonly Grid _controlLayoutContainer = new Grid();
    private readonly CustomRadComboBox _dataPicker = new();

    /// <summary>
    /// All services come from the global ServiceLocator, so the locator must be configured before
    /// any picker is constructed.
    /// </summary>
    protected AbstractDataPicker()
    {
        _data = ServiceLocator.Current.GetInstance<IAppDataContainer>();
        _requestStateService = ServiceLocator.Current.GetInstance<IRequestStateService>();
        _operation = ServiceLocator.Current.GetInstance<IOperationHelper>();
        _requestFormRenderActionButtonsHelper = ServiceLocator.Current.GetInstance<IRequestFormRenderActionButtonsHelper>();
        _requestFormRenderLabelHelper = ServiceLocator.Current.GetInstance<IRequestFormRenderLabelHelper>();
        _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
        _requestService = ServiceLocator.Current.GetInstance<IRequestService>();
        _commandFactory = ServiceLocator.Current.GetInstance<ICommandFactory>();
        _requestMandatoryValidator = ServiceLocator.Current.GetInstance<IRequestMandatoryValidator>();
        _resourceService = ServiceLocator.Current.GetInstance<IResourceService>();

        _dataPicker.AutomationId = nameof(AbstractDataPicker);
        _dataPicker.DisplayMemberPath = nameof(PairViewModel.Label);
        _dataPicker.IsClearButtonVisible = false;

        // The focus handler records the starting id, so the dropdown-close handler only broadcasts
        // when the user actually picked a different item.
        _dataPicker.Focused += AbstractDataPicker_Focused;
        _dataPicker.SelectionChangedAfterDropDownClosing += DataPickerOnSelectionChangedAfterDropDownClosing;
    }

    public RequestFormDatabaseField FieldType { get; set; }
    public List<RequestFormDatabaseField> Dependents { get; set; }
    public IRequestControlLabel Label { get; set; }
    public IRequestControlGroupHeaderLabel ParentGroupHeaderLabel { get; set; }
    public ICommand ClearCommand
    {
        get
        {
            // The command is created once and cached. Running it clears the selection and
            // broadcasts to Dependents unconditionally, with ClearPath called both before and
            // after the broadcast.
            return _clearCommand ??= _commandFactory.CreateCommand(() =>
            {
                _operation.UserAction(() =>
                {
                    _requestFormControllerService.ClearPath();
                    
                    _dataPicker.SelectedItem = null;
                    _requestFormControllerService.BroadcastTo(this, Dependents);

                    _requestFormControllerService.ClearPath();
                });
            });
        }
    }
    
    public bool IsMandatory
    {
        get { return _dataPicker.IsMandatory; }
        set
        {
            _dataPicker.IsMandatory = value;
        }
    }

    public bool IsEnabled
    {
        get { return _dataPicker.IsEnabled; }
        set
        {
            _dataPicker.IsEnabled = value;
            // Action buttons are shown or hidden to match the new enabled state.
            _requestFormRenderActionButtonsHelper.RefreshActionButtonsVisibility(_controlLayoutContainer, _dataPicker, value);
        }
    }
    
    public bool IsVisible
    {
        get { return base.IsVisible; }
        set
        {
            base.IsVisible = value;
            // Every visibility change notifies the group header, so ParentGroupHeaderLabel must be
            // non-null before IsVisible is set, including through RefreshView.
            ParentGroupHeaderLabel.UpdateVisibility();
        }
    }

    public DataPickerItemDto GetValue()
    {
        // Returns null when nothing is selected. The cast holds because ItemsSource is only ever
        // assigned lists of PairViewModel built by this class.
        var dataPickerViewModel = (PairViewModel)_dataPicker.SelectedItem;
        return CreateDataPickerItemDto(dataPickerViewModel);
    }

    /// <summary>
    /// Returns an empty list before any items are set, otherwise one DTO per item in list order.
    /// </summary>
    public List<DataPickerItemDto> GetItemsSource()
    {
        var dataPickerItemDtos = new List<DataPickerItemDto>();

        if (_dataPicker.ItemsSource is not null)
        {
            foreach (PairViewModel dataPickerViewModel in _dataPicker.ItemsSource)
            {
                dataPickerItemDtos.Add(CreateDataPickerItemDto(dataPickerViewModel));
            }
        }
        
        return dataPickerItemDtos;
    }

    public void RefreshView(DataPickerDto dto)
    {
        var dataPickerViewModels = new List<PairViewModel>();

        foreach (DataPickerItemDto dataPickerItemDto in dto.ItemSource)
        {
            dataPickerViewModels.Add(CreateDataPickerViewModel(dataPickerItemDto));
        }

        _dataPicker.ItemsSource = dataPickerViewModels;
        // The selection is matched by id, not by reference. If dto.SelectedItem is null or its id
        // is absent, nothing is selected, and SingleOrDefault throws if two items share that id.
        // For example, with items "a" and "b" and a selected id of "b", the second view model is
        // chosen.
        _dataPicker.SelectedItem = dataPickerViewModels
            .SingleOrDefault(x => x.Id == dto.SelectedItem?.Id);

        // The flags are applied after the items, and in this order. Setting IsVisible last
        // triggers the group header update.
        IsMandatory = dto.IsMandatory;
        IsEnabled = dto.IsEnabled;
        IsVisible = dto.IsVisible;
    }

    public virtual string GetCustomControlLabel()
    {
        return Label.GetValue();
    }

    public ValidationResult Validate()
    {
        // The second argument is true when nothing is selected.
        return _requestMandatoryValidator.Validate(this, _dataPicker.SelectedItem == null);
    }

    public void SetLayout()
    {
        // The label text is set before rendering, so GetCustomControlLabel overrides take effect
        // in the layout.
        Label.SetValue(GetCustomControlLabel());
        _requestFormRenderActionButtonsHelper.RenderContentWithActionButtons(this, _controlLayoutContainer, _dataPicker);
        _resourceService.RenderOneRowTwoColumn(this, _controlLayoutContainer, Label);
    }

    public void Update(IAbstractDataPickerLogic logic)
    {
        // The previous selection is captured before the logic runs, so ValueChanged can compare
        // the ids. For example, a previous id of "a" and a new id of "a" gives false even when
        // IsDirty is true.
        var previousDto = GetValue();
        var actualDto = logic.Update();

        RefreshView(actualDto); 
        _requestFormControllerService.BroadcastTo(this, Dependents, actualDto.IsDirty, ValueChanged(previousDto, actualDto.SelectedItem));
    }

    public void UpdateWithoutPropagation(IAbstractDataPickerLogic logic)
    {
        var previousDto = GetValue();
        var actualDto = logic.Update();

        // For a request that is not new, the currently selected item is kept in place of the
        // logic's choice, while the items and flags still come from the logic. If that item is
        // missing from the new list, RefreshView leaves nothing selected. This path never
        // broadcasts.
        if (!_requestStateService.IsNew())
            actualDto.SelectedItem = previousDto;

        RefreshView(actualDto);
    }

    public abstract void LoadData();
    public abstract void Update();
    public abstract void UpdateWithoutPropagation();
    public abstract void SetValue();

    protected void SetControlInitialData(DataPickerDto dataPickerDto)
    {
        // The list holds exactly one item, and dataPickerDto.SelectedItem must be non-null because
        // CreateDataPickerViewModel reads its properties.
        var dataPickerViewModels = new List<PairViewModel>
        {
            CreateDataPickerViewModel(dataPickerDto.SelectedItem),
        };

        _dataPicker.ItemsSource = dataPickerViewModels;
        _dataPicker.SelectedItem = dataPickerViewModels.First();
    }

    protected void SetValue(DataPickerItemDto dataPickerItemDto)
    {
        // This requires ItemsSource to be a non-null List<PairViewModel>. An id that is not in the
        // list clears the selection.
        var dataPickerViewModel = ((List<PairViewModel>)_dataPicker.ItemsSource).SingleOrDefault(x => x.Id == dataPickerItemDto.Id);
        _dataPicker.SelectedItem = dataPickerViewModel;
    }
    
    protected void SetControlState(RequestField requestField)
    {
        IsMandatory = requestField.IsMandatory;
    }

    /// <summary>
    /// Returns null when id is null or no model has that id. SingleOrDefault throws on duplicate
    /// ids.
    /// </summary>
    protected DataPickerItemDto GetDataPickerItemDto(string id, List<ILabeledBaseModel> dataContainer)
    {
        DataPickerItemDto dto = null;
        
        if (id is not null)
        {
            var searchedItem = dataContainer.SingleOrDefault(x => x.Id == id);

            if (searchedItem is not null)
            {
                dto = CreateDataPickerItemDto(searchedItem);
            }
        }
        
        return dto;
    }

    protected DataPickerItemDto CreateDataPickerItemDto<T>(T model)
       where T : ILabeledBaseModel => new()
    {
        Id = model.Id, 
        Label = model.Label,
        IsDeleted = model.IsDeleted
    };

    protected DataPickerDto CreateDataPickerDto(DataPickerItemDto dataPickerItemDto) =>
        new()
        {
            ItemSource = new List<DataPickerItemDto> { dataPickerItemDto },
            SelectedItem = dataPickerItemDto
        };

    /// <summary>
    /// Null-safe, so GetValue can return null for an empty selection.
    /// </summary>
    private DataPickerItemDto CreateDataPickerItemDto(PairViewModel dataPickerViewModel)
    {
        if (dataPickerViewModel == null)
        {
            return null;
        }

        return new DataPickerItemDto
        {
            Id = dataPickerViewModel.Id,
            Label = dataPickerViewModel.Label,
            IsDeleted = dataPickerViewModel.IsDeleted
        };
    }

    private PairViewModel CreateDataPickerViewModel(DataPickerItemDto dataPickerItemDto) => new()
    {
        Id = dataPickerItemDto.Id,
        Label = dataPickerItemDto.Label,
        IsDeleted = dataPickerItemDto.IsDeleted
    };

    private void AbstractDataPicker_Focused(object sender, FocusEventArgs e)
    {
        // The path is cleared here as well as on dropdown close, so each user interaction starts
        // its broadcast chain fresh.
        _requestFormControllerService.ClearPath();
        _previousId = GetValue()?.Id;
    }
    
    private void DataPickerOnSelectionChangedAfterDropDownClosing(object sender, EventArgs e)
    {
        _requestFormControllerService.ClearPath();
        // Broadcasts only when the id differs from the one recorded on focus. Reselecting the same
        // item does nothing.
        if (GetValue()?.Id != _previousId)
        {
            _requestFormControllerService.BroadcastTo(this, Dependents);
        }

        _previousId = string.Empty;
    }

    private bool ValueChanged(DataPickerItemDto previousDto, DataPickerItemDto actualDto)
    {
        // Compares ids with null propagation, so null to null counts as unchanged, and null to any
        // id counts as changed.
        return previousDto?.Id != actualDto?.Id;
    }
}
