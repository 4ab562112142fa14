namespace ZalreTia.Platforms.Android.Helpers;

/// <summary>
/// Helper class for storing CodeRequest values for invoking CustomActivities for availability checking
/// </summary>
public static class CustomActivities
{
    /// <summary>
    /// Request code for the gallery picker result; it must differ from every other request code the
    /// activity handles.
    /// </summary>
    public const int PickGalleryImage = 1000;
}
