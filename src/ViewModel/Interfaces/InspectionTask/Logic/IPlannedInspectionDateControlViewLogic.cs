/*
 * Supplies the planned inspection date control's enabled and mandatory states, and a nullable
 * value so that a missing date can be represented.
 */
using ZalreTia.ViewModel.Inspections.InspectionTaskPage;
using System;

namespace ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

public interface IPlannedInspectionDateControlViewLogic
{
    bool GetControlIsEnabled(InspectionTaskPageState pageState);
    DateTime? GetControlValue(InspectionTaskPageState pageState);
    bool GetControlIsMandatory(InspectionTaskPageState pageState);
}
