/*
 * Inspection task criteria colour tags, in declared order Red, Yellow, Green.
 */
namespace ZalreTia.ViewModel.Enums;

public enum InspectionTaskCriteriaTags
{
    Red, Yellow, Green
}
