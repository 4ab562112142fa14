namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// Time recording tabs in order: metadata, weather, work packages, people and signatures.
/// </summary>
public enum TimeRecordingTab
{
    Metadata,
    Weather,
    WorkPackages,
    People,
    Signatures
}
