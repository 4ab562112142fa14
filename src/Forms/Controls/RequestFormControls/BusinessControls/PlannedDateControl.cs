/*
 * Request-form control with two date pickers: the planned date, and a forecast dismantle date
 * whose earliest selectable day follows the planned date. Dates are parsed from the request
 * model's string fields. Update runs the planned-date logic, applies the returned DTO through
 * RefreshView and broadcasts to Dependents with dirty and value-changed flags.
 * UpdateWithoutPropagation only refreshes the view. Tapping either picker clears the controller's
 * path, and closing either pop-up broadcasts to Dependents. Enabled state covers both pickers,
 * while mandatory state and validation concern only the planned date.
 */
using System.Windows.Input;

using Microsoft.Maui.Controls;

using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Request.Validation;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

/// <summary>
/// Represents the control used for selecting the planned date.
/// </summary>
public class PlannedDateControl : Grid, IRequestPlannedDate
{
    protected readonly IOperationHelper _operation;
    protected readonly IRequestStateService _requestStateService;
    protected readonly IRequestFormControllerService _requestFormControllerService;
    protected readonly IAppDataContainer _data;
    protected readonly IRequestService _requestService;
    protected readonly IRequestFormRenderActionButtonsHelper _requestFormRenderActionButtonsHelper;
    protected readonly IRequestMandatoryValidator _requestMandatoryValidator;
    protected readonly ITranslationService _translationService;

    /// <summary>
    /// The render helpers fill these containers with each picker and its buttons, and RefreshView
    /// places them in a one-row or two-row layout.
    /// </summary>
    private readonly Grid _plannedDateContainer;
    private readonly Grid _forecastDismantleDateContainer;

    private readonly CustomRadDatePicker _plannedDateDatePicker;
    private readonly CustomRadDatePicker _forecastDismantleDateDatePicker;

    /// <summary>
    /// Caption for the forecast dismantle date; the planned date's caption is the Label property,
    /// set from the DTO.
    /// </summary>
    private readonly Label _forecastDismantleDateLabel;

    private readonly ICommandFactory _commandFactory;
    private readonly IResourceService _resourceService;

    /// <summary>
    /// Each command is created on first read and then cached, so every later read returns the same
    /// instance.
    /// </summary>
    private ICommand? _clearCommand;
    private ICommand? _clearForecastDismantleDateCommand;

    public PlannedDateControl()
    {
        _operation = CommonServiceLocator.ServiceLocator.Current.GetInstance<IOperationHelper>();
        _requestFormControllerService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
        _requestStateService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestStateService>();
        _requestFormControllerService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
        _requestFormRenderActionButtonsHelper = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestFormRenderActionButtonsHelper>();
        _data = CommonServiceLocator.ServiceLocator.Current.GetInstance<IAppDataContainer>();
        _requestService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestService>();
        _commandFactory = CommonServiceLocator.ServiceLocator.Current.GetInstance<ICommandFactory>();
        _translationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ITranslationService>();
        _requestMandatoryValidator = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestMandatoryValidator>();
        _resourceService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IResourceService>();

        _plannedDateContainer = new Grid();

        _plannedDateDatePicker = new CustomRadDatePicker { AutomationId = "PlannedDateControlPicker" };
        // The planned date starts empty, so Validate reports a mandatory control as empty until a
        // date is loaded or chosen.
        _plannedDateDatePicker.Date = null;
        _plannedDateDatePicker.UserTapped += OnUserTapped;
        _plannedDateDatePicker.SelectionChangedAfterPopUpClosing += OnSelectionChangedAfterPopUpClosing;
        // Only the planned picker handles SelectionChanged, which moves the forecast picker's
        // minimum date; the forecast picker gets only the tap and pop-up-close handlers.
        _plannedDateDatePicker.SelectionChanged += PlannedDateSelected;

        _forecastDismantleDateLabel = new Label
        {
            Text = _translationService.GetText("group:Mobile_Main;key:RequestPage_ForecastDismantleDateControlLabel")
        };

        _forecastDismantleDateContainer = new Grid();

        _forecastDismantleDateDatePicker = new CustomRadDatePicker { AutomationId = "ForecastDismantleDateControlPicker" };
        _forecastDismantleDateDatePicker.UserTapped += OnUserTapped;
        _forecastDismantleDateDatePicker.SelectionChangedAfterPopUpClosing += OnSelectionChangedAfterPopUpClosing;

        // Dependents starts empty, so broadcasts reach no control unless a caller assigns the
        // list.
        Dependents = new List<RequestFormDatabaseField>();
    }

