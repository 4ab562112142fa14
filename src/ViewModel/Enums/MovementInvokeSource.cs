namespace ZalreTia.ViewModel.Enums;

/// <summary>
/// The only valid values are Workpackage
///<br></br> And List
/// </summary>
public enum MovementInvokeSource
{
    /// <summary>
    /// The default value; it is not one of the valid sources listed above.
    /// </summary>
    NotSet,
    Workpackage,
    List
}
