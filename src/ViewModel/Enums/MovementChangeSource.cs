namespace ZalreTia.ViewModel.Enums;

/// <summary>
/// Records which input caused the last movement page update.
/// </summary>
public enum MovementChangeSource
{
    NotSet,
    /// <summary>
    /// Only for New Workpackage use
    /// </summary>
    SelectedYard,

    /// <summary>
    /// Only for New Workpackage use
    /// </summary>
    SelectedScaffold,

    /// <summary>
    /// Only for New Workpackage use
    /// </summary>
    SelectedRequisition,

    SelectedDate,
    IsReadyToSync,
    LoadPage,
    /// <summary>
    /// From and To values are separate, so changing one side does not reset the other.
    /// </summary>
    SelectedYardFrom,
    SelectedYardTo,
    SelectedSupplierTo,
    SelectedSupplierFrom,
}