    #region IRequestControl Members

    public RequestFormDatabaseField FieldType { get; set; }

    public List<RequestFormDatabaseField> Dependents { get; set; }

    public IRequestControlGroupHeaderLabel? ParentGroupHeaderLabel { get; set; }

    public ICommand ClearCommand
    {
        get
        {
            return _clearCommand ??= _commandFactory.CreateCommand(() =>
            {
                _operation.UserAction(() =>
                {
                    // ClearPath runs both before and after the broadcast, so the broadcast starts
                    // from a cleared path and none is left behind it.
                    _requestFormControllerService.ClearPath();
                    SetValue(null);
                    _requestFormControllerService.BroadcastTo(this, Dependents);
                    _requestFormControllerService.ClearPath();
                });
            });
        }
    }

    public ICommand ClearForecastDismantleDateCommand
    {
        get
        {
            return _clearForecastDismantleDateCommand ??= _commandFactory.CreateCommand(() =>
            {
                _operation.UserAction(() =>
                {
                    // Clearing the forecast date does not broadcast and leaves the planned date
                    // alone.
                    SetForecastDismantleDateValue(null);
                });
            });
        }
    }

    public IRequestControlLabel Label { get; set; }

    public bool IsMandatory
    {
        get => _plannedDateDatePicker.IsMandatory;
        // The action buttons depend on both flags, so each setter re-renders them with the other
        // flag's current value.
        set
        {
            _plannedDateDatePicker.IsMandatory = value;

            _requestFormRenderActionButtonsHelper.RefreshActionButtonsVisibility(
                _plannedDateContainer,
                _plannedDateDatePicker,
                IsEnabled,
                value);
        }
    }

    public bool IsEnabled
    {
        get => _plannedDateDatePicker.IsEnabled;
        set
        {
            _plannedDateDatePicker.IsEnabled = value;

            _requestFormRenderActionButtonsHelper.RefreshActionButtonsVisibility(
                _plannedDateContainer,
                _plannedDateDatePicker,
                value,
                IsMandatory);

            // The forecast picker follows the enabled state, but its buttons are always refreshed
            // as non-mandatory.
            _forecastDismantleDateDatePicker.IsEnabled = value;

            _requestFormRenderActionButtonsHelper.RefreshActionButtonsVisibility(
                _forecastDismantleDateContainer,
                _forecastDismantleDateDatePicker,
                value,
                false);
        }
    }

    public void RefreshView(PlannedDateDatePickerDto dto)
    {
        // The DTO's planned date is applied only when the controller's path is new; otherwise the
        // picker keeps its date, while the forecast date, enabled, mandatory and label state are
        // still refreshed.
        if (_requestFormControllerService.Path.IsNew)
        {
            SetValue(dto.PlannedDateValue);
        }

        SetForecastDismantleDateValue(dto.ForecastDismantleDateValue);

        // IsEnabled is set before IsMandatory; both setters re-render the buttons, and the last
        // call sees both new values.
        IsEnabled = dto.IsEnabled;
        IsMandatory = dto.IsMandatory;

        Label.SetValue(dto.Label);

        // IsVisible selects the two-row layout that includes the forecast dismantle container and
        // label; when it is false, only the planned date container and its label are rendered.
        if (dto.IsVisible)
        {
            _resourceService.RenderTwoRowsTwoColumns(this, _plannedDateContainer, Label, _forecastDismantleDateContainer, _forecastDismantleDateLabel);
            return;
        }

        _resourceService.RenderOneRowTwoColumn(this, _plannedDateContainer, Label);
    }

    #endregion

    public DateTime? GetValue()
    {
        return _plannedDateDatePicker.Date;
    }

    public DateTime? GetForecastDismantleDateValue()
    {
        return _forecastDismantleDateDatePicker.Date;
    }

    /// <summary>
    /// A value also becomes the forecast picker's minimum date; for example, setting 10 March makes
    /// 10 March the earliest forecast date. Null clears the planned date but keeps the previous
    /// minimum.
    /// </summary>
    public void SetValue(DateTime? value)
    {
        _plannedDateDatePicker.Date = value;

        if (value.HasValue)
        {
            _forecastDismantleDateDatePicker.MinimumDate = value.Value;
        }
    }

    public void SetForecastDismantleDateValue(DateTime? value)
    {
        _forecastDismantleDateDatePicker.Date = value;
    }

