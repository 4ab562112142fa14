/*
 * Turns the live state of each request-form control into plain DTOs and copies those values into a
 * save DTO when asked. Each property finds the one control of a given type in the form
 * controller's ControlList and builds a DTO from it with a private Create helper. Picker
 * properties then pass that DTO to the request service along with a field identifier. The
 * constructor subscribes to UpdateSaveRequestDto messages. The handler reads every property, fills
 * the save DTO's RequestModel and its two child lists, then sends SaveRequestDtoUpdated with the
 * same instance. Dispose removes the subscription.
 */
namespace ZalreTia.Forms.Services
{
	using System;
	using System.Linq;
	using ZalreTia.CommonNoninjectables.DTOs;
	using ZalreTia.CommonNoninjectables.Enums;
	using ZalreTia.CommonNoninjectables.Extensions;
	using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
	using ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;
	using ZalreTia.Interfaces.Helpers;
	using ZalreTia.Interfaces.Services.Request;
	using ZalreTia.ViewModel.Requests.RequestPage;

	/// <summary>
	/// Holds no cached form state of its own, so every property read queries the controller's
	/// current controls again. Two reads of the same property can therefore differ if the user
	/// edits the form in between.
	/// </summary>
	public class RequestPageStateService : IRequestStateService, IDisposable
	{
		/// <summary>
		/// Source of ControlList, RequestModel and TemplateId, which are read fresh on every access
		/// rather than copied at construction.
		/// </summary>
		private readonly IRequestFormControllerService _requestFormControllerService;
		/// <summary>
		/// Used for three things: the subscription made in the constructor, the matching
		/// unsubscribe in Dispose, and the message sent once a save DTO has been filled.
		/// </summary>
		private readonly IMessagingHelper _messagingHelper;
		/// <summary>
		/// Enriches picker DTOs with a database field identifier and builds the equipment and
		/// additional-condition models that go into the save DTO.
		/// </summary>
		private readonly IRequestService _requestService;

		public RequestPageStateService(
			IRequestFormControllerService requestFormControllerService,
			IMessagingHelper messagingHelper,
			IRequestService requestService)
		{
			this._requestFormControllerService = requestFormControllerService;
			this._messagingHelper = messagingHelper;
			this._requestService = requestService;

			// Registers this instance as the subscriber, so UpdateSaveRequestDto runs whenever a
			// RequestPageViewModel sends this message type. Dispose must unsubscribe with the same
			// subscriber and message type, or the handler keeps receiving messages.
			_messagingHelper.Subscribe<RequestPageViewModel, SaveRequestDto>(this, MessagesTypes.UpdateSaveRequestDto, UpdateSaveRequestDto);
		}

		/// <summary>
		/// Passes straight through to the controller's TemplateId; no lookup or conversion is done
		/// here.
		/// </summary>
		public string GetTemplateId()
		{
			return _requestFormControllerService.TemplateId;
		}

		/// <summary>
		/// A request whose model has no Id yet counts as new; once RequestModel.Id holds any value,
		/// this returns false.
		/// </summary>
		public bool IsNew()
		{
			return this._requestFormControllerService.RequestModel.Id == null;
		}

