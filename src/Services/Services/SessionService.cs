/*
 * Holds one Guid token per instance, which each CreateToken call replaces with a new random Guid.
 */
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services;

public class SessionService : ISessionService
{
  private Guid _token;

  public Guid GetToken()
  {
    return _token;
  }

  public void CreateToken()
  {
    _token = Guid.NewGuid();
  }
}
