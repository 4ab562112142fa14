namespace ZalreTia.ViewModel.Common;

/// <summary>
/// Indicates the processing direction of data in dropdown list selection.<br />
/// NotSet = Default value invalid state, used in initialization phase.<br />
/// AreaTriggered = Data entry direction is triggered from the left and proceeds to the right in the Workpackage's update mode.<br />
/// ProjectTriggered = Data entry direction is triggered from the middle and proceeds to the left and right in the Workpackage's update mode.
/// </summary>
internal enum InputDirection
{
    /// <summary>
    /// Stays NotSet until the first dropdown change picks a direction.
    /// </summary>
    NotSet,
    /// <summary>
    /// The summary above does not list this value; it is also handled as a trigger.
    /// </summary>
    ScaffoldTriggered,
    AreaTriggered,
    ProjectTriggered
}
