/*
 * Inspection task states that combine local or not, tagged or not, and local criteria or none;
 * None is zero.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum InspectionTaskState
{
    None,
    LocalInspectionTaskWithoutCriteria,
    LocalInspectionTaskWithCriteria,
    TaggedLocalInspectionTaskWithLocalCriteria,
    InspectionTaskWithoutCriteria,
    InspectionTaskWithLocalCriteria,
    TaggedInspectionTaskWithLocalCriteria,
    TaggedInspectionTask
}