		/// <summary>
		/// Shows the pattern every property in this class follows. OfType picks the controls of one
		/// concrete type, and SingleOrDefault returns null when the form has none. In that case the
		/// helper returns an empty DTO. If two controls of the same type were present,
		/// SingleOrDefault would throw InvalidOperationException. The built DTO is then handed to
		/// the request service together with the enum value naming its database field.
		/// </summary>
		public DataPickerDto RequestorDto
		{
			get
			{
				return _requestService.GetDataPickerDto(
					CreateAbstractDataPickerDto(this._requestFormControllerService.ControlList.OfType<RequestorControl>().SingleOrDefault()), 
					RequestFormDatabaseField.RequestorControl);
			}
		}
		public DataPickerDto ProjectDto
		{
			get
			{
				return _requestService.GetDataPickerDto(
					CreateAbstractDataPickerDto(this._requestFormControllerService.ControlList.OfType<ProjectControl>().SingleOrDefault()), 
						RequestFormDatabaseField.ProjectControl);
			}
		}
		public DataPickerDto AreaDto
		{
			get
			{
				return _requestService.GetDataPickerDto(
					CreateAbstractDataPickerDto(this._requestFormControllerService.ControlList.OfType<AreaControl>().SingleOrDefault()),
						RequestFormDatabaseField.AreaControl);
			}
		}
		public DropDownDto ScaffoldDto
		{
			get
			{
				return _requestService.GetDropDownDto(CreateAbstractDropDownDto(
					this._requestFormControllerService.ControlList.OfType<ScaffoldControl>().SingleOrDefault()),
						RequestFormDatabaseField.ScaffoldControl);
			}
		}
		/// <summary>
		/// Unlike the plain picker properties, this uses GetInactiveDataPickerDto and also passes
		/// the current request model. The result can therefore depend on values already stored on
		/// the request, not only on the control.
		/// </summary>
		public DataPickerDto CostCode1Dto
		{
			get
			{
				return _requestService.GetInactiveDataPickerDto(
					CreateAbstractDataPickerDto(
						this._requestFormControllerService.ControlList.OfType<CostCode1Control>().SingleOrDefault()), 
						RequestFormDatabaseField.CostCode1Control, 
						this._requestFormControllerService.RequestModel);
			}
		}
		public DataPickerDto CostCode2Dto
		{
			get
			{
				return _requestService.GetInactiveDataPickerDto(
					CreateAbstractDataPickerDto(
						this._requestFormControllerService.ControlList.OfType<CostCode2Control>().SingleOrDefault()),
						RequestFormDatabaseField.CostCode2Control,
						this._requestFormControllerService.RequestModel);
			}
		}
		public DataPickerDto CostCode3Dto
		{
			get
			{
				return _requestService.GetInactiveDataPickerDto(
					CreateAbstractDataPickerDto(
						this._requestFormControllerService.ControlList.OfType<CostCode3Control>().SingleOrDefault()),
						RequestFormDatabaseField.CostCode3Control,
						this._requestFormControllerService.RequestModel);
			}
		}
		/// <summary>
		/// Entry, switch, numeric, editor and date properties skip the request service entirely, so
		/// their DTO holds exactly what the control reports.
		/// </summary>
		public EntryDto EWPDto
		{
			get
			{
				return CreateAbstractEntryDto(
					this._requestFormControllerService.ControlList.OfType<EWPControl>().SingleOrDefault());

			}
		}
		public EntryDto FIWPDto
		{
			get
			{
				return CreateAbstractEntryDto(
					this._requestFormControllerService.ControlList.OfType<FIWPControl>().SingleOrDefault());

			}
		}
		public DataPickerDto RequisitionDto
		{
			get
			{
				return _requestService.GetDataPickerDto(
					CreateAbstractDataPickerDto(this._requestFormControllerService.ControlList.OfType<RequisitionControl>().SingleOrDefault()),
						RequestFormDatabaseField.RequisitionControl);
			}
		}
		public DataPickerDto RequisitionTypeDto
		{
			get
			{
				return _requestService.GetDataPickerDto(
					CreateAbstractDataPickerDto(this._requestFormControllerService.ControlList.OfType<RequisitionTypeControl>().SingleOrDefault()),
						RequestFormDatabaseField.RequisitionTypeControl);
			}
		}
		/// <summary>
		/// Takes the concrete PlannedDateControl rather than an abstract base, because it also
		/// needs GetForecastDismantleDateValue. That second date is not available through the
		/// shared date-picker helper.
		/// </summary>
		public PlannedDateDatePickerDto PlannedDateDto
		{
			get
			{
				return CreatePlannedDateDto(
					this._requestFormControllerService.ControlList.OfType<PlannedDateControl>().SingleOrDefault());
			}
		}
		public DataPickerDto DisciplineDto
		{
			get
			{
				return _requestService.GetInactiveDataPickerDto(
					CreateAbstractDataPickerDto(
						this._requestFormControllerService.ControlList.OfType<DisciplineControl>().SingleOrDefault()),
						RequestFormDatabaseField.DisciplineControl,
						this._requestFormControllerService.RequestModel);
			}
		}
		public SwitchDto NightShiftDto
		{
			get
			{
				return CreateAbstractSwitchDto(
						this._requestFormControllerService.ControlList.OfType<NightShiftControl>().SingleOrDefault());
			}
		}
		public EntryDto NavisWorksTagNumberDto
		{
			get
			{
				return CreateAbstractEntryDto(
						this._requestFormControllerService.ControlList.OfType<NavisWorksTagNumberControl>().SingleOrDefault());
			}
		}
		public SwitchDto DesignNeededDto
		{
			get
			{
				return CreateAbstractSwitchDto(
						this._requestFormControllerService.ControlList.OfType<DesignNeededControl>().SingleOrDefault());
			}
		}
		public SwitchDto FixedErectionDto
		{
			get
			{
				return CreateAbstractSwitchDto(
						this._requestFormControllerService.ControlList.OfType<FixedErectionControl>().SingleOrDefault());
			}
		}
		/// <summary>
		/// The multi-switch DTO carries only the selected items. UpdateSaveRequestDto turns these
		/// into additional-condition models.
		/// </summary>
		public MultiSwitchDto AdditionalConditionsDto
		{
			get
			{
				return CreateAbstractMultiSwitchDto(
						this._requestFormControllerService.ControlList.OfType<AdditionalConditionsControl>().SingleOrDefault());
			}
		}
		public SwitchDto EngineeringDto
		{
			get
			{
				return CreateAbstractSwitchDto(
						this._requestFormControllerService.ControlList.OfType<EngineeringControl>().SingleOrDefault());
			}
		}
		public MultilineEditorDto DescriptionDto
		{
			get
			{
				return CreateAbstractMultilineEditorDto(
						this._requestFormControllerService.ControlList.OfType<DescriptionControl>().SingleOrDefault());
			}
		}
		public EntryDto EquipmentNumberDto
		{
			get
			{
				return CreateAbstractEntryDto(
						this._requestFormControllerService.ControlList.OfType<EquipmentNumberControl>().SingleOrDefault());
			}
		}
		public EntryDto ScaffoldReferenceNumberDto
		{
			get
			{
				return CreateAbstractEntryDto(
						this._requestFormControllerService.ControlList.OfType<ScaffoldReferenceNumberControl>().SingleOrDefault());
			}
		}
		public EntryDto ContactNameDto
		{
			get
			{
				return CreateAbstractEntryDto(
						this._requestFormControllerService.ControlList.OfType<ContactNameControl>().SingleOrDefault());
			}
		}
		public EntryDto ContactPhoneNumberDto
		{
			get
			{
				return CreateAbstractEntryDto(
						this._requestFormControllerService.ControlList.OfType<ContactPhoneNumberControl>().SingleOrDefault());
			}
		}
		public MultilineEditorDto ContactCommentDto
		{
			get
			{
				return CreateAbstractMultilineEditorDto(
						this._requestFormControllerService.ControlList.OfType<ContactCommentControl>().SingleOrDefault());
			}
		}
		public MultilineEditorDto NotesDto
		{
			get
			{
				return CreateAbstractMultilineEditorDto(
						this._requestFormControllerService.ControlList.OfType<NotesControl>().SingleOrDefault());
			}
		}
		public MultilineEditorDto LocationOnJobsiteDto
		{
			get
			{
				return CreateAbstractMultilineEditorDto(
						this._requestFormControllerService.ControlList.OfType<LocationOnJobsiteControl>().SingleOrDefault());
			}
		}
		public MultilineEditorDto SpecialBuildingInstructionsDto
		{
			get
			{
				return CreateAbstractMultilineEditorDto(
						this._requestFormControllerService.ControlList.OfType<SpecialBuildingInstructionsControl>().SingleOrDefault());
			}
		}
		public MultilineEditorDto DropOffLocationDto
		{
			get
			{
				return CreateAbstractMultilineEditorDto(
						this._requestFormControllerService.ControlList.OfType<DropOffLocationControl>().SingleOrDefault());
			}
		}
		public DataPickerDto TypeOfScaffoldDto
		{
			get
			{
				return _requestService.GetDataPickerDto(
					CreateAbstractDataPickerDto(
						this._requestFormControllerService.ControlList.OfType<TypeOfScaffoldControl>().SingleOrDefault()),
						RequestFormDatabaseField.TypeOfScaffoldControl);
			}
		}
		/// <summary>
		/// Feeds RequestModel.ScaffoldLength in UpdateSaveRequestDto, even though the property and
		/// control names spell it differently.
		/// </summary>
		public NumericDto ScaffoldLenghtDto
		{
			get
			{
				return CreateAbstractNumericDto(
						this._requestFormControllerService.ControlList.OfType<ScaffoldLenghtControl>().SingleOrDefault());
			}
		}
		public NumericDto ScaffoldWidthDto
		{
			get
			{
				return CreateAbstractNumericDto(
						this._requestFormControllerService.ControlList.OfType<ScaffoldWidthControl>().SingleOrDefault());
			}
		}
		public NumericDto ScaffoldHeightDto
		{
			get
			{
				return CreateAbstractNumericDto(
						this._requestFormControllerService.ControlList.OfType<ScaffoldHeightControl>().SingleOrDefault());
			}
		}
		public NumericDto VolumeDto
		{
			get
			{
				return CreateAbstractNumericDto(
						this._requestFormControllerService.ControlList.OfType<VolumeControl>().SingleOrDefault());
			}
		}
		public SwitchDto ManualCalculationsVolumeDto
		{
			get
			{
				return CreateAbstractSwitchDto(
						this._requestFormControllerService.ControlList.OfType<ManualCalculationsVolumeControl>().SingleOrDefault());
			}
		}
		public NumericDto NumberOfLegsDto
		{
			get
			{
				return CreateAbstractNumericDto(
						this._requestFormControllerService.ControlList.OfType<NumberOfLegsControl>().SingleOrDefault());
			}
		}
		public NumericDto LinearMetersDto
		{
			get
			{
				return CreateAbstractNumericDto(
						this._requestFormControllerService.ControlList.OfType<LinearMetersControl>().SingleOrDefault());
			}
		}
		public SwitchDto ManualCalculationsLmDto
		{
			get
			{
				return CreateAbstractSwitchDto(
						this._requestFormControllerService.ControlList.OfType<ManualCalculationsLmControl>().SingleOrDefault());
			}
		}
		public DataPickerDto BuildDismantleRatioDto
		{
			get
			{
				return _requestService.GetDataPickerDto(
					CreateAbstractDataPickerDto(this._requestFormControllerService.ControlList.OfType<BuildDismantleRatioControl>().SingleOrDefault()),
						RequestFormDatabaseField.BuildDismantleRatioControl);
			}
		}
		public SwitchDto HoardingDto
		{
			get
			{
				return CreateAbstractSwitchDto(
						this._requestFormControllerService.ControlList.OfType<HoardingControl>().SingleOrDefault());
			}
		}
		public SwitchDto InternalDto
		{
			get
			{
				return CreateAbstractSwitchDto(
						this._requestFormControllerService.ControlList.OfType<InternalControl>().SingleOrDefault());
			}
		}
		public SwitchDto ManwatchNeededDto
		{
			get
			{
				return CreateAbstractSwitchDto(
						this._requestFormControllerService.ControlList.OfType<ManwatchNeededControl>().SingleOrDefault());
			}
		}
		public NumericDto MobilizationDistanceDto
		{
			get
			{
				return CreateAbstractNumericDto(
						this._requestFormControllerService.ControlList.OfType<MobilizationDistanceControl>().SingleOrDefault());
			}
		}
		public NumericDto ElevationDto
		{
			get
			{
				return CreateAbstractNumericDto(
						this._requestFormControllerService.ControlList.OfType<ElevationControl>().SingleOrDefault());
			}
		}
		public MultiSwitchDto SafetyEquipmentDto
		{
			get
			{
				return CreateAbstractMultiSwitchDto(
						this._requestFormControllerService.ControlList.OfType<SafetyEquipmentControl>().SingleOrDefault());
			}
		}
		public MultilineEditorDto CommentRequisitionDto
		{
			get
			{
				return CreateAbstractMultilineEditorDto(
						this._requestFormControllerService.ControlList.OfType<CommentRequisitionControl>().SingleOrDefault());
			}
		}
		public MultilineEditorDto CommentApproverDto
		{
			get
			{
				return CreateAbstractMultilineEditorDto(
						this._requestFormControllerService.ControlList.OfType<CommentApproverControl>().SingleOrDefault());
			}
		}
		public MultilineEditorDto ContactInformationDto
		{
			get
			{
				return CreateAbstractMultilineEditorDto(
						this._requestFormControllerService.ControlList.OfType<ContactInformationControl>().SingleOrDefault());
			}
		}
		public DatePickerDto RequestedDateDto
		{
			get
			{
				return CreateAbstractDatePickerDto(
						this._requestFormControllerService.ControlList.OfType<RequestedDateControl>().SingleOrDefault());
			}
		}

