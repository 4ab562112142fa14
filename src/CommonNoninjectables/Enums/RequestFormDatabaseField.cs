/*
 * Maps each request form control to a field name held in its Description attribute, for example
 * ProjectControl to "Unit" and ScaffoldControl to "Scaffold_ID". Numbering starts at 1, so
 * default(RequestFormDatabaseField), which is 0, matches no member. Each later member is one
 * higher than the member before it.
 */
using System.ComponentModel;

namespace ZalreTia.CommonNoninjectables.Enums;

public enum RequestFormDatabaseField
{
    /// <summary>
    /// The explicit 1 sets the count for all later members: ContactInformationControl is 2,
    /// ProjectControl is 3, RequestedDateControl is 49 and BlankSpaceControl is 50.
    /// </summary>
    [Description("Requestor")] RequestorControl = 1,
    [Description("Contact_information")] ContactInformationControl,
    /// <summary>
    /// The field name differs from the member name here: the project control maps to "Unit", not to
    /// a project field.
    /// </summary>
    [Description("Unit")] ProjectControl,
    [Description("Area")] AreaControl,
    [Description("Scaffold_ID")] ScaffoldControl,
    [Description("Cost_code_1")] CostCode1Control,
    [Description("Cost_code_2")] CostCode2Control,
    [Description("Cost_code_3")] CostCode3Control,
    [Description("EWP")] EWPControl,
    [Description("FIWP")] FIWPControl,
    [Description("Requisition_type")] RequisitionTypeControl,
    [Description("Planned_date")] PlannedDateControl,
    [Description("Discipline")] DisciplineControl,
    [Description("Night_shift")] NightShiftControl,
    [Description("NavisWorks_tag_number")] NavisWorksTagNumberControl,
    [Description("Design_needed")] DesignNeededControl,
    /// <summary>
    /// The member name lacks "Date", but its Description is "Fixed_erection_date".
    /// </summary>
    [Description("Fixed_erection_date")] FixedErectionControl,
    [Description("Engineering")] EngineeringControl,
    [Description("Description")] DescriptionControl,
    [Description("Equipment_number")] EquipmentNumberControl,
    [Description("Scaffold_reference_number")] ScaffoldReferenceNumberControl,
    [Description("Contact_name")] ContactNameControl,
    [Description("Contact_phone_number")] ContactPhoneNumberControl,
    [Description("Contact_comment")] ContactCommentControl,
    [Description("Notes")] NotesControl,
    [Description("Location_on_jobsite")] LocationOnJobsiteControl,
    [Description("Special_building_instructions")] SpecialBuildingInstructionsControl,
    [Description("Drop_off_location")] DropOffLocationControl,
    [Description("Type_of_scaffolds")] TypeOfScaffoldControl,
    [Description("Scaffold_lenght")] ScaffoldLenghtControl,
    [Description("Scaffold_width")] ScaffoldWidthControl,
    [Description("Scaffold_height")] ScaffoldHeightControl,
    [Description("Volume")] VolumeControl,
    [Description("Manual_calculations_volume")] ManualCalculationsVolumeControl,
    [Description("Number_of_legs")] NumberOfLegsControl,
    [Description("Linear_meters")] LinearMetersControl,
    [Description("Manual_calculations_lm")] ManualCalculationsLmControl,
    [Description("Build_dismantle_ratio")] BuildDismantleRatioControl,
    [Description("Hoarding")] HoardingControl,
    [Description("Internal")] InternalControl,
    [Description("Manwatch_needed")] ManwatchNeededControl,
    [Description("Mobilization_distance")] MobilizationDistanceControl,
    [Description("Elevation")] ElevationControl,
    [Description("Safety_equipment")] SafetyEquipmentControl,
    [Description("Additional_conditions")] AdditionalConditionsControl,
    [Description("Comment_requisition")] CommentRequisitionControl,
    [Description("Comment_approver")] CommentApproverControl,
    [Description("Requisition")] RequisitionControl,
    [Description("Requested_date")] RequestedDateControl,
    /// <summary>
    /// The only member without a Description attribute, so a Description lookup on it finds no
    /// attribute and no field name.
    /// </summary>
    BlankSpaceControl,
}