    /// <summary>
    /// Validates the value of the control.
    /// </summary>
    /// <returns>Returns an instance of ValidationResult that indicates whether the validation is successful.</returns>
    public ValidationResult Validate()
    {
        // The second argument marks the control as empty when no planned date is set; the forecast
        // date plays no part.
        return _requestMandatoryValidator.Validate(this, !_plannedDateDatePicker.Date.HasValue);
    }

    public void SetLayout()
    {
        // The planned picker gets the standard action buttons, while the forecast picker gets a
        // custom clear button bound to ClearForecastDismantleDateCommand.
        _requestFormRenderActionButtonsHelper.RenderContentWithActionButtons(this, _plannedDateContainer, _plannedDateDatePicker);
        _requestFormRenderActionButtonsHelper.RenderContentWithCustomClearButton(this, _forecastDismantleDateContainer, _forecastDismantleDateDatePicker, ClearForecastDismantleDateCommand);
    }

    public void LoadData()
    {
        // Only the mandatory state comes from the request field here; the enabled state and layout
        // come later through RefreshView.
        SetValue();
        var requestField = _requestService.GetRequestField(RequestFormDatabaseField.PlannedDateControl);
        SetControlState(requestField);
    }

    public void SetValue()
    {
        // TryParse returns false for null or unparsable text, so a missing model or field leaves
        // the picker unchanged instead of clearing it.
        if (DateTime.TryParse(_requestFormControllerService.RequestModel?.PlannedDate, out DateTime value))
        {
            SetValue(value);
        }

        if (DateTime.TryParse(_requestFormControllerService.RequestModel?.ForecastDismantleDate, out DateTime valueForecastDismantleDate))
        {
            SetForecastDismantleDateValue(valueForecastDismantleDate);
        }
    }

    public void Update()
    {
        Update(CommonServiceLocator.ServiceLocator.Current.GetInstance<IPlannedDateControlLogic>());
    }

    public void Update(IAbstractPlannedDateDatePickerLogic logic)
    {
        // The date is read before RefreshView, which may overwrite it, so ValueChanged can compare
        // the old date against the DTO's planned date.
        var previousValue = GetValue();
        var dto = logic.Update();

        RefreshView(dto);

        // The dirty flag comes from the logic's DTO, and the second flag says whether the planned
        // date actually changed.
        _requestFormControllerService.BroadcastTo(this, Dependents, dto.IsDirty, ValueChanged(previousValue, dto.PlannedDateValue));
    }

    public void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(CommonServiceLocator.ServiceLocator.Current.GetInstance<IPlannedDateControlLogic>());
    }

    public void UpdateWithoutPropagation(IAbstractPlannedDateDatePickerLogic logic)
    {
        // This is the same refresh as Update, but with no broadcast, so dependents are not told
        // about the change.
        var dto = logic.Update();

        RefreshView(dto);
    }

    protected void SetControlState(RequestField requestField)
    {
        IsMandatory = requestField.IsMandatory;
    }

    /// <summary>
    /// Both pickers share this handler, so tapping either one clears the controller's path.
    /// </summary>
    private void OnUserTapped(object? sender, EventArgs e)
    {
        _requestFormControllerService.ClearPath();
    }

    /// <summary>
    /// Both pickers fire this handler, so closing either pop-up broadcasts to Dependents.
    /// </summary>
    private void OnSelectionChangedAfterPopUpClosing(object? sender, EventArgs e)
    {
        _requestFormControllerService.BroadcastTo(this, Dependents);
    }

    private void PlannedDateSelected(object? sender, EventArgs e)
    {
        // Keeps the forecast picker's earliest date in step with the user's choice; clearing the
        // planned date keeps the old minimum.
        if (_plannedDateDatePicker.Date.HasValue)
        {
            _forecastDismantleDateDatePicker.MinimumDate = _plannedDateDatePicker.Date.Value;
        }
    }

    /// <summary>
    /// Two nulls count as unchanged, and a null against a date counts as changed; for example, null
    /// then 10 March gives true. Two dates compare by exact DateTime value, so the same day with
    /// different times counts as changed.
    /// </summary>
    private bool ValueChanged(DateTime? previousValue, DateTime? actualValue)
    {
        if (previousValue.HasValue != actualValue.HasValue)
        {
            return true;
        }

        if (!previousValue.HasValue)
        {
            return false;
        }

        return previousValue.GetValueOrDefault() != actualValue.GetValueOrDefault();
    }
}
