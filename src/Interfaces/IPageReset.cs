namespace ZalreTia.Interfaces;

/// <summary>
/// Exposes a single Reset call.
/// </summary>
public interface IPageReset
{
    void Reset();
}
