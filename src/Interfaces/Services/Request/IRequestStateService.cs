/*
 * Exposes one bindable DTO per request form field, each typed by its control kind, along with the
 * template id and whether the request is new. The kinds are data picker, dropdown, switch,
 * multi-switch, numeric, entry, multiline editor and date pickers. Because it extends IDisposable,
 * the owner of an instance should dispose it once the form is finished.
 */
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Services.Request;
public interface IRequestStateService : IDisposable
{
    MultiSwitchDto AdditionalConditionsDto { get; }
    DataPickerDto AreaDto { get; }
    DataPickerDto BuildDismantleRatioDto { get; }
    MultilineEditorDto CommentApproverDto { get; }
    MultilineEditorDto CommentRequisitionDto { get; }
    MultilineEditorDto ContactCommentDto { get; }
    EntryDto ContactNameDto { get; }
    EntryDto ContactPhoneNumberDto { get; }
    DataPickerDto CostCode1Dto { get; }
    DataPickerDto CostCode2Dto { get; }
    DataPickerDto CostCode3Dto { get; }
    MultilineEditorDto DescriptionDto { get; }
    SwitchDto DesignNeededDto { get; }
    DataPickerDto DisciplineDto { get; }
    MultilineEditorDto DropOffLocationDto { get; }
    NumericDto ElevationDto { get; }
    SwitchDto EngineeringDto { get; }
    EntryDto EquipmentNumberDto { get; }
    EntryDto EWPDto { get; }
    EntryDto FIWPDto { get; }
    SwitchDto FixedErectionDto { get; }
    SwitchDto HoardingDto { get; }
    SwitchDto InternalDto { get; }
    NumericDto LinearMetersDto { get; }
    SwitchDto ManualCalculationsLmDto { get; }
    SwitchDto ManualCalculationsVolumeDto { get; }
    SwitchDto ManwatchNeededDto { get; }
    NumericDto MobilizationDistanceDto { get; }
    EntryDto NavisWorksTagNumberDto { get; }
    SwitchDto NightShiftDto { get; }
    MultilineEditorDto NotesDto { get; }
    NumericDto NumberOfLegsDto { get; }
    /// <summary>
    /// The planned date uses PlannedDateDatePickerDto, while RequestedDateDto below uses the plain
    /// DatePickerDto.
    /// </summary>
    PlannedDateDatePickerDto PlannedDateDto { get; }
    DataPickerDto ProjectDto { get; }
    DataPickerDto RequestorDto { get; }
    DataPickerDto RequisitionDto { get; }
    DataPickerDto RequisitionTypeDto { get; }
    MultiSwitchDto SafetyEquipmentDto { get; }
    /// <summary>
    /// ScaffoldDto is the only DropDownDto here; every other selector is a DataPickerDto.
    /// </summary>
    DropDownDto ScaffoldDto { get; }
    NumericDto ScaffoldHeightDto { get; }
    /// <summary>
    /// The misspelled name ScaffoldLenghtDto is the declared member name, so implementers and
    /// bindings must use it exactly.
    /// </summary>
    NumericDto ScaffoldLenghtDto { get; }
    EntryDto ScaffoldReferenceNumberDto { get; }
    MultilineEditorDto LocationOnJobsiteDto { get; }
    NumericDto ScaffoldWidthDto { get; }
    MultilineEditorDto SpecialBuildingInstructionsDto { get; }
    DataPickerDto TypeOfScaffoldDto { get; }
    NumericDto VolumeDto { get; }
    MultilineEditorDto ContactInformationDto { get; }
    DatePickerDto RequestedDateDto { get; }
    
    /// <summary>
    /// Returns a string id, the same kind of value that IRequestService.Create and
    /// GetRequisitionTypeListForTemplate take.
    /// </summary>
    string GetTemplateId();
    bool IsNew();
}
