/*
 * Single asynchronous authentication call whose outcome is a bool.
 */
namespace ZalreTia.Interfaces.Services;

public interface IAuthenticationService
{
    Task<bool> AuthenticateUser();
}
