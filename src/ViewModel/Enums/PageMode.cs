namespace ZalreTia.ViewModel.Enums;

/// <summary>
/// Represents the mode of a page.
/// </summary>
public enum PageMode
{
    /// <summary>
    /// No mode.
    /// </summary>
    None,

    /// <summary>
    /// Create new mode.
    /// </summary>
    New,

    /// <summary>
    /// Edit existing mode.
    /// </summary>
    Edit,

    /// <summary>
    /// Read-only mode.
    /// </summary>
    ReadOnly
}