		/// <summary>
		/// Returns a non-null DTO on both paths. This lets callers read members without a null
		/// check even when the form lacks the control. Value, item source and the enabled and
		/// mandatory flags are copied from the control at call time.
		/// </summary>
		private DropDownDto CreateAbstractDropDownDto(AbstractDropDown abstractDropDown)
		{
			if(abstractDropDown == null) return new DropDownDto();

			return new DropDownDto
			{
				SelectedItem = abstractDropDown.GetValue(),
				ItemSource = abstractDropDown.GetItemsSource(),
				IsEnabled = abstractDropDown.IsEnabled,
				IsMandatory = abstractDropDown.IsMandatory
			};
		}
		/// <summary>
		/// Same shape as the drop-down helper. A missing control yields a default DataPickerDto,
		/// whose SelectedItem stays at its default, so the saved Id becomes null through the ?.
		/// chain.
		/// </summary>
		private DataPickerDto CreateAbstractDataPickerDto(AbstractDataPicker abstractDataPicker)
		{
			if(abstractDataPicker == null)	return new DataPickerDto();

			return new DataPickerDto
			{
				SelectedItem = abstractDataPicker.GetValue(),
				ItemSource = abstractDataPicker.GetItemsSource(),
				IsEnabled = abstractDataPicker.IsEnabled,
				IsMandatory = abstractDataPicker.IsMandatory
			};
		}
		/// <summary>
		/// Copies only the value and the enabled and mandatory flags. UpdateSaveRequestDto later
		/// converts the value with ToSqLiteDateFormat.
		/// </summary>
		private DatePickerDto CreateAbstractDatePickerDto(AbstractDatePicker abstractDatePicker)
		{
			if(abstractDatePicker == null) return new DatePickerDto();

			return new DatePickerDto
			{
				Value = abstractDatePicker.GetValue(),
				IsEnabled = abstractDatePicker.IsEnabled,
				IsMandatory = abstractDatePicker.IsMandatory
			};
		}
		/// <summary>
		/// Multiline editors expose their value as Text, which the save step normalises so that an
		/// empty string becomes null.
		/// </summary>
		private MultilineEditorDto CreateAbstractMultilineEditorDto(AbstractMultilineEditor abstractMultilineEditor)
		{
			if(abstractMultilineEditor == null) return new MultilineEditorDto();

			return new MultilineEditorDto()
			{
				Text = abstractMultilineEditor.GetValue(),
				IsEnabled = abstractMultilineEditor.IsEnabled,
				IsMandatory = abstractMultilineEditor.IsMandatory
			};
		}
		/// <summary>
		/// Builds the same three members as the multiline helper, but from single-line entry
		/// controls.
		/// </summary>
		private EntryDto CreateAbstractEntryDto(AbstractEntry abstractEntry)
		{
			if(abstractEntry == null) return new EntryDto();

			return new EntryDto()
			{
				Text = abstractEntry.GetValue(),
				IsEnabled = abstractEntry.IsEnabled,
				IsMandatory = abstractEntry.IsMandatory
			};
		}
		/// <summary>
		/// Also copies IsVisible, which UpdateSaveRequestDto checks to decide whether the numeric
		/// value is saved or replaced with null.
		/// </summary>
		private NumericDto CreateAbstractNumericDto(AbstractNumeric abstractNumeric)
		{
			if(abstractNumeric == null) return new NumericDto();

			return new NumericDto()
			{
				Value = abstractNumeric.GetValue(),
				IsEnabled = abstractNumeric.IsEnabled,
				IsMandatory = abstractNumeric.IsMandatory,
				IsVisible = abstractNumeric.IsVisible
			};
		}
		/// <summary>
		/// A missing control gives a DTO whose two date values keep their defaults. The ?. calls in
		/// the save step only pass null through, so any non-null default would still be converted.
		/// </summary>
		private PlannedDateDatePickerDto CreatePlannedDateDto(PlannedDateControl abstractDatePicker)
		{
			if (abstractDatePicker == null) return new PlannedDateDatePickerDto();

			return new PlannedDateDatePickerDto
			{
				PlannedDateValue = abstractDatePicker.GetValue(),
				ForecastDismantleDateValue = abstractDatePicker.GetForecastDismantleDateValue(),
				IsEnabled = abstractDatePicker.IsEnabled,
				IsMandatory = abstractDatePicker.IsMandatory
			};
		}
		/// <summary>
		/// Carries IsVisible but not IsMandatory. Visibility decides in the save step whether the
		/// toggle state is stored at all.
		/// </summary>
		private SwitchDto CreateAbstractSwitchDto(AbstractSwitch abstractSwitch)
		{
			if(abstractSwitch == null) return new SwitchDto();

			return new SwitchDto()
			{
				IsToggled = abstractSwitch.GetValue(),
				IsEnabled = abstractSwitch.IsEnabled,
				IsVisible = abstractSwitch.IsVisible
			};
		}
		/// <summary>
		/// Only the selection is copied; the enabled and mandatory flags are not carried over for
		/// multi-switches.
		/// </summary>
		private MultiSwitchDto CreateAbstractMultiSwitchDto(AbstractMultiSwitch abstractMultiSwitch)
		{
			if(abstractMultiSwitch == null) return new MultiSwitchDto();

			return new MultiSwitchDto()
			{
				SelectedItems = abstractMultiSwitch.GetValue()
			};
		}

