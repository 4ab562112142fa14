namespace ZalreTia.Interfaces.Services;

/// <summary>
/// Work without Notifier.
/// </summary>
public interface ISessionService
{
    /// <summary>
    /// Get token for Session
    /// </summary>
    /// <returns>return with Guid</returns>
    Guid GetToken();

    /// <summary>
    /// Generate token for Session
    /// </summary>
    void CreateToken();
}
