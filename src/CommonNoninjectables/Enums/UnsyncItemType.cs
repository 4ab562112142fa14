namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// Keys of the unsynchronized items summary of a jobsite (item type to count).
/// </summary>
public enum UnsyncItemType
{
    Lems,
    Movements,
    Inspections,
    Requests,
    LogSync,
    Pictures
}
