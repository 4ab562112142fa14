namespace ZalreTia;

/// <summary>
/// Builds the MAUI app with App as its application; MainApplication calls it.
/// </summary>
public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        return MauiApp.CreateBuilder()
            .UseMauiApp<App>()
            .Build();
    }
}