		/// <summary>
		/// Fills the passed save DTO in place rather than building a new one, so its RequestModel
		/// and both lists must already exist. Every property access here queries ControlList again,
		/// and picker properties call the request service again. For text fields the property is
		/// evaluated twice, once for the test and once for the value. Picker Ids come from
		/// SelectedItem?.Id, so no selection saves null.
		/// </summary>
		private void UpdateSaveRequestDto(RequestPageViewModel sender, SaveRequestDto saveRequestDto)
		{
			saveRequestDto.RequestModel.AreaId = this.AreaDto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.ModBuildDismantleRatioId = this.BuildDismantleRatioDto?.SelectedItem?.Id;
			// Text rule used by every text field below. An empty editor ("") saves null instead of
			// an empty string, while "abc" is saved unchanged. A missing control gives null Text,
			// which also saves null.
			saveRequestDto.RequestModel.CommentApprover = String.IsNullOrEmpty(this.CommentApproverDto?.Text) ? null : this.CommentApproverDto?.Text;
			saveRequestDto.RequestModel.CommentRequisition = String.IsNullOrEmpty(this.CommentRequisitionDto?.Text) ? null : this.CommentRequisitionDto?.Text;
			saveRequestDto.RequestModel.ContactComment = String.IsNullOrEmpty(this.ContactCommentDto?.Text) ? null : this.ContactCommentDto?.Text;
			saveRequestDto.RequestModel.ContactName = String.IsNullOrEmpty(this.ContactNameDto?.Text) ? null : this.ContactNameDto?.Text;
			saveRequestDto.RequestModel.ContactPhoneNumber = String.IsNullOrEmpty(this.ContactPhoneNumberDto?.Text) ? null : this.ContactPhoneNumberDto?.Text;
			saveRequestDto.RequestModel.CostCode1Id = this.CostCode1Dto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.CostCode2Id = this.CostCode2Dto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.CostCode3Id = this.CostCode3Dto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.Description = String.IsNullOrEmpty(this.DescriptionDto?.Text) ? null : this.DescriptionDto?.Text;
			// Visibility gates switch values. A visible, toggled DesignNeeded switch saves true,
			// while a hidden one saves null whatever its toggle state. A default DTO from a
			// missing control falls into whichever branch its default IsVisible selects.
			saveRequestDto.RequestModel.DesignNeeded = this.DesignNeededDto.IsVisible ? this.DesignNeededDto?.IsToggled : null;
			saveRequestDto.RequestModel.DisciplineId = this.DisciplineDto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.DropOffLocation = String.IsNullOrEmpty(this.DropOffLocationDto?.Text) ? null : this.DropOffLocationDto?.Text;
			// Numeric fields follow the same visibility rule: a visible Elevation saves its value
			// and a hidden one saves null.
			saveRequestDto.RequestModel.Elevation = this.ElevationDto.IsVisible ? this.ElevationDto?.Value : null;
			saveRequestDto.RequestModel.Engineering = this.EngineeringDto.IsVisible ? this.EngineeringDto?.IsToggled : null;
			saveRequestDto.RequestModel.EquipmentNumber = String.IsNullOrEmpty(this.EquipmentNumberDto?.Text) ? null : this.EquipmentNumberDto?.Text;
			saveRequestDto.RequestModel.EWP = String.IsNullOrEmpty(this.EWPDto?.Text) ? null : this.EWPDto?.Text;
			saveRequestDto.RequestModel.FIWP = String.IsNullOrEmpty(this.FIWPDto?.Text) ? null : this.FIWPDto?.Text;
			saveRequestDto.RequestModel.FixedErectionDate = this.FixedErectionDto.IsVisible ? this.FixedErectionDto?.IsToggled : null;
			saveRequestDto.RequestModel.Hoarding = this.HoardingDto.IsVisible ? this.HoardingDto?.IsToggled : null;
			saveRequestDto.RequestModel.Internal = this.InternalDto.IsVisible ? this.InternalDto?.IsToggled : null;
			saveRequestDto.RequestModel.LinearMeters = this.LinearMetersDto.IsVisible ? this.LinearMetersDto?.Value : null;
			saveRequestDto.RequestModel.ManualCalculationLinearMeters = this.ManualCalculationsLmDto.IsVisible ? this.ManualCalculationsLmDto?.IsToggled : null;
			saveRequestDto.RequestModel.ManualCalculationsVolume = this.ManualCalculationsVolumeDto.IsVisible ? this.ManualCalculationsVolumeDto?.IsToggled : null;
			saveRequestDto.RequestModel.ManwatchNeeded = this.ManwatchNeededDto.IsVisible ? this.ManwatchNeededDto?.IsToggled : null;
			saveRequestDto.RequestModel.MobilizationDistance = this.MobilizationDistanceDto.IsVisible ? this.MobilizationDistanceDto?.Value : null;
			saveRequestDto.RequestModel.NavisWorksTagNumber = String.IsNullOrEmpty(this.NavisWorksTagNumberDto?.Text) ? null : this.NavisWorksTagNumberDto?.Text;
			saveRequestDto.RequestModel.NightShift = this.NightShiftDto.IsVisible ? this.NightShiftDto?.IsToggled : null;
			saveRequestDto.RequestModel.Notes = String.IsNullOrEmpty(this.NotesDto?.Text) ? null : this.NotesDto?.Text;
			saveRequestDto.RequestModel.NumberOfLegs = this.NumberOfLegsDto.IsVisible ? this.NumberOfLegsDto?.Value : null;
			// Dates are stored as the string from ToSqLiteDateFormat. A null PlannedDateValue
			// stays null because of the ?. before the conversion.
			saveRequestDto.RequestModel.PlannedDate = this.PlannedDateDto?.PlannedDateValue?.ToSqLiteDateFormat();
			// Both dates come from the same PlannedDate control; the forecast dismantle date has
			// no control of its own.
			saveRequestDto.RequestModel.ForecastDismantleDate = this.PlannedDateDto?.ForecastDismantleDateValue?.ToSqLiteDateFormat();
			saveRequestDto.RequestModel.ProjectId = this.ProjectDto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.RequestorId = this.RequestorDto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.RequisitionId = this.RequisitionDto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.RequisitionTypeId = this.RequisitionTypeDto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.ScaffoldId = this.ScaffoldDto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.ScaffoldHeight = this.ScaffoldHeightDto.IsVisible ? this.ScaffoldHeightDto?.Value : null;
			// The misspelled source property feeds the correctly spelled ScaffoldLength field.
			saveRequestDto.RequestModel.ScaffoldLength = this.ScaffoldLenghtDto.IsVisible ? this.ScaffoldLenghtDto?.Value : null;
			saveRequestDto.RequestModel.ScaffoldReferenceNumber = String.IsNullOrEmpty(this.ScaffoldReferenceNumberDto?.Text) ? null : this.ScaffoldReferenceNumberDto?.Text;
			saveRequestDto.RequestModel.LocationOnJobsite = String.IsNullOrEmpty(this.LocationOnJobsiteDto?.Text) ? null : this.LocationOnJobsiteDto?.Text;
			saveRequestDto.RequestModel.ScaffoldWidth = this.ScaffoldWidthDto.IsVisible ? this.ScaffoldWidthDto?.Value : null;
			saveRequestDto.RequestModel.SpecialBuildingInstructions = String.IsNullOrEmpty(this.SpecialBuildingInstructionsDto?.Text) ? null : this.SpecialBuildingInstructionsDto?.Text;
			saveRequestDto.RequestModel.ModTypeOfScaffoldId = this.TypeOfScaffoldDto?.SelectedItem?.Id;
			saveRequestDto.RequestModel.Volume = this.VolumeDto.IsVisible ? this.VolumeDto?.Value : null;
			saveRequestDto.RequestModel.ContactInformation = String.IsNullOrEmpty(this.ContactInformationDto?.Text) ? null : this.ContactInformationDto?.Text;
			saveRequestDto.RequestModel.RequestedDate = this.RequestedDateDto?.Value?.ToSqLiteDateFormat();

			// Clearing first replaces the stored equipment each time the handler runs. Without it,
			// a second save with two selected items would leave four entries instead of two.
			saveRequestDto.RequestEquipmentModelList.Clear();
			// Each selected item becomes one equipment model built from its Id. If SelectedItems
			// is null, the ?. skips the loop and the list stays empty after the Clear.
			this.SafetyEquipmentDto.SelectedItems?.ForEach(x => saveRequestDto.RequestEquipmentModelList.Add(this._requestService.CreateEquipment(x.Id)));

			// Additional conditions are rebuilt the same way, one model per selected item,
			// replacing any left from an earlier run.
			saveRequestDto.RequestJobsiteAdditionalConditionModelList.Clear();
			this.AdditionalConditionsDto?.SelectedItems?.ForEach(x => saveRequestDto.RequestJobsiteAdditionalConditionModelList.Add(this._requestService.CreateAdditionalCondition(x.Id)));

			// Sent only after all fields and both lists are set, carrying the same save DTO
			// instance. Listeners should therefore read it on this message rather than right after
			// sending UpdateSaveRequestDto. A fresh NotifyBase serves as the sender.
			this._messagingHelper.SendMessage(new CommonNoninjectables.Classes.NotifyBase(), MessagesTypes.SaveRequestDtoUpdated, saveRequestDto);
		}

		/// <summary>
		/// After this call, UpdateSaveRequestDto messages no longer reach this instance. The
		/// properties still work, because they do not depend on the subscription.
		/// </summary>
		public void Dispose()
		{
			this._messagingHelper.Unsubscribe<RequestPageViewModel, SaveRequestDto>(this, MessagesTypes.UpdateSaveRequestDto);
		}
	}
}
